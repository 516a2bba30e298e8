using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using Strings = UI.Localization.Strings;
using static System.Threading.Tasks.Task;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// A command for adding a CAD file to the currently open project
    /// </summary>
    public class AddCadFileCommand : CommandWithCubbyResultsBase
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(AddCadFileCommand));
        private GARSALIA.CAD.CADModelUnits? _postDoUnitlessSelection = null;
        private bool _abort = false;

        /// <summary>
        /// Flag indicating that after this command executes, the CAD abject should be autoscaled to
        /// fit into view.
        /// </summary>
        public bool AutoscaleAfterAdd { get; set; }

        /// <summary>
        /// An updater-object simply designated for import of a CAD file.
        /// </summary>
        public readonly CadImportListener CadListener;

        /// <summary>
        /// Description of the command
        /// </summary>
        public override string Description { get => Strings.CAD_Import; set { } }

        /// <summary>
        /// Path of the CAD file you want to import
        /// </summary>
        public string CadFilePath { get; set; }

        /// <summary>
        /// Parent Toy for the new CADToy
        /// </summary>
        public Toy ParentToy { get; set; }

        /// <summary>
        /// Zero delay shows the progress indicator at once.
        /// </summary>
        public override int? ProgressIndicatorDelay { get; } = 0; 

        /// <summary>
        /// Initializes a new instance of the <see cref="AddCadFileCommand"/> class for a parent toy
        /// </summary>
        /// <param name="facade">The current InterfaceFacade instance</param>
        /// <param name="filePath">The filepath to act on</param>
        /// <param name="autoscaleAfterAdd">Whether to autoscale the added CAD object into view afterwards</param>
        /// <param name="parentToy">The parent toy to add the resulting CadToy to</param>
        public AddCadFileCommand(IFacade facade, string filePath, bool autoscaleAfterAdd, Toy parentToy = null)
            :base(facade)
        {
            CadFilePath = filePath;
            AutoscaleAfterAdd = autoscaleAfterAdd;
            CadListener = new CadImportListener();
            ParentToy = parentToy;
        }

        /// <summary>
        /// Gets the class from the ProgressUpdater field if the command has
        /// a progress updater
        /// </summary>
        public override IUpdateProgress ProgressUpdater
        {
            get { return CadListener; }
        }

        /// <summary>
        /// Returns whether or not the command is cancelable
        /// </summary>
        public override bool IsCancelable => true;

        /// <summary>
        /// The resulting CAD toy of this ToyCommand
        /// </summary>
        public CADToy NewCadToy { get; private set; }

        /// <summary>
        /// An async action to prompt for CAD units, if needed
        /// </summary>
        public Func<Task<UnitlessPromptResult>> UnitlessPrompter { get; set; }

        #region CommandBase class implementation

        /// <summary>
        /// Imports a CAD file and creates new GARSALIA Toys based on the imported data.
        /// </summary>
        public override async Task Do()
        {
            // A missing file ends the command quietly, with no error and nothing added to undo.
            if (!File.Exists(CadFilePath))
            {
                return;
            }

            using (new TimeObserver("AddCadFileCommand"))
            {
                CadListener.CancelToken = CancelToken.Token;
                CADModel cadModel = ImportCad(out bool wasUnknown);
                // A null model with an abort or a stopped listener counts as a cancellation; a
                // null model without either counts as a failure.
                if (cadModel == null || _abort)
                {
                    if (_abort || !CadListener.KeepRunning)
                    {
                        logger.Trace($"operation cancelled, _abort={_abort}, CadListener.KeepRunning={CadListener.KeepRunning}");

                        //something wants to stop. Throw the right exception type and get out
                        throw new OperationCanceledException();
                    }

                    logger.Trace("null model returned from import");
                    throw new CommandFailureException(Strings.Cancelled_importing_CAD_);
                }

                CADToy newCadToy = null;
                // Building change processing stays paused while the CAD, points and GD&T are
                // added, and resumes in the finally block.
                Facade.PauseBuildingChangeProcessor();

                try
                {
                    // A model with no breps or poly-breps makes no CAD toy, but point extraction
                    // below can still run on it.
                    if (cadModel.GetNumBrepsAndPolyBreps() > 0)
                    {
                        var allAddedCubby = AddNewCadModel(cadModel);
                        newCadToy = allAddedCubby?.GetToy() as CADToy;
                        if (newCadToy == null)
                        {
                            logger.Trace("invalid toy");
                            throw new CommandFailureException(Strings.Could_not_import_cad_);
                        }

                        // Add the cubby that contains the CAD toy, just like any other thing in a CommandWithCubbyResultsBase
                        AddToUndo(allAddedCubby);
                    }

                    List<Construction> autoGeneratedConstructions = new List<Construction>();
                    if (newCadToy != null)
                    {
                        // Prep the CADModel for analysis and mark the CADToy as valid if it is ready.
                        ProviderStubHub.CADAnalysis.PrepareCADModelsForAnalysis(newCadToy.Model.Yield(), CancelToken);
                        // The toy is valid only if analysis prep reached Ready; a cancelled or
                        // failed prep leaves it invalid but still added.
                        newCadToy.Valid = newCadToy.Model.PrepForAnalysisState == CADModel.AnalysisPrepState.Success;

                        // Enable the PMI Display view for this CAD model in case it has GD&T data
                        var cadToyViewModel = Facade.ViewModelForToy(newCadToy);
                        if (cadToyViewModel != null)
                            Facade.RequestRefresh(cadToyViewModel);

                        if (GDTSettings.Instance.EnableGDTExtract)
                        {
                            // GD&T needs the CAD toy as a parent, so it runs only when a toy was
                            // made; point extraction does not.
                            ExtractGdt(newCadToy, ref autoGeneratedConstructions, wasUnknown, cadModel.Units);
                        }
                    }

                    if(ApplicationSettings.Instance.EnablePointExtract)
                    {
                        ExtractPoints(cadModel, ref autoGeneratedConstructions);
                    }

                    // Finish by running Behavior.SetDefaultTolerances() update all of the newly extracted features
                    foreach (var f in autoGeneratedConstructions)
                    {
                        // Cancellation is checked once per feature, so a long list can stop
                        // partway.
                        if (CancelToken?.IsCancellationRequested ?? false)
                        {
                            throw new OperationCanceledException();
                        }

                        f.Behavior.SetDefaultTolerances(
                                ApplicationSettings.Instance.CriteriaToleranceLength,
                                ApplicationSettings.Instance.CriteriaToleranceAngle,
                                ApplicationSettings.Instance.FeatureFitTolerance,
                                ApplicationSettings.Instance.CloudFeatureExtractionTolerance);

                        // Finally, ensure this construction is in the meas tree
                        var nestedCommand = new AddPlayMeasurementTargetCommand(Facade, f);
                        await DoNestedCommand(nestedCommand);
                    }

                    // Add the file to the recent files list
                    var recentFileToAdd = new UI.Settings.FileInfo(CadFilePath)
                    {
                        FileType = FileTypes.CadImport
                    };
                    await RecentFilesSettings.Instance.AddToListOfRecentImportFiles(recentFileToAdd);
                }
                catch (OperationCanceledException e)
                {
                    // Resumes before Undo so the undo's changes are processed, rolls back
                    // everything added so far, then rethrows. The finally block resumes again.
                    Facade.ResumeBuildingChangeProcessor();
                    await Undo();
                    // Plain throw with the variable resets the stack trace of the cancellation.
                    throw e;
                }
                finally
                {
                    // The prompter is dropped after the first run, so a redo falls back to the
                    // earlier choice or the preferred units in GetUnits.
                    UnitlessPrompter = null;
                    RequestDirtSweep();
                    Facade.ResumeBuildingChangeProcessor();
                }
            }
        }
        
        #region Do-related methods

        /// <summary>
        /// Imports a CAD model, given an onscreen PopUp against CAD Import failure.
        /// If the units are unknown, that method - not this import - is the one to
        /// interact with the user, so that it can present the correct messaging.
        /// </summary>
        /// <returns>The CAD Model returned from ProviderStubHub. Hopefully, it has no problem.</returns>
        private CADModel ImportCad(out bool wasUnknown)
        {
            var cadImporter = GarsaliaLightVmBase.Injector.GetInstance<ICADImporter>();

            // Listens for the facade closing during import so the importer can be stopped;
            // disposed once the import returns.
            var cadOpEvent = GarsaliaLightVmBase.Notifier.RegisterAppEvent(AppProjectEvent.FacadeWillDie, OnFacadeWillDieEvent);
            var cadModel = cadImporter.ImportCADFile(CadFilePath,
                    ApplicationSettings.Instance.EnableSewing,
                    ApplicationSettings.Instance.SewingTolerance,
                    Building.Converter.BuildingUnits, 
                    ApplicationSettings.Instance.EnableImportConstructionAndReferences,
                    CadListener,
                    GetUnits,
                    out wasUnknown);

            // If the file had unknown units, and the user didn't get to see the prompt because the
            // prompt could not be performed in the background, we should show a warning that the
            // importer used the default value
            var usedAppSettings = UnitlessPrompter is null && !_postDoUnitlessSelection.HasValue;
            if (usedAppSettings && wasUnknown)
            {
                var msg = new ShowToastPayload(
                    Strings.ImportedUnitlessCadFile,
                    string.Format(
                        Strings.UnitlessCadImportToastMessage, 
                        CADSettings.GetStringForCADModelUnit(CADSettings.Instance.PreferredImportCADModelUnits).ToLower(), 
                        CadFilePath),
                    ToastSeverity.Warning);

                GarsaliaLightVmBase.Aggregator.GetEvent<ShowToastEvent>().Publish(msg);
            }

            // Not reached if ImportCADFile throws, which leaves the subscription registered.
            cadOpEvent?.Dispose();

            if (cadModel is null)
                StatusUpdater.Update(Strings.CAD_file_import_FAILED);

            return cadModel;
        }

        /// <summary>
        /// Add the imported CAD to the currently open project
        /// </summary>
        /// <param name="model">The given CAD mode to add</param>
        /// <returns>CAD Toy containing the imported CAD Model data</returns>
        private Cubby AddNewCadModel(CADModel model)
        {
            logger.Trace("adding CAD model");
            if (model == null) return null;

            SignalAnalytics("CADImport");
            logger.Trace("signalled analytics, CADImport");

            var ext = Path.GetExtension(model.FileName);
            if (!string.IsNullOrWhiteSpace(ext))
            {
                SignalAnalytics("CADImport/" + ext);
                logger.Trace($"signalled analytics, CADImport/{ext}");
            }

            StatusUpdater.Update(Strings.Preparing_CAD_file_for_Analysis);
            logger.Trace("status: beginning analysis");
            
            // Make the new CAD toy if necessary, or just swap in 
            // the new CAD model otherwise.
            if (NewCadToy == null)
            {
                NewCadToy = new CADToy(model)
                {
                    Name = Path.GetFileName(model.FileName)
                };
                logger.Trace("created new cad toy");
            }
            else
            {
                NewCadToy.Model = model;
                logger.Trace("reused existing cad toy");
            }

            // Register for autoscale if necessary
            if (AutoscaleAfterAdd && NewCadToy != null)
            {
                // Runs once the view model exists, and sets a one-time autoscale flag on it.
                Facade?.OnToyWrapped(NewCadToy, vm => ((CadToyViewModel)vm).OneShotAutoscale = true);
                logger.Trace("registered for autoscale after CAD is added");
            }

            // Add the toy to a building - if there's no parent toy supplied, add directly to the root.
            var allAddedCubby = Building.AddCADModel(ParentToy == null ? (Thing)Building.Root : ParentToy.GetFirstHolderOfMe(), NewCadToy.Name, NewCadToy);
            logger.Trace("added CAD to building");

            logger.Trace("status: ready");

            return allAddedCubby;
        }

        /// <summary>
        /// Invoke the UnitlessPrompter to ask the user a series of questions 
        /// about the CAD model they are trying to import
        /// </summary>
        /// <returns>The result of the user input</returns>
        private UnitlessPromptResult GetUnits()
        {
            // Without a prompter, or once the user has chosen, reuse the earlier choice or the preferred units
            if (UnitlessPrompter == null || _postDoUnitlessSelection.HasValue)
            {
                // A choice made earlier in this command is reused, so the user is asked at most
                // once per command.
                return new UnitlessPromptResult() { Units = _postDoUnitlessSelection ?? CADSettings.Instance.PreferredImportCADModelUnits };
            }

            // Blocks on the async prompt with .Result; if the prompt needs the thread that called
            // here, this can deadlock.
            var args = UnitlessPrompter.Invoke().Result;

            if (!args.Canceled)
                _postDoUnitlessSelection = args.Units;

            // A cancel from the user sets _abort, which Do then treats as an
            // OperationCanceledException.
            _abort = args.Canceled;

            return args;
        }

        /// <summary>
        /// Extracts the points of the CAD model and adds them to the building
        /// </summary>
        /// <param name="cadModel">cadModel to extract points from</param>
        private void ExtractPoints(CADModel cadModel, ref List<Construction> addedFeatures)
        {
            List<CADPoint> cadPoints = cadModel.ExtractPointsFromCAD(Building.Converter.BuildingUnits);
            if (cadPoints.HasElements())
            {
                var allAddedCubby = Building.AddPointsFromCAD(string.Format(Strings.Points_for__0_, Path.GetFileName(cadModel.FileName)), cadPoints, CancelToken);

                // Added to undo before the cancel check, so a cancel rolls these points back as
                // well.
                AddToUndo(allAddedCubby);
                addedFeatures.AddRange(allAddedCubby.GetToy().GetSpecificDescendentToys<Construction>());

                if (CancelToken?.IsCancellationRequested ?? false)
                {
                    throw new OperationCanceledException();
                }
            }
        }

        /// <summary>
        /// extracts GDT data from the cad model and attaches it as a descendent to that model
        /// </summary>
        /// <param name="cadToy">the given cad toy extract GD&T for</param>
        /// <param name="addedFeatures">a list of features for the CAD model w/GD&T</param>
        private void ExtractGdt(CADToy cadToy, ref List<Construction> addedFeatures, bool wasUnknownUnits, CADModelUnits units)
        {
            List<GDTBase> gdt = null;

            try
            {
                // An extraction error is reported in a toast and not rethrown; gdt stays null and
                // the import goes on without GD&T.
                gdt = cadToy.Model.ExtractGDTFromCAD(Building.Converter.BuildingUnits);
            }
            catch (Exception e)
            {
                logger.Error($"exception during GD&T extract, {e.GetType().Name}, {e.Message}", e);

                var toast = new ShowToastPayload(Strings.GD_T_Extract_Failed, Strings.GD_T_Extract_Failed_Message, ToastSeverity.Warning)
                {
                    ToastDuration = TimeSpan.Zero
                };

                GarsaliaLightVmBase.Aggregator.GetEvent<ShowToastEvent>().Publish(toast);
            }

            if (gdt.HasElements())
            {
                var allAddedCubby = Building.AddGDT(string.Format(Strings.GD_T_for__0_, Path.GetFileName(cadToy.Model.FileName)), gdt, cadToy, CancelToken);
                AddToUndo(allAddedCubby);

                var features = allAddedCubby.GetToy().GetSpecificDescendentToys<Construction>();
                addedFeatures.AddRange(features);

                if (CancelToken?.IsCancellationRequested ?? false)
                {
                    throw new OperationCanceledException();
                }

                // Maps CAD units to display length units. A CAD unit missing from this list yields
                // the default unit type, which is compared as is.
                var unitEquator = new List<(UnitOfLength.UnitType, CADModelUnits)>
                {
                    (UnitOfLength.UnitType.Millimeter, CADModelUnits.Millimeter),
                    (UnitOfLength.UnitType.Centimeter, CADModelUnits.Centimeter),
                    (UnitOfLength.UnitType.Meter, CADModelUnits.Meter),
                    (UnitOfLength.UnitType.Inch, CADModelUnits.Inch),
                    (UnitOfLength.UnitType.Kilometer, CADModelUnits.Kilometer),
                    (UnitOfLength.UnitType.Mile, CADModelUnits.Mile),
                    (UnitOfLength.UnitType.Foot, CADModelUnits.Foot)
                };

                // Warns when the file's units were unknown or differ from the profile's length
                // units. Example: a Millimeter model shown in Inch triggers the toast.
                var shouldToast = wasUnknownUnits ||
                    unitEquator.FirstOrDefault(c => c.Item2 == units).Item1 != Facade.Settings.UnitsProfile.LengthUnits;

                if (shouldToast)
                {
                    var toastResult = new ShowToastPayload(
                        Strings.GD_T_Annotation_Text,
                        Strings.PMIWillDisplayInOriginalUnits,
                        ToastSeverity.Warning)
                    {
                        ToastDuration = TimeSpan.Zero
                    };

                    GarsaliaLightVmBase.Aggregator.GetEvent<ShowToastEvent>().Publish(toastResult);
                }
            }
        }

        /// <summary>
        /// If facade is being destroyed and this command is still executing, kill the executing tasks and wait
        /// until it's all shut down safely.
        /// </summary>
        /// <param name="param">The facade that is about to be destroyed</param>
        /// <returns>an awaitable Task</returns>
        public async Task OnFacadeWillDieEvent(object param)
        {
            // Other facades closing are ignored.
            if (param != Facade)
            {
                return;
            }

            // This "abort" flag exists to stop any threads from trying to keep going after the CAD importer
            // has been destroyed. Don't put any logic to actually undo this command here.
            _abort = true;
            CadListener.KeepRunning = false;
            // Blocks until the importer signals completion, so the facade is not torn down while
            // the import is still running.
            CadListener.CompletedEvent.WaitOne();
        }

        #endregion
        #endregion
    }
}
