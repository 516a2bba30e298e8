/*
 * Exposes a developer options panel as a MEF-exported view model whose many ICommand properties
 * each build a fresh command on every read and act on the application through Facade: the
 * selection, the building tree, the graphics panes and the prompting manager. Most commands report
 * their outcome by publishing a ShowToastEvent, and the longer ones push their work onto Task.Run.
 * Diagnostic text, such as hierarchies, object dumps, generated test-case source and token counts,
 * is written through WriteContentsToTempFileAndOpen, which saves it to a new temp text file and
 * opens it. The nested prompt steps plug into PromptWorkflow and hand back a copy of themselves
 * after each pick, so a workflow keeps accepting selections. State shared between calls is limited
 * to the static _lastFilterIdx, ProcessorMillisecondsDelay and NumberOfCommandsToCreate.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using GARSALIA.GraphicsPanes;
using GARSALIA.Logging;
using GARSALIA.Backplane;
using GARSALIA.Graphics;
using GARSALIA.CAD;
using GARSALIA.Instruments;
using System;
using System.Collections.Generic;
using System.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using UI.BusinessLogic;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.UI;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs.WarningViews;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;
using UI.Licensing.ViewModels;
using UI.Settings;
using UI.Settings.Base;
using UI.WpfCore.Controls;

namespace UI.WpfCore.ViewModels
{
    /// <summary>
    /// Registered for System.Composition under IDeveloperEntityViewModel, so consumers that resolve
    /// that interface get this class rather than naming it directly.
    /// </summary>
    [Export(typeof(IDeveloperEntityViewModel))]
	public class DeveloperEntityViewModel : ViewBoss, IDeveloperEntityViewModel
	{
        /// <summary>
        /// Radius of the Sphere built around each point or target toy location when extents are
        /// computed, so a zero-size point still gives the extent calculation a volume to frame.
        /// </summary>
        private const double pointSphereRadius = 0.5;

        public DeveloperEntityViewModel() : base(new WindowParameters(), null, true, true, true, true, null)
        {
        }

        /// <summary>
        /// Loop count for TestForCommandSlowdown, read each time that command runs; with the
        /// default of 20, one run creates twenty construction commands.
        /// </summary>
        public int NumberOfCommandsToCreate { get; set; } = 20;

        /// <summary>
        /// Like every command property here, the getter builds a new command object on each read,
        /// so nothing is cached or shared between invocations.
        /// </summary>
        public ICommand OnDisposeCurrent
        {
            get
            {
                return new AsyncDelegateCommand(async _ => await FacadelessRunner.RunNewFile(true));
            }
        }

        public ICommand ShowLicenseWindow
        {
            get
            {
                // The activation shell view model is resolved from the injector each time the
                // command runs, not when the property is read.
                return new AsyncDelegateCommand(async _ => await GarsaliaLightVmBase
                    .Injector
                    .GetInstance<ActivationShellViewModel>()
                    .Show());
            }
        }

        public ICommand ToggleDebugCursorScaling
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Flips a single flag on the cursor helper; running the command twice restores
                    // the previous state.
                    CursorManager.CDH.DebugOn = !CursorManager.CDH.DebugOn;
                });
            }
        }

        /// <summary>
        /// Static, so the static helpers such as GetComputeExtents can trace through the same
        /// logger as the instance commands.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("DeveloperEntityViewModel");

        public ICommand OnExportSelectedCADModelToPRC
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        // Counts only selected items whose toy is a CADToy; other selected view
                        // models are skipped without affecting the count.
                        var exportCount = 0;
                        var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                        foreach (var toyViewModel in Facade.SelectionManager.SelectedToyViewModels)
                        {
                            var toy = toyViewModel.GetToy() as CADToy;
                            if (toy != null)
                            {
                                // The folder is created inside the loop, so it only appears when
                                // at least one CAD toy is selected; CreateDirectory does nothing
                                // if it already exists.
                                var path = Path.Combine(desktopPath, "Exported CAD Models");
                                Directory.CreateDirectory(path);

                                var name = toyViewModel.Name.BuildingValue;

                                // Searches for a file name not yet on disk. For display name
                                // "Part" and model file "a.step" the first try is
                                // "Part-a.step.prc", then "Part-a.step.1.prc", "Part-a.step.2.prc"
                                // and so on until File.Exists reports false.
                                string filePath = null;
                                var appendNumber = 0;
                                while (filePath == null)
                                {
                                    var appendStr = "";
                                    if (appendNumber > 0)
                                    {
                                        appendStr = $".{appendNumber}";
                                    }

                                    var newFP = Path.Combine(path, name + "-" + Path.GetFileName(toy.Model.FileName)) + appendStr + ".prc";
                                    if (!File.Exists(newFP))
                                    {
                                        filePath = newFP;
                                    }
                                    // Incremented after every check, so the second attempt already
                                    // uses suffix ".1" and the plain name is tried only once.
                                    appendNumber++;
                                }
                                if (File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                // Export options are left at their defaults for every model.
                                toy.Model.ExportToFile(filePath, new CADModel.ExportToFileOptions());

                                exportCount++;
                            }
                        }

                        // Published after the loop even when no CAD toys were selected, in which
                        // case the message reports zero exports.
                        var showToastPayload = new ShowToastPayload("Finished", $"Exported {exportCount} CAD Models to Desktop folder", ToastSeverity.Notification);
                        Aggregator.GetEvent<ShowToastEvent>().Publish(showToastPayload);
                    }
                    catch (Exception e)
                    {
                        // Any exception stops the remaining exports; files already written in
                        // earlier iterations stay on disk and only the error message is shown.
                        var showToastPayload = new ShowToastPayload("Exception on Export CAD Models", $"{e.Message}", ToastSeverity.Error);
                        Aggregator.GetEvent<ShowToastEvent>().Publish(showToastPayload);
                    }
                });
            }
        }

        public ICommand OnExportAllCADAndInstToPRC
        {
            get
            {
                // The async lambda becomes an async void handler, and Task.Run moves the export
                // off the calling thread so the UI stays responsive while it runs.
                return new DelegateCommand(async () =>
                {
                    await Task.Run(async () =>
                    {
                        var exportCADCommand = new ExportAllCADAndInstToPRCCommand(Facade);
                        await exportCADCommand.Run();
                    }); 
                });
            }
        }

        public ICommand OnWipeOutHoops
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Does nothing when the pane manager is null.
                    Facade.GraphicsPaneMgr?.RemoveAllGraphics();
                });
            }
        }

        public ICommand OnShowHideGraphicDiagnostics
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    var panes = Facade.GraphicsPaneMgr?.GetPanes();
                    if (panes != null)
                    {
                        foreach (var pane in panes)
                        {
                            // Each pane is toggled independently, so panes that differ before the
                            // command still differ afterwards.
                            pane.ShowDiagnostics = !pane.ShowDiagnostics;
                        }
                    }
                });
            }
        }

        public ICommand TestShowHideToastReallyFast
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // A fresh object as ToastID gives this toast a unique identity, so the kill
                    // event published right after the show event targets only this toast.
                    var payload = new ShowToastPayload("Testing", "testing", ToastSeverity.Notification)
                    {
                        ToastID = new object()
                    };
                    GarsaliaLightVmBase.Aggregator.GetEvent<ShowToastEvent>().Publish(payload);
                    GarsaliaLightVmBase.Aggregator.GetEvent<KillToastEvent>().Publish(payload.ToastID);
                });
            }
        }

        public ICommand OnComputeExtentsTest
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The selector is fixed at zero here, so the first branch is the one taken
                    // when the command runs.
                    int use = 0;
                    var selected = Facade.SelectionManager.SelectedToyViewModels;
                    if (use == 0)
                    {
                        // Generates unit-test source for the selected toys against the current
                        // camera and opens it in a temp file.
                        GetComputeExtents(selected, Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane, writeToFile: true);
                    }
                    else if (selected.HasElements())
                    {
                        var observablesList = new List<IToyViewModel>();
                        var spheresList = new List<Sphere>();

                        foreach (var toyViewModel in selected)
                        {
                            logger.Trace("ComputeExtents Test: selected toy view model: " + toyViewModel.GetType().Name);

                            // Points and targets go in as spheres around their location instead of
                            // as view models; every other view model type is passed to
                            // ComputeExtent as an observable.
                            if (toyViewModel is PointToyViewModel pointToyVm)
                            {
                                var point = (pointToyVm?.GetToy() as PointToy)?.Point;
                                if (point != null)
                                {
                                    spheresList.Add(new Sphere(point, pointSphereRadius));
                                }
                            }
                            else if (toyViewModel is TargetToyViewModel targetToyVm)
                            {
                                var point = (targetToyVm?.GetToy() as TargetToy)?.Point;
                                if (point != null)
                                {
                                    spheresList.Add(new Sphere(point, pointSphereRadius));
                                }
                            }
                            else
                            {
                                observablesList.Add(toyViewModel);
                            }
                        }


                        logger.Trace($"ComputeExtents Test: using {observablesList.Count} obs, {spheresList.Count} spheres from selection");

                        // ComputeExtent returns a nullable rectangle; null is traced below rather
                        // than treated as an error.
                        var TRBLObj = Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane.ComputeExtent(observablesList, spheresList);

                        if (TRBLObj != null)
                        {
                            logger.Trace($"ComputeExtents Test: returned TRBL = ({TRBLObj.Value.Top},{TRBLObj.Value.Right},{TRBLObj.Value.Bottom},{TRBLObj.Value.Left})");
                        }
                        else
                        {
                            logger.Trace($"ComputeExtents Test: returned null");
                        }
                    }
                    else
                    {
                        logger.Trace($"ComputeExtents Test: nothing selected");
                    }
                });
            }
        }

        /// <summary>
        /// Returns at most one sphere: empty when the point or target toy has no point, one sphere
        /// when it does, and it throws for any other view model type.
        /// </summary>
        public static List<Sphere> GetSphere(IToyViewModel s)
        {
            var list = new List<Sphere>();
            if (s is PointToyViewModel pointToyVm)
            {
                var point = (pointToyVm?.GetToy() as PointToy)?.Point;
                if (point != null)
                {
                    list.Add(new Sphere(point, pointSphereRadius));
                }
            }
            else if (s is TargetToyViewModel targetToyVm)
            {
                var point = (targetToyVm?.GetToy() as TargetToy)?.Point;
                if (point != null)
                {
                    list.Add(new Sphere(point, pointSphereRadius));
                }
            }
            else
            {
                throw new NotImplementedException("Not implemented for " + s.GetType().Name);
            }

            return list;
        }

        /// <summary>
        /// Captures the camera state once and passes it as checkAtCameraState for every toy, so all
        /// extents in the output are computed against the same camera even if the view moves
        /// meanwhile. The result is C# source text: a CameraStateUnitTester declaration, then one
        /// ComputeExtentTestObject per toy inside a brace block.
        /// </summary>
        public static string GetComputeExtents(List<IToyViewModel> toyVms, IGraphicsPane pane, bool writeToFile)
        {
            var camState = pane.GetCameraState();
            // Interpolates the live camera values into source text, producing lines like "new
            // NVector(x, y, z)" that compile back into the same state.
            var StringB = new StringBuilder($"var cameraState = new CameraStateUnitTester({camState.FieldWidth}, {camState.FieldHeight}, {camState.NearLimit},\n" +
                                            $" new NVector({camState.Position.X}, {camState.Position.Y}, {camState.Position.Z}),\n" +
                                            $" new NVector({camState.Target.X}, {camState.Target.Y}, {camState.Target.Z}),\n" +
                                            $" new NUnitVector({camState.UpVector.X}, {camState.UpVector.Y}, {camState.UpVector.Z})\n);\n");
            StringB.Append("List<ComputeExtentTestObject> testCases = new List<ComputeExtentTestObject>() { };\n\n{\n");

            // Each toy is measured on its own with an empty sphere list, so each test case holds
            // one toy's rectangle; the index becomes the variable suffix, giving testObject0,
            // testObject1 and so on.
            for (var i = 0; i < toyVms.Count; i++)
            {
                var vm = toyVms[i];
                var windowExtents = pane.ComputeExtent(vm.Yield(), spheres: new List<Sphere>(), checkAtCameraState: camState);
                if (windowExtents == null)
                {
                    // When no extent could be computed, a default rectangle is passed only to fill
                    // the parameter; with computed false the rectangle is not written.
                    CreateNewComputeExtentTestObject(ref StringB, vm, i, default, computed: false);
                }
                else
                {
                    var extendObj = windowExtents.Value;
                    logger.Trace($"ComputeExtents Test: returned TRBL = ({extendObj.Top},{extendObj.Right},{extendObj.Bottom},{extendObj.Left})");
                    CreateNewComputeExtentTestObject(ref StringB, vm, i, extendObj, computed: true);
                }
            }

            StringB.Append("}\n");

            // The text is returned either way, so callers can use the generated source without
            // opening a file.
            if (writeToFile)
            {
                WriteContentsToTempFileAndOpen("computeExtents", StringB.ToString());
            }

            return StringB.ToString();
        }

        /// <summary>
        /// Appends one test case. With computed true it writes the serial number and the rectangle
        /// as float literals, e.g. "Top=10f, Right=200f"; with computed false it writes
        /// WasAbleToCompute = false and no rectangle. Both forms end by adding the variable to
        /// testCases.
        /// </summary>
        public static void CreateNewComputeExtentTestObject(ref StringBuilder newTestObjects, IToyViewModel toyVm, int i, WindowRect extV, bool computed = true)
        {
            newTestObjects.Append("// Test object for a " + toyVm.GetToy().GetType().Name + "\n");
            if (computed)
            {
                // The doubled braces in the interpolated strings emit literal braces in the
                // generated source.
                newTestObjects.Append($"var testObject{i} = new ComputeExtentTestObject(){{\n" +
                                      $"SerialNumber = \"{toyVm.GetToy().SerialNumber}\",\n" +
                                      $"Rect = new WindowRect(){{Top={extV.Top}f, Right={extV.Right}f, Bottom={extV.Bottom}f, Left={extV.Left}f}},\n" +
                                      "};\n");
            }
            else
            {
                newTestObjects.Append($"var testObject{i} = new ComputeExtentTestObject(){{WasAbleToCompute = false, SerialNumber = \"{toyVm.GetToy().SerialNumber}\"}};\n\n");
            }
            newTestObjects.Append($"testCases.Add(testObject{i});\n\n");
        }

        public ICommand OnAutoscale
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // No objects are passed, unlike OnAutoscaleToSelection, which passes the
                    // current selection.
                    Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane.AutoScale(null, null);
                });
            }
        }

        public ICommand OnAutoscaleToSelection
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane.AutoScale(Facade.SelectionManager.SelectedToyViewModels, null);
                });
            }
        }

        public ICommand OnAutoscaleGASC
        {
            get { return new DelegateCommand(() => 
                {
                    var pane = Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane;
                    var currentCam = pane?.GetCameraState();
                    logger.Trace($"OnAutoscaleGASC curCam: {currentCam}");

                    // The view direction is the vector from camera position to target, normalized.
                    // For a camera at (0,0,10) looking at the origin this is (0,0,-1), so
                    // autoscaling keeps the current viewing direction and up vector and only
                    // recomputes the framing.
                    var orientation = new NUnitVector(currentCam.Target - currentCam.Position);

                    var orientatedCam = pane?.GetAutoscaledCamera(
                        orientation,
                        currentCam.UpVector,
                        null, 
                        null);

                    // Applies the new camera with an animation value of 0.25 and cubic ease-in-out
                    // rather than jumping to it.
                    pane?.SetCameraState(orientatedCam, 0.25, AnimationFunction.EaseInOutCubic);
                });
            }
        }

        public ICommand OnAutoscaleToSelectionGASC
        {
            get { return new DelegateCommand(() =>
                {
                    var pane = Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane;
                    var currentCam = pane?.GetCameraState();
                    // Same orientation rule as OnAutoscaleGASC, but the autoscale is limited to
                    // the selected view models.
                    var orientation = new NUnitVector(currentCam.Target - currentCam.Position);

                    var orientatedCam = pane?.GetAutoscaledCamera(
                                orientation,
                                currentCam.UpVector,
                                Facade.SelectionManager.SelectedToyViewModels,
                                null
                            );

                    pane?.SetCameraState(orientatedCam, 0.25, AnimationFunction.EaseInOutCubic);

                });
            }
        }

        public ICommand OnTakeOutTheTrash
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The wait cursor stays up until the using block ends, which covers the
                    // collection, the finalizers and the toast.
                    using (new WaitCursor())
                    {
                        var sw = Stopwatch.StartNew();

                        // CompactOnce makes the next blocking full collection also compact the
                        // large object heap; the runtime then resets the setting to its default.
                        System.Runtime.GCSettings.LargeObjectHeapCompactionMode =
                            System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
                        // Forced, blocking collection of every generation, so the timing below
                        // covers a complete collection.
                        System.GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true);
                        // Waiting for finalizers means the elapsed time reported also includes
                        // running any finalizers queued by the collection.
                        System.GC.WaitForPendingFinalizers();
                        var sp = new ShowToastPayload(
                            "Took out the Trash",
                            $"Garbage Collection completed in {sw.Elapsed.TotalMilliseconds} ms",
                            ToastSeverity.Notification);
                        Aggregator.GetEvent<ShowToastEvent>().Publish(sp);
                    }
                });
            }
        }

        /// <summary>
        /// Saves the current override cursor and shows the wait cursor until Dispose; because each
        /// instance restores what it saved, nested using blocks unwind back to the original cursor
        /// in order.
        /// </summary>
        public class WaitCursor : IDisposable
        {
            private Cursor _previousCursor;

            public WaitCursor()
            {
                _previousCursor = Mouse.OverrideCursor;

                Mouse.OverrideCursor = Cursors.Wait;
            }

            public void Dispose()
            {
                Mouse.OverrideCursor = _previousCursor;
            }
        }

        public ICommand OnDumpGraphicsDiagnosticFile
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // One timestamp is shared by all files of a run; the pane index in the file
                    // name keeps them apart.
                    var timestamp = DateTime.Now.ToString("yyyy_MM_dd_hh_mm_ss");

                    var exportDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "gfx-diagnostic-files");
                    Directory.CreateDirectory(exportDir);

                    // ToList materializes the panes so they can be indexed and counted; a null
                    // manager yields null and is handled by the check below.
                    var panes = Facade.GraphicsPaneMgr?.GetPanes()?.ToList();
                    // Returns without a toast when there are no panes, though the export folder
                    // has already been created.
                    if (!panes.HasElements())
                    {
                        return;
                    }

                    int successCount = 0;

                    for (var i = 0; i < panes.Count; i++)
                    {
                        var pane = panes[i];

                        var gfxDiagFP = Path.Combine(exportDir, $"gfx-diagnostic-file-{timestamp}-pane-{i}.hsf");
                        pane.DumpDiagnosticFile(gfxDiagFP);
                        // Counts a pane after DumpDiagnosticFile returns; an exception there
                        // leaves the loop and no completion toast is shown.
                        successCount++;
                    }

                    var showToastPayload = new ShowToastPayload("Save Completed", $"Saved {successCount} graphics diagnostic files", ToastSeverity.Notification);
                    Aggregator.GetEvent<ShowToastEvent>().Publish(showToastPayload);
                });
            }
        }

        public ICommand OnExportToCADFile
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    await Task.Run(async () =>
                    {
                        string exportFP = null; // show user filepickerdialog to get this guy

                        // The save dialog is built inside Task.Run but shown on the UI thread
                        // through the dispatcher, as the dialog needs an STA thread.
                        SaveFileDialog saveFile = new SaveFileDialog();
                        saveFile.AddExtension = true;
                        saveFile.OverwritePrompt = true;
                        saveFile.Title = "Export as CAD File";
                        string CADExportFilterString = ExportToCADFileCommand.GetCADExportFilterStringForFileDialog();
                        saveFile.Filter = CADExportFilterString;
                        // Reuses the filter chosen in the previous confirmed export, shared
                        // through the static _lastFilterIdx.
                        saveFile.FilterIndex = _lastFilterIdx;

                        bool? confirmed = null;
                        // Invoke blocks this worker until the dialog closes, and the closure
                        // carries the dialog result back into confirmed.
                        GarsaliaLightVmBase.Dispatcher.Invoke(() => confirmed = saveFile.ShowDialog());
                        if (confirmed == true)
                        {
                            // The filter index is remembered only when the user confirms; a
                            // cancelled dialog leaves the previous choice in place.
                            _lastFilterIdx = saveFile.FilterIndex;
                            exportFP = saveFile.FileName;
                        }

                        // Easier to always export all buildingtoys
                        var exportItems = Facade?.AllToyViewModels?.Select(t => t.GetToy()).ToList();

                        // Export runs only with a confirmed path and a non-empty list of toys;
                        // otherwise the background task ends without exporting.
                        if (exportFP != null && exportItems.IsValidAndNotNull())
                        {
                            // The current job file name without its folder, the target path, every
                            // toy and the active units profile are handed to the export command.
                            ExportToCADFileCommand exportCommand = new ExportToCADFileCommand(Facade, Path.GetFileName(Facade.FilePathForDisplay), exportFP, exportItems, Facade.Settings.UnitsProfile.UnitsProfile);

                            await exportCommand.Run();
                        }
                    });

                    // Runs once the background task has finished, whichever branch it took.
                    var showToastPayload = new ShowToastPayload("Export to CAD Completed", "Exported Job Data to CAD File", ToastSeverity.Notification);
                    Aggregator.GetEvent<ShowToastEvent>().Publish(showToastPayload);
                });
            }
        }

        /// <summary>
        /// Static, so the last chosen export filter is shared by every instance of this view model
        /// for the life of the process; it starts at -1.
        /// </summary>
        static int _lastFilterIdx = -1;

        public ICommand OnExportToCADFileAllFormats
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    await Task.Run(async () =>
                    {
                        // Writes one file per supported export extension into a fixed desktop
                        // folder, named "test" followed directly by the extension string, so each
                        // run reuses the same file names.
                        string exportDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "export-to-CAD-test");

                        var exportFormats = ExportToCADFileCommand.GetCADExportFileExtensions();

                        // Easier to always export all buildingtoys
                        var exportItems = Facade?.AllToyViewModels?.Select(t => t.GetToy()).ToList();
                        foreach (var exportFormat in exportFormats)
                        {
                            var exportFP = Path.Combine(exportDir, "test" + exportFormat);
                            ExportToCADFileCommand exportCommand = new ExportToCADFileCommand(Facade, Path.GetFileName(Facade.FilePathForDisplay), exportFP, exportItems, Facade.Settings.UnitsProfile.UnitsProfile);

                            // Formats are exported one after another; each await finishes before
                            // the next format starts, and a toast follows each one.
                            await exportCommand.Run();
                            var showToastPayload = new ShowToastPayload("Export to CAD Completed", "Exported to " + exportFormat, ToastSeverity.Notification);
                            Aggregator.GetEvent<ShowToastEvent>().Publish(showToastPayload);
                        }
                    });
                });
            }
        }

        public ICommand ClearOutRecentInstruments
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Clears the recent instrument list in the settings instance and then saves
                    // it, so the change persists to the settings store.
                    OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.RecentInstruments.Clear();
                    OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Save();
                });
            }
        }

        public ICommand ReloadLSTFile
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    var instrVM = Facade.InstManager.PrimaryHudModel;
                    // Graphics are removed before the null check; the null-conditional makes this
                    // a no-op when there is no primary instrument.
                    instrVM?.Graphics.RemoveGraphics();

                    if (instrVM == null)
                    {
                        return;
                    }

                    // This loads in the LST file. 
                    var addInHlp = instrVM.AddInHelper;
                    if (addInHlp != null)
                    {
                        // Reloads the instrument's model data through its add-in helper; when that
                        // returns null, LastKinematicModel is set to null instead of a list.
                        var model = InstrumentManager.GetLocalModelData(addInHlp);

                        instrVM.Toy.LastKinematicModel = model?.CadGroupToBase.ToList();

                        // This displays the graphics
                        Facade.RequestGraphicsUpdateForObjects(instrVM.Yield());
                    }
                });
            }
        }

        public ICommand CreateTestBuilding
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    await Task.Run(async () =>
                    {
                        CreateTestBuildingCommand createTestBuildingCommand = new CreateTestBuildingCommand(Facade);
                        await createTestBuildingCommand.Run();
                    });
                });
            }
        }

        public ICommand TestMeshColorization
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    await Task.Run(async () =>
                    {
                        TestMeshColorizationCommand testMeshColorizationCommand = new TestMeshColorizationCommand(Facade);

                        await testMeshColorizationCommand.Run();
                    });
                });
            }
        }

        public ICommand FennoVanWorkSpaceViewButtonPress
        {
            get
            {
                // Hands back the workspace view model's own command rather than building a new
                // one; the result is null when Facade is null.
                return Facade?.FennoVanWorkSpaceViewModel.FennoVanWorkSpaceButtonPressCommand;
            }
        }

        public ICommand FennoVanPushAll
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // The async lambda contains no await, so PushAll runs synchronously on the
                    // calling thread.
                    Facade?.FennoVanWorkSpaceViewModel.PushAll();
                });
            }
        }

        public ICommand FennoVanAddInstrument
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    Facade?.FennoVanWorkSpaceViewModel.AddFennoVanInstrument();
                });
            }
        }
        public ICommand SaveCADAsHSF
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    await Task.Run(async () =>
                    {
                        SaveCADAsHSFCommand command = new SaveCADAsHSFCommand(Facade);

                        await command.Run();
                    });
                });
            }
        }

        public ICommand ExportLocalCloudDataToFiles
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    int numCloudsExported = 0;
                    int numPointsExported = 0;
                    await Task.Run(async () =>
                    {
                        // Only CloudToyViewModel items in the selection are used, each mapped to
                        // its toy; other selected types are ignored.
                        var cloudVMs = Facade?.SelectionManager?.SelectedToyViewModels?.OfType<CloudToyViewModel>().Select(ctvm => ctvm.Toy).ToList();
                        if (cloudVMs.HasElements())
                        {
                            foreach (var cv in cloudVMs)
                            {
                                // Each output file begins with commented header lines: the frame's
                                // ToString, then its elements in row-major and in column-major
                                // order, each written as a double array literal ending with ", }".
                                var cloudToWorld = cv.GetCloudToWorldOrIdentity();
                                var cloudAsText = new List<string> { $"// frame.ToString() == {cloudToWorld}" };
                                {
                                    var sb = new StringBuilder();
                                    var rowMajorArray = cloudToWorld.GetAsRowMajorArray();
                                    sb.Append("// var rowMajorArray = new double[] { ");
                                    foreach (var item in rowMajorArray)
                                    {
                                        sb.Append(item).Append(", ");
                                    }
                                    sb.Append("}");
                                    cloudAsText.Add(sb.ToString());
                                    sb = new StringBuilder();
                                    var colMajorArray = cloudToWorld.GetAsColMajorArray();
                                    sb.Append("// var colMajorArray = new double[] { ");
                                    foreach (var item in colMajorArray)
                                    {
                                        sb.Append(item).Append(", ");
                                    }

                                    sb.Append("}");
                                    cloudAsText.Add(sb.ToString());
                                }
                                // Points are in the cloud's own frame, not transformed to world;
                                // each becomes one "x,y,z" line after the header.
                                var allPoints = cv.GetAllPointsInCloudFrame();
                                if (allPoints.HasElements())
                                {
                                    foreach (var p in allPoints)
                                    {
                                        cloudAsText.Add($"{p.x},{p.y},{p.z}");
                                        numPointsExported++;
                                    }
                                }

                                var exportDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Exported Local Cloud Data Files");
                                Directory.CreateDirectory(exportDir);

                                // D3 pads the counter to three digits, so the first cloud goes to
                                // local-cloud-data-000.txt and the second to 001; numbering
                                // restarts at zero on every run, so files from a previous run are
                                // overwritten.
                                var exportFP = Path.Combine(exportDir, "local-cloud-data-" + numCloudsExported.ToString("D3") + ".txt");
                                File.WriteAllLines(exportFP, cloudAsText);
                                numCloudsExported++;
                                // The counter is incremented before this toast, so after the first
                                // of three clouds it reads "Exported 1 of 3 clouds".
                                var showToastPayload = new ShowToastPayload("Export Local Cloud Data", $"Exported {numCloudsExported} of {cloudVMs.Count} clouds", ToastSeverity.Warning);
                                Aggregator.GetEvent<ShowToastEvent>().Publish(showToastPayload);
                            }
                        } 
                    });

                    // The two counters are written only inside the background task and read here
                    // after the await, so these totals cover every cloud and point written.
                    var toastPayload = new ShowToastPayload("Export Local Cloud Data", $"Exported {numPointsExported} points in {numCloudsExported} clouds", ToastSeverity.Notification);
                    Aggregator.GetEvent<ShowToastEvent>().Publish(toastPayload);
                });
            }
        }

        public ICommand PauseBuildingChangeProcessor
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    await Task.Run(async () =>
                    {
                        // The pause call and its toast both run on a worker thread through
                        // Task.Run.
                        Facade.PauseBuildingChangeProcessor();

                        var showToastPayload = new ShowToastPayload("BuildingChangeProcessor Paused", "Change Processor Paused", ToastSeverity.Notification); 
                        Aggregator.GetEvent<ShowToastEvent>().Publish(showToastPayload);
                    });
                });
            }
        }

        public ICommand ResumeBuildingChangeProcessor
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    await Task.Run(async () =>
                    {
                        Facade.ResumeBuildingChangeProcessor();

                        var showToastPayload = new ShowToastPayload("BuildingChangeProcessor Resumed", "Change Processor Resumed", ToastSeverity.Notification);
                        Aggregator.GetEvent<ShowToastEvent>().Publish(showToastPayload);
                    });
                });
            }
        }

        public ICommand UXSandbox
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // The UX developer view is resolved from the injector at execution time.
                    await GarsaliaLightVmBase
                        .Injector
                        .GetInstance<IUxDeveloperView>()
                        .Show();
                })
                ;
            }
        }

        public ICommand ShowToaster
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // Uses the top toast payload type with a two-line message built with
                    // Environment.NewLine.
                    var showToastPayload = new TopShowToastPayload("Measure optional points" + Environment.NewLine + " for \"The Toy\"");

                    // Gets the event aggregator from the IoC container at execution time rather
                    // than through the Aggregator property used by the other commands.
                    IoC.Current.Container.GetInstance<IEventAggregator>().GetEvent<ShowToastEvent>().Publish(showToastPayload);
                });
            }
        }

        public ICommand ShowSideToaster
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    var showToastPayload = new ShowToastPayload("Testing Testing", "Lorem ipsum dolor sit amet, quo bonorum splendide urbanitas id, eum at primis torquatos, no mel stet omnes deleniti. Pri cu repudiare iracundia, vix cu accusam consectetuer. Usu ad iudico dolore nostrud, at sit tota voluptatum definitionem.", ToastSeverity.Notification);
                    showToastPayload.ToastIcon = "CylinderIcon";
                    showToastPayload.ToastColor = "WarningBrush";
                    showToastPayload.ToastIconHeight = 22;
                    // The toast lasts sixty seconds, set as a TimeSpan of 0 hours, 0 minutes and
                    // 60 seconds.
                    showToastPayload.ToastDuration = new TimeSpan(0, 0, 60);
                    IoC.Current.Container.GetInstance<IEventAggregator>().GetEvent<ShowToastEvent>().Publish(showToastPayload);
                });
            }
        }

        public ICommand PopupGraphics
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                });
            }
        }
        public ICommand UpdateSelectedObjects
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    var selected = Facade?.SelectionManager?.SelectedToyViewModels;
                    // With a non-empty selection a graphics update is requested for all selected
                    // view models at an unspecified update level; an empty or null selection takes
                    // the error toast path.
                    if (selected.HasElements())
                    {
                        Facade?.GraphicsPaneMgr?.UpdateGraphicsForObjects(selected, GraphicsPaneUpdateLevels.UPDATELEVEL_NOT_SPECIFIED);

                        var showToastPayload = new ShowToastPayload("Update Requested", $"Requested graphical update for {selected.Count} selected objects", ToastSeverity.Notification);
                        Aggregator.GetEvent<ShowToastEvent>().Publish(showToastPayload);
                    }
                    else
                    {
                        var showToastPayload = new ShowToastPayload("Update Requested", "No selected objects, nothing to do.", ToastSeverity.Error); 
                        Aggregator.GetEvent<ShowToastEvent>().Publish(showToastPayload);
                    }
                });
            }
        }

        /// <summary>
        /// Backing field for the delay that AdjustBuildingChangeProcessorDelay sends to the facade;
        /// it starts at zero.
        /// </summary>
        private int _processorMillisecondsDelay = 0;
        public int ProcessorMillisecondsDelay
        {
            get
            {
                return _processorMillisecondsDelay;
            }
            set
            {
                // The change notification is raised on every set, including when the value is
                // unchanged.
                _processorMillisecondsDelay = value;
                RaisePropertyChanged("ProcessorMillisecondsDelay");
            }
        }
        public ICommand AdjustBuildingChangeProcessorDelay
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    await Task.Run(async () =>
                    {
                        // Reads the property when the command runs, so the value bound at that
                        // moment is what is applied and reported.
                        Facade.AdjustBuildingChangeProcessorDelay(ProcessorMillisecondsDelay);

                        var showToastPayload = new ShowToastPayload("BuildingChangeProcessor Delay", $"Change Processor Delay set to {ProcessorMillisecondsDelay} milliseconds.", ToastSeverity.Notification);
                        Aggregator.GetEvent<ShowToastEvent>().Publish(showToastPayload);
                    });
                });
            }
        }

        public override string Title
        {
            get
            {
                return "Developer Options";
            }
        }

        public string BuildingHierarchy
        {
            get
            {
                // Rebuilt from the live building on every read; the banner line makes each section
                // easy to find in the combined output.
                return $"BuildingHierarchy=========================\n\n" + 
                       Facade.Building.Root.GetChildrenHierarchy();
            }
        }

        public string CubbyVmHierarchy
        {
            get
            {
                return $"CubbyVmHierarchy=========================\n\n" + 
                       Facade.Root.GetChildrenHierarchyFromCubbyVm();
            }
        }

        public string UIToyLookupHierarchy
        {
            get
            {
                return $"UI ToyLookup Hierarchy==============================\n\n" + 
                       GetToysAndToyViewModelsFromLookup();
            }
        }

        public string GetAllToysAndHolders
        {
            get
            {
                // Walks every descendant of the building root and keeps unique toys. Each toy gets
                // a line with its name, a marker if any holder reports disconnected, then one "+
                // holder" line per holder, with a blank line between toys.
                var toys = Thing.GetUniqueToysFromDescendents(Facade.Building.Root.GetAllDescendents());
                var outputString = "";
                foreach (var toy in toys)
                {
                    outputString += $"{toy.Name}";
                    var holders = toy.GetWhoHoldsMe();
                    if (holders.Any(t => t.IsDisconnected()))
                    {
                        outputString += "\t******DISCONNECTED HOLDER!!******";
                    }
                    foreach (var holder in holders)
                    {
                        outputString += $"\n\t+ ";
                        // The two type tests are separate ifs, not else-if, so a holder matching
                        // both types is written twice on the same line.
                        if (holder is Toy thingToy)
                        {
                            outputString += $"{thingToy}";
                        }
                        if (holder is Cubby thingCub)
                        {
                            // A disconnected cubby is written through its own ToString, while a
                            // connected one is written through its Data.
                            if (thingCub.IsDisconnected())
                            {
                                outputString += $"{thingCub}";
                            }
                            else
                            {
                                outputString += $"{thingCub.Data}";
                            }
                        }
                    }
                    outputString += "\n\n";
                }
            return outputString;
            }
        }

        /// <summary>
        /// Uses the same output format as GetAllToysAndHolders but starts from the UI's toy view
        /// model lookup instead of walking the building, so comparing the two outputs shows toys
        /// known to one side only.
        /// </summary>
        public string GetToysAndToyViewModelsFromLookup()
        {
            var toys = Facade.AllToyViewModels.Select(tvm => tvm.GetToy()).ToList();
            var toyVMs = Facade.AllToyViewModels;
            string outputString = "";
            foreach (var toy in toys)
            {
                outputString += $"{toy.Name}";
                var holders = toy.GetWhoHoldsMe();
                if (holders.Any(t => t.IsDisconnected()))
                {
                    outputString += $"\t******DISCONNECTED HOLDER!!******";
                }
                foreach (var holder in holders)
                {
                    outputString += $"\n\t+ ";
                    if (holder is Toy thingToy)
                    {
                        outputString += $"{thingToy}";
                    }
                    if (holder is Cubby thingCub)
                    {
                        if (thingCub.IsDisconnected())
                        {
                            outputString += $"{thingCub}";
                        }
                        else
                        {
                            outputString += $"{thingCub.Data}";
                        }
                    }
                }
                outputString += "\n\n";
            }
            return outputString;
        }

        public ICommand CopyHierarchysToClipboard
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // Joins the three hierarchy texts and opens them as a temp file; the clipboard
                    // is not used by this command.
                    var allHierarchyText = $"{BuildingHierarchy}\n\n" +
                                           $"{CubbyVmHierarchy}\n\n" +
                                           $"{UIToyLookupHierarchy}";
                    WriteContentsToTempFileAndOpen("Hierarchy", allHierarchyText);
                });
            }
        }

        public ICommand SeeAllToysAndHolders
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // The null coalescing keeps the file write from receiving a null content
                    // string.
                    var allToysAndHolders = GetAllToysAndHolders ?? "";
                    WriteContentsToTempFileAndOpen("AllToysAndHolders", allToysAndHolders);
                });
            }
        }

        public ICommand OpenSettingsFolder
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    var roamingFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                    // Relative settings folder under the user's roaming application data
                    // directory.
                    string subFolder = @"Example Vendor\Inspire\Settings";

                    var fullpath = Path.Combine(roamingFolder, subFolder);
                    // Shell execute with the "open" verb lets the shell show the folder in a file
                    // browser window.
                    var startInfo = new ProcessStartInfo()
                    {
                        FileName = fullpath,
                        UseShellExecute = true,
                        Verb = "open"
                    };
                    Process.Start(startInfo);
                });
            }
        }

        public ICommand RefreshAllAndFileNew
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    var createTestBuilding = new CreateTestBuildingCommand(Facade);
                    // The steps run in order: build the test building, request a refresh for every
                    // toy view model, then run a new file with false.
                    await createTestBuilding.Do();

                    Facade.AllToyViewModels.ForEach(t => Facade.RequestRefresh(t));

                    await FacadelessRunner.RunNewFile(false);
                });
            }
        }

        public ICommand SerializeBuilding
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // The whole building is serialized into memory before the save dialog opens,
                    // so the serialization work and any serialization exception happen even if the
                    // user then cancels.
                    BinaryFormatter bf = new BinaryFormatter();
                    var ms = new MemoryStream();
                    bf.Serialize(ms, Facade.Building);
                    // MemoryStream.WriteTo writes the entire buffer whatever the current position,
                    // so the stream contents reach the file either way.
                    ms.Seek(0, SeekOrigin.Begin);
                    Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                    if (sfd.ShowDialog() == true)
                    {
                        using (var ToWrite = new FileStream(sfd.FileName, FileMode.Create, FileAccess.Write))
                        {
                            ms.WriteTo(ToWrite);
                        }

                    }
                    return;
                });
            }
        }

        public ICommand TestForCommandSlowdown
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Run is not awaited, so all NumberOfCommandsToCreate circle constructions
                    // under the building root are started one after another with no waiting in
                    // between.
                    for (int i = 0; i < NumberOfCommandsToCreate; i++)
                    {
                        var constructionCommand = new CreateConstructionCommand(Facade, new CircleBehavior(), true, Facade.Building.Root, null, true);
                        constructionCommand.Run();
                    }
                });
            }
        }

        public ICommand TargetToysNVectorsToTextForAllFeatures
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // Keeps only constructions whose input bucket holds at least one target toy;
                    // Distinct drops duplicates returned by the descendant walk.
                    var construction = Facade.Building.Root.GetSpecificDescendentToys<Construction>().Where(t => t.GetInputBucket().GetSpecificDescendentToys<TargetToy>().Any()).Distinct();
                    string s = "";
                    foreach (var con in construction)
                    {
                        s += $"{con.Name}\n";
                        // Each construction name is followed by one NVector line per target toy in
                        // its inputs, then a blank line.
                        var vectorList = con.GetInputBucket().GetSpecificDescendentToys<TargetToy>().Select(p => p.GetNVector()).ToList();
                        foreach (var v in vectorList)
                        {
                            s += $"{v}\n";
                        }

                        s += "\n";
                    }

                    // The clipboard receives the building and cubby hierarchies, while the target
                    // vectors are opened from a temp file.
                    System.Windows.Clipboard.SetText($"{BuildingHierarchy}\n\n" + $"{CubbyVmHierarchy}");
                    WriteContentsToTempFileAndOpen("Vectors", s);
                });
            }
        }

        public ICommand ShutdownAllInstancesOfInspire
        {
            get
            {
                return new DelegateCommand(async () =>
                 {
                     Process current = Process.GetCurrentProcess();
                     var procs = Process.GetProcesses();
                     foreach (Process process in procs)
                     {
                         // Kills every other process with that exact process name; the current
                         // process is matched by Id and skipped here.
                         if (process.ProcessName == "Inspire" && current.Id != process.Id)
                         {
                             process.Kill();
                         }
                     }

                     // The current process is killed only after the user answers Yes.
                     if (MessageBox.Show("Close this instance too?", "...", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                     {
                         current.Kill();
                     }
                 });
            }
        }

        public ICommand CheckForCurrentlySubscribedTokens
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // Reads the private static _tokens map of GarsaliaLightVmBase by reflection.
                    // Renaming or retyping that field makes GetField return null here and the
                    // command throws.
                    var _tokens = typeof(GarsaliaLightVmBase).GetField("_tokens", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(this) as 
                        GarsaliaThreadSafeDictionary<WeakReference<GarsaliaLightVmBase>, GarsaliaThreadSafeList<IDisposable>>;

                    var asStringList = new List<string>();
                    // Keys are weak references; entries whose view model has already been
                    // collected fail TryGetTarget and are left out.
                    foreach (var item in _tokens)
                    {
                        item.Key.TryGetTarget(out GarsaliaLightVmBase target);
                        if (target != null)
                        {
                            asStringList.Add($"{target.GetType().Name} - {item.Value.Count}");
                        }
                    }

                    // Lines have the form "TypeName - count" and are sorted alphabetically, so
                    // instances of one view model type end up next to each other.
                    asStringList.Sort();

                    var joined = string.Join("\n", asStringList);

                   WriteContentsToTempFileAndOpen("_tokens", joined);
                });
            }
        }

        public ICommand MakeCopyOfSelectedObject
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    var selectedToys = Facade.SelectionManager.SelectedToys;

                    // Only MetrologyBuildingToy items in the selection are copied; each copy is
                    // added under the building root with " (Copy)" appended to its name.
                    foreach (var vm in selectedToys.OfType<MetrologyBuildingToy>())
                    {
                        var newToy = vm.MakeCopy();

                        Facade.Building.AddToy(Facade.Building.Root, vm.Name + " (Copy)", newToy);
                    }

                    // One dirt sweep is requested after all copies are added rather than once per
                    // copy.
                    Facade.RequestDirtSweep();
                });
            }
        }

        public ICommand GetToyInfoDumpForSelected
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    var selectedToys = Facade.SelectionManager.SelectedToys;
                    var str = "";

                    // Each selected toy contributes a dump of itself followed by a dump of its
                    // view model.
                    foreach (var item in selectedToys)
                    {
                        str += GetObjectSerializedInfo(item);
                    }

                    WriteContentsToTempFileAndOpen("ToyInfo", str);
                });
            }
        }

        public ICommand FindUnusedResxStrings
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // A new view model is constructed for each run rather than resolved from the
                    // injector.
                    await new ManageResourcesFileViewModel().Show();
                });
            }
        }

        public ICommand ShowScriptingCommands
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    await new ShowScriptingCommandsViewModel().Show();
                });
            }
        }

        public ICommand SimulateCrash
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The lambda is queued on the dispatcher and throws when the dispatcher
                    // invokes it, outside the command's call stack, so the exception reaches the
                    // dispatcher's unhandled exception path instead of the command.
                    GarsaliaLightVmBase.Dispatcher.BeginInvoke(new Func<Task>(() => 
                    {
                        throw new SimulatedCrashException("just testing, nothing to see here, move along.");
                    }));
                });
            }
        }

        /// <summary>
        /// A dedicated exception type lets crash handling and logs distinguish this simulated crash
        /// from real failures.
        /// </summary>
        public class SimulatedCrashException : System.Exception
        {
            public SimulatedCrashException(string msg) : base(msg)
            {
            }
        }

        public ICommand ShowBlockUserInterationDialog
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // The task is not awaited, so the command returns at once while the counting
                    // runs on a worker thread.
                    Task.Run(() => 
                    {
                        var blocker = new StatusDialogViewModel(true, new StatusUpdater("Counting to 5 million", 
                            "If you see this, I haven't started yet",
                            0, true));

                        var running = true;

                        // On cancel the flag stops further status updates, a final message shows
                        // for one second and the dialog completes; the loop still runs to its end
                        // but skips updates.
                        blocker.ConsumerCancelResponse = () =>
                        {
                            running = false;
                            blocker.UpdateStatus("I've been canceled!", "Going away in a second....");
                            Thread.Sleep(1000);
                            blocker.Completed();
                        };

                        // Counts from 0 to 5,000,000 inclusive, which is 5,000,001 iterations,
                        // updating the status text on each one while running.
                        for (int i = 0; i < 5000001; i++)
                        {
                            if (running)
                            {
                                blocker.UpdateStatus(i.ToString());
                            }
                        }

                        // Completed is called here only when no cancel happened; on cancel the
                        // callback has already called it.
                        if (running)
                        {
                            blocker.Completed();
                        }
                    });
                });
            }
        }

        public ICommand SendPacketToInstrument
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    var ivms = Facade.AllToyViewModels.OfType<InstrumentToyViewModel>();
                    foreach (var ivm in ivms)
                    {
                        // Builds a fixed test power report with six entries: mains at 100,
                        // batteries at 88 and 12.5, a charging battery whose level is raised from
                        // 26.8 to 29.4, power over Ethernet at 100, and a battery problem at 0.
                        var upd = new InstPakPowerSourceUpdate();

                        PowerSource dummyPowerUpdate = new PowerSource(new PowerObject("testMains1", PowerType.Mains, 100));
                        dummyPowerUpdate.PowerObjects.Add(new PowerObject("testBattery1", PowerType.Battery, 88));
                        dummyPowerUpdate.PowerObjects.Add(new PowerObject("testBattery2", PowerType.Battery, 12.5));
                        var chargingBattery = new PowerObject("testChargingBattery", PowerType.Battery, 26.8);
                        chargingBattery.SetPowerLevel(29.4);
                        chargingBattery.SetChargingStateOn();
                        dummyPowerUpdate.PowerObjects.Add(chargingBattery);
                        dummyPowerUpdate.PowerObjects.Add(new PowerObject("testPOE", PowerType.PowerOverEthernet, 100));
                        dummyPowerUpdate.PowerObjects.Add(new PowerObject("testBatteryProblem", PowerType.BatteryProblem, 0));

                        upd.powerSourceInfo = dummyPowerUpdate;

                        // Instruments without a live instrument are skipped by the
                        // null-conditional chain; the others get the update queued for sending.
                        ivm.LiveInstrumentVM?.LiveInstrument?.InterfaceConnector.AddToOutgoingQueue(upd);
                    }
                });
            }
        }

        public ICommand AddAndCancelAlignment
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // Repeats the add-then-cancel alignment cycle up to 1000 times, waiting after
                    // each one for the prompt queue, a dirt sweep and the building change queue to
                    // finish.
                    for (int i = 0; i < 1000; i++)
                    {
                        var cubbyVm = Facade.Root.Children.OfType<CubbyViewModel>().FirstOrDefault(c => c.GetToy() is Node);
                        // Looks for child cubby view models whose private _disposed field reads
                        // true; finding one means a view model outlived its cubby, so the loop
                        // logs it and stops early.
                        var oldCount = cubbyVm?.Children.OfType<CubbyViewModel>().Where(c => c.FindValue("_disposed") is bool b && b).ToList();
                        if (oldCount != null && oldCount.Any())
                        {
                            logger.Fatal($"------------Failed, cubbyVm for cub: {oldCount.First()} still hanging around..");
                            break;
                        }
                        logger.Fatal($"StartNew--------------------------------------------------------------------------------------------------------------------------");
                        // First throws if no instrument view model exists, so the command needs at
                        // least one instrument in the job.
                        var instToy = Facade.AllToyViewModels.OfType<InstrumentToyViewModel>().First().Toy;
                        var instHolder = new ToyHolder<Instrument>() { Toy = instToy };
                        var addAlignStep = new AddAlignmentStep(new AlignmentHolder(() => new AlignmentBestFit() { }, instHolder));
                        // The workflow adds an alignment step and then immediately runs a step
                        // that cancels the prompt, which creates and discards the alignment each
                        // iteration.
                        var promptWorkflow = new PromptWorkflow(Facade, new List<IPromptStep>() { addAlignStep, new CancelPromptStep() }, () => "test");
                        Facade.PromptingManager.BeginPrompt(promptWorkflow);
                        await Facade.PromptingManager.WaitForPromptQueueToCatchUp();
                        await Facade.DemandDirtSweep();
                        await Facade.WaitForBuildingChangeQueueToCatchUp();
                    }

                    await Facade.DemandDirtSweep();
                    await Facade.WaitForBuildingChangeQueueToCatchUp();
                });
            }
        }

        /// <summary>
        /// Prompt step that cancels the running prompt as soon as it begins; used to end the
        /// workflow right after the preceding step.
        /// </summary>
        private class CancelPromptStep : SelectionStep
        {
            protected override IPromptStep OnMakeCopy()
            {
                return new CancelPromptStep();
            }

            protected override Task OnBegin()
            {
                // The cancel is requested before the base begin logic runs.
                Facade.PromptingManager.CancelPrompt();
                return base.OnBegin();
            }

            public CancelPromptStep() : base(() => "test")
            {
            }

            /// <summary>
            /// Getter-only auto-property with no initializer, so it returns the enum's default
            /// value.
            /// </summary>
            public override SelectionManager.SelectionModes AllowedSelectionModes { get; }
        }

        /// <summary>
        /// Builds the path as the temp folder, infoName without any extension, an underscore, a
        /// millisecond timestamp and ".txt", e.g. "Hierarchy_" followed by a 17-digit stamp.
        /// GetTempPath ends with a separator, so plain concatenation yields a valid path; the file
        /// is then opened with Process.Start.
        /// </summary>
        static void WriteContentsToTempFileAndOpen(string infoName, string content)
        {
            var path = Path.GetTempPath() + Path.GetFileNameWithoutExtension(infoName) + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".txt";
            using (var ioStream = new StreamWriter(path))
            {
                ioStream.Write(content);
            }
            Process.Start(path);
        }

        private string GetPropsAndFieldsInfo(object instance)
        {
            // Lists members by reflection and writes one "Name: value" line each; a getter that
            // throws has the exception itself written as its value, so one failing member does not
            // stop the dump.
            List<IPropFieldEx> PropsAndFields = instance.GetPropsAndFields();
            string totalkKnownPropToCostEx = "";
            foreach (var item in PropsAndFields)
            {
                object value = null;
                try
                {
                    value = item.GetValue(instance);
                }
                catch (Exception e)
                {
                    value = e;
                }

                string name = item.Name;
                totalkKnownPropToCostEx += $"{name}: {value}\n";
            }

            return totalkKnownPropToCostEx;
        }

        private string GetInfo(string name, object instance)
        {
            // Each dump is headed by the object name and a rule line and ends with three newlines,
            // keeping consecutive dumps apart.
            var infoString = $"ObjectDump for {name}\n===================================\n";
            try
            {
                infoString += GetPropsAndFieldsInfo(instance);
            }
            catch (Exception e)
            {
                // An exception while listing members is appended as text, so the dump still
                // returns a string.
                infoString += e?.ToString();
            }
            infoString += "\n\n\n";

            return infoString;
        }

        private string GetObjectSerializedInfo(Toy toy)
        {
            var toyString = GetInfo(toy.Name, toy);

            // The view model dump comes from the toy's own GetViewModel, not from the selection.
            var toyVm = toy.GetViewModel();

            var toyVmString = GetInfo(toy.Name + " (ViewModel)", toyVm);

            return toyString + toyVmString;
        }

        public ICommand SerializeCADModelInfo
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    var selectedToys = Facade.SelectionManager.SelectedToys;

                    try
                    {
                        // Proceeds only when exactly one toy is selected and it is a CADToy; any
                        // other selection returns without feedback.
                        var selectedCadToy = selectedToys.Count == 1 ? selectedToys.First() as CADToy : null;
                        if (selectedCadToy == null)
                        {
                            return;
                        }

                        BinaryFormatter bf = new BinaryFormatter();
                        var ms = new MemoryStream();
                        // Serializes the CAD model into memory before asking for a file; the empty
                        // catch below turns any failure in this command into a silent no-op.
                        bf.Serialize(ms, selectedCadToy.Model);
                        ms.Seek(0, SeekOrigin.Begin);
                        Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                        if (sfd.ShowDialog() == true)
                        {
                            using (var ToWrite = new FileStream(sfd.FileName, FileMode.Create, FileAccess.Write))
                            {
                                ms.WriteTo(ToWrite);
                                return;
                            }
                        }
                    }
                    catch
                    {
                    }
                });
            }
        }

        public ICommand GetCADComponentSelection
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // The gatherer step runs in CAD surface extraction mode and calls the callback
                    // once for every component the user picks.
                    var gatherer =
                        new ExtractComponentInfoFromCADExtract(() => CadExtractionMode.CadSurface,
                        cadComponentSelection =>
                        {
                            try
                            {
                                // Generates source text that would rebuild this selection, then
                                // rebuilds it for real through CreateCadModelInfoObject from the
                                // same owner, points, entity path and type. Since no CADToy is
                                // passed, each pick also adds a new CADToy to the building.
                                var msg = MockComponentSelection(Facade, cadComponentSelection);

                                var selCADComponent = CreateCadModelInfoObject(Facade,
                                    cadComponentSelection.ComponentInfo.SubEntity.Entity.Owner,
                                    cadComponentSelection.ComponentInfo.SelectedPointOnModel,
                                    cadComponentSelection.ComponentInfo.SelectedNormalOnModel,
                                    cadComponentSelection.ComponentInfo.SubEntity.Entity.ExtractResults.SelectionPoint,
                                    cadComponentSelection.ComponentInfo.SubEntity.Entity.EntityPath,
                                    cadComponentSelection.ComponentInfo.SubEntity.Entity.TypeOfEntity);

                                // Compares the rebuilt geometry with the original: if the original
                                // reduces to a point but the rebuilt one does not, the rebuild has
                                // not reproduced the selection and an exception is thrown.
                                var areBallRadiiWrong = !(selCADComponent.ComponentInfo.SubEntity.Entity.ExtractResults.SelectionGeometry is IPointReducible) &&
                                                        cadComponentSelection.ComponentInfo.SubEntity.Entity.ExtractResults.SelectionGeometry is IPointReducible;
                                if (areBallRadiiWrong)
                                {
                                    throw new InvalidOperationException("SelectionGeometry is of type: " + selCADComponent.ComponentInfo.SubEntity.Entity.ExtractResults.SelectionGeometry.GetType().Name);
                                }

                                // Reached only when the check passes; the file name starts with
                                // the geometry type name, so one file is produced per pick.
                                WriteContentsToTempFileAndOpen(cadComponentSelection.ComponentInfo.SubEntity.Entity.ExtractResults.SelectionGeometry.GetType().Name + "_ComponentInfo", msg);
                            }
                            catch { }
                        });

                    // A single-step workflow; because the step returns a copy of itself after each
                    // pick, the user can keep selecting components until the prompt ends.
                    Facade.PromptingManager.BeginPrompt(
                        new PromptWorkflow(Facade,
                            gatherer.Yield(),
                            () => $"Select features on CAD for component info.."));
                });
            }
        }

        /// <summary>
        /// Rebuilds a CAD component selection from raw inputs. Point and normal are set only when
        /// non-null, geometry is extracted at the selection point with slot search enabled in the
        /// building's units, and the result is wrapped in a CADModelEntity. Without a cadToy
        /// argument a new CADToy named "TestCADToy" is created and added under the building root.
        /// </summary>
        public static CadComponentSelection CreateCadModelInfoObject(IFacade facade,
            CADModel cadModel,
            NVector selectedPointOnModel,
            NUnitVector selectedNormalOnModel,
            NVector extractedSelectionPoint,
            string entityPath,
            CADModelEntity.EntityType entityType,
            CADToy cadToy = null)
        {
            var selectedCadModelInfo = new SelectedObCADModelInfo();
            if (selectedPointOnModel != null)
            {
                selectedCadModelInfo.SelectedPointOnModel = selectedPointOnModel;
            }
            if (selectedNormalOnModel != null)
            {
                selectedCadModelInfo.SelectedNormalOnModel = selectedNormalOnModel;
            }

            var subEntityWrapper = new CADModelEntityWrapper();
            var extractResults =
                cadModel.ExtractGeometryFromCAD(
                    facade.Building.Converter.BuildingUnits,
                    extractedSelectionPoint,
                    entityPath,
                    enableSlotSearch: true);
            var subEntity = new CADModelEntity(
                cadModel,
                entityPath,
                entityType,
                extractResults);

            subEntityWrapper.Entity = subEntity;

            selectedCadModelInfo.SubEntity = subEntityWrapper;

            if (cadToy == null)
            {
                cadToy = new CADToy(cadModel);
                facade.Building.AddCADModel(facade.Building.Root, "TestCADToy", cadToy);
            }

            return new CadComponentSelection(cadToy, null, selectedCadModelInfo);
        }

        private static string MockComponentSelection(IFacade facade, CadComponentSelection cadComponent)
        {
            // Builds C# source that recreates the selection: declarations for normal, point,
            // extracted point, entity path and entity type, then a return of
            // CreateCadModelInfoObject; the snippet expects variables named facade and cadModel to
            // exist where it is pasted.
            string mockingTemplate = "// Mocking Component of Type:" + cadComponent.ComponentInfo.SubEntity.Entity.ExtractResults.SelectionGeometry.GetType().Name + "\n";

            if (cadComponent.ComponentInfo.SelectedNormalOnModel != null)
            {
                var snom = cadComponent.ComponentInfo.SelectedNormalOnModel;
                mockingTemplate += $"var selectedNormalOnModel = new NUnitVector({snom.X},{snom.Y},{snom.Z});\n";
            }
            else
            {
                // A missing normal or point is written as a default constructor call, so the
                // generated code always declares both variables.
                mockingTemplate += $"var selectedNormalOnModel = new NUnitVector();\n";
            }

            if (cadComponent.ComponentInfo.SelectedPointOnModel != null)
            {
                var snom = cadComponent.ComponentInfo.SelectedPointOnModel;
                mockingTemplate += $"var selectedPointOnModel = new NVector({snom.X},{snom.Y},{snom.Z});\n";
            }
            else
            {
                mockingTemplate += $"var selectedPointOnModel = new NVector();\n";
            }

            var x = cadComponent.ComponentInfo.SubEntity.Entity.ExtractResults;
            mockingTemplate += $"var extractedSelectionPoint = new NVector({x.SelectionPoint.X},{x.SelectionPoint.Y},{x.SelectionPoint.Z});\n";
            mockingTemplate += "var entityPath = \"" + x.EntityPath + "\";\n";
            mockingTemplate += $"var entityType = CADModelEntity.EntityType.{cadComponent.ComponentInfo.SubEntity.Entity.TypeOfEntity};";

            mockingTemplate += "return DeveloperEntityViewModel.CreateCadModelInfoObject(facade, cadModel, selectedPointOnModel, selectedNormalOnModel, extractedSelectionPoint, entityPath, entityType);";
            return mockingTemplate;
        }

        /// <summary>
        /// Selection step that forwards each picked CAD component to a callback and then yields a
        /// copy of itself, so the workflow stays on this step for further picks.
        /// </summary>
        private class ExtractComponentInfoFromCADExtract : ExtractFeaturesFromCadStep
        {
            private readonly Action<CadComponentSelection> _componentSelected;

            public ExtractComponentInfoFromCADExtract(Func<CadExtractionMode> extractionMode, Action<CadComponentSelection> componentSelected)
                : base(extractionMode, null)
            {
                _componentSelected = componentSelected;
            }

            protected override IPromptStep OnMakeCopy()
            {
                // The copy keeps the base class's extraction mode and the same callback, so
                // repeated picks behave the same.
                return new ExtractComponentInfoFromCADExtract(_extractMode, _componentSelected);
            }

            protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
            {
                // Cast throws if any selected object is not a CadComponentSelection.
                var array = selectedObjects.Cast<CadComponentSelection>().ToList();

                foreach (var item in array)
                {
                    _componentSelected(item);
                }

                return this.MakeCopy().YieldList();
            }
        }

        public ICommand ViewCloudTransform
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // For each raw scan pass of the chosen cloud, every scan line adds one frame
                    // toy at the scanner pose and one vector at the line's middle point. The
                    // vectors of a pass are grouped into a single vector group toy, which is
                    // styled once its view model exists.
                    var gatherer = new ViewCloudTransformStep(cloudBundleVm =>
                    {
                        foreach (var vm in cloudBundleVm.Toy.GetRawScanPasses())
                        {
                            var cloudInst = cloudBundleVm?.Toy.SoleInputInstrument.InstTrans;
                            var rawScan = vm?.GetCloudDataObjectUnsafe();
                            var points = rawScan?.GetAsNScannedPointCloud();
                            var centers = new VectorGroupToy();
                            foreach (var line in points?.Lines)
                            {
                                // The middle index is Count / 2 using integer division: seven
                                // points give index 3 and six points also give index 3.
                                int middle = line.points.Count / 2;
                                // The point's transform takes its translation from the middle
                                // point and its rotation from the scanner frame, then is combined
                                // with the cloud's instrument transform.
                                var point = new NTransform(new NVector(line.points[middle]));
                                point.SetRotation(line.scannerFrame.GetRotation());
                                point.Multiply(cloudInst, point);

                                // Same construction as the point, but translated to the scanner
                                // frame's origin, giving the scanner pose for that line.
                                var scan = new NTransform(line.scannerFrame.GetTranslation());
                                scan.SetRotation(line.scannerFrame.GetRotation());
                                scan.Multiply(cloudInst, scan);
                                var frameToy = new FrameToy();
                                frameToy.SetFrame(scan);
                                Facade.Building.AddToy(Facade.Building.Root, "Raw Scan Transform Frame", frameToy);

                                var vectorItem = new VectorGroupItem();
                                vectorItem.IsDeltaPositive = true;
                                vectorItem.Origin = new NVector(point.GetTranslation());
                                // The vector starts at the transformed point and runs along that
                                // transform's Z axis, with positive delta direction.
                                var zAxis = new NFreeVector((NFreeVector)point.GetZAxis());
                                vectorItem.Delta = zAxis.ToFreeVector();
                                centers.Vectors.Add(vectorItem);
                            }
                            Facade.Building.AddToy(Facade.Building.Root, "Scan Transform Vectors", centers);
                            // Styling waits for the toy to be wrapped in a view model; the
                            // callback then sets spike graphics with magnification 2 and line
                            // thickness 2 and requests a graphics update.
                            Facade.OnToyWrapped(centers,
                                vectorVm =>
                                {
                                    var vectorGroupVm = (VectorGroupToyViewModel)vectorVm;
                                    var settings = new VectorGroupSettings()
                                    {
                                        Magnification = 2.0,
                                        GraphicType = VectorGraphicType.Spike,
                                        LineThickness = 2
                                    };
                                    vectorGroupVm.VectorGroupSettings = settings;
                                    Facade.RequestGraphicsUpdateForObjects(vectorGroupVm.Yield());
                                });
                            // One dirt sweep per scan pass, after that pass's frames and vectors
                            // have been added.
                            Facade.RequestDirtSweep();
                        }
                    }, () => "Select clouds");

                    Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, gatherer.Yield(), () =>
                        $"Select cloud to view transform"));
                });
            }
        }
        /// <summary>
        /// Cloud selection step that passes each chosen cloud bundle view model to the callback and
        /// returns a copy of itself, so more clouds can be picked in the same workflow.
        /// </summary>
        private class ViewCloudTransformStep : SelectCloudStepBase
        {
            private readonly Action<CloudBundleViewModel> _cloudsForTransform;

            public ViewCloudTransformStep(Action<CloudBundleViewModel> cloudsForTransform, Func<string> promptText)
                : base(promptText)
            {
                _cloudsForTransform = cloudsForTransform;
            }

            protected override IPromptStep OnMakeCopy()
            {
                return new ViewCloudTransformStep(_cloudsForTransform, _promptText);
            }

            protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
            {
                // Cast throws if a selected object is not a CloudBundleViewModel.
                var array = selectedObjects.Cast<CloudBundleViewModel>().ToList();

                foreach (var item in array)
                {
                    _cloudsForTransform(item);
                }

                return this.MakeCopy().YieldList();
            }
        }
    }
}
