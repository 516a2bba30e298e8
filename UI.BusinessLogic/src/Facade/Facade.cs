/*
 * Connects a MetrologyBuilding to its view models. Live lookups map each Cubby and Toy to its view
 * model, and the backplane's outgoing change queue and a refresh queue, each drained by a
 * processor, carry building changes into those view models. A Facade is made in one of two ways:
 * by the public constructor, which wraps the root at once unless told not to, or by binary
 * deserialization followed by ReattachBuilding, which matches saved view models to building
 * objects by serial number, runs the schema upgrades in PostDeserialize and then calls Initialize.
 * Callers that need a view model which may not exist yet can register actions that fire when it is
 * created or promoted from the fossilized lookup, or can block in the WaitFor methods. Pause and
 * wait helpers keep the queues, the notifier and graphics updates still while work runs, and
 * OnDispose tears everything down in a fixed order.
 */
using GARSALIA.Backplane;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using GARSALIA.Instruments.Interface;
using GARSALIA.Logging;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.InstrumentInterfaces;
using UI.Interfaces.Managers;
using UI.Interfaces.Prompting;
using UI.Interfaces.Reports;
using UI.Interfaces.Settings;
using UI.Interfaces.Settings.Instruments;
using UI.Interfaces.UI;
using UI.Settings;
using UI.Settings.Base;
using Cubby = GARSALIA.Data.Framework.Cubby;

namespace UI.BusinessLogic.Facade
{
    /// <summary>
    /// Serialized through ISerializable. GetObjectData writes the keys Root, CubbyLookup,
    /// ToyLookup, Schema, MainGraphicSettings, ProjectSettings and SavedCameraViews, and the
    /// private constructor reads them back by the same names. A key renamed on one side must be
    /// renamed on the other.
    /// </summary>
    [Serializable]
    public class Facade : GarsaliaLightVmBase, IFacade, ISerializable
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("Facade");

        /// <summary>
        /// Count of unsaved changes. DocumentIsDirty is true for any value except zero, including
        /// negative values.
        /// </summary>
        private int _documentChangeCount = 0;
        /// <summary>
        /// Version that GetObjectData writes into every saved stream. PostDeserialize runs each
        /// upgrade block whose threshold is above the loaded version, so an added block guarded by
        /// _schema &lt; 23 needs this raised to 23, or it would also run on every file saved
        /// afterwards.
        /// </summary>
        private const int FacadeSchema = 22;
        /// <summary>
        /// Version read from a loaded stream. It stays zero for a Facade built by the public
        /// constructor, and ReattachBuilding raises it to FacadeSchema once the upgrades have run.
        /// </summary>
        private int _schema;

        private GARSALIA.Backplane.Backplane _backplane;

        /// <summary>
        /// These hold view models keyed by the serial numbers they were saved under, from the
        /// deserialization constructor until ReattachBuilding. ReattachBuilding turns them into
        /// _cubbyLookup and _toyLookup entries, then clears them and sets them to null.
        /// </summary>
        private Dictionary<Guid, CubbyViewModel> _cubbySerializationLookup;
        private Dictionary<Guid, IToyViewModel> _toySerializationLookup;

        /// <summary>
        /// Live maps from building objects to their view models. OnCubbyViewModelCreated and
        /// OnToyViewModelCreated fill them, the delete handlers empty them, and every view model
        /// query here reads them.
        /// </summary>
        private readonly GarsaliaThreadSafeDictionary<Cubby, ICubbyViewModel> _cubbyLookup = new GarsaliaThreadSafeDictionary<Cubby, ICubbyViewModel>();
        private readonly GarsaliaThreadSafeDictionary<Toy, IToyViewModel> _toyLookup = new GarsaliaThreadSafeDictionary<Toy, IToyViewModel>();
        /// <summary>
        /// View models that are known but not yet restored, keyed by building object. On first
        /// request, ViewModelForCubby or ViewModelForToy moves an entry into a live lookup and
        /// restores it there.
        /// </summary>
        private readonly GarsaliaThreadSafeDictionary<Thing, IExposeToy> _fossilizedLookup = new GarsaliaThreadSafeDictionary<Thing, IExposeToy>();

        private BuildingChangeHandler _buildingChangeHandler;
        private ISelectionManager _selectionManager;
        private IPromptingManager _prompting;
        private IMeasurementManager _measurementManager;
        private IInstrumentManager _instManager;
        private SurrogateCommandRunner _commandRunner;
        private IUserActions _userActions;
        private RefreshQueueProcessor _refreshProcessor;
        private ICadHelper _cadHelper;
        private ICubbyViewModel _root;
        private PlayToysManager _playToysManager;

        private readonly ProjectSettings _projectSettings;
        private ThingsChangedNotifier _thingsChangedNotifier;
        /// <summary>
        /// Actions waiting for a toy or cubby to get a view model. A set is removed and run when
        /// its view model is created or promoted from the fossilized lookup. Because the sets are
        /// HashSets, the same delegate instance registered twice is stored and run only once.
        /// </summary>
        private readonly GarsaliaThreadSafeDictionary<Toy, HashSet<Action<IToyViewModel>>> _toyViewModelActions = new GarsaliaThreadSafeDictionary<Toy, HashSet<Action<IToyViewModel>>>();
        private readonly GarsaliaThreadSafeDictionary<Cubby, HashSet<Action<ICubbyViewModel>>> _cubbyViewModelActions = new GarsaliaThreadSafeDictionary<Cubby, HashSet<Action<ICubbyViewModel>>>();
        private IEventAggregator _eventAggregator;

        private IFennoVanWorkSpaceViewModel _BFWorkSpaceVM;
        private Models.FennoVanWorkSpace _BFWorkSpace;

        private WorkingFrameManager _workingFrameManager;
        /// <summary>
        /// Registration tokens; OnDispose disposes each one to end its registration. Only the
        /// prompting token is set in unit tests, so the other four stay null there.
        /// </summary>
        private IDisposable _promptingActiveStateChangedToken;
        private IDisposable _unitsChangedToken;
        private IDisposable _workingFrameChangedToken;
        private IDisposable _appOptionsChangedToken;
        private IDisposable _cultureChangedToken;
        private ICriteriaPanelViewModel _criteriaPanelViewModel;
        private Data.Data.IMainGraphicsViewModel _mainGraphicsViewModel;
        private IPropertyMap _propertyPanelViewModel;
        private ITreeViewModel _treeViewModel;
        private IPlayListViewModel _playListViewModel;
        private ColorBarManager _colorBarManager;
        private IGraphicsPaneMgr _graphicsPaneMgr;
        private IGraphicSettings _mainGraphicSettings;
        private ObservableCollection<ISavedCameraView> _savedCameraViews;

        private FacadeContentInfo _facadeContentInfo;
        private string _filePath;
        /// <summary>
        /// Set by ObtainFileLock when the lock cannot be taken. FilePathForDisplay then wraps the
        /// path in the read-only format.
        /// </summary>
        private bool _fileIsReadOnly = false;

        private BuildingChangeProcessor _buildingProcessor;
        /// <summary>
        /// Open write handle that keeps other processes from writing the file while it is held;
        /// null when no lock is held.
        /// </summary>
        private FileStream _lockStream;
        private ICommandLogger _commandLogger;

        /// <summary>
        /// Restores only what GetObjectData wrote. The building, backplane and managers are created
        /// later by ReattachBuilding, so the object is not usable until that has run. A missing
        /// Root throws SerializationException, while missing ProjectSettings or MainGraphicSettings
        /// are replaced by defaults.
        /// </summary>
        private Facade(SerializationInfo info, StreamingContext context)
        {
            State = new FacadeRunTimeState();

            if (!(info.GetValue("Root", out CubbyViewModel root)))
            {
                throw new SerializationException("Unable to deserialize root in Facade");
            }
            Root = root;
            _toyViewModelActions = new GarsaliaThreadSafeDictionary<Toy, HashSet<Action<IToyViewModel>>>();
            _cubbyViewModelActions = new GarsaliaThreadSafeDictionary<Cubby, HashSet<Action<ICubbyViewModel>>>();

            info.GetValue("CubbyLookup", out _cubbySerializationLookup);
            info.GetValue("ToyLookup", out _toySerializationLookup);
            info.GetValue("Schema", out _schema);
            // ProjectSettings read from the stream are handed this Facade through Restore; a
            // stream without them gets a fresh ProjectSettings.
            if (!info.GetValue("ProjectSettings", out _projectSettings))
            {
                _projectSettings = new ProjectSettings(this);
            }
            else
            {
                _projectSettings.Restore(this);
            }

            if (!info.GetValue("MainGraphicSettings", out _mainGraphicSettings))
            {
                _mainGraphicSettings = new GraphicSettings(DisplayMode.Artistic, Projection.Ortho);
            }
            // GetObjectData never writes LastCameraState. When a stream does carry it, it replaces
            // the camera state inside the restored graphic settings.
            if (info.GetValue("LastCameraState", out CameraState lastCamState))
            {
                _mainGraphicSettings.CameraState = lastCamState;
            }

            // This can leave _savedCameraViews null; the SavedCameraViews getter then creates an
            // empty collection on first read.
            info.GetValue("SavedCameraViews", out _savedCameraViews);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Both lookups are written keyed by serial number, so that ReattachBuilding can find
            // the building objects again by those numbers. ToDictionary throws ArgumentException
            // if two view models report the same serial number. A cubby view model that is not a
            // CubbyViewModel is stored as null by the as cast.
            info.AddValue("Root", Root);
            info.AddValue("CubbyLookup", _cubbyLookup.Values.ToDictionary(c => c.Cubby.SerialNumber, c => c as CubbyViewModel));
            info.AddValue("ToyLookup", _toyLookup.Values.ToDictionary(c => c.GetToy().SerialNumber, c => c));
            info.AddValue("Schema", FacadeSchema);

            //take the current camera state from the pane
            var camState = MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane.GetCameraState();
            // This assignment changes the live MainGraphicSettings object, not only what goes into
            // the stream. MainGraphicsViewModel and its pane must be set, or the previous line
            // throws NullReferenceException.
            MainGraphicSettings.CameraState = camState;

            info.AddValue("MainGraphicSettings", MainGraphicSettings);
            info.AddValue("ProjectSettings", _projectSettings);
            info.AddValue("SavedCameraViews", _savedCameraViews);
        }

        /// <summary>
        /// Completes a Facade around a building; a null building is replaced by an empty
        /// MetrologyBuilding. The order of steps matters. The backplane and change handler come
        /// first, then the managers that take this Facade, then MainGraphicSettings.Restore once
        /// Building exists, then matching of saved view models, then the two processors, the
        /// PostDeserialize upgrades and Initialize. Last, CubbyViewModel.Factory runs over every
        /// cubby in the building.
        /// </summary>
        public async Task ReattachBuilding(MetrologyBuilding building)
        {
            Building = building ?? new MetrologyBuilding();

            _backplane = new GARSALIA.Backplane.Backplane(Building);
            _buildingChangeHandler = new BuildingChangeHandler(_backplane, this);

            // An existing _BFWorkSpace is kept, but its view model is rebuilt around it on every
            // call.
            if (_BFWorkSpace == null)
            {
                _BFWorkSpace = new Models.FennoVanWorkSpace(this);
            }
            _BFWorkSpaceVM = new ViewModels.FennoVanWorkSpaceViewModel(_BFWorkSpace);

            _eventAggregator = new EventAggregator();

            _selectionManager = new Managers.SelectionManager(this);
            _prompting = new Prompting.PromptingManager();
            _measurementManager = new Managers.MeasurementManager(this);

            _workingFrameManager = new Managers.WorkingFrameManager(this);

            // Unit tests get DummyInstrumentManager; the public constructor makes the same switch.
            if (Globals.InUnitTest)
            {
                _instManager = new Managers.DummyInstrumentManager(this);
            }
            else
            {
                _instManager = new Managers.InstrumentManager(this);
            }

            ProjectionPlaneSelector = new Managers.ProjectionPlaneManager(this);

            _userActions = new UserActions(this);
            ClipboardBucket = new ClipboardBucket(this);

            // This was created up when the Facade was constructed (maybe through serialization)
            // The settings object used Building.Converter which didn't exist at that time
            // So we should now apply those settings to the new building
            MainGraphicSettings.Restore(this);

            _cadHelper = new Helpers.CadHelper(this);
            _graphicsPaneMgr = new GraphicsPaneMgr();

            PlayToysManager = new Managers.PlayToysManager(this, Building.GetPlayListOrAdd());

            // Runs only when both serial-number lookups were read from a stream, that is, after
            // deserialization.
            if (_toySerializationLookup != null && _cubbySerializationLookup != null)
            {
                Dictionary<Guid, Toy> toySerialDict = null;
                Dictionary<Guid, Cubby> cubbySerialDict = null;

                using (new TimeObserver("Generate serial #'s"))
                {
                    // Maps every toy and every cubby in the building by serial number, so that
                    // saved entries can be matched with one dictionary lookup each.
                    toySerialDict = Building.GenerateSerialNumberDictionaryForAllToys();
                    cubbySerialDict = Building.GenerateSerialNumberDictionaryForAllCubbies();
                }

                var toyDict = new Dictionary<Toy, IToyViewModel>();
                // Saved entries whose serial number is no longer in the building are dropped
                // without a message. For example, three saved toy view models where one serial is
                // absent from toySerialDict leave two entries in toyDict and _toyLookup.
                foreach (var pair in _toySerializationLookup)
                {
                    if (toySerialDict.TryGetValue(pair.Key, out Toy toyWithSerial))
                    {
                        toyDict.Add(toyWithSerial, pair.Value);
                    }
                }

                _toyLookup.AddRange(toyDict);
                _toySerializationLookup.Clear();

                var cubDict = new Dictionary<Cubby, ICubbyViewModel>();
                foreach (var pair in _cubbySerializationLookup)
                {
                    // UI-thread change events on each matched cubby view model's children are
                    // switched off here. RestoreViewModels switches them back on when it finishes.
                    if (cubbySerialDict.TryGetValue(pair.Key, out Cubby cubbyWithSerial))
                    {
                        (pair.Value.Children as SafeObservableCollection<IDataTreeNode>).ShutOffCollectionChangedEventsOnUiThread = true;
                        cubDict.Add(cubbyWithSerial, pair.Value);
                    }
                }

                _cubbyLookup.AddRange(cubDict);
                _cubbySerializationLookup.Clear();

                // RestoreViewModels removes any cubby entry whose toy is a RootToy and never
                // restores it. The root view model is therefore restored against Building.Root and
                // registered here first.
                Root.Restore(Building.Root, this);
                OnCubbyViewModelCreated(Root);


                RestoreViewModels(toyDict, cubDict);

                // Setting these to null stops the matching block above from running a second time
                // for this Facade.
                _toySerializationLookup = null;
                _cubbySerializationLookup = null;
            }

            // The processors are started before PostDeserialize, whose upgrades queue refreshes
            // and run commands.
            _refreshProcessor = new RefreshQueueProcessor(_buildingChangeHandler.RefreshQueue);
            _buildingProcessor = new BuildingChangeProcessor(_buildingChangeHandler, _backplane.BuildingChangeQueueOut);

            await PostDeserialize();

            // After the upgrades, the in-memory state is treated as current. GetObjectData writes
            // the FacadeSchema constant whatever this field holds.
            _schema = FacadeSchema;

            Initialize();
            WrapUnWrappedViewModels();
        }

        /// <summary>
        /// Restores matched view models in two phases for each kind: contexts first, then state.
        /// When rootParent is set (Merge passes the merge folder's toy), only cubbies whose Parent
        /// is that Thing get Restore; with null, every cubby does. The root cubby's entry is
        /// removed from cubbyDict itself, which changes the caller's dictionary.
        /// </summary>
        private void RestoreViewModels(IDictionary<Toy, IToyViewModel> toyDict, IDictionary<Cubby, ICubbyViewModel> cubbyDict, Thing rootParent = null)
        {
            using (new TimeObserver("Retore() all toy vms"))
            {
                // These loops run on thread-pool threads, so RestoreContext and Restore are called
                // concurrently on different view models. The second loop starts only after the
                // first has finished, so every toy view model has its context before any Restore
                // call.
                Parallel.ForEach(toyDict,
                                 (pair) =>
                                 {
                                     if (pair.Key is RootToy) return;
                                     pair.Value.RestoreContext(pair.Key, this);
                                 });

                Parallel.ForEach(toyDict,
                                 (pair) =>
                                 {
                                     if (pair.Key is RootToy) return;
                                     pair.Value.Restore();
                                 });
            }

            using (var timer = new TimeObserver("Retore() all cubby vms"))
            {
                // FirstOrDefault on a dictionary yields a default pair with a null Key when no
                // RootToy entry exists, which the check below handles. Only the first matching
                // entry is removed.
                var rootPair = cubbyDict.FirstOrDefault(p => p.Key.GetToy() is RootToy);
                if (rootPair.Key != null)
                {
                    cubbyDict.Remove(rootPair.Key);
                }

                // As with the toys, every cubby context is set before any cubby Restore runs.
                foreach (var pair in cubbyDict)
                {
                    pair.Value.RestoreContext(pair.Key, this);
                }

                // Cubbies outside the rootParent filter get a context but no Restore call.
                foreach (var pair in cubbyDict.Where(p => rootParent == null || p.Key.Parent == rootParent))
                {
                    pair.Value.Restore(pair.Key, this);
                }

                // Re-enables UI-thread change events on every remaining cubby view model whose
                // children are a SafeObservableCollection, then on the removed root entry.
                foreach (var chOb in from pair in cubbyDict
                                     let children = pair.Value.Children as SafeObservableCollection<IDataTreeNode>
                                     where children != null
                                     select children)
                {
                    chOb.ShutOffCollectionChangedEventsOnUiThread = false;
                }

                if (rootPair.Value != null)
                {
                    (rootPair.Value.Children as SafeObservableCollection<IDataTreeNode>).ShutOffCollectionChangedEventsOnUiThread = false;
                }
            }
        }

        /// <summary>
        /// Upgrades a loaded model step by step. A block runs when the saved version is below its
        /// threshold, and the blocks run in ascending order, so a file at version 17 runs the
        /// blocks for 18 through 22 and a file at 22 runs none. Several blocks swap view models
        /// while looping over AllToyViewModelsOfType, which returns a list snapshot, so the swaps
        /// do not disturb the loop. The method ends by queueing a refresh of every non-root toy
        /// view model.
        /// </summary>
        private async Task PostDeserialize()
        {
            //Fixup up state from previous datafile versions...
            if (_schema < 2)
            {
                // Below version 2: measurement-order toys become play lists, the play list's cubby
                // is wrapped in a view model at its own index, and each network alignment without
                // a nominal points bucket gets one.
                Building.ConvertMeasurementOrderToysToPlayLists();

                var playList = Building.GetPlayListOrAdd();
                var playlistCubby = playList.GetFirstHolderOfMe();
                CubbyViewModel.Factory(playlistCubby, playList, this, playlistCubby.IndexInParent());

                AllToyViewModelsOfType<NetworkAlignmentViewModel>().ForEach(vm =>
                                                                            {
                                                                                var network = (AlignmentNetwork)vm.Toy;
                                                                                if (network.GetNominalPointsBucket() == null)
                                                                                {
                                                                                    network.GetNominalPointsBucketOrAdd();
                                                                                }
                                                                            });

            }

            // Below version 3, each generic report options view model is replaced by a type chosen
            // from the item it reports. An option missing from the old model is first added as
            // false, so the new model always receives a value.
            if (_schema < 3)
            {
                foreach (var reportOptionsVm in this.AllToyViewModelsOfType<ViewModels.Toys.ReportOptions.ReportItemOptionsToyViewModel>())
                {
                    ViewModels.Toys.ReportOptions.ReportItemOptionsToyViewModel newVm = null;
                    var ofc = reportOptionsVm.ParentReportItem.GetItemToReport();
                    // Comparisons carry over both WrapText and ShowAlignedGeometry; the alignment
                    // cases below carry only WrapText.
                    if (ofc is ComparisonToy)
                    {
                        newVm = new ViewModels.Toys.ReportOptions.ComparsionReportItemOptionsViewModel(reportOptionsVm.Toy, this);
                        reportOptionsVm.AddReportOptionIfNotExisting(ReportItemOption.WrapText, false);
                        newVm.SetReportOption(ReportItemOption.WrapText, reportOptionsVm.GetReportOption(ReportItemOption.WrapText));
                        reportOptionsVm.AddReportOptionIfNotExisting(ReportItemOption.ShowAlignedGeometry, false);
                        newVm.SetReportOption(ReportItemOption.ShowAlignedGeometry, reportOptionsVm.GetReportOption(ReportItemOption.ShowAlignedGeometry));
                    }
                    else if (ofc is Alignment alignment)
                    {
                        // An alignment behaviour other than the three cases leaves newVm null, and
                        // the loop moves on with the old view model untouched.
                        var behavior = alignment.Behavior;
                        switch (behavior)
                        {
                            case AlignmentNetworkBehavior _:
                                newVm = new ViewModels.Toys.ReportOptions.NetworkAlignmentReportItemOptionsViewModel(reportOptionsVm.Toy, this);
                                break;
                            case AlignmentBestFit _:
                                newVm = new ViewModels.Toys.ReportOptions.PointsToPointsAlignmentReportItemOptionsViewModel(reportOptionsVm.Toy, this);
                                break;
                            case AlignmentQuickAlign _:
                                newVm = new ViewModels.Toys.ReportOptions.QuickAlignmentReportItemOptionsViewModel(reportOptionsVm.Toy, this);
                                break;
                        }
                        if (newVm == null)
                        {
                            continue;
                        }
                        reportOptionsVm.AddReportOptionIfNotExisting(ReportItemOption.WrapText, false);
                        newVm.SetReportOption(ReportItemOption.WrapText, reportOptionsVm.GetReportOption(ReportItemOption.WrapText));
                    }

                    // Only comparison and alignment items reach the swap; every other reported
                    // item keeps its old view model.
                    if (newVm != null)
                    {
                        SwapToyViewModels(reportOptionsVm, newVm);
                    }
                }

                //set footnotes on
                foreach (var drawingVm in this.AllToyViewModelsOfType<DrawingToyViewModel>())
                {
                    drawingVm.VisibilityState = VisibilityState.Visible;
                }

            }

            // Below version 5, every drawing's page size and item bounds are scaled by 0.96, as
            // are both anchors of callout items. For example, a page width of 1000 becomes 960,
            // and an item at Left 250 moves to 240.
            if (_schema < 5)
            {
                //if it is an old file we need to make sure that some items have been scaled to account for page margins
                foreach (var drawingVm in this.AllToyViewModelsOfType<DrawingToyViewModel>())
                {
                    drawingVm.PageWidth *= 0.96;
                    drawingVm.PageHeight *= 0.96;
                    foreach (var item in drawingVm.DrawingItems)
                    {
                        item.Top *= 0.96;
                        item.Left *= 0.96;
                        item.Width *= 0.96;
                        item.Height *= 0.96;

                        if (item is DrawingCalloutToyViewModel drawingCalloutVm)
                        {
                            //It's an anchor point in relative coordinates
                            drawingCalloutVm.CalloutAnchor = new NVector2D(drawingCalloutVm.CalloutAnchor.x * 0.96,
                                                                           drawingCalloutVm.CalloutAnchor.y * 0.96);
                            drawingCalloutVm.GraphicsAnchor = new NVector2D(drawingCalloutVm.GraphicsAnchor.x * 0.96,
                                                                            drawingCalloutVm.GraphicsAnchor.y * 0.96);
                        }
                    }
                }
            }

            // Below version 8, drawing callouts whose callout view model shows a
            // CalloutRegionalValueToy get a DrawingRegionalCalloutToyViewModel. Set copies the old
            // view model's state into it before the swap.
            if (_schema < 8)
            {
                foreach (var drawingCalloutVm in this.AllToyViewModelsOfType<DrawingCalloutToyViewModel>())
                {
                    if (drawingCalloutVm.CalloutVm?.Toy is CalloutRegionalValueToy)
                    {
                        var newVm = new DrawingRegionalCalloutToyViewModel((DrawingCallout)drawingCalloutVm.Toy, this);
                        newVm.Set(drawingCalloutVm);
                        SwapToyViewModels(drawingCalloutVm, newVm);
                    }
                }
            }

            // Below version 9, regional value callouts that have a CrossSectionCutToy anywhere on
            // a path to the root become CrossSectionRegionalCalloutToyViewModel. Each is restored
            // and swapped in, and its old graphics are removed from the panes. ToList fixes the
            // set before any swap.
            if (_schema < 9)
            {
                foreach (var c in this.AllToyViewModelsOfType<CalloutRegionalValueToyViewModel>().Where(c => c.Toy.GetFirstTypeInPathsToRoot<CrossSectionCutToy>() != null).ToList())
                {
                    var newC = new ViewModels.Toys.CrossSectionRegionalCalloutToyViewModel(c);
                    newC.RestoreContext(c.RegionalToy, this);
                    newC.Restore();
                    SwapToyViewModels(c, newC);
                    _graphicsPaneMgr?.RemoveGraphicsForObjects(c.Yield().Cast<object>());
                }
            }

            // Below version 10, cubbies holding a DrawingToy directly under a report section are
            // removed from the report's view model children and from _cubbyLookup. The building's
            // own cubbies are left in place.
            if (_schema < 10)
            {
                foreach (var report in Building.Root.GetSpecificDescendentToys<ReportSectionToy>())
                {
                    var vm = ViewModelForCubby(report.GetFirstHolderOfMe());
                    foreach (var cubbyOfPages in report.Children.OfType<Cubby>().Where(cub => cub.GetToy() is DrawingToy))
                    {
                        vm.Children.Remove(ViewModelForCubby(cubbyOfPages));
                        _cubbyLookup.Remove(cubbyOfPages);
                    }
                }
            }

            // Below version 12, callout cubby view models not yet of type CalloutCubbyViewModel
            // are rebuilt as one. The new model copies the old one, takes its toy view model and
            // expansion state, and replaces it in _cubbyLookup.
            if (_schema < 12)
            {
                foreach (var calloutCubVm in AllCubbyViewModels.Where(cvm => cvm.ToyViewModel is CalloutToyViewModelBase && !(cvm is CalloutCubbyViewModel)))
                {
                    var newCal = new CalloutCubbyViewModel((CubbyViewModel)calloutCubVm);
                    newCal.ToyViewModel = calloutCubVm.ToyViewModel;
                    newCal.SetViewExpanded(((CalloutToyViewModelBase)calloutCubVm.ToyViewModel)._actualExpansionState);
                    _cubbyLookup[newCal.Cubby] = newCal;
                    //replace the childVm in the parent
                    var realCubby = calloutCubVm.Cubby;
                    var realParent = realCubby.Parent;
                    // The parent toy may be held by several cubbies. The loop takes the first
                    // holder whose data contains this cubby and whose view model lists the old
                    // callout view model, puts the new model at the same index, and stops. Holders
                    // failing either check are skipped.
                    foreach (var pcubby in realParent.GetToy().WhoHoldsMe)
                    {
                        var cubbyIndex = pcubby.Data.Children.IndexOf(realCubby);
                        if (cubbyIndex == -1) continue;
                        var parentVm = ViewModelForCubby(pcubby);
                        var vmIndex = parentVm.Children.IndexOf(calloutCubVm);
                        if (vmIndex == -1) continue;
                        parentVm.Children[vmIndex] = newCal;
                        break;
                    }
                }
            }


            // Below version 13, report items for cross-section cuts are rebuilt. Each item's cubby
            // and its index in the report are recorded, all those cubbies are deleted in one
            // tracked deletion, and then one AddReportItemCommand per item re-adds the cut at its
            // recorded index. crossSectionItems is a lazy query, enumerated once by Any and again
            // by the loop.
            if (_schema < 13)
            {
                var crossSectionItems = AllToyViewModels.OfType<ViewModels.Toys.ReportItemToyViewModel>().Where(
                    tvm => tvm.Toy.GetItemToReport() is CrossSectionCutToy);
                if (crossSectionItems.Any())
                {
                    var cubbiesToRemove = new List<Cubby>();
                    var commands = new List<AddReportItemCommand>();
                    foreach (var reportItem in crossSectionItems)
                    {
                        var cub = reportItem.Toy.GetFirstHolderOfMe();
                        var report = cub.GetFirstTypeInPathsToRoot<ReportSectionToy>();
                        // Items with no ReportSectionToy on a path to the root are neither deleted
                        // nor re-added.
                        if (report != null)
                        {
                            cubbiesToRemove.Add(cub);
                            var cmd = new AddReportItemCommand(this, reportItem.Toy.GetFirstTypeInPathsToRoot<ReportSectionToy>(), reportItem.Toy.GetItemToReport().Yield(), report.Children.IndexOf(cub));
                            commands.Add(cmd);
                        }
                    }
                    var tracker = Building.PrepareToDelete(new DeletionTrackerSettings(), cubbiesToRemove);
                    Building.PerformDeletion(tracker);
                    // Each command is awaited in turn, so all have finished before
                    // PostDeserialize continues.
                    foreach (var cmd in commands)
                    {
                        await cmd.Do();
                    }
                }
            }

            // Below version 15, report options for image items become page-break options, with
            // WrapText carried over.
            if (_schema < 15)
            {
                foreach (var reportOptionsVm in this.AllToyViewModelsOfType<ViewModels.Toys.ReportOptions.ReportItemOptionsToyViewModel>())
                {
                    if (reportOptionsVm.ParentReportItem.GetItemToReport() is ImageToy)
                    {
                        var newVm = new ViewModels.Toys.ReportOptions.ReportItemOptionsPageBreakToyViewModel(reportOptionsVm.Toy, this);
                        newVm.SetReportOption(ReportItemOption.WrapText, reportOptionsVm.GetReportOption(ReportItemOption.WrapText));
                        SwapToyViewModels(reportOptionsVm, newVm);
                    }
                }
            }

            // Below version 17, page-break options whose reported item has a DrawingToyViewModel
            // of type ColorBar become editable page-break options. The property pattern also
            // rejects a null drawing view model.
            if (_schema < 17)
            {
                foreach (var reportOptionsVm in AllToyViewModelsOfType<ViewModels.Toys.ReportOptions.ReportItemOptionsPageBreakToyViewModel>().Select(vm => new {
                                                    vm,
                                                    drawingVm =
                                                        BuildingExtensionMethods.GetViewModel<DrawingToyViewModel>(
                                                            vm.ParentReportItem.GetItemToReport(), this)
                                                }).Where(a => a.drawingVm is { DrawingType: DrawingType.ColorBar }).Select(a => a.vm))
                {

                    var newVm = new ViewModels.Toys.ReportOptions.EditableReportItemOptionsPageBreakToyViewModel(reportOptionsVm.Toy, this);
                    newVm.SetReportOption(ReportItemOption.WrapText, reportOptionsVm.GetReportOption(ReportItemOption.WrapText));
                    SwapToyViewModels(reportOptionsVm, newVm);

                }
            }

            // Below version 18, camera views kept inside the graphic settings move into
            // SavedCameraViews, and the old list is emptied so they are not copied again.
            if (_schema < 18)
            {
                if (MainGraphicSettings.LegacyCameraViews_ObsoleteDoNotUse != null)
                {
                    SavedCameraViews.AddRange(MainGraphicSettings.LegacyCameraViews_ObsoleteDoNotUse);
                    MainGraphicSettings.LegacyCameraViews_ObsoleteDoNotUse.Clear();
                }
            }

            // Below version 19, text-box annotations in drawings get their custom fields updated
            // from the project's current custom fields. Nothing happens when there are no such
            // annotations or no custom fields, and the rich text helper is fetched only when
            // annotations exist.
            if (_schema < 19)
            {
                var annotationVms = AllToyViewModelsOfType<DrawingAnnotationToyViewModel>()
                    .Where(da => da.AnnotationVm is ITextBoxAnnotationVm).Select(vm => vm.AnnotationVm).ToList();

                if (annotationVms.Any())
                {
                    var rtbHelper = Injector.GetInstance<IGarsaliaRichTextBoxHelper>();
                    var customFields = rtbHelper.GetAllCustomFields(this);

                    if (customFields.Any())
                    {
                        foreach (var ants in annotationVms.OfType<ITextBoxAnnotationVm>())
                        {
                            rtbHelper.UpdateAllCustomFieldsInLegacyFile(ants, customFields);
                        }
                    }
                }
            }

            if (_schema < 20)
            {

                //Make the colorbar simply reference the displayed item, rather than the comparison goemetry
                foreach (var colorBarToy in AllToyViewModelsOfType<ViewModels.Toys.Drawings.DrawingColorBarToyViewModel>())
                {
                    // The cast throws InvalidCastException if a colour bar view model's toy is not
                    // a DrawingColorBar. Bars whose current item already has a colourized view
                    // model are skipped. For the rest, the item becomes the colourized output from
                    // the item's tolerance settings, and nothing changes when that output is
                    // missing.
                    var colorBarCalloutToy = (DrawingColorBar)colorBarToy.Toy;
                    var currentToyInItems = colorBarCalloutToy.GetItemsToy();
                    var otherVm = ViewModelForToy(currentToyInItems);
                    if (otherVm is IColorizedToyVm)
                    {
                        continue;
                    }

                    var colorBarContainerVm = otherVm as IProvideColorizationSettingsViewModel;
                    var newVm = colorBarContainerVm?.ToleranceSettingsBindable.ColorizedOutputToyVm;
                    if (newVm != null)
                    {
                        colorBarCalloutToy.SetItemsToy((MetrologyBuildingToy)((IExposeToy)newVm).GetToy());
                    }
                }
            }

            // Below version 21, geometry constructions recognised as surface comparison points are
            // taken off the colour bar overlays and get a SurfaceComparisonPointViewModel in place
            // of their old view model.
            if (_schema < 21)
            {
                foreach (var toy in Building.Root.GetSpecificDescendentToys<GeometryConstruction>())
                {
                    if (SurfaceComparisonPointViewModel.IsSurfaceComparisonPoint(toy))
                    {
                        var oldToyVm = ViewModelForToy(toy);
                        ColorBarManager.RemoveToysToColorBarOverlays(toy.YieldList<Toy>());
                        var newToyVm = new SurfaceComparisonPointViewModel(toy, this);
                        SwapToyViewModels(oldToyVm, newToyVm);
                    }
                }
            }

            // Below version 22, criteria sets without tolerances are skipped. Otherwise, each
            // tolerance whose tag does not allow a low tolerance, and which is not already
            // ToleranceDoubleHighOnly, is wrapped in one; already-wrapped tolerances are left as
            // they are.
            if (_schema < 22)
            {
                foreach (var criteriaToy in Building.Root.GetSpecificDescendentToys<ITolerancedCriteriaSet>())
                {
                    var toleranceSet = criteriaToy.CriteriaTolerances;
                    if (toleranceSet == null)
                    {
                        continue;
                    }

                    foreach (var toleranceItem in toleranceSet.Tolerances)
                    {
                        if (!Criteria.AllowLowTolerance(toleranceItem.Tag) && !(toleranceItem.Tolerance is ToleranceDoubleHighOnly))
                        {
                            toleranceItem.Tolerance = new ToleranceDoubleHighOnly(toleranceItem.Tolerance);
                        }
                    }
                }
            }

            // Queues one refresh for all non-root toy view models, so the upgraded state reaches
            // the views.
            RequestRefresh(AllToyViewModels);
        }

        /// <summary>
        /// Puts newVm in place of oldVm in _toyLookup and on every cubby view model that holds the
        /// same toy. If the toy has no _toyLookup entry, nothing changes. oldVm is neither disposed
        /// nor unregistered here; the lookups simply stop pointing at it. Cubby view models that
        /// are not CubbyViewModel make the cast throw.
        /// </summary>
        private void SwapToyViewModels(IToyViewModel oldVm, IToyViewModel newVm)
        {
            var toy = oldVm.GetToy();

            if (_toyLookup.ContainsKey(toy))
            {
                _toyLookup[toy] = newVm;

                toy.GetCubbiesWhoHoldMe().ForEach(cub =>
                {
                    if (_cubbyLookup.ContainsKey(cub))
                    {
                        ((CubbyViewModel)_cubbyLookup[cub]).ToyViewModel = newVm;
                    }
                });
            }
        }

        /// <summary>
        /// Calls CubbyViewModel.Factory for every cubby below the building root, passing the
        /// cubby's toy and its index in its parent.
        /// </summary>
        private void WrapUnWrappedViewModels()
        {
            foreach (var cubby in Building.Root.GetAllDescendents(false, false).OfType<Cubby>())
            {
                CubbyViewModel.Factory(cubby, cubby.GetToy(), this, cubby.IndexInParent());
            }
        }

        /// <summary>
        /// Moves another Facade's building and view models into this one under a new folder cubby;
        /// the cast throws if facadeToMerge is not a Facade. The building change processor is
        /// paused while the lookups are merged and the view models restored, then resumed and
        /// waited on. Keys already present here keep their existing view model. Afterwards a
        /// FacadeMergedNotification with the merged view models is published, a dirt sweep is
        /// requested, and graphics for the merged objects are updated.
        /// </summary>
        public async Task<Cubby> Merge(IFacade facadeToMerge, string nameForMergeFolder, Toy parentToy)
        {
            var facade = (Facade)facadeToMerge;

            PauseBuildingChangeProcessor();

            //First, move the backplane data to the root of our new building.
            var mergeCubby = Building.MergeAnotherMetrologyBuilding(parentToy.GetFirstHolderOfMe(), nameForMergeFolder, facade.Building);

            foreach (var pair in facade._toyLookup)
            {
                if (!_toyLookup.ContainsKey(pair.Key))
                {
                    _toyLookup.Add(pair.Key, pair.Value);
                }
            }

            foreach (var pair in facade._cubbyLookup)
            {
                if (!_cubbyLookup.ContainsKey(pair.Key))
                {
                    (pair.Value.Children as SafeObservableCollection<IDataTreeNode>).ShutOffCollectionChangedEventsOnUiThread = true;
                    _cubbyLookup.Add(pair.Key, pair.Value);
                }
            }

            RestoreViewModels(facade._toyLookup, facade._cubbyLookup, mergeCubby.GetToy());
            ResumeBuildingChangeProcessor();
            await WaitForBuildingChangeQueueToCatchUp();

            // With auto extraction on, every measured geometry construction that has no nominal is
            // reported to the building as changed, passing true for both flags.
            if (Building.SettingsBucket.AutoExtractNominalGeometryForMeasuredFeatures)
            {
                AllToyViewModelsOfType<GeometryConstructionToyViewModel>().Select(tvm => tvm.GetToy()).Cast<GeometryConstruction>()
                    .Where(gc => gc.GetNominal() == null).ForEach(gc =>
                {
                    Building.OnThingChanged(gc, true, true);
                });
            }

            var mergedVmSet = BuildingExtensionMethods.GetViewModel(mergeCubby, null).GetWrappedDescendantToyViewModels().ToHashSet();
            var msg = new FacadeMergedNotification(mergedVmSet);
            Aggregator.GetEvent<ThingsChangedEvent>().Publish(new ThingsChangedPayload(msg.Yield()));

            RequestDirtSweep();
            GraphicsPaneMgr.UpdateGraphicsForObjects(mergedVmSet, 999);

            return mergeCubby;
        }

        /// <summary>
        /// Builds a Facade for a live building; a null building is replaced by an empty
        /// MetrologyBuilding. The static LoadFilePath is consumed here. With setRootNow false, Root
        /// and both processors stay null until SetRootCubby runs. Initialize is not called by this
        /// constructor.
        /// </summary>
        public Facade(MetrologyBuilding building, bool setRootNow = true)
        {
            State = new FacadeRunTimeState();

            Building = building ?? new MetrologyBuilding();

            _backplane = new GARSALIA.Backplane.Backplane(Building);

            _buildingChangeHandler = new BuildingChangeHandler(_backplane, this);

            // Need to create work space VM's beforehand to handle control loaded properly.
            this._projectSettings = new ProjectSettings(this);
            _BFWorkSpace = new Models.FennoVanWorkSpace(this);
            _BFWorkSpaceVM = new ViewModels.FennoVanWorkSpaceViewModel(_BFWorkSpace);
            _eventAggregator = new EventAggregator();

            _measurementManager = new Managers.MeasurementManager(this);
            ClipboardBucket = new ClipboardBucket(this);

            ProjectionPlaneSelector = new Managers.ProjectionPlaneManager(this);
            _selectionManager = new Managers.SelectionManager(this);
            _prompting = new Prompting.PromptingManager();
            PlayToysManager = new Managers.PlayToysManager(this, Building.GetPlayListOrAdd());
            _cadHelper = new Helpers.CadHelper(this);
            _graphicsPaneMgr = new GraphicsPaneMgr();
            _userActions = new UserActions(this);
            _workingFrameManager = new Managers.WorkingFrameManager(this);
            if (Globals.InUnitTest)
            {
                _instManager = new Managers.DummyInstrumentManager(this);
            }
            else
            {
                _instManager = new Managers.InstrumentManager(this);
            }

            //get the file path fromt the holdOver
            FilePath = LoadFilePath;

            // Cleared so that the next Facade does not pick up the same path. A null LoadFilePath
            // leaves FilePath null, because the setter ignores null.
            LoadFilePath = null;

            // Copies the default GDT evaluation method into this building's settings.
            ApplyDefaultProjectSettings();

            if (setRootNow)
            {
                SetRootCubby();
            }
        }

        /// <summary>
        /// Second stage of setup, also run at the end of ReattachBuilding. It creates the command
        /// runner, fetches the command logger and hooks events. In unit tests only the prompting
        /// registration is made; the units, working frame, application option and culture hooks are
        /// made only outside them. Before this runs, CommandRunner is null and AddRunner throws
        /// NullReferenceException.
        /// </summary>
        public void Initialize()
        {
            _commandRunner = new SurrogateCommandRunner(this);
            // The null-conditional leaves CommandLogger null when there is no Injector, so readers
            // of CommandLogger must allow for null.
            _commandLogger = Injector?.GetInstance<ICommandLogger>();

            _promptingActiveStateChangedToken = PromptingManager.EventManager.Register(PromptingEvents.ActiveStateChanged, () =>
            {
                RaisePropertyChanged(nameof(AllowUndoRedo));
            });

            if (!Globals.InUnitTest)
            {
                _unitsChangedToken = Settings.UnitsProfile.EventManager.Register(UnitsEvents.UnitsChanged, RefreshAllToyVms);
                // A working frame change refreshes every toy view model and moves the axis triad
                // to the new frame. The toy passed in must be a FrameToy, or the cast throws.
                _workingFrameChangedToken = WorkingFrameManager.Notifier.Register(WorkingFrameEvents.Changed,
                    async toy =>
                    {
                        RefreshAllToyVms();
                        var workingFrameToy = (FrameToy)toy;
                        GraphicsPaneMgr.SetAxisTriadFrame(workingFrameToy.Frame);
                    });
                _appOptionsChangedToken = GarsaliaLightVmBase.Aggregator.GetEvent<ApplicationOptionChanged>().Subscribe(_ => RefreshAllToyVms());
                _cultureChangedToken = Globals.CultureChangedEvent.Register(CultureEvents.CultureChanged, (_) =>
                {
                    foreach (var vm in AllToyViewModels)
                    {
                        (vm as RefreshableVmBase)?.OnCultureChanged();
                    }
                });
            }

            InitUnitsProfile();
            ApplyApplicationSettingsToBuilding();

            Building?.ConvertMeasurementOrderToysToPlayLists();
        }

        /// <summary>
        /// Queues each non-root toy view model for refresh one at a time, then asks the panes to
        /// redraw all of them.
        /// </summary>
        private void RefreshAllToyVms()
        {
            //Any time a toy's live values or display string chnage, we do this...
            foreach (var vm in AllToyViewModels)
            {
                RequestRefresh(vm);
            }
            RequestGraphicsUpdateForAllObjects();
        }

        /// <summary>
        /// Raises PropertyChanged only when a different instance is assigned; the three panel
        /// properties below follow the same rule.
        /// </summary>
        public ICriteriaPanelViewModel CriteriaPanelViewModel
        {
            get => _criteriaPanelViewModel;
            set
            {
                if (value == _criteriaPanelViewModel)
                {
                    return;
                }

                _criteriaPanelViewModel = value;
                RaisePropertyChanged(nameof(CriteriaPanelViewModel));
            }
        }

        /// <summary>
        /// Unlike the panel properties, this raises no PropertyChanged. Each assignment registers
        /// RequestGraphicsUpdateForAllObjects with the pane view model's pane-created actions, and
        /// assigning null registers nothing.
        /// </summary>
        public Data.Data.IMainGraphicsViewModel MainGraphicsViewModel
        {
            get => _mainGraphicsViewModel;
            set
            {
                _mainGraphicsViewModel = value;
                _mainGraphicsViewModel?.GraphicsPaneViewModel.AddOnPaneCreatedAction(RequestGraphicsUpdateForAllObjects);
            }
        }

        public IToolsViewModel ToolsViewModel { get; set; }

        public IPropertyMap PropertyPanelViewModel
        {
            get => _propertyPanelViewModel;
            set
            {
                if (value == _propertyPanelViewModel)
                {
                    return;
                }

                _propertyPanelViewModel = value;
                RaisePropertyChanged(nameof(PropertyPanelViewModel));
            }
        }

        public ITreeViewModel TreeViewModel
        {
            get => _treeViewModel;
            set
            {
                if (value == _treeViewModel)
                {
                    return;
                }

                _treeViewModel = value;
                RaisePropertyChanged(nameof(TreeViewModel));
            }
        }

        public IPlayListViewModel PlayListViewModel
        {
            get => _playListViewModel;
            set
            {
                if (value == _playListViewModel)
                {
                    return;
                }

                _playListViewModel = value;
                RaisePropertyChanged(nameof(PlayListViewModel));
            }
        }

        public Models.FennoVanWorkSpace FennoVanWorkspace => _BFWorkSpace;
        public IFennoVanWorkSpaceViewModel FennoVanWorkSpaceViewModel => _BFWorkSpaceVM;

        public ColorBarManager ColorBarManager
        {
            // Created on first read and never replaced afterwards.
            get => _colorBarManager ?? (_colorBarManager = new ColorBarManager());
        }

        /// <summary>
        /// Makes the building's converter format values with the project's units profile; does
        /// nothing without a building.
        /// </summary>
        private void InitUnitsProfile()
        {
            if (Building == null)
            {
                return;
            }
            Building.Converter.DisplayFormatter = Settings.UnitsProfile;
        }
        public IProjectionPlaneSelector ProjectionPlaneSelector { get; private set; }
        /// <summary>
        /// Both are created lazily on first read. The two build paths also create
        /// WorkingFrameManager, so the lazy path matters only when it is read before that.
        /// </summary>
        public ThingsChangedNotifier ThingsChangedNotifier { get => _thingsChangedNotifier ?? (_thingsChangedNotifier = new ThingsChangedNotifier(this)); }
        public IWorkingFrameManager WorkingFrameManager
        {
            get
            {
                return _workingFrameManager ?? (_workingFrameManager = new Managers.WorkingFrameManager(this));
            }
        }

        /// <summary>
        /// Looks up the add-in for the default instrument key; with no match, nothing happens.
        /// Otherwise the add command runs through RunDoOnly and the change queue is waited on.
        /// Then, when auto-connect is on outside unit tests, the toy of the command's first new
        /// cubby is connected; if that toy is not an Instrument, the list passed on holds null.
        /// </summary>
        public async Task AddDefaultInstrument()
        {
            var addInInfo = Managers.InstrumentManager.FindAddinInfo(OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.DefaultInstrumentKey);
            var addInKey = addInInfo?.ModelId;
            if (addInInfo != null)
            {
                var addCmd = new AddInstrumentCommand(this, addInKey);
                await addCmd.RunDoOnly();
                await WaitForBuildingChangeQueueToCatchUp();

                if (OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.InstrumentAutoConnect && !Globals.InUnitTest)
                {
                    var inst = addCmd.FirstNewCubbyCreated.GetToy() as Instrument;
                    var conCmd = new ConnectInstrumentCommand(this, new List<Instrument> { inst });
                    await conCmd.RunDoOnly();
                }
            }
        }

        /// <summary>
        /// Raised by both RequestDirtSweep and DemandDirtSweep, and never reset in this class.
        /// </summary>
        public int NumberOfRequestedSweeps { get; set; } = 0;
        /// <summary>
        /// Only the first call does anything. It wraps the root cubby and its descendants and
        /// starts both queue processors. Until then, IsChangeQueuePaused, the building processor
        /// pause and resume methods and AdjustBuildingChangeProcessorDelay dereference a null
        /// processor.
        /// </summary>
        public void SetRootCubby()
        {
            if (_root == null)
            {
                Root = CubbyViewModel.WrapRootCubbyAndDescendents(Building, this);

                _refreshProcessor = new RefreshQueueProcessor(_buildingChangeHandler.RefreshQueue);
                _buildingProcessor = new BuildingChangeProcessor(_buildingChangeHandler, _backplane.BuildingChangeQueueOut);
            }
        }

        /// <summary>
        /// HasViewModelForCubby and IsManaged look only at the live lookup, never the fossilized
        /// one. IsManaged scans every value, so its cost grows with the number of cubbies.
        /// </summary>
        public bool HasViewModelForCubby(Cubby cubby)
        {
            return _cubbyLookup.ContainsKey(cubby);
        }

        public bool IsManaged(ICubbyViewModel cvm)
        {
            return _cubbyLookup.Values.Contains(cvm);
        }

        /// <summary>
        /// Checks the live lookup, then promotes a fossilized entry: it moves the entry into
        /// _cubbyLookup before calling Restore, then runs and removes any waiting actions. An
        /// exception in one action ends the loop and is logged; the removed set is not retried.
        /// Unlike ViewModelForToy, this takes no lock.
        /// </summary>
        public ICubbyViewModel ViewModelForCubby(Cubby cubby)
        {
            if (cubby == null)
            {
                return null;
            }

            if (_cubbyLookup.TryGetValue(cubby, out var vm))
            {
                return vm;
            }

            if (_fossilizedLookup.TryGetValue(cubby, out var fossilized))
            {
                vm = fossilized as ICubbyViewModel;
                _fossilizedLookup.Remove(cubby);
                _cubbyLookup.Add(cubby, vm);
                vm.Restore(cubby, this);
                logger.Debug($"restored {cubby} cubby's vm in the facade.");
                if (_cubbyViewModelActions.TryGetValueAndRemoveKey(cubby, out var actions))
                {
                    try
                    {
                        actions.ForEach(act => act.Invoke(vm));
                    }
                    catch (Exception e)
                    {
                        logger.Error($"Unable to execute action after {cubby.GetToy().Name}'s cubby was wrapped in a viewmodel.", e);
                    }
                }
                return vm;
            }

            //Root cubby never gets a ViewModel
            return null;
        }

        /// <summary>
        /// Live lookup only: a fossilized cubby yields null and stays fossilized.
        /// </summary>
        private ICubbyViewModel UnfossilizedViewModelForcubby(Cubby cubby)
        {
            if (cubby == null)
            {
                return null;
            }

            if (_cubbyLookup.TryGetValue(cubby, out var vm))
            {
                return vm;
            }

            return null;
        }

        /// <summary>
        /// The lock covers the lookup and the move from _fossilizedLookup into _toyLookup, so two
        /// callers cannot promote the same toy twice. RestoreContext, Restore, the prompting notice
        /// and the waiting actions run after the lock is released. A concurrent caller can
        /// therefore receive the view model before its Restore has finished.
        /// </summary>
        public IToyViewModel ViewModelForToy(Toy toy)
        {
            if (toy == null)
            {
                return null;
            }

            IToyViewModel vm = null;
            var restored = false;
            lock (_toyLookup)
            {
                if (_toyLookup.TryGetValue(toy, out vm))
                {
                    return vm;
                }

                if (_fossilizedLookup.TryGetValue(toy, out var fossilized))
                {
                    vm = fossilized as IToyViewModel;
                    _fossilizedLookup.Remove(toy);
                    _toyLookup.Add(toy, vm);
                    restored = true;
                }
            }

            if (restored)
            {
                vm.RestoreContext(toy, this);
                vm.Restore();
                OnToyViewModelAddedToFacade(vm);

                logger.Debug($"restored {toy} toy's vm in the facade.");
                if (_toyViewModelActions.TryGetValueAndRemoveKey(toy, out var actions))
                {
                    try
                    {
                        actions.ForEach(ac => ac.Invoke(vm));
                    }
                    catch (Exception e)
                    {
                        logger.Error($"Unable to execute action after {toy.Name} was wrapped in a viewmodel.", e);
                    }
                }
                return vm;
            }

            return null;
        }

        /// <summary>
        /// FindCubby and FindToy resolve a path through the building and then go through the
        /// lookups above, so fossilized view models are promoted here too. An unknown path gives
        /// null.
        /// </summary>
        public ICubbyViewModel FindCubby(string cubbyPath)
        {
            return ViewModelForCubby(Building.FindCubby(cubbyPath));
        }

        public IToyViewModel FindToy(string cubbyPath)
        {
            var cub = Building.FindCubby(cubbyPath);
            return ViewModelForToy(cub?.GetToy());
        }

        /// <summary>
        /// Lazy queries over the live values that skip the root toy. AllToyViewModelsOfType instead
        /// returns a list snapshot and does not skip the root.
        /// </summary>
        public IEnumerable<IToyViewModel> AllToyViewModels => _toyLookup.Values.Where(tvm => !(tvm.GetToy() is RootToy));
        public IEnumerable<TToyViewModel> AllToyViewModelsOfType<TToyViewModel>() where TToyViewModel : IToyViewModel
        {
            return _toyLookup.Values.OfType<TToyViewModel>().ToList();
        }

        public IEnumerable<ICubbyViewModel> AllCubbyViewModels => _cubbyLookup.Values.Where(cvm => !(cvm.GetToy() is RootToy));

        public ICommandLogger CommandLogger
        {
            get { return _commandLogger; }
        }

        public ICadHelper CadHelper => _cadHelper;
        public IGraphicsPaneMgr GraphicsPaneMgr => _graphicsPaneMgr;
        /// <summary>
        /// Defaults to artistic display with orthographic projection when nothing was loaded, the
        /// same default the deserialization constructor uses.
        /// </summary>
        public IGraphicSettings MainGraphicSettings
        {
            get => _mainGraphicSettings ?? (_mainGraphicSettings = new GraphicSettings(DisplayMode.Artistic, Projection.Ortho));
        }

        public ObservableCollection<ISavedCameraView> SavedCameraViews
        {
            get => _savedCameraViews ?? (_savedCameraViews = new ObservableCollection<ISavedCameraView>());
        }

        public IEventAggregator EventAggregator => _eventAggregator;
        public ISelectionManager SelectionManager => _selectionManager;
        public IPromptingManager PromptingManager => _prompting;
        /// <summary>
        /// Undo and redo are allowed only while no prompting is active; Initialize raises
        /// PropertyChanged for this whenever the prompting state changes.
        /// </summary>
        public bool AllowUndoRedo => !PromptingManager.PromptingActive;
        public IUserActions UserActions => _userActions;
        public IUndoRedoCommandRunner CommandRunner => _commandRunner;
        public IMeasurementManager MeasurementManager => _measurementManager;
        public IInstrumentManager InstManager => _instManager;

        public int DocumentChangeCount
        {
            get => _documentChangeCount;
            set
            {
                _documentChangeCount = value;
                RaisePropertyChanged(nameof(DocumentChangeCount));
                RaisePropertyChanged(nameof(DocumentIsDirty));
            }
        }

        public bool DocumentIsDirty => DocumentChangeCount != 0;

        public IFacadeContentInfo FacadeContentInfo
        {
            get => _facadeContentInfo ?? (_facadeContentInfo = new FacadeContentInfo(this));
        }

        public MetrologyBuilding Building { get; private set; }

        public GARSALIA.Backplane.Backplane GetBackplane()
        {
            return _backplane;
        }

        public IBuildingChangeHandler BuildingChangeHandler => _buildingChangeHandler;

        /// <summary>
        /// Static hand-off that the public constructor reads and then clears.
        /// </summary>
        public static string LoadFilePath { get; set; }

        /// <summary>
        /// Assigning null or the same path is ignored, so FilePath cannot be cleared through this
        /// setter.
        /// </summary>
        public string FilePath
        {
            get => _filePath;
            set
            {
                if (_filePath == value || value == null)
                {
                    return;
                }

                _filePath = value;
                RaisePropertyChanged(nameof(FilePathForDisplay));
            }
        }

        /// <summary>
        /// With no path, this gives the localized untitled name plus .sai. When the lock failed,
        /// the path goes through the read-only format string; otherwise the path itself is
        /// returned.
        /// </summary>
        public string FilePathForDisplay
        {
            get
            {
                if (_filePath == null)
                {
                    return Localization.Strings.Untitled + ".sai";
                }

                if (!_fileIsReadOnly)
                {
                    return _filePath;
                }

                return string.Format(Localization.Strings._0___Read_Only_, _filePath);
            }
        }

        /// <summary>
        /// Opens the file for writing while letting other processes read it, so a second writer
        /// cannot open it. Repeated calls do nothing while the stream is held, and unit tests skip
        /// this entirely. Any failure, including a null path, marks the Facade read-only, shows a
        /// warning, logs the error and releases any stream. The display path is refreshed however
        /// the method ends.
        /// </summary>
        public void ObtainFileLock()
        {
            if (Globals.InUnitTest)
            {
                return;
            }

            if (_lockStream != null)
            {
                return; //already have it
            }

            try
            {
                _fileIsReadOnly = false;
                _lockStream = File.Open(_filePath, FileMode.Open, FileAccess.Write, FileShare.Read); //let other programs read the file
            }
            catch (Exception ex)
            {
                _fileIsReadOnly = true;
                var fileName = Path.GetFileName(FilePath);

                Injector.GetInstance<IGarsaliaMessageBoxService>().ShowWarning(string.Format(Localization.Strings._0___is_Read_Only, fileName),
                                                                     string.Format(Localization.Strings.Changes_Will_Not_Be_Saved_to___0__, fileName),
                                                                     string.Format(Localization.Strings._0__is_in_use_in_another_instance_of_Inspire__You_can_only_save_changes_to_a_different_filename_, fileName));
                logger.Error("Unable to obtain a file lock!", ex);

                ReleaseFileLock();
            }
            finally
            {
                RaisePropertyChanged(nameof(FilePathForDisplay));
            }
        }

        public void ReleaseFileLock()
        {
            _lockStream?.Dispose();
            _lockStream = null;
        }

        public ICubbyViewModel Root
        {
            get => _root;
            private set
            {
                _root = value;
                RaisePropertyChanged(nameof(Root));
            }
        }

        public IProjectSettings Settings => _projectSettings;

        /// <summary>
        /// Registers a new cubby view model and runs any actions waiting for its cubby. A false
        /// result from SafeAdd is only logged, and the waiting actions still receive the view model
        /// passed in.
        /// </summary>
        public void OnCubbyViewModelCreated(ICubbyViewModel cubbyViewModel)
        {
            var cubby = cubbyViewModel.Cubby;

            if (!_cubbyLookup.SafeAdd(cubby, cubbyViewModel))
            {
                logger.Debug($"cubby {cubby}'s vm was not added to the Facade's lookup b/c it was already there!");
            }

            if (_cubbyViewModelActions.TryGetValueAndRemoveKey(cubby, out var actions))
            {
                try
                {
                    actions.ForEach(act => act.Invoke(cubbyViewModel));
                }
                catch (Exception e)
                {
                    logger.Error($"Unable to execute action after {cubby.GetToy().Name}'s cubby was wrapped in a viewmodel.", e);
                }
            }
        }

        public async Task OnCubbyViewModelDeleted(ICubbyViewModel cubbyViewModel)
        {
            await RemoveCubbyViewModels(new List<ICubbyViewModel>() { cubbyViewModel });
        }

        /// <summary>
        /// Each view model is deselected first, awaited one at a time, and then dropped from the
        /// lookup together with any actions still waiting for its cubby, so those actions never
        /// run.
        /// </summary>
        public async Task RemoveCubbyViewModels(IEnumerable<ICubbyViewModel> cubbyViewModelsToRemove)
        {
            foreach (var cubbyViewModel in cubbyViewModelsToRemove)
            {
                await SelectionManager.RemoveFromSelection(cubbyViewModel, SelectionSource.Software);

                var cubby = cubbyViewModel.Cubby;

                if (!_cubbyLookup.SafeRemove(cubby))
                {
                    logger.Debug($"cubby {cubby}'s vm was not removed from the Facade's lookup b/c it wasn't there to begin with!");
                }

                _cubbyViewModelActions.SafeRemove(cubby);
            }
        }

        /// <summary>
        /// View models without a toy are ignored. Otherwise this works like
        /// OnCubbyViewModelCreated: the view model is registered (a duplicate only raises a
        /// warning), pending actions run, and then the prompting manager is told.
        /// </summary>
        public void OnToyViewModelCreated(IToyViewModel toyViewModel)
        {
            var toy = toyViewModel.GetToy();
            if (toy == null)
            {
                return;
            }

            if (!_toyLookup.SafeAdd(toy, toyViewModel))
            {
                logger.Warn($"Added a toyVm for {toy.Name} which is already in the dictionary lookup!");
            }

            if (_toyViewModelActions.TryGetValueAndRemoveKey(toy, out var actions))
            {
                try
                {
                    actions.ForEach(ac => ac.Invoke(toyViewModel));
                }
                catch (Exception e)
                {
                    logger.Error($"Unable to execute action after {toy.Name} was wrapped in a viewmodel.", e);
                }
            }

            OnToyViewModelAddedToFacade(toyViewModel);

        }

        public void OnToyViewModelAddedToFacade(IToyViewModel toyViewModel)
        {
            PromptingManager.OnToyViewModelAddedToFacade(toyViewModel);
        }

        /// <summary>
        /// Drops the toy's view model and any pending actions; the view model must implement
        /// IExposeToy, or the cast throws.
        /// </summary>
        public void OnToyViewModelDeleted(IToyViewModel deletedToyViewModel)
        {
            var toy = ((IExposeToy)deletedToyViewModel).GetToy();

            _toyLookup.SafeRemove(toy);

            _toyViewModelActions.SafeRemove(toy);
        }

        /// <summary>
        /// Blocks the calling thread until the toy has a view model, checking every 50 ms whether
        /// the toy has been disconnected and returning null if so. The callback is sent through
        /// OnToyWrapped, and the loop keeps waiting until it runs. A disposed Facade or a null toy
        /// returns null at once.
        /// </summary>
        public IToyViewModel WaitForToyToBeWrapped(Toy toy)
        {
            if (_disposed || toy == null)
            {
                return null;
            }

            if (_toyLookup.TryGetValue(toy, out var viewModel))
            {
                return viewModel;
            }

            var allDone = new ManualResetEventSlim(false);
            OnToyWrapped(toy, vm =>
            {
                viewModel = vm;
                allDone.Set();
            });

            while (!allDone.Wait(50))
            {
                if (toy.IsDisconnected())
                {
                    return null;
                }
            }

            return viewModel;
        }

        /// <summary>
        /// Does not register the action itself; it queues an OnToyWrappedPacket carrying the toy
        /// and the action on the backplane's outgoing change queue. HandleToyWrapped performs the
        /// registration for such a pair.
        /// </summary>
        public void OnToyWrapped(Toy toy, Action<IToyViewModel> action)
        {
            _backplane.BuildingChangeQueueOut.Enqueue(new OnToyWrappedPacket
            {
                Toy = toy, ViewModelAction = action
            });
        }

        /// <summary>
        /// Runs the action at once when the toy already has a live view model; otherwise it adds
        /// the action to the toy's waiting set. Null or disconnected toys are dropped silently, so
        /// a waiter in WaitForToyToBeWrapped leaves through its disconnect check. A fossilized view
        /// model is not promoted here, so the action waits until ViewModelForToy promotes it.
        /// </summary>
        public void HandleToyWrapped(Toy toy, Action<IToyViewModel> action)
        {
            if (toy == null)
            {
                return;
            }

            if (toy.IsDisconnected())
            {
                return;
            }


            lock (_toyViewModelActions)
            {
                if (_toyLookup.TryGetValue(toy, out var toyViewModel))
                {
                    action.Invoke(toyViewModel);
                    return;
                }

                if (_toyViewModelActions.TryGetValue(toy, out var previousActions))
                {
                    previousActions.Add(action);
                    return;
                }

                var set = new HashSet<Action<IToyViewModel>> { action };
                _toyViewModelActions.Add(toy, set);
            }
        }

        /// <summary>
        /// Works like WaitForToyToBeWrapped for cubbies, except that it does not check whether the
        /// Facade is disposed.
        /// </summary>
        public ICubbyViewModel WaitForCubbyToBeWrapped(Cubby cubby)
        {
            if (cubby == null)
            {
                return null;
            }

            if (_cubbyLookup.TryGetValue(cubby, out var viewModel))
            {
                return viewModel;
            }

            var allDone = new ManualResetEventSlim(false);
            OnCubbyWrapped(cubby, vm =>
            {
                viewModel = vm;
                allDone.Set();
            });
            while (!allDone.Wait(50))
            {
                if (cubby.IsDisconnected())
                {
                    return null;
                }
            }

            return viewModel;
        }


        /// <summary>
        /// Counts the request and asks the backplane for a sweep without waiting; DemandDirtSweep
        /// instead awaits the backplane's immediate sweep.
        /// </summary>
        public void RequestDirtSweep()
        {
            NumberOfRequestedSweeps++;
            _backplane.RequestDirtSweep();
        }

        public async Task DemandDirtSweep()
        {
            NumberOfRequestedSweeps++;
            await _backplane.DemandDirtSweepNow();
        }

        /// <summary>
        /// Tears down in a set order. Event tokens go first, so units, frame, option and culture
        /// events stop triggering refreshes; then the backplane and building queues; then
        /// prompting, whose shutdown is awaited. Because the method is async void, its caller
        /// resumes at that await, and the rest runs later as a continuation. The Facade manager is
        /// told before the building is disposed, and the panel view models go last, before the base
        /// class.
        /// </summary>
        protected override async void OnDispose()
        {
            _workingFrameManager?.Dispose();

            _promptingActiveStateChangedToken?.Dispose();
            _unitsChangedToken?.Dispose();
            _workingFrameChangedToken?.Dispose();
            _appOptionsChangedToken?.Dispose();
            _cultureChangedToken?.Dispose();

            logger.Debug("Facade OnDipose");
            _backplane?.ShutDown();

            Building?.ShieldChangeAndNotificationQueues();
            Building?.CancelSweep(false);

            ProjectionPlaneSelector?.Dispose();

            /* Note: commands/runners hold references to ViewModels -and want to keep them*/
            if (_prompting != null)
            {
                await _prompting.Shutdown();
            }

            ReleaseFileLock();

            logger.Debug("Shutting down commandRunner");
            _commandRunner?.Dispose();

            _instManager?.Dispose();

            logger.Debug("Shutting down buildingProcessor");
            _buildingProcessor?.Dispose();

            _thingsChangedNotifier?.Dispose();

            logger.Debug("Shutting down refreshProcessor");
            _refreshProcessor?.Dispose();

            _playToysManager?.Dispose();
            _userActions?.Dispose();
            _cadHelper?.Dispose();

            _fossilizedLookup.Clear();
            _commandLogger?.CommandHistoryCleared();
            _commandLogger?.Dispose();

            logger.Trace("disposing of pane/treeview");
            logger.Trace("pausing graphical updates");
            GraphicsPaneMgr?.Dispose();
            CadHelper?.Dispose();

            logger.Trace("disposing selectionManger");
            _selectionManager?.Dispose();

            // The root's toy view model is read before CascadingDispose so that it can still be
            // disposed afterwards.
            var rootVm = Root?.ToyViewModel;
            Root?.CascadingDispose(this);
            rootVm?.Dispose(this, false);

            logger.Trace("disposing of toy/cubby lokups");
            // Each view model in both lookups is disposed before the lookups are cleared.
            _toyLookup.Values.ForEach(t => t.Dispose(this, false));
            _cubbyLookup.Values.ForEach(c => c.Dispose());

            _toyLookup.Clear();
            _cubbyLookup.Clear();


            _projectSettings?.Dispose();

            _buildingChangeHandler?.Dispose();

            logger.Trace("OnFacadeDisposed");
            Injector.GetInstance<IFacadeManager>().OnFacadeDisposed(Building);
            Building?.Dispose();

            PropertyPanelViewModel?.Dispose();
            CriteriaPanelViewModel?.Dispose();
            ToolsViewModel?.Dispose();
            MainGraphicsViewModel?.Dispose();
            PlayListViewModel?.Dispose();
            TreeViewModel?.Dispose();
            _BFWorkSpaceVM?.Dispose();
            base.OnDispose();
        }

        public IClipboardBucket ClipboardBucket { get; private set; }

        /// <summary>
        /// Returns at once when the building processor is paused, since a queued marker would not
        /// be processed. Off the UI thread, it blocks until a marker placed on the queue now has
        /// been processed. On the UI thread, the same wait runs on the thread pool and is awaited,
        /// so the dispatcher is not blocked.
        /// </summary>
        public async Task WaitForBuildingChangeQueueToCatchUp()
        {
            if (!IsChangeQueuePaused)
            {
                //give this a bit of control back to make sure all the view models push their computed properties.
                if (!Dispatcher.CheckAccess())
                {
                    _backplane.BuildingChangeQueueOut.MarkQueueAndWaitForMarkerToBeProcessed();
                }
                else
                {
                    await Task.Run(() => _backplane.BuildingChangeQueueOut.MarkQueueAndWaitForMarkerToBeProcessed());
                }
            }
        }

        /// <summary>
        /// Adds view models to be restored on demand by the ViewModelFor methods.
        /// ViewModelsAwaitingRestore exposes this same dictionary, not a copy.
        /// </summary>
        public void AddViewModelsToFossilizedLookup(IDictionary<Thing, IExposeToy> lookup)
        {
            _fossilizedLookup.AddRange(lookup);
        }

        public IDictionary<Thing, IExposeToy> ViewModelsAwaitingRestore
        {
            get { return _fossilizedLookup; }
        }

        /// <summary>
        /// With no refresh processor yet, the queue counts as paused.
        /// </summary>
        public bool IsRefreshQueuePaused => _refreshProcessor?.Paused ?? true;

        /// <summary>
        /// Queues a pause marker on the refresh queue and returns a task that finishes once the
        /// processor reaches it. If the processor was paused in between, the task handles the
        /// marker itself instead of waiting. When the queue is already paused, a task with no work
        /// is returned.
        /// </summary>
        public Task PauseAfterPacketReached()
        {
            if (!IsRefreshQueuePaused)
            {
                var pauseMarker = new RefreshQueueProcessor.PauseMarker();
                _buildingChangeHandler.RefreshQueue.Enqueue(pauseMarker);
                return Task.Run(() =>
                {
                    //we need to make sure that his has not been paused!  It would stall
                    if (!IsRefreshQueuePaused)
                    {
                        pauseMarker.WaitToBeProcessed();
                    }
                    else
                    {
                        pauseMarker.ProcessMarkerPacket();
                    }
                });
            }
            return Task.Run(() => { });
        }

        /// <summary>
        /// Pauses the notifier, the refresh processor (once it reaches the marker) and graphics
        /// updates, runs the task, and resumes all three even if the task throws. The task's bool
        /// result is not used.
        /// </summary>
        public async Task ExecuteWithPausedUpdateResponse(Func<Task<bool>> task)
        {
            await PauseUpdateResponse();
            try
            {
                await task();
            }
            finally
            {
                ResumeUpdateResponse();
            }
        }

        private async Task PauseUpdateResponse()
        {
            ThingsChangedNotifier.Pause();
            await PauseAfterPacketReached();
            GraphicsPaneMgr.PauseGraphicalUpdates();
        }

        private void ResumeUpdateResponse()
        {
            ThingsChangedNotifier.Resume();
            _refreshProcessor.ResumeThread(false);
            GraphicsPaneMgr.ResumeGraphicalUpdates();
        }

        /// <summary>
        /// Waits on a thread-pool task for a marker to pass through the refresh queue. When the
        /// queue is paused, it returns a task with no work, since the marker would not be reached.
        /// </summary>
        public Task WaitForRefreshesToComplete()
        {
            if (!IsRefreshQueuePaused)
            {
                return Task.Run(() =>
                {
                    _buildingChangeHandler.RefreshQueue.MarkQueueAndWaitForMarkerToBeProcessed();
                });
            }
            return Task.Run(() => { });
        }

        /// <summary>
        /// Both overloads do nothing when no change handler exists yet.
        /// </summary>
        public void RequestRefresh(IRefreshable refreshable)
        {
            _buildingChangeHandler?.RefreshQueue.Enqueue(refreshable);
        }

        public void RequestRefresh(IEnumerable<IRefreshable> refreshables)
        {
            _buildingChangeHandler?.RefreshQueue.Enqueue(refreshables);
        }

        private bool IsChangeQueuePaused => _buildingProcessor.Paused;

        /// <summary>
        /// OptimizeForNullObjects is static, so pausing or resuming one Facade's processor turns it
        /// off or on for every Facade in the process.
        /// </summary>
        public void PauseBuildingChangeProcessor()
        {
            global::UI.BusinessLogic.Facade.BuildingChangeHandler.OptimizeForNullObjects = false;
            _buildingProcessor.PauseThread(false);
        }

        public void ResumeBuildingChangeProcessor()
        {
            global::UI.BusinessLogic.Facade.BuildingChangeHandler.OptimizeForNullObjects = true;
            _buildingProcessor.ResumeThread(false);
        }

        /// <summary>
        /// Sets how long the building processor sleeps between cycles, in milliseconds.
        /// </summary>
        public void AdjustBuildingChangeProcessorDelay(int delayMs)
        {
            _buildingProcessor.SetCycleSleep(delayMs);
        }

        /// <summary>
        /// Cubby counterpart of OnToyWrapped; HandleCubbyWrapped below follows the same rules as
        /// HandleToyWrapped.
        /// </summary>
        public void OnCubbyWrapped(Cubby cubby, Action<ICubbyViewModel> action)
        {
            _backplane.BuildingChangeQueueOut.Enqueue(new OnCubbyWrappedPacket
            {
                Cubby = cubby, ViewModelAction = action
            });
        }

        public void HandleCubbyWrapped(Cubby cub, Action<ICubbyViewModel> action)
        {
            if (cub == null)
            {
                return;
            }

            if (cub.IsDisconnected())
            {
                return;
            }

            lock (_cubbyViewModelActions)
            {
                if (_cubbyLookup.TryGetValue(cub, out var cubbyViewModel))
                {
                    action.Invoke(cubbyViewModel);
                    return;
                }

                if (_cubbyViewModelActions.TryGetValue(cub, out var previousActions))
                {
                    previousActions.Add(action);
                    return;
                }

                var set = new HashSet<Action<ICubbyViewModel>> { action };
                _cubbyViewModelActions.Add(cub, set);
            }
        }

        /// <summary>
        /// Both methods pass the same fixed 999 to UpdateGraphicsForObjects and do nothing when no
        /// pane manager exists.
        /// </summary>
        public void RequestGraphicsUpdateForAllObjects()
        {
            GraphicsPaneMgr?.UpdateGraphicsForObjects(AllToyViewModels, 999);
        }

        public void RequestGraphicsUpdateForObjects(IEnumerable<object> objectsToUpdate)
        {
            GraphicsPaneMgr?.UpdateGraphicsForObjects(objectsToUpdate, 999);
        }

        /// <summary>
        /// An object that is not a PlayToysManager is stored as null by the as cast, though
        /// PropertyChanged still fires.
        /// </summary>
        public IPlayToysManager PlayToysManager
        {
            get => _playToysManager;
            private set
            {
                _playToysManager = value as PlayToysManager;
                RaisePropertyChanged(nameof(PlayToysManager));
            }
        }

        public IRunnerCleaner AddRunner(IUndoRedoCommandRunner runner)
        {
            return _commandRunner.AddRunner(runner);
        }

        public IFacadeRunTimeState State { get; }

        /// <summary>
        /// Lists the measurement targets of the active play list's measurement play toys, leaving
        /// out those without a target. GetMeasurementTarget is called twice for each kept item.
        /// </summary>
        public List<IMeasurementTarget> GetMeasurableFeatures()
        {
            return PlayToysManager.ActivePlayList.GetPlayToys()
                                  .OfType<PlayMeasurementTarget>()
                                  .Where(t => t.GetMeasurementTarget() != null)
                                  .Select(t => t.GetMeasurementTarget()).ToList();
        }

        /// <summary>
        /// Copies application-wide options into this building's settings. The geometry extraction
        /// tolerance is written to a static, so it applies to the whole process rather than to one
        /// building.
        /// </summary>
        public void ApplyApplicationSettingsToBuilding()
        {
            Building.SettingsBucket.AutoExtractNominalGeometryForMeasuredFeatures = OverwriteSettingsProfile<ApplicationSettings>.Instance.AutoExtractNominalGeometryForMeasuredFeatures;
            Building.SettingsBucket.VoxelizeRawScanData = OverwriteSettingsProfile<ApplicationSettings>.Instance.VoxelizeScanPasses;
            Building.SettingsBucket.VoxelizeRawScanDataVoxelSize = OverwriteSettingsProfile<ApplicationSettings>.Instance.ScanPassVoxelSize;
            ProviderStubHub.CADAnalysis.GeomExtractMaxTolInches = OverwriteSettingsProfile<ApplicationSettings>.Instance.GeomExtractMaxTol;
            logger.Trace("ApplyApplicationSettingsToBuilding called!!!");
        }

        public void ApplyDefaultProjectSettings()
        {
            Building.SettingsBucket.GDTEvaluationMethod = OverwriteSettingsProfile<GDTSettings>.Instance.GDTEvaluationMethod;
            logger.Trace("ApplyDefaultProjectSettings called!!!");
        }

        /// <summary>
        /// Each read returns a new command whose action does nothing; TurboButtonVisibility always
        /// reports false.
        /// </summary>
        public ICommand OnTurbo
        {
            get
            {
                return new DelegateCommand(() =>
                {
                });
            }
        }

        public bool TurboButtonVisibility
        {
            get
            {
                return false;
            }
        }
    }
}
