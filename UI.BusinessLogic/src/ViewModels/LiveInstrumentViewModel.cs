/*
 * Wraps a live instrument connection for the user interface. It exposes the instrument's
 * capabilities, profiles, tooling, offsets and status as bindable properties, and it turns packets
 * from the instrument into view-model, graphics, sound and toast updates. A nested queue processor
 * reads the connector's change queue and passes each batch to OnProcessData, which picks a handler
 * for each packet by its type. Profile and tooling state lives on LiveInstrument; this class wraps
 * copies of the profiles in bindables and rebuilds them after a connect or a scanner switch.
 * JumpToNewInstrument shields both queues while the wrapped instrument view model is swapped.
 */
using GARSALIA.CAD;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting;
using GARSALIA.GDT;
using GARSALIA.Geometry;
using GARSALIA.Graphics;
using GARSALIA.Instruments;
using GARSALIA.Instruments.Interface;
using GARSALIA.Logging;
using GARSALIA.Licensing;

using Prism.Commands;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

using UI.BusinessLogic.Bindables.Instruments;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.InstrumentInterfaces;
using UI.Interfaces.Managers;
using UI.Settings;
using UI.Settings.Base;
using UI.Settings.SettingsModels;

using GARSALIA.Backplane;
using CommonServiceLocator;
using UI.Localization;
using Strings = UI.Localization.Strings;
using GARSALIA.Core;

namespace UI.BusinessLogic.ViewModels
{
    public class LiveInstrumentViewModel : RefreshableVmBase, ILiveInstrument
    {
        /// <summary>
        /// Probe radius threshold used by RadialOffset and PlanarOffset. At or above it, with a tip
        /// selected, the offsets come from the tooling or the tip; below it the probe radius itself
        /// is the offset.
        /// </summary>
        public const double MaxRedProbeRadius = 0.249;

        /// <summary>
        /// One logger, named after this class, shared by all instances.
        /// </summary>
        private static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger(nameof(LiveInstrumentViewModel));


        /// <summary>
        /// Instrument Interface
        /// </summary>
        public readonly LiveInstrumentInterface LiveInstrument;
        /// <summary>
        /// Reads the interface connector's change queue and passes each batch to OnProcessData. It
        /// is created after Facade and InstToyVM are assigned, because its constructor starts
        /// processing at once.
        /// </summary>
        private readonly InstrumentInterfaceChangeProcessor _interfaceProcessor;

        /// <summary>
        /// Registration for culture changes; OnDispose disposes it so the callback stops reaching
        /// this instance.
        /// </summary>
        private readonly IDisposable _cultureChangedEventToken;

        private IProjectionPlaneSelector _projectionPlaneSelector;

        /// <summary>
        /// The wrapped instrument view model. JumpToNewInstrument replaces it, so handlers read it
        /// when they run rather than keeping a copy.
        /// </summary>
        public IInstrumentToyViewModel InstToyVM;

        private bool _primaryHudModel;

        private PowerSourceViewModel _powerSourceViewModel;
        private BoolValue _autoFeatureJumpEnabled;
        private bool _readyToMeasure;
        private bool _performingMeasurement;
        private ScanMode _scannerStatus;
        private bool _searchingForProbe;

        /// <summary>
        /// Backing field for ActiveTooling. Null means no tooling is active, and the offset
        /// properties then fall back to the tip's own offsets.
        /// </summary>
        private ToolingDefinition _activeTooling;

        /// <summary>
        /// The toggles and buttons below are built on the first read of their properties and kept
        /// after that.
        /// </summary>
        private BoolValue _powerLock;
        private ButtonValue _showTargetSearchParameters;
        private ButtonValue _showDriveToPointParameters;
        private ButtonValue _measureLevel;
        private ButtonValue _reinitialize;
        private ButtonValue _showVideoDrive;
        /// <summary>
        /// Built once, on the first read of SelectableTargetsViewModels, and disposed in OnDispose.
        /// </summary>
        private List<SelectableTargetViewModel> _selectableTargetVms;
        /// <summary>
        /// Holds the tooling dialog only while ShowToolingManager is showing it; ToolingViewModel
        /// exposes it during that time.
        /// </summary>
        private AddToolingViewModel _addToolingVm;
        private LevelCompensatorBindable _levelCompensatorBindable;
        /// <summary>
        /// Replaced each time an add-in settings change packet arrives; null until the first such
        /// packet.
        /// </summary>
        private List<InstrumentSettingsWrapper> _addInSettingsWrappers;
        private MeasurementSamplingViewModel _measurementSampling;
        private InstrumentStatusBindable _instrumentStatusBindable;
        private WeatherDataViewModel _weatherDataViewModel;

        /// <summary>
        /// Read from the settings profile singleton on every access rather than stored here.
        /// </summary>
        public ApplicationSettings AppSettings => OverwriteSettingsProfile<ApplicationSettings>.Instance;


        /// <summary>
        /// Awaits two stages one after the other: first the instrument interface's own packet
        /// processor, then this view model's change processor.
        /// </summary>
        public async Task WaitForInstrumentChanges()
        {
            //wait for instrument updates to finish
            if (LiveInstrument != null)
            {
                await LiveInstrument.Processor.WaitForQueuePacketsToBeProcessed();
            }
            await _interfaceProcessor.WaitForQueuePacketsToBeProcessed();
        }

        public IFacade Facade { get; }

        /// <summary>
        /// Taken from the facade once, in the constructor. OnDispose sets it to null, which raises
        /// a change so bound views drop it.
        /// </summary>
        public IProjectionPlaneSelector ProjectionPlaneSelector
        {
            get => _projectionPlaneSelector;

            private set
            {
                _projectionPlaneSelector = value;

                RaisePropertyChanged(nameof(ProjectionPlaneSelector));
            }
        }

        public MeasurementSamplingViewModel MeasurementSampling
        {
            get => _measurementSampling;

            // Only the instance that is the primary HUD model stores the new sampling. Other
            // instances ignore the value but still raise the change, so their bindings re-read the
            // old value.
            private set
            {
                //only set the value if we're the primary hud model
                if (Facade.InstManager.PrimaryHudModel == InstToyVM)
                {
                    _measurementSampling = value;
                }

                RaisePropertyChanged(nameof(MeasurementSampling));
            }
        }

        /// <summary>
        /// Created on first read with the instrument toy current at that moment, then cached.
        /// </summary>
        public InstrumentStatusBindable InstrumentStatusBindable => _instrumentStatusBindable ?? (_instrumentStatusBindable = new InstrumentStatusBindable(Facade, InstrumentToy));
   
        /// <summary>
        /// The VM is the wrapper that allows the instrument plugins believe they are connected to a LiveInstrument and they can set up their event handlers
        /// </summary>
        public LiveInstrumentViewModel(LiveInstrumentInterface instInterface, IInstrumentToyViewModel vm)
        {
            // The dialog callback reads Facade and InstrumentToy only when it runs, so assigning
            // it before Facade is set is fine. Of its three lambdas, the first passes the dialog's
            // contents to UpdateActionProfile, the second supplies the packet's button label, and
            // the third calls UpdateApplyUiWithOkButton with false.
            LiveInstrument = instInterface;
            LiveInstrument.PopDialogForAction = pak =>
            {
                var uiTask = new ApplyUIWithOkButtonViewModel(Facade, pak.contents, InstrumentToy, actions =>
                {
                    UpdateActionProfile(pak.contents);
                }, () => pak.labelForOKButton, () => LiveInstrument.UpdateApplyUiWithOkButton(pak.contents, false));
                uiTask.ShowAndForget();
            };

            Facade = vm.Facade;
            InstToyVM = vm;
            // Copied from the facade once; a later change to the facade's selector is not seen
            // here.
            _projectionPlaneSelector = vm.Facade.ProjectionPlaneSelector;
            // Starts reading the interface connector's change queue at once.
            _interfaceProcessor = new InstrumentInterfaceChangeProcessor(this, LiveInstrument.InterfaceConnector);

            // Culture changes that include a view-model redraw re-run OnCultureChanged, which also
            // refreshes each tooling bindable.
            _cultureChangedEventToken = GARSALIA.Core.Globals.CultureChangedEvent.Register(GARSALIA.Core.CultureEvents.IncludingVmRedraw, _ => OnCultureChanged());
        }

        /// <summary>
        /// Null when no instrument view model is set; otherwise the toy is cast to Instrument, and
        /// the cast throws if the toy is another type.
        /// </summary>
        public Instrument InstrumentToy => (Instrument)InstToyVM?.GetToy();

        public string InstrumentAddInIdentifier => InstToyVM?.InstrumentModelId;

        public void UpdateActionProfile(InstrumentAction a)
        {
            LiveInstrument.UpdateActionProfile(a);
        }
        public void SetCurrentActionProfile(InstrumentAction a)
        {
            LiveInstrument.SetCurrentActionProfile(a);
        }

        /// <summary>
        /// Passes the press to the instrument, which may hand back a different action; both the
        /// return value and actionOut come straight from it.
        /// </summary>
        public bool InstrumentActionButtonPress(InstrumentAction actionIn, out InstrumentAction actionOut)
        {
            return LiveInstrument.InstrumentActionButtonPress(actionIn, out actionOut);
        }

        #region Units Code


        public UnitsProfile InstUnits => LiveInstrument.InstUnits;

        public bool PrimaryHudModel
        {
            get { return _primaryHudModel; }
            set
            {
                // Repeated values are ignored, so bindings get no notification without a real
                // change.
                if (_primaryHudModel == value)
                {
                    return;
                }
                _primaryHudModel = value;
                RaisePropertyChanged(nameof(PrimaryHudModel));
            }
        }


        /// <summary>
        /// A user recallable quasi-bindable representing power stuff
        /// </summary>
        public PowerSourceViewModel PowerSourceViewModel
        {
            get
            {
                return _powerSourceViewModel;
            }
            private set
            {
                _powerSourceViewModel = value;
                RaisePropertyChanged(nameof(PowerSourceViewModel));
            }
        }


        #endregion
        #region Measurement Details

        /// <summary>
        /// Built on first read. The label is empty, DataSource reads the flag from the measurement
        /// controller, and a user toggle yields a ToggleAutoFeatureJumpCommand for this instrument
        /// instead of writing the value directly.
        /// </summary>
        [Refreshable]
        public BoolValue AutoFeatureJumpEnabled
        {
            get
            {
                if (_autoFeatureJumpEnabled == null)
                {
                    _autoFeatureJumpEnabled = new BoolValue(() => string.Empty);
                    _autoFeatureJumpEnabled.DataSource = () => MeasurementController.AutoFeatureJumpEnabled;
                    _autoFeatureJumpEnabled.OnUserChanged = () => new ToggleAutoFeatureJumpCommand(Facade, InstrumentToy);
                }
                return _autoFeatureJumpEnabled;
            }
        }

        /// <summary>
        /// Read through InstToyVM on each access, so it follows JumpToNewInstrument.
        /// </summary>
        public IMeasurementController MeasurementController => InstToyVM.MeasurementController;

        public bool HasAddinSettings => LiveInstrument.HasAddinSettings;

        public List<string> AddInSettings => LiveInstrument.AddInSettings;

        public List<InstrumentSettingsWrapper> AddInSettingsWrappers => _addInSettingsWrappers;

        public bool AreProgrammableButtonsActive => LiveInstrument.AreProgrammableButtonsActive;

        public bool ReadyToMeasure
        {
            get { return _readyToMeasure; }
            set
            {
                if (value == _readyToMeasure)
                {
                    return;
                }
                _readyToMeasure = value;
                RaisePropertyChanged(nameof(ReadyToMeasure));
            }
        }
        public bool PerformingMeasurement
        {
            get => _performingMeasurement;

            // Unlike the other flags, this setter has no equality guard. Every assignment is
            // logged and raises a change, and status packets assign it repeatedly.
            private set
            {
                _performingMeasurement = value;

                logger.Info($"{nameof(PerformingMeasurement)}: {_performingMeasurement}");

                RaisePropertyChanged(nameof(PerformingMeasurement));
            }
        }
        /// <summary>
        /// Returns a new command on each read. Executing it runs DoMeasurementRequest on the thread
        /// pool without awaiting it, so the caller returns before the instrument answers.
        /// </summary>
        public ICommand PerformMeasurement
        {
            get
            {
                return new DelegateCommand(() => Task.Run(async () =>
                {
                    DoMeasurementRequest();
                }));
            }
        }

        /// <summary>
        /// Does nothing unless MeasureButtonIsEnabled. The old PerformingMeasurement value is
        /// captured before the flag is raised, then passed as isRemeasure. A press while a
        /// measurement is running therefore calls ToggleMeasurement(true), and a press from idle
        /// calls ToggleMeasurement(false). If the instrument reports failure, the flag is lowered
        /// again.
        /// </summary>
        public void DoMeasurementRequest()
        {
            if (MeasureButtonIsEnabled)
            {
                var isRemeasure = PerformingMeasurement;
                // Raised before the instrument call, so the UI shows the request while the
                // instrument works on it.
                PerformingMeasurement = true;

                var success = LiveInstrument.ToggleMeasurement(isRemeasure);
                if (!success)
                {
                    PerformingMeasurement = false;
                }

            }
        }

        /// <summary>
        /// Runs for the notReady status. It sets the state to NotReady and ReadyToMeasure to false,
        /// and marks the watch window entry for this toy as not valid. It idles the instrument
        /// manager's shared camera only when this instance is the primary HUD model.
        /// </summary>
        private void SetInstrumentToNotReadyState()
        {
            InstrumentStatusBindable.SetCurrentState(InstrumentState.NotReady);
            ReadyToMeasure = false;
            WatchWindowManager.SetValid(InstrumentToy, false, false);

            if (PrimaryHudModel)
            {
                Facade.InstManager.InstrumentCamera.SetIdle();
            }

            if (ScannerStatus == ScanMode.Active)
            {
                ScannerStatus = ScanMode.Active;
            }
        }

        public ScanMode ScannerStatus
        {
            get => _scannerStatus;

            private set
            {
                //reset the isComputing field in the treeview before overwriting scannerstatus, in other words if we go from scanning to not scanning
                //make sure the treeview knows there is no longer any computing going on, otherwise it will just keep getting value packets
                if (_scannerStatus == ScanMode.Active && value != ScanMode.Active)
                {
                    InstToyVM.IsComputing = false;
                }
                if (_scannerStatus == value)
                {
                    return;
                }
                _scannerStatus = value;

                RaisePropertyChanged(nameof(ScannerStatus));

                // A redraw of this instrument is forced when the status leaves Active while
                // MeasureMode is Scan, or whenever a building exists. Going to Active only turns
                // on the computing flag. Example: Active to Available with MeasureMode Scan sets
                // forceRefresh, so the graphics pane redraws this instrument once.
                var forceRefresh = false;

                if (value == ScanMode.Active)
                {
                    //hook up to the tree view and cause a computing message to appear
                    InstToyVM.IsComputing = true;
                }
                //we need to redraw at least once after scanning, which may be ending in a pause (no StatusEvent.HudStatusScanDone is called by hud scan plugins).
                else if (MeasureMode == InstrumentMeasurementType.Scan) //note : no, do not set the entire MeasureMode smart enum to touch sensing, that isn't true, in fact we are in ABS mode now!
                {
                    //the isComputing should have been flipped off too
                    forceRefresh = true;
                }

                if (InstToyVM.Facade.Building != null)
                {
                    //this is required as part of delete measurements process at building level
                    forceRefresh = true;
                }

                if (forceRefresh)
                {
                    // No redraw happens when the facade has no graphics pane manager.
                    InstToyVM.Facade.GraphicsPaneMgr?.UpdateGraphicsForObjects(InstToyVM.Yield());
                }
            }
        }

        /// <summary>
        /// Clears the searching flag that the ready status set.
        /// </summary>
        public void OnSearchCompleted(InstInterfacePakSearchCompleted pak)
        {
            //NOTE : we are not cutting user out of control currently if probe search times out
            SearchingForProbe = false;
        }

        public bool SearchingForProbe
        {
            get { return _searchingForProbe; }
            private set
            {
                if (value == _searchingForProbe)
                {
                    return;
                }
                _searchingForProbe = value;
                RaisePropertyChanged(nameof(SearchingForProbe));
            }
        }

        /// <summary>
        /// Delegates to the status bindable, which is created on first read.
        /// </summary>
        public InstrumentState CurrentState => InstrumentStatusBindable.CurrentState;

        /// <summary>
        /// Set by tip changes and scan signals. The setter raises no notification, so every caller
        /// that changes it raises MeasureMode itself.
        /// </summary>
        public InstrumentMeasurementType MeasureMode { get; private set; }

        public GARSALIA.Core.NTransform ProbingCameraTransform => LiveInstrument.ProbingCameraTransform;
        public GARSALIA.Core.NTransform ScanningCameraTransform => LiveInstrument.ScanningCameraTransform;
        #endregion


        #region Tooling
        /// <summary>
        /// Same value as RadialOffset, recomputed on every read.
        /// </summary>
        public double CurrentRadialOffset => RadialOffset;

        public double CurrentPlanarOffset => PlanarOffset;
        #endregion

        public void EnqueueNewPacket(InstPak packet)
        {
            LiveInstrument.EnqueueNewPacket(packet);
        }
        /// <summary>
        /// Zero when there is no incoming scan buffer.
        /// </summary>
        public ulong ScanBufferPointCount => IncomingScanBuffer?.ComputeTotalPointCount() ?? 0;

        public GARSALIA.Data.Metrology.ScanBuffer IncomingScanBuffer => LiveInstrument.IncomingScanBuffer;
        /// <summary>
        /// Property to check whether any targets exist so button can be enabled/disabled properly
        /// </summary>
        public bool CanSelectTargets => ((LiveInstrument.SelectableTgts?.targets?.Count ?? 0) > 0);

        /// <summary>
        /// Property to determine whether tooling functions should be accessible at all
        /// </summary>
        public bool AnySelectablesAccomodatingTooling => LiveInstrument.SelectableTgts?.targets?.Any(t => t.targAtt.canAccommodateTooling) ?? false;

        public bool CanSelectAcqProfile => LiveInstrument.CanSelectAcqProfile;

        /// <summary>
        /// Each run opens a new tooling dialog. While it shows, the dialog is kept in _addToolingVm
        /// so ToolingViewModel can expose it; the field is cleared once Show completes.
        /// </summary>
        public ICommand ShowToolingManager => new DelegateCommand(async () =>
        {
            _addToolingVm = new AddToolingViewModel(Facade, InstrumentToy);
            await _addToolingVm.Show();
            _addToolingVm = null;
        });

        private ToolingManager _toolingManager;

        /// <summary>
        /// Created on first read and disposed in OnDispose.
        /// </summary>
        public ToolingManager ToolingManager => _toolingManager ?? (_toolingManager = new ToolingManager(Facade, InstrumentToy));
        /// <summary>
        /// Builds a new list on every read, keeping only the entries that are
        /// ToolingDefinitionBindable.
        /// </summary>
        public IList<ToolingDefinitionBindable> DefinedTooling => ToolingManager.DefinedTooling.OfType<ToolingDefinitionBindable>().ToList();

        /// <summary>
        /// The bindable whose definition is ActiveTooling, skipping the None tooling type. It is
        /// null when ActiveTooling is null, is a None type, or is not among the defined tooling.
        /// </summary>
        public ToolingDefinitionBindable CurrentTooling => DefinedTooling.FirstOrDefault(t => !(t.ToolingDefinition.ToolingDefinitionType is NoneToolingType) && t.ToolingDefinition == ActiveTooling);


        public ToolingDefinition ActiveTooling
        {
            get { return _activeTooling; }
            private set
            {
                _activeTooling = value;

                // Runs after the field is written, because CurrentPlanarOffset and
                // CurrentRadialOffset find CurrentTooling by comparing against ActiveTooling. The
                // controller therefore receives the new tooling's offsets. No property change is
                // raised here.
                InstToyVM.MeasurementController.OnOffsetsChanged(CurrentPlanarOffset, CurrentRadialOffset);
            }
        }

        /// <summary>
        /// After the tooling changes, the facade is asked to refresh the tooling manager; that step
        /// is skipped when Facade is null.
        /// </summary>
        public void SetActiveTooling(ToolingDefinition tooling)
        {
            ActiveTooling = tooling;

            Facade?.RequestRefresh(ToolingManager);
        }

        public bool SendLastUpdateAsMeasurement()
        {
            return LiveInstrument.SendLastUpdateAsMeasurement();
        }
        public bool OnProbeUpdateProcessingCompleted()
        {
            return LiveInstrument.OnProbeUpdateProcessingCompleted();
        }
        /// <summary>
        /// The instrument supplies this radius already converted. RadialOffset and PlanarOffset
        /// compare it against MaxRedProbeRadius.
        /// </summary>
        public double ProbeRadius
        {
            get { return LiveInstrument.ConvertedProbeRadius; }
        }

        /// <summary>
        /// Property to set a notify that a change occurred in the 'CurrentSelectedTarget'
        /// </summary>
        [Refreshable]
        public SelectableTargetViewModel CurrentTip => SelectableTargetsViewModels?.Any(s => s.SelectableTarget.name == LiveInstrument.CurrentSelectedTarget?.name) == true ? SelectableTargetsViewModels?.First(s => s.SelectableTarget.name == LiveInstrument.CurrentSelectedTarget?.name) : null;

        public targetType TargetType => LiveInstrument.TargetType;

        public bool CanGoToHome => LiveInstrument.CanGoToHome;

        public bool CanDriveToPoint => LiveInstrument.CanDriveToPoint;

        public bool HasScannerSwitch => LiveInstrument.HasScannerSwitch;
        public bool CanAcceptBeginEndScanCommands => LiveInstrument.CanAcceptBeginEndScanCommands;

        public bool CanAcceptMeasureStopMeasureCommands => LiveInstrument.CanAcceptMeasureStopMeasureCommands;

        /// <summary>
        /// False when there is no instrument view model, when it has no connection attributes, or
        /// when the flag is not set.
        /// </summary>
        public bool CanAcceptReinitializeCommand => InstToyVM?.ConnectionAttributes?.canAcceptReinitializeCommand == true;

        /// <summary>
        /// In probe modes the button needs probing support and measure/stop support. In Scan mode
        /// it needs scanning support, begin/end scan support and a scanner status other than
        /// Available. Example: MeasureMode Scan, ScannerStatus Active, HasScanning true and
        /// begin/end accepted enables the button even when HasProbing is false.
        /// </summary>
        public bool MeasureButtonIsEnabled => (HasProbing && MeasureMode != InstrumentMeasurementType.Scan && CanAcceptMeasureStopMeasureCommands)
                                              || (HasScanning && MeasureMode == InstrumentMeasurementType.Scan && ScannerStatus != ScanMode.Available && CanAcceptBeginEndScanCommands)
                                              ;

        public bool ScanningIsActive => ScannerStatus == ScanMode.Active;

        /// <summary>
        /// Also false while the measurement controller's auto measurement target is on.
        /// </summary>
        public bool ScanningIsInActive => !ScanningIsActive && !MeasurementController.AutoMeasurementTargetEnabled;

        /// <summary>
        /// Scanning support is taken from whether a scan filter profile exists.
        /// </summary>
        public bool HasScanning => LiveInstrument.ScanFilterProfile != null;

        public bool HasProbing => LiveInstrument.HasProbing;

        public BoolValue PowerLock
        {
            get
            {
                // Built once. The label is the translated power lock name, or empty without a
                // power lock, and both visibility and enabled follow HasPowerLock. A user toggle
                // creates a TogglePowerLockCommand that carries the BoolValue's BuildingValue.
                if (_powerLock == null)
                {
                    _powerLock = new BoolValue(() => LiveInstrument.HasPowerLock ? LiveInstrument.PowerLockName.Translate() : string.Empty);
                    _powerLock.DataSource = () => (LiveInstrument.PowerLockEnabled);
                    _powerLock.OnUserChanged = () => new TogglePowerLockCommand(Facade, InstrumentToy, _powerLock.BuildingValue);
                    _powerLock.VisibilityCheck = () => LiveInstrument.HasPowerLock;
                    _powerLock.EnabledCheck = () => LiveInstrument.HasPowerLock;
                }
                return _powerLock;
            }
        }

        /// <summary>
        /// Created on first read and disposed in OnDispose.
        /// </summary>
        [Refreshable]
        public LevelCompensatorBindable LevelCompensatorBindable => _levelCompensatorBindable ?? (_levelCompensatorBindable = new LevelCompensatorBindable(Facade, InstrumentToy));

        /// <summary>
        /// Created on first read; weather update packets refresh it through ProcessorRefresh.
        /// </summary>
        public WeatherDataViewModel WeatherDataViewModel => _weatherDataViewModel ?? (_weatherDataViewModel = new WeatherDataViewModel(Facade, this));

        #region battery status

        public int BatteryStateOfCharge => LiveInstrument.BatteryStateOfCharge;
        public bool IsBatteryCharging => LiveInstrument.IsBatteryCharging;

        public bool ShowBatteryIcon => LiveInstrument.ShowVMBatteryIcon;

        #endregion


        #region Calculated Compensation Distances consuming tooling, or in older usage applying inst setting compensation values

        public double RadialOffset
        {
            get
            {
                // There are three cases. Below MaxRedProbeRadius, or with no current tip, the
                // result is the probe radius. Otherwise it is the current tooling's radial offset
                // when tooling is active, else the tip's radial offset converted from instrument
                // units to building length units. Above the threshold, with a tip but no building
                // converter, it stays 0. Example: ProbeRadius 0.1 gives 0.1 whatever the tooling.
                double radialOffset = 0;
                if (ProbeRadius >= MaxRedProbeRadius &&
                    CurrentTip != null)
                {
                    var converter = Facade?.Building?.Converter;
                    if (converter != null)
                    {
                        if (CurrentTooling != null)
                        {
                            // Tooling offsets are used as stored, with no unit conversion.
                            radialOffset = CurrentTooling.ToolingDefinition.RadialOffset;
                        }
                        else
                        {
                            radialOffset =
                                GARSALIA.Core.UnitOfLength.Convert(CurrentTip.SelectableTarget.radialOffset, InstUnits.LengthUnits,
                                    converter.BuildingUnits.LengthUnits);
                        }
                    }
                }
                else
                {
                    radialOffset = ProbeRadius;
                }
                return radialOffset;
            }
        }

        public double PlanarOffset
        {
            get
            {
                // Same rules as RadialOffset, using the planar values. OnTipChangeFromInstrument
                // and the ActiveTooling setter pass both offsets to the measurement controller.
                double planarOffset = 0;
                if (ProbeRadius >= MaxRedProbeRadius &&
                    CurrentTip != null)
                {
                    var converter = Facade?.Building?.Converter;
                    if (converter != null)
                    {
                        if (CurrentTooling != null)
                        {
                            planarOffset = CurrentTooling.ToolingDefinition.PlanarOffset;
                        }
                        else
                        {
                            planarOffset =
                                GARSALIA.Core.UnitOfLength.Convert(CurrentTip.SelectableTarget.planarOffset, InstUnits.LengthUnits,
                                    converter.BuildingUnits.LengthUnits);
                        }
                    }
                }
                else
                {
                    planarOffset = ProbeRadius;
                }
                return planarOffset;
            }
        }
        #endregion

        #region Drive to close targets

        public bool CancelDriveToPoint()
        {
            return LiveInstrument.CancelDriveToPoint();
        }

        public bool CancelSearchForTarget()
        {
            return LiveInstrument.CancelSearchForTarget();
        }

        public bool CancelWaitingForTarget()
        {
            return LiveInstrument.CancelWaitingForTarget();
        }

        #endregion Drive to close targets

        public void SendInstrumentToHomePosition()
        {
            LiveInstrument.SendInstrumentToHomePosition();
        }

        #region Cycle Instrument Settings

        /// <summary>
        /// Moves to the next acquisition profile, wrapping to the first after the last, and applies
        /// it through SetAquisitionProfileCommand. It needs at least two profiles. Example: three
        /// profiles with the current one at index 2 give index 3, which wraps to 0. If
        /// CurrentProfile is not in the list, IndexOf returns -1 and the first profile is chosen.
        /// </summary>
        public void CycleAcquisitionProfiles()
        {
            if (CanSelectAcqProfile)
            {
                if (MyAcqProfiles.Count > 1)
                {
                    var index = MyAcqProfiles.IndexOf(CurrentProfile);
                    index++;
                    if (index > MyAcqProfiles.Count - 1)
                    {
                        index = 0;
                    }
                    var command = new SetAquisitionProfileCommand(Facade, InstrumentToy, MyAcqProfiles[index]);
                    command.Run();
                }
            }
        }

        /// <summary>
        /// Same wrap-around stepping over the selectable target view models. It runs only when a
        /// current tip is found, so a missing tip never falls through to the first target.
        /// </summary>
        public void CycleTargets()
        {
            if (SelectableTargetsViewModels?.Count > 1 && CurrentTip != null)
            {
                var index = SelectableTargetsViewModels.IndexOf(CurrentTip);
                index++;
                if (index > SelectableTargetsViewModels.Count - 1)
                {
                    index = 0;
                }
                var command = new SetSelectableTargetCommand(Facade, InstrumentToy, SelectableTargetsViewModels[index].SelectableTarget);
                command.Run();
            }
        }

        /// <summary>
        /// Steps through enabled tooling that is not of the None type, and after the last entry
        /// goes to no tooling. With enabled A and B: no current tooling picks A, A picks B, and B
        /// runs past the end and picks null. Tooling missing from the filtered list gives IndexOf
        /// -1, so A is picked. With fewer than two entries, or no current tip, nothing changes.
        /// </summary>
        public void CycleTooling()
        {
            if (CurrentTip == null)
            {
                return;
            }
            var list = DefinedTooling.Where(t => t.Enabled).Select(t => t.ToolingDefinition).Where(t => !(t.ToolingDefinitionType is NoneToolingType)).ToList();
            if (list.Count > 1)
            {
                var newTooling = list[0];
                if (CurrentTooling != null)
                {
                    var tip = CurrentTooling.ToolingDefinition;
                    var index = list.IndexOf(tip);
                    index++;
                    if (index < list.Count)
                    {
                        newTooling = list[index];
                    }
                    else
                    {
                        newTooling = null;
                    }
                }
                var command = new SetToolingCommand(Facade, InstrumentToy, newTooling);
                command.Run();
            }
        }

        #endregion Cycle Instrument Settings

        public bool PrepareInstrumentForDrivenMeasurement()
        {
            return LiveInstrument.PrepareInstrumentForDrivenMeasurement();
        }

        public void ShowSettings(string setting, out InstrumentAction act)
        {
            LiveInstrument.ShowSettings(setting, out act);
        }

        public void RequestModelUpdate()
        {
            LiveInstrument.RequestModelUpdate();
        }

        #region Input Behavior Buttons

        /// <summary>
        /// Set by SetupTargetSearchProfile and by the TSP button. It stays null after
        /// WrapInstrumentActions when the instrument has no target search profile.
        /// </summary>
        public InstrumentActionViewModel TargSearchProfileBind { get; private set; }

        public InstrumentActionViewModel DriveToPointProfileBind { get; private set; }

        public InstrumentActionViewModel MeasureLevelProfileBind { get; private set; }

        public InstrumentActionViewModel ScanFilterProfileBind { get; private set; }
        /// <summary>
        /// Property to expose the Tsp button
        /// </summary>
        [Refreshable]
        public ButtonValue ShowTargetSearchParameters
        {
            get
            {
                if (_showTargetSearchParameters == null)
                {
                    // Each click builds a new bindable from the instrument's current target search
                    // profile, with SetupTargetSearchProfile as its update callback, and shows it.
                    // The click handler returns null rather than a command.
                    _showTargetSearchParameters = new ButtonValue(() => Strings.TSP, () => Strings.TSP, DisplayPropertyTooltip.None, HorizontalAlignment.Center);
                    _showTargetSearchParameters.OnUserClicked = () =>
                    {
                        TargSearchProfileBind = CreateInstrumentActionBindable(LiveInstrument.TargetSearchProfile, SetupTargetSearchProfile);
                        TargSearchProfileBind.ShowAndForget();
                        return null;
                    };
                    // Visible only when the instrument can search for a probe.
                    _showTargetSearchParameters.VisibilityCheck = () => LiveInstrument.CanSearchForProbe;
                }
                return _showTargetSearchParameters;
            }
        }
        /// <summary>
        /// Property to expose the DriveToPoint button
        /// </summary>
        public ButtonValue ShowDriveToPointParameters
        {
            get
            {
                if (_showDriveToPointParameters == null)
                {
                    // Same pattern as the target search button, but for the drive-to-point profile
                    // and its setup method.
                    _showDriveToPointParameters = new ButtonValue(() => Strings.DP, () => Strings.DP, DisplayPropertyTooltip.None, HorizontalAlignment.Center);
                    _showDriveToPointParameters.OnUserClicked = () =>
                    {
                        DriveToPointProfileBind = CreateInstrumentActionBindable(LiveInstrument.DriveToPointProfile, SetupDriveToPointProfile);
                        DriveToPointProfileBind.ShowAndForget();
                        return null;
                    };
                    _showDriveToPointParameters.VisibilityCheck = () => LiveInstrument.CanDriveToPoint;
                }
                return _showDriveToPointParameters;
            }
        }
        /// <summary>
        /// Property to expose the MeasureLevel button
        /// </summary>
        [Refreshable]
        public ButtonValue MeasureLevel
        {
            get
            {
                if (_measureLevel == null)
                {
                    // Clicking sends MeasureLevel straight to the instrument, with no profile
                    // dialog.
                    _measureLevel = new ButtonValue(() => Strings.Level, () => Strings.Level, DisplayPropertyTooltip.None, HorizontalAlignment.Center);
                    _measureLevel.OnUserClicked = () =>
                    {
                        LiveInstrument.MeasureLevel();
                        return null;
                    };
                    _measureLevel.VisibilityCheck = () => LiveInstrument.CanMeasureLevel;
                }
                return _measureLevel;
            }
        }
        /// <summary>
        /// Property to expose the Reinitialize button
        /// </summary>
        [Refreshable]
        public ButtonValue Reinitialize
        {
            get
            {
                if (_reinitialize == null)
                {
                    _reinitialize = new ButtonValue(() => Strings.Re_Initialize, () => Strings.Re_Initialize, DisplayPropertyTooltip.None, HorizontalAlignment.Center);
                    _reinitialize.OnUserClicked = () =>
                    {
                        LiveInstrument.Reinitialize();
                        return null;
                    };
                    // Visibility follows the reinitialize flag in the connection attributes of the
                    // current instrument view model.
                    _reinitialize.VisibilityCheck = () => InstToyVM.ConnectionAttributes.canAcceptReinitializeCommand;
                }
                return _reinitialize;
            }
        }

        /// <summary>
        /// Property to expose the VideoDrive button
        /// </summary>
        [Refreshable]
        public ButtonValue ShowVideoDrive
        {
            get
            {
                if (_showVideoDrive == null)
                {
                    // Clicking opens video drive on the instrument; the button is visible only
                    // with video support.
                    _showVideoDrive = new ButtonValue(() => Strings.Video_Drive, () => Strings.Video_Drive, DisplayPropertyTooltip.None, HorizontalAlignment.Center);
                    _showVideoDrive.OnUserClicked = () =>
                    {
                        LiveInstrument.ShowVideoDrive();
                        return null;
                    };
                    _showVideoDrive.VisibilityCheck = () => LiveInstrument.HasVideoSupport;
                }
                return _showVideoDrive;
            }
        }

        #endregion

        public List<SelectableTargetViewModel> SelectableTargetsViewModels
        {
            get
            {
                // Built only once, on the first read after the instrument has a target list; until
                // then the property returns null. Each target view model gets a lookup that finds
                // its target again by the captured name each time it is called, so it sees later
                // changes to that target's fields.
                if (_selectableTargetVms == null && LiveInstrument.SelectableTgts != null)
                {
                    _selectableTargetVms = new List<SelectableTargetViewModel>();
                    foreach (var target in LiveInstrument.SelectableTgts.targets)
                    {
                        string targetName = target.name;
                        // Captured per iteration, so each lambda keeps its own target's name and
                        // type.
                        targetType? tgtType = target.targAtt?.targType;

                        var vm = new SelectableTargetViewModel(Facade, this, 
                                                              () =>
                                                              {
                                                                  var t = LiveInstrument.SelectableTgts.targets.FirstOrDefault(
                                                                          t2 => t2.name == targetName);

                                                                  if (tgtType == targetType.kugelaufsatz || tgtType == targetType.kugelaufsatz_red)
                                                                  {
                                                                      //for kugelaufsatz tips the stated offset is nominal radius only - we need the fitted radius (measured with the probe)
                                                                      t.radialOffset = t.planarOffset = LiveInstrument.ProbeRadius;
                                                                  }
                                                                  return t;
                                                              }, 
                                                              () => (TargetType == targetType.toolTracker3hrSafe 
                                                                     || TargetType == targetType.toolTracker6hrSafe));
                        _selectableTargetVms.Add(vm);
                    }
                }
                return _selectableTargetVms;
            }
        }

        /// <summary>
        /// Acquisition profile bindables owned by this instance. SetupProbingProfiles clears and
        /// refills the same collection instead of replacing it, so existing bindings keep working.
        /// </summary>
        public SafeObservableCollection<InstrumentActionViewModel> MyAcqProfiles { get; private set; }

        [Refreshable]
        public AddToolingViewModel ToolingViewModel => _addToolingVm;

        public InstrumentActionViewModel CurrentProfile
        {
            // The bindable whose InstrumentAction equals the instrument's current profile under
            // ==; null when none matches.
            get => MyAcqProfiles?.FirstOrDefault(t => t.InstrumentAction == LiveInstrument.CurrentProfile);
            set
            {
                // Null is ignored; a selection is applied on the instrument first and then
                // announced.
                if (value != null)
                {
                    LiveInstrument.SetCurrentActionProfile(value.InstrumentAction);
                    RaisePropertyChanged(nameof(CurrentProfile));
                }
            }
        }
        /// <summary>
        /// Rebuilds every profile bindable from the instrument's current profiles. Each bind is set
        /// to null before its setup runs, because setup leaves it unchanged when the instrument
        /// lacks that profile; without this a bind from an earlier state would remain. Last,
        /// ScannerStatus becomes Active when a scan filter profile exists, else Available.
        /// </summary>
        public void WrapInstrumentActions()
        {
            SetupProbingProfiles();
            TargSearchProfileBind = null;
            SetupTargetSearchProfile();
            DriveToPointProfileBind = null;
            SetupDriveToPointProfile();
            MeasureLevelProfileBind = null;
            SetupMeasureLevelProfile();
            ScanFilterProfileBind = null;
            SetupScanFilterProfile();
            ScannerStatus = HasScanning ? ScanMode.Active : ScanMode.Available;
        }

        /// <summary>
        /// Rebuilds the acquisition profile list. For each instrument profile it uses the action
        /// from a bindable edit when the action types match, else the last applied preset of that
        /// type for this model. A chosen action that differs from the instrument's profile is
        /// pushed back with UpdateActionProfile. If it replaces the current profile, the
        /// instrument's current profile is switched too. Profiles with no such action are listed
        /// unchanged.
        /// </summary>
        private void SetupProbingProfiles(InstrumentAction instrumentAction = null)
        {
            var instrumentActions = new List<InstrumentAction>();

            if (LiveInstrument.CurrentProbingProfiles != null)
            {
                foreach (var profile in LiveInstrument.CurrentProbingProfiles?.acs)
                {
                    var action = instrumentAction?.ActionType == profile.ActionType ? instrumentAction :
                        OverwriteSettingsProfile<InstrumentConfigurationProfileSettings>.Instance
                        .GetLastAppliedPresetsForModelID(InstrumentAddInIdentifier, profile).FirstOrDefault(p => p.ActionType == profile.ActionType);
                    if (action != null)
                    {
                        var instrumentActionToAdd = action;
                        if (!instrumentActionToAdd.Equals(profile))
                        {
                            UpdateActionProfile(instrumentActionToAdd);
                        }
                        instrumentActions.Add(instrumentActionToAdd);
                        if (profile == LiveInstrument.CurrentProfile && !instrumentActionToAdd.Equals(profile))
                        {
                            LiveInstrument.CurrentProfile = instrumentActionToAdd;
                        }
                    }
                    else
                    {
                        instrumentActions.Add(profile);
                    }
                }
            }
            // Each bindable calls SetupProbingProfiles with its edited action, so one edit reruns
            // this whole rebuild. The Select is lazy and is enumerated by the collection
            // constructor or by AddRange.
            var actions = instrumentActions.Select(p => CreateInstrumentActionBindable(p, SetupProbingProfiles));
            if (MyAcqProfiles == null)
            {
                MyAcqProfiles = new SafeObservableCollection<InstrumentActionViewModel>(actions) { NeverOnUiThread = false };
            }
            else
            {
                MyAcqProfiles.Clear();
                MyAcqProfiles.AddRange(actions);
            }

            //run the get current profile again to sync up to items in list if anything has been tweaked
            SyncCurrentProfile();
            RaisePropertyChanged(nameof(MyAcqProfiles));
            // The instrument receives the final list last, after the collection and the current
            // profile are in step.
            LiveInstrument.SyncInstrumentActions(instrumentActions);
        }

        /// <summary>
        /// Takes the action from a bindable edit, or else the last applied preset for this model.
        /// It writes that action to the instrument only when it differs, then wraps the resulting
        /// profile in a new bindable whose edits come back here. Nothing happens when the
        /// instrument has no target search profile.
        /// </summary>
        private void SetupTargetSearchProfile(InstrumentAction instrumentAction = null)
        {
            if (LiveInstrument.TargetSearchProfile != null)
            {
                var instrumentActionToAdd = instrumentAction ?? OverwriteSettingsProfile<InstrumentConfigurationProfileSettings>.Instance
                                            .GetLastAppliedPresetsForModelID(InstrumentAddInIdentifier, LiveInstrument.TargetSearchProfile).FirstOrDefault();
                if (instrumentActionToAdd != null)
                {
                    if (!LiveInstrument.TargetSearchProfile.Equals(instrumentActionToAdd))
                    {
                        LiveInstrument.TargetSearchProfile = instrumentActionToAdd;
                    }
                }
                TargSearchProfileBind = CreateInstrumentActionBindable(LiveInstrument.TargetSearchProfile, SetupTargetSearchProfile);
                RaisePropertyChanged(nameof(TargSearchProfileBind));
            }
        }

        /// <summary>
        /// Same flow as SetupTargetSearchProfile, for the drive-to-point profile.
        /// </summary>
        private void SetupDriveToPointProfile(InstrumentAction instrumentAction = null)
        {
            if (LiveInstrument.DriveToPointProfile != null)
            {
                var instrumentActionToAdd = instrumentAction ?? OverwriteSettingsProfile<InstrumentConfigurationProfileSettings>.Instance
                                            .GetLastAppliedPresetsForModelID(InstrumentAddInIdentifier, LiveInstrument.DriveToPointProfile).FirstOrDefault();
                if (instrumentActionToAdd != null)
                {
                    if (!LiveInstrument.DriveToPointProfile.Equals(instrumentActionToAdd))
                    {
                        LiveInstrument.DriveToPointProfile = instrumentActionToAdd;
                    }
                }
                DriveToPointProfileBind = CreateInstrumentActionBindable(LiveInstrument.DriveToPointProfile, SetupDriveToPointProfile);
                RaisePropertyChanged(nameof(DriveToPointProfileBind));
            }
        }

        /// <summary>
        /// Same flow as SetupTargetSearchProfile, for the measure level profile.
        /// </summary>
        private void SetupMeasureLevelProfile(InstrumentAction instrumentAction = null)
        {
            if (LiveInstrument.MeasureLevelProfile != null)
            {
                var instrumentActionToAdd = instrumentAction ?? OverwriteSettingsProfile<InstrumentConfigurationProfileSettings>.Instance
                                            .GetLastAppliedPresetsForModelID(InstrumentAddInIdentifier, LiveInstrument.MeasureLevelProfile).FirstOrDefault();
                if (instrumentActionToAdd != null)
                {
                    if (!LiveInstrument.MeasureLevelProfile.Equals(instrumentActionToAdd))
                    {
                        LiveInstrument.MeasureLevelProfile = instrumentActionToAdd;
                    }
                }
                MeasureLevelProfileBind = CreateInstrumentActionBindable(LiveInstrument.MeasureLevelProfile, SetupMeasureLevelProfile);
                RaisePropertyChanged(nameof(MeasureLevelProfileBind));
            }
        }

        /// <summary>
        /// Scan filter variant that takes a sequence. Actions with no parameters are pushed to the
        /// instrument as they are. Then the first action of the sequence, or of the last applied
        /// presets when none is given, replaces the instrument's scan filter if it differs. An
        /// empty sequence is used as given, so presets are not consulted and the filter stays as it
        /// was.
        /// </summary>
        private void SetupScanFilterProfile(IEnumerable<InstrumentAction> instrumentActions = null)
        {
            if (LiveInstrument.ScanFilterProfile != null)
            {
                var instrumentActionWithOption = instrumentActions?.Where(i => !i.parameters.Any()).ToList();
                if (instrumentActionWithOption != null && instrumentActionWithOption.Any())
                {
                    instrumentActionWithOption.ForEach(p => LiveInstrument.UpdateActionProfile(p));
                }

                var instrumentActionWithSettingsToAdd = instrumentActions?.ToList() ?? OverwriteSettingsProfile<InstrumentConfigurationProfileSettings>.Instance.GetLastAppliedPresetsForModelID(InstrumentAddInIdentifier, LiveInstrument.ScanFilterProfile);

                if (instrumentActionWithSettingsToAdd.Any())
                {
                    var instrumentActionWithSettings = instrumentActionWithSettingsToAdd.FirstOrDefault();
                    if (instrumentActionWithSettings != null)
                    {
                        if (!LiveInstrument.ScanFilterProfile.Equals(instrumentActionWithSettings))
                        {
                            LiveInstrument.ScanFilterProfile = instrumentActionWithSettings;
                        }
                    }
                }
                // The bindable's single edited action is wrapped as a one-item sequence so it
                // re-enters this method.
                ScanFilterProfileBind = CreateInstrumentActionBindable(LiveInstrument.ScanFilterProfile, act =>
                {
                    SetupScanFilterProfile(act.Yield());
                });
                RaisePropertyChanged(nameof(ScanFilterProfileBind));
            }
        }

        /// <summary>
        /// Raises CurrentProfile only when the instrument's current profile is the action of one of
        /// the listed bindables, so bound selectors update after a rebuild.
        /// </summary>
        private void SyncCurrentProfile()
        {
            var prof = LiveInstrument.CurrentProfile;
            if (prof != null && MyAcqProfiles != null)
            {
                foreach (var act in MyAcqProfiles)
                {
                    if (act.InstrumentAction == prof)
                    {
                        RaisePropertyChanged(nameof(CurrentProfile));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Called on connect and on scanner on/off: it rebuilds all profile bindables, then
        /// announces the current profile.
        /// </summary>
        private void SetupBindables()
        {
            WrapInstrumentActions();
            OnCurrentProfileChanged();
        }

        #region EventBroker Handlers

        /// <summary>
        /// Logs with a stack trace and returns null when the action is null. The bindable gets a
        /// copy made by MakeCopy, not the instrument's own action. When that copy compares equal to
        /// the original under ==, its name is set to the literal temp.
        /// </summary>
        private InstrumentActionViewModel CreateInstrumentActionBindable(InstrumentAction action, Action<InstrumentAction> onUpdate)
        {
            if (action == null)
            {
                logger.Error($"Trying to create InstrumentActionBindable for a null {nameof(InstrumentAction)} {new StackTrace()}");
                return null;
            }

            InstrumentAction copyOfAction = action.MakeCopy();

            if (action == copyOfAction)
            {
                copyOfAction.name = "temp";
            }
            return new InstrumentActionViewModel(Facade, copyOfAction, InstrumentToy, onUpdate);
        }
            
        /// <summary>
        /// Set to true at the end of each connect.
        /// </summary>
        private bool ConnectedBefore { get; set; }

        /// <summary>
        /// Handles the connected status in order. It builds kinematics for the graphics model using
        /// the model ID from the connection attributes, rebuilds the bindables, then tells the
        /// instrument view model it is connected.
        /// </summary>
        private void OnDidConnect()
        {
            logger.Info($"{nameof(LiveInstrumentViewModel)}::{nameof(OnDidConnect)} Called");
            logger.Info($"{nameof(LiveInstrumentViewModel)}::{nameof(OnDidConnect)} ModelID = " + InstToyVM.ConnectionAttributes.modelID);

            var modelID = InstToyVM.ConnectionAttributes.modelID;
            var model = InstToyVM.Graphics.InstModel;
            LiveInstrument.AcceptModelAndBuildKinematics(model, InstrumentModelFileParser.ModelingDirectory, modelID);
            SetupBindables();
            InstToyVM.OnInstrumentConnected();

            ConnectedBefore = true;

            logger.Info($"{nameof(LiveInstrumentViewModel)}::{nameof(OnDidConnect)} Complete");
        }

        /// <summary>
        /// Disconnects this instrument through a DisconnectInstrumentCommand. Used for the
        /// termination packet and for the add-in-process-killed status.
        /// </summary>
        private async Task OnConnectionUnexpectedlyTerminated()
        {
            var command = new DisconnectInstrumentCommand(Facade, InstrumentToy.YieldList(), true, true);
            await command.Run();
        }

        /// <summary>
        /// Stores the new connection attributes, switches the graphics model to the model ID and
        /// file name they carry, then sets up the initial add-in transforms for that model ID.
        /// </summary>
        private async Task OnConnectionAttributesUpdate(InstPakConnectionAttributesUpdate attributesPak)
        {
            //first set the connection attributes
            InstToyVM.ConnectionAttributes = attributesPak.attributesUpdate;
            InstToyVM.UpdateInstrumentGraphicsModel(attributesPak.attributesUpdate.modelID, attributesPak.attributesUpdate.modelFileName);
            LiveInstrument.EstablishInitialAddInTransforms(InstrumentModelFileParser.ModelingDirectory, attributesPak.attributesUpdate.modelID);
        }

        /// <summary>
        /// Maps each instrument status to a state on InstrumentStatusBindable, flag changes and
        /// toasts. Before a new toast is shown, the handler removes the toasts it replaces; for
        /// example, error removes precondition, warning, drift and waiting toasts, and done and
        /// starting check clear most toast kinds. Statuses with no case, and unknown, do nothing.
        /// </summary>
        private async Task OnStatusUpdate(StatusChangedEventArgs args)
        {
            logger.Debug("OnStatusUpdate called..." + args.hudStat);

            switch (args.hudStat)
            {
                case hudStatusType.error:
                    InstToyVM.RemoveToast(hudStatusType.precondition);
                    InstToyVM.RemoveToast(hudStatusType.warning);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusDriftDetected);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusApplyingPreset);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusWaitingForEUserNoInput);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusWaitingForEUser);
                    var message = new InstrumentStatusShowToastPayload(InstToyVM, Strings.Error_Message__ + InstrumentToy.Name, args.generalStatusMsg.Translate(), hudStatusType.error,
                        ToastSeverity.Error);
                    InstToyVM.ShowToast(message);
                    break;
                case hudStatusType.connected:
                    OnDidConnect();
                    break;
                // A killed add-in process disconnects the same way as the termination packet.
                case hudStatusType.HudStatusAddInProcessWasMurdered:
                    await OnConnectionUnexpectedlyTerminated();
                    break;
                case hudStatusType.HudStatusWaitingForEUserNoInput:
                case hudStatusType.HudStatusWaitingForEUser:
                case hudStatusType.HudStatusApplyingPreset:
                    InstToyVM.RemoveToast(hudStatusType.precondition);
                    InstToyVM.RemoveToast(hudStatusType.warning);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusDriftDetected);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusApplyingPreset);
                    // Both waiting statuses and applying preset mark the instrument as needing
                    // user action. The toast is keyed by the exact status, so the matching
                    // canceled, acknowledged or done status can remove it later.
                    InstrumentStatusBindable.SetCurrentState(InstrumentState.UserActionRequired);
                    var toast = new InstrumentStatusShowToastPayload(InstToyVM, Strings.Waiting_for_Instrument__ + InstToyVM.Name.BindableText, args.generalStatusMsg.Translate(), args.hudStat,
                        ToastSeverity.Status);
                    InstToyVM.ShowToast(toast);
                    break;
                case hudStatusType.HudStatusWaitingForEUserCanceled:
                    InstToyVM.RemoveToast(hudStatusType.HudStatusWaitingForEUser);
                    break;
                case hudStatusType.HudStatusWaitingForEUserAcknowledged:
                    InstToyVM.RemoveToast(hudStatusType.HudStatusWaitingForEUserNoInput);
                    break;
                case hudStatusType.HudStatusApplyingPresetDone:
                    InstToyVM.RemoveToast(hudStatusType.HudStatusApplyingPreset);
                    break;
                case hudStatusType.notReady:
                    SetInstrumentToNotReadyState();
                    break;
                case hudStatusType.HudStatusStartingCheck:
                    InstrumentStatusBindable.SetCurrentState(InstrumentState.StartCheck);
                    // Starting check counts as ready to measure and marks the watch window entry
                    // valid, the opposite of notReady.
                    ReadyToMeasure = true;
                    WatchWindowManager.SetValid(InstrumentToy, true, false);
                    InstToyVM.RemoveToast(hudStatusType.precondition);
                    InstToyVM.RemoveToast(hudStatusType.error);
                    InstToyVM.RemoveToast(hudStatusType.warning);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusDriftDetected);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusApplyingPreset);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusWaitingForEUserNoInput);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusWaitingForEUser);
                    break;
                case hudStatusType.ready:
                    InstrumentStatusBindable.SetCurrentState(InstrumentState.Normal);
                    // The ready state marks the probe as being searched for. Only a
                    // search-completed packet clears the flag.
                    SearchingForProbe = true;
                    break;
                case hudStatusType.HudStatusFollowMode:
                    InstrumentStatusBindable.SetCurrentState(InstrumentState.FollowModeActive);
                    break;
                case hudStatusType.HudStatusScanning:
                    // Scanning, measuring, computing and done all set PerformingMeasurement; in
                    // this switch only measureStopped clears it.
                    PerformingMeasurement = true;
                    InstrumentStatusBindable.SetCurrentState(InstrumentState.Measuring);
                    break;
                case hudStatusType.measuring:
                    PerformingMeasurement = true;
                    InstrumentStatusBindable.SetCurrentState(InstrumentState.Measuring);
                    break;
                case hudStatusType.HudStatusComputing:
                    PerformingMeasurement = true;
                    InstrumentStatusBindable.SetCurrentState(InstrumentState.Computing);
                    break;
                case hudStatusType.driving:
                    InstrumentStatusBindable.SetCurrentState(InstrumentState.Driving);
                    break;
                case hudStatusType.HudStatusDone:
                    PerformingMeasurement = true;
                    InstrumentStatusBindable.SetCurrentState(InstrumentState.Complete);
                    InstToyVM.RemoveToast(hudStatusType.precondition);
                    InstToyVM.RemoveToast(hudStatusType.error);
                    InstToyVM.RemoveToast(hudStatusType.warning);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusFatalError);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusDriftDetected);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusApplyingPreset);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusWaitingForEUserNoInput);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusWaitingForEUser);
                    break;
                case hudStatusType.measureStopped:
                    //done with the measurement transactions
                    //but if we set this to false during scanning, it may get tapped many times during old points being melted or what not.
                    PerformingMeasurement = false;
                    break;
                case hudStatusType.precondition:
                    InstToyVM.RemoveToast(hudStatusType.warning);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusApplyingPreset);
                    var currentStatusMessage = new InstrumentStatusShowToastPayload(InstToyVM, Strings.Precondition__ + InstToyVM.Name.BindableText, args.generalStatusMsg.Translate(),
                        args.hudStat,
                        ToastSeverity.Status);
                    InstToyVM.ShowToast(currentStatusMessage);
                    break;
                case hudStatusType.warning:
                    InstToyVM.RemoveToast(hudStatusType.precondition);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusApplyingPreset);
                    var tipMessage = new InstrumentStatusShowToastPayload(InstToyVM, Strings.Warning__ + InstToyVM.Name.BindableText, args.generalStatusMsg.Translate(), args.hudStat,
                        ToastSeverity.Warning);
                    InstToyVM.ShowToast(tipMessage);
                    break;
                case hudStatusType.HudStatusFatalError:
                    InstToyVM.RemoveToast(hudStatusType.precondition);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusApplyingPreset);
                    // Fatal errors are shown with warning severity under the warning title. They
                    // are keyed as HudStatusFatalError so HudStatusDone can remove them.
                    var fatalToast = new InstrumentStatusShowToastPayload(InstToyVM, Strings.Warning__ + InstToyVM.Name.BindableText, args.generalStatusMsg.Translate(),
                        hudStatusType.HudStatusFatalError, ToastSeverity.Warning);
                    InstToyVM.ShowToast(fatalToast);
                    break;
                case hudStatusType.HudStatusDriftDetected:
                    InstToyVM.RemoveToast(hudStatusType.precondition);
                    InstToyVM.RemoveToast(hudStatusType.warning);
                    InstToyVM.RemoveToast(hudStatusType.HudStatusApplyingPreset);
                    // A drift toast appears only when the status carries a non-empty message.
                    if (args.generalStatusMsg?.Length > 0)
                    {
                        var message1 = new InstrumentStatusShowToastPayload(InstToyVM, InstToyVM.Name.BindableText, args.generalStatusMsg.Translate(), args.hudStat, ToastSeverity.Notification);
                        InstToyVM.ShowToast(message1);
                    }
                    break;
                case hudStatusType.unknown:
                    break;
            }

        }

        private void OnTipChangeFromInstrument()
        {
            // Mode goes back to Probe, or to Scan for scanner target types. The handler then plays
            // the tip change sound, passes the recomputed offsets to the measurement controller,
            // redraws this instrument and refreshes all bound properties.
            MeasureMode = InstrumentMeasurementType.Probe;
            //do this as a safeguard, but can this really happen?
            if (TargetAttributes.IsScanner(TargetType))
            {
                MeasureMode = InstrumentMeasurementType.Scan;
            }

            InstToyVM.SoundManager?.OnInstrumentTipChange();

            var controller = InstToyVM.MeasurementController;
            controller.OnOffsetsChanged(PlanarOffset, RadialOffset);
            //this SHOULD clear out the duration key points that existed before a tip switch, because
            //they aren't applicable to the new data acquisition state; but only if I set the rules for the
            //feature up correctly in data framework.
            controller.OnProbeUpdate();

            InstToyVM.Facade.GraphicsPaneMgr?.UpdateGraphicsForObjects(InstToyVM.Yield());

            ProcessorRefresh();
        }

        private async Task OnProbeUpdate(InstInterfacePakProbeUpdate pak)
        {
            // Marks the watch window as updated and queues the probe data for graphics in a new
            // packet. It then awaits the measurement controller's probe update.
            WatchWindowManager.ReceiveProbeUpdate(InstrumentToy);
            var probeUpdate = new InstPakProbeUpdate() { data = pak.data };
            InstToyVM.Graphics.GraphicQueue.Enqueue(probeUpdate);
                await InstToyVM.MeasurementController.OnProbeUpdate();
        }

        private void OnProbeMeasurement(InstInterfacePakProbeMeasurement pak)
        {
            InstToyVM?.SoundManager.OnProbeMeasurement();
        }

        private async void OnInstrumentButtonPress()
        {
            // Acts on the function name the instrument last reported for a programmable button. No
            // button sound plays while scanning. Names without a case only get the sound, and
            // AutoScale is only logged. Delete Last Feature deletes the first holder of the
            // controller's current measurement target, if it has one.
            string btnFunc = LiveInstrument.LastProgButtonFunction;
            logger.Info("Instrument Button Press for " + btnFunc);
            if (!ScanningIsActive) //scanner is what overloads these usually, so do not add a sound in that case at all.  Scanner callback plugins can decide to adda sound
            {
                InstToyVM?.SoundManager.OnInstrumentButtonPress(btnFunc);
            }
            switch (btnFunc)
            {
                case "Delete Last Pt":
                    InstToyVM?.MeasurementController.OnDeleteLastRequestedByInstrument();
                    break;
                case "Next/Confirm":
                    Facade.PlayToysManager.NextPlayTarget.Execute(null);
                    break;
                case "Delete Last Feature":
                    var lastfeat = ((Toy)InstToyVM?.MeasurementController.MeasurementTarget)?.GetFirstHolderOfMe();
                    if (lastfeat != null)
                    {
                        var command = new DeleteCommand(Facade, lastfeat.Yield(), DeletionMode.Default);
                        await command.Run();
                    }
                    break;
                case "AutoScale":
                    logger.Debug($"Inst. Button for AutoScale event received");
                    break;
            }
        }

        private async Task OnInstPakNextFeature()
        {
            // Moves to the next play target, as the Next/Confirm button does.
            var playTarget = Facade.PlayToysManager as PlayToysManager;
            playTarget.NextPlayTarget.Execute(null);
        }

        //a convenience for causing ui changes
        private async Task OnInstPakScanSignal(InstInterfacePakScanSignal pak)
        {
            // First the scanner sound buffer is emptied and told of the signal, then the scanner
            // status is set. Scanner on and off also switch MeasureMode and rebuild the profile
            // bindables. For every signal, this instrument is redrawn and the next measurement
            // name is refreshed.
            var signal = LiveInstrument.LastScanSignal;
            InstToyVM?.SoundManager.EmptySoundBuffer();
            InstToyVM?.SoundManager.OnScannerStatusChanged(signal);
            switch (signal)
            {
                case InstPakScanSignal.Signal.ScanStarted:
                    ScannerStatus = ScanMode.Active;
                    break;
                case InstPakScanSignal.Signal.ScanStopped:
                    ScannerStatus = ScanMode.Active;
                    break;
                case InstPakScanSignal.Signal.ScannerOn:
                    ScannerStatus = ScanMode.Active;
                    MeasureMode = InstrumentMeasurementType.Scan;
                    UpdateScannerProperties();
                    break;
                case InstPakScanSignal.Signal.ScannerOff:
                    ScannerStatus = ScanMode.Available;
                    MeasureMode = InstrumentMeasurementType.Probe;
                    UpdateScannerProperties();
                    break;
                default:
                    logger.Warn("Unknown 'InstPakScanSignal' enum received!");
                    break;
            }
            InstToyVM.Facade.GraphicsPaneMgr?.UpdateGraphicsForObjects(InstToyVM.Yield());
            Facade.RequestRefresh(MeasurementController.NextMeasurementNameDisplay);
        }

        private void UpdateScannerProperties()
        {
            // Rebuilds the bindables and announces the properties that depend on MeasureMode,
            // which its setter does not announce.
            SetupBindables();
            RaisePropertyChanged(nameof(MeasureMode));
            RaisePropertyChanged(nameof(CanSelectAcqProfile));
            RaisePropertyChanged(nameof(MeasureButtonIsEnabled));
            RaisePropertyChanged(nameof(ScanningIsInActive));
        }

        private async Task OnInstPakPointScan(InstInterfacePakPointScanSignal pak)
        {
            // A point scan start switches to Dimension mode, and any other point scan signal
            // switches back to Probe. The dependent properties are announced by hand.
            if (LiveInstrument.LastPointScanSignal == InstPakPointScanSignal.Signal.ScanStarted)
            {
                MeasureMode = InstrumentMeasurementType.Dimension;
            }
            else
            {
                MeasureMode = InstrumentMeasurementType.Probe;
            }
            RaisePropertyChanged(nameof(MeasureMode));
            RaisePropertyChanged(nameof(ScanningIsInActive));
            RaisePropertyChanged(nameof(CanSelectAcqProfile));
            InstToyVM.Facade.GraphicsPaneMgr?.UpdateGraphicsForObjects(InstToyVM.Yield());
            Facade.RequestRefresh(MeasurementController.NextMeasurementNameDisplay);
        }

        private void OnScanUpdate(InstInterfacePakScanUpdate pak)
        {
            // Passes scan data to the graphics queue in a new packet that carries the same data.
            var wrap = new InstPakScanUpdate() { data = pak.data };
            InstToyVM?.Graphics.GraphicQueue.Enqueue(wrap);
        }

        private void OnMeasurementTargetChanged()
        {
            //this packet is received when the data buffer is cleared for the active measurement target,
            //and we expect to generate another measurement result for that data.

            //what the deal is we don't know what active measurement target SHOULD the data be assigned to,
            //until the the building process catches up with our scan data
            //if we let them set it they could set it wrong and contaminate the building process


            MeasurementController.UpdateUIForMeasurementTargetChange();
        }

        //we need to inform the controller that every time the data count changes, so it can set validity flags
        private void OnCurrentTargetPointCountChanged()
        {
            MeasurementController.UpdateUIForPointCountChange();
        }

        private void OnInstScanDataComing(InstInterfacePakScanMeasurement pak)
        {
            //provided by GUI subsystem driven by instrument filter
            var progress = LiveInstrument.LastScanInfo?.pctCoverage ?? 50;
            if (progress > 0)
            {
                InstToyVM?.SoundManager.OnScanMeasurement(progress, 0);
            }
        }

        private void OnInstPakModelUpdate(InstInterfacePakModelUpdate pak)
        {
            // The shared instrument camera moves only for the primary HUD instance, and not in the
            // NotReady state. The graphics queue then gets the instrument's latest model
            // transforms rather than anything from the packet.
            if (InstrumentStatusBindable.CurrentState != InstrumentState.NotReady && PrimaryHudModel)
            {
                Facade.InstManager.InstrumentCamera.Update();
            }

            var transformPakToUse = new InstPakModelUpdate() { transforms = LiveInstrument.LastModelTransforms };
            InstToyVM?.Graphics.GraphicQueue.Enqueue(transformPakToUse);
        }

        private void OnInstPakScanBufferUpdate(InstInterfacePakScanBufferUpdate pak)
        {
            // Tells the controller the point count changed, then queues an empty buffer update
            // packet for graphics.
            InstToyVM?.MeasurementController.OnScanBufferPointCountChanged();

            var graphicPak = new InstPakScanBufferUpdate();
            InstToyVM?.Graphics.GraphicQueue.Enqueue(graphicPak);
        }

        private void OnInstPakScanBufferAction(InstInterfacePakScanBufferAction pak)
        {
            // Unlike the buffer update, the action packet itself is queued for graphics.
            InstToyVM?.MeasurementController.OnScanBufferPointCountChanged();
            InstToyVM?.Graphics.GraphicQueue.Enqueue(pak);
        }

        private void OnCurrentProfileChanged()
        {
            // Announces CurrentProfile only when it matches a bindable.
            if (CurrentProfile != null)
            {
                RaisePropertyChanged(nameof(CurrentProfile));
            }
        }

        private async Task OnMadeNewMeshDestination(InstInterfacePakMadeNewMeshDestination pak)
        {
            // Registers the new mesh destination through MeshAutoAddedCommand.
            var command = new MeshAutoAddedCommand(Facade, pak.newDestination.YieldList());
            await command.Run();
        }

        #endregion //EventBroker Handlers

        public bool JumpToNewInstrument(IInstrumentToyViewModel newInst)
        {
            // Moves this live connection onto another instrument view model. Both queues are
            // shielded first, so OnProcessData stops mid-batch instead of sending packets to the
            // wrong instrument. The old instrument is redrawn, and the new one gets the connection
            // attributes and a copy of the measurement controller before InstToyVM is swapped. The
            // interface is then pointed at the new toy and controller, and the shields are lifted.
            // Returns false when either view model is null.
            logger.Debug($"{nameof(JumpToNewInstrument)} Called");
            if (InstToyVM == null || newInst == null)
            {
                return false;
            }
            _interfaceProcessor.ActivateQueueShield();
            LiveInstrument?.InterfaceConnector.InstrumentInterfaceChangeQueueOut.ActivateShield();

            InstToyVM.Facade.GraphicsPaneMgr?.UpdateGraphicsForObjects(InstToyVM.Yield());

            //do this BEFORE swapping the instrument viewmodel and calling viewmodel functions
            var newViewModel = (InstrumentToyViewModel)newInst;
            // The cast above throws unless newInst is an InstrumentToyViewModel.
            newViewModel.SetConnectionParametersOnWrapped(InstToyVM.ConnectionAttributes);
            newInst.MeasurementController = InstToyVM.MeasurementController.GetCopyForInstrument(newInst);

            InstToyVM = newInst;
            LiveInstrument?.AcceptJumpInstrument(newInst.Toy);
            LiveInstrument?.SetIMeasurementPlacement(newInst.MeasurementController);

            _interfaceProcessor.DeactivateQueueShield();
            LiveInstrument?.InterfaceConnector.InstrumentInterfaceChangeQueueOut.DeactivateShield();
            return true;
        }

        /// <summary>
        /// Sometimes we gotta wait because shield moved on to next instrument - in which case return false to stop.
        /// Note that a lot of the actions are async but we need to protect against say, a user going out and manually completing a driveToPoint that results in a measurement
        /// </summary>
        private async Task OnProcessData(List<object> packets, Func<bool> shieldActive)
        {
            // Handles packets in queue order, with one handler per packet type chosen by
            // is-checks; packets of other types are ignored. The shield is checked before each
            // packet, and once it is active the rest of the batch is skipped. Handlers are awaited
            // in turn, except OnInstrumentButtonPress, which is not awaited, so its delete command
            // may still run while later packets are handled.
            foreach (var data in packets)
            {
                if (shieldActive != null && shieldActive())
                {
                    break;
                }
                if (data is InstInterfacePakProbeTipChange)
                {
                    OnTipChangeFromInstrument();
                }

                else if (data is InstPakPowerSourceUpdate powerUpdate)
                {
                    // Each update creates a new power source view model that captures that
                    // packet's info.
                    PowerSourceViewModel = new PowerSourceViewModel(Facade, () => powerUpdate.powerSourceInfo, this);
                }

                else if (data is InstPakConnectionAttributesUpdate attributesPak)
                {
                    await OnConnectionAttributesUpdate(attributesPak);
                }

                else if (data is InstInterfacePakProbeStatusUpdate statusPak)
                {
                    await OnStatusUpdate(statusPak.args);
                }

                else if (data is InstInterfacePakProbeButton)
                {
                    OnInstrumentButtonPress();
                }

                else if (data is InstPakNextFeature)
                {
                    await OnInstPakNextFeature();
                }

                else if (data is InstInterfacePakCurrentProfileChange)
                {
                    OnCurrentProfileChanged();
                }

                else if (data is InstInterfacePakScanSignal scanSig)
                {
                    await OnInstPakScanSignal(scanSig);
                }

                else if (data is InstInterfacePakPointScanSignal dotSig)
                {
                    await OnInstPakPointScan(dotSig);
                }

                else if (data is InstInterfacePakScanMeasurement scanMeas)
                {
                    OnInstScanDataComing(scanMeas);
                }

                else if (data is InstInterfacePakModelUpdate modelPak)
                {
                    OnInstPakModelUpdate(modelPak);
                }

                else if (data is InstInterfacePakScanBufferUpdate scanBufPak)
                {
                    OnInstPakScanBufferUpdate(scanBufPak);
                }

                else if (data is InstInterfacePakScanBufferAction scanBufActPak)
                {
                    OnInstPakScanBufferAction(scanBufActPak);
                }

                else if (data is InstInterfacePakProbeMeasurement probeMeasPak)
                {
                    OnProbeMeasurement(probeMeasPak);
                }

                else if (data is InstInterfacePakSearchCompleted searchPak)
                {
                    OnSearchCompleted(searchPak);
                }

                else if (data is InstInterfacePakProbeUpdate probePak)
                {
                    await OnProbeUpdate(probePak);
                }

                else if (data is InstInterfacePakScanUpdate scanPak)
                {
                    OnScanUpdate(scanPak);
                }

                else if (data is InstInterfacePakPowerLockUpdate)
                {
                    // Refreshes the power lock value and re-translates its label.
                    PowerLock.ProcessorRefresh();
                    PowerLock.OnCultureChanged();
                }

                else if (data is InstInterfacePakAddInSettingsChange)
                {
                    // The wrappers are replaced on each change; each one opens its named setting
                    // through ShowSettings and discards the action that comes back.
                    _addInSettingsWrappers = InstrumentSettingsWrapper.CreateSettingsWrappers(AddInSettings, s =>
                    {
                        ShowSettings(s, out InstrumentAction _);
                    });
                }

                else if (data is InstInterfacePakMadeNewMeshDestination mesh)
                {
                    await OnMadeNewMeshDestination(mesh);
                }

                else if (data is InstInterfacePakWeatherUpdate)
                {
                    WeatherDataViewModel.ProcessorRefresh();
                }

                else if (data is InstPakMeasurementRejectedForReason collar)
                {
                    // Every rejection plays a sound and updates the controller. RMS rejections
                    // show sampling from the payload, marked as rejected. The two guidance reasons
                    // raise a warning toast; other reasons get no toast.
                    InstToyVM?.SoundManager.OnCannotTakeMeasurement();
                    MeasurementController.UpdateUIForRejectedMeasurements();

                    ExclamationShowToastPayload exclamMsg = null;
                    switch (collar.RejectionReason)
                    {
                        case MeasurementRejectionReason.RmsExceeded:
                            // Payload is unboxed to double, so an RmsExceeded packet must carry a
                            // boxed double.
                            var collarAmt = (double)collar.Payload;
                            MeasurementSampling = new MeasurementSamplingViewModel(Facade, collarAmt, true);
                            break;
                        case MeasurementRejectionReason.TargetInvalid:
                            exclamMsg = new ExclamationShowToastPayload(Strings.MeasurementTargetInvalidForMeasurementType, ToastSeverity.Warning);
                            break;
                        case MeasurementRejectionReason.OutsideOfGuideTolerance:
                            exclamMsg = new ExclamationShowToastPayload(Strings.Measurement_was_outside_of_guidance_envelope_, ToastSeverity.Warning);
                            break;
                    }

                    if (exclamMsg != null)
                    {
                        // The toast is tied to this instrument view model through its ID.
                        exclamMsg.ToastID = InstToyVM;
                        Aggregator.GetEvent<ShowToastEvent>().Publish(exclamMsg);
                    }
                }
                else if (data is InstInterfacePakAddInProcessTermination)
                {
                    await OnConnectionUnexpectedlyTerminated();
                }

                else if (data is InstPakCommandForDoExecution exec)
                {
                    //sync do method only, adds to build when done
                    await ((ICommandBase)exec.command).RunDoOnly();
                }
                else if (data is InstPakMeasurementTargetChanged)
                {
                    OnMeasurementTargetChanged();
                }
                else if (data is InstPakPointCountChanged)
                {
                    OnCurrentTargetPointCountChanged();
                }
                else if (data is InstPakPointWithRmsAdded pt)
                {
                    // Each accepted point that carries an RMS updates sampling as not rejected.
                    MeasurementSampling = new MeasurementSamplingViewModel(Facade, pt.rms, rejectedLast: false);
                }
                else if (data is InstPakEntitlementIssue iss)
                {
                    OnInstPakEntitlementIssue(iss);
                }
            }


        }

        private void OnInstPakEntitlementIssue(InstPakEntitlementIssue issue)
        {
            // Only ScanningBlocked is reported to the user; other entitlement issues are ignored.
            if (issue.issue == EntitlementIssues.ScanningBlocked)
            {
                logger.Error($"Notify user of scanning blockage");
                var exclamMsg = new ExclamationShowToastPayload(Strings.Scan_Cloud_Entitlement_Issue_, ToastSeverity.Error);
                exclamMsg.ToastID = InstToyVM;
                Aggregator.GetEvent<ShowToastEvent>().Publish(exclamMsg);
            }
        }

        #region CLASS STUFF       

        protected override void OnDispose()
        {
            // The culture registration and the change processor are disposed before the instrument
            // interface whose queue the processor reads. The owned bindables and view models
            // follow, and the base disposal runs last.
            _cultureChangedEventToken.Dispose();

            _interfaceProcessor.Dispose();
            LiveInstrument.Dispose();
            _toolingManager?.Dispose();
            if (MyAcqProfiles != null)
            {
                MyAcqProfiles.ForEach(a => a.Dispose());
            }
            _selectableTargetVms?.ForEach(vm => vm.Dispose());
            _levelCompensatorBindable?.Dispose();
            CurrentProfile?.Dispose();
            ProjectionPlaneSelector = null;
            DriveToPointProfileBind?.Dispose();
            TargSearchProfileBind?.Dispose();
            MeasureLevelProfileBind?.Dispose();
            ScanFilterProfileBind?.Dispose();
            _weatherDataViewModel?.Dispose();

            base.OnDispose();
        }
        #endregion//CLASS STUFF

        public override void OnCultureChanged()
        {
            // Extends the base culture handling to the tooling bindables in the list
            // DefinedTooling builds.
            base.OnCultureChanged();

            foreach (ToolingDefinitionBindable toolingDefinitionBindable in DefinedTooling)
            {
                toolingDefinitionBindable.OnCultureChanged();
            }
        }

        public override void ProcessorRefresh()
        {
            // Refreshes the target view models, and drops the active tooling when
            // CheckIfToolingUsable rejects it; SetActiveTooling(null) also pushes the new offsets
            // to the controller. It then announces the derived properties in one batch, because
            // most are read from LiveInstrument and raise no change of their own.
            base.ProcessorRefresh();

            // Reading the property can build the target list on its first call.
            if (SelectableTargetsViewModels != null)
            {
                foreach (var selectableTargetViewModel in SelectableTargetsViewModels)
                {
                    selectableTargetViewModel.ProcessorRefresh();
                }
            }

            if (!ToolingDefinitionBindable.CheckIfToolingUsable(this, ActiveTooling))
            {
                SetActiveTooling(null);
            }

            RaisePropertyChanged(nameof(CurrentTip));
            RaisePropertyChanged(nameof(CurrentTooling));
            RaisePropertyChanged(nameof(CurrentProfile));
            RaisePropertyChanged(nameof(DefinedTooling));
            RaisePropertyChanged(nameof(ProbeRadius));
            RaisePropertyChanged(nameof(TargetType));
            RaisePropertyChanged(nameof(MeasureMode));
            RaisePropertyChanged(nameof(CanSelectAcqProfile));
            RaisePropertyChanged(nameof(ScannerStatus));
            RaisePropertyChanged(nameof(MeasureButtonIsEnabled));
            RaisePropertyChanged(nameof(ShowBatteryIcon));
            RaisePropertyChanged(nameof(BatteryStateOfCharge));
            RaisePropertyChanged(nameof(IsBatteryCharging));
            RaisePropertyChanged(nameof(CanAcceptReinitializeCommand));
            RaisePropertyChanged(nameof(AddInSettingsWrappers));
        }
        #region Nested type: InstrumentInterfaceChangeProcessor

        /// <summary>
        /// Worker for the instrument interface change queue. It starts in its constructor and
        /// passes each batch to the owning view model, with a callback that reads the queue shield.
        /// It then processes the queue markers, so anyone waiting on a marker is released.
        /// </summary>
        private class InstrumentInterfaceChangeProcessor : GarsaliaQueueProcessor
        {
            private LiveInstrumentViewModel _vm;
            private readonly InstrumentInterfaceConnector _connect;

            public InstrumentInterfaceChangeProcessor(LiveInstrumentViewModel vm, InstrumentInterfaceConnector connect) : base(connect.InstrumentInterfaceChangeQueueOut)
            {
                _vm = vm;
                _connect = connect;
                StartProcessor();
            }

            public override async Task OnProcessData(List<object> data)
            {
                if (_vm != null)
                {
                    // The shield callback is read per packet, so a shield raised mid-batch stops
                    // the view model at the next packet.
                    await _vm.OnProcessData(data, () => QueueShieldActive);
                }
                // Markers in the batch are processed after the view model returns, even when it
                // stopped early because of the shield.
                GarsaliaQueue.ProcessQueueMarkers(data);
            }

            /// <summary>
            /// When running, a worker task puts a marker on the queue and blocks until the
            /// processor reaches it, so every packet queued before the call has been handled. When
            /// paused, it returns a task that does nothing instead.
            /// </summary>
            public Task WaitForQueuePacketsToBeProcessed()
            {
                if (!Paused)
                {
                    return Task.Run(() =>
                    {
                        _connect.InstrumentInterfaceChangeQueueOut.MarkQueueAndWaitForMarkerToBeProcessed();
                    });
                }
                return Task.Run(() =>
                {

                });
            }
        }

        #endregion

    }
}
