/*
 * Manages a single instrument toy in the scene as a view model. It tracks whether a live hardware
 * connection exists, exposes the transform and scale editors and the context menu, and keeps the
 * instrument's 3D graphics model in step with the connected hardware. Control runs from `Connect`
 * (load the add-in, prepare messaging, create the live view model, call the conduit) to
 * `OnInstrumentConnected` (finish setup and publish), and back out through `Disconnect`. A null
 * `LiveInstrumentVM` means disconnected. The `ConnectionInProgress` and `DisconnectInProgress`
 * flags choose the tree adornment icon. Serialization stores the add-in key, graphics model key,
 * base transforms, connection attributes, system info and scale method; after deserialization,
 * `Restore` must run so that `CommonInitialization` sets up the controller and type.
 */
using GARSALIA;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting;
using GARSALIA.Fitting.Geometry;
using GARSALIA.GDT;
using GARSALIA.Geometry;
using GARSALIA.Instruments;
using GARSALIA.Instruments.Interface;
using GARSALIA.Logging;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using UI.BusinessLogic.Bindables.Instruments;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.InstrumentInterfaces;
using UI.Interfaces.Managers;
using UI.Interfaces.Settings.Instruments;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using UI.Interfaces.Prompting;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable()]
    public class InstrumentToyViewModel : InstrumentToyViewModelBase, IInstrumentToyViewModel
    {
        #region Static Data

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentToyViewModel");

        #endregion
        private InstrumentSoundManager soundManager;
        /// <summary>
        /// Created on first read and then reused, so every caller gets the same manager for this
        /// instrument.
        /// </summary>
        public IInstrumentSoundManager SoundManager { get { return soundManager ?? (soundManager = new InstrumentSoundManager()); } }
        /// <summary>
        /// The live instrument view model associated with this instrument - does not get serialized
        /// </summary>
        private LiveInstrumentViewModel _liveInstrumentVm;

        public ScaleCalculatorSetting CalculatorSetting { get; set; }

        /// <summary>
        /// Being null is what "disconnected" means throughout this class. `LiveInstrument` and
        /// `Connected` are both derived from this value, which is why the setter raises change
        /// notifications for all three names.
        /// </summary>
        public LiveInstrumentViewModel LiveInstrumentVM
        {
            get { return _liveInstrumentVm; }
            set
            {
                // Assigning the same instance again does nothing, so `ProcessorRefresh` and the
                // notifications run only on a real change.
                if (value == _liveInstrumentVm)
                    return;

                _liveInstrumentVm = value;
                _liveInstrumentVm?.ProcessorRefresh();

                RaisePropertyChanged("LiveInstrumentVM");
                RaisePropertyChanged("LiveInstrument");
                RaisePropertyChanged("Connected");
            }
        }

        /// <summary>
        /// The keys written here must match the ones read by the serialization constructor. The
        /// live connection is not among the stored values, so a deserialized instrument always
        /// starts disconnected.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("fullInstrumentKey", InstrumentModelId);
            info.AddValue("connectionAttributes", _connectionAttributes);
            info.AddValue("modelKey", Graphics.ModelKey);
            info.AddValue("baseXforms", Graphics.ReadonlyBaseTransforms);
            info.AddValue("systemInfo", _systemInfo);
            info.AddValue("scaleMethod", _scaleMethod);
        }

        /// <summary>
        /// Groups the transform, scale method, scale, CTE, scale bar and reset properties, which
        /// all declare `Group.TransformGroup`; the group starts expanded.
        /// </summary>
        [Container(Group.TransformGroup,
                    Group.None,
                    MappingConstants.DefaultPriority,
                    null,
                    false,
                    Order = 50)]
        public ContainerDetail TransformGroup { get; } = new ContainerDetail { IsExpanded = true };

        /// <summary>
        /// Resolves the add-in first, because `Restore` later calls `CommonInitialization`, which
        /// reads `AddInHelper.Category`. The graphics are rebuilt from the stored base transforms
        /// and model key instead of from local model data.
        /// </summary>
        protected InstrumentToyViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            var modelKey = info.GetString("modelKey");
            var fullInstKey = info.GetString("fullInstrumentKey");

            GetAddInFromKey(fullInstKey);

            // The `as` cast yields null if the stored value is not a `List<NTransform>`, and that
            // null is passed straight into the graphics.
            var baseXforms = info.GetValue("baseXforms", typeof(List<NTransform>)) as List<NTransform>;
            Graphics = new InstrumentGraphics(this, new GarsaliaQueueEx("Inst Graphics"), baseXforms, modelKey);

            info.GetValue("connectionAttributes", out _connectionAttributes);
            info.GetValue("systemInfo", out _systemInfo);
            info.GetValue("scaleMethod", out _scaleMethod);
        }

        /// <summary>
        /// Resolves `AddInHelper` from a stored key. A key with exactly three "||"-separated parts
        /// uses its third part as the model id; any other shape is looked up whole. For example,
        /// "x||y||Faro_Platinum" is looked up as "Faro_Platinum_6". A null key throws on `Split`.
        /// </summary>
        private void GetAddInFromKey(string tInstKey)
        {
            var keys = tInstKey.Split(new string[] { "||" }, StringSplitOptions.None);
            if (keys.Length == 3)
            {
                var modelId = keys[2];
                //convert specific old keys to new one
                if (modelId == "Romer_Absolute_Generic_7Axis")
                    modelId = "Romer_Absolute_7525_7Axis";
                if (modelId == "Faro_Platinum")
                    modelId = "Faro_Platinum_6";
                AddInHelper = InstrumentManager.FindAddinInfo(modelId);
            }
            else
            {
                if (tInstKey == "Faro_Platinum")
                    AddInHelper = InstrumentManager.FindAddinInfo("Faro_Platinum_6");
                else
                    AddInHelper = InstrumentManager.FindAddinInfo(tInstKey);
            }
        }

        /// <summary>
        /// The deserialization constructor does not create the measurement controller or set
        /// `Type`, so this call completes the object after `base.Restore`.
        /// </summary>
        public override void Restore()
        {
            base.Restore();
            CommonInitialization();
        }

        /// <summary>
        /// A helper passed in takes priority. Otherwise the add-in is resolved from the toy's
        /// plug-in id. It must end up non-null, because `CommonInitialization` reads its
        /// `Category`.
        /// </summary>
        public InstrumentToyViewModel(Instrument instrumentToy, IFacade facade, IInstrumentAddInInfo helper = null) : base(instrumentToy, facade)
        {
            AddInHelper = helper;

            if (AddInHelper == null)
                GetAddInFromKey(Toy.InterfacePlugInID);

            var modelData = InstrumentManager.GetLocalModelData(AddInHelper);

            // If no local model data exists, both the toy's kinematic model and the graphics model
            // id become null.
            Toy.LastKinematicModel = modelData?.CadGroupToBase.ToList();
            Graphics = new InstrumentGraphics(this, new GarsaliaQueueEx("Inst Graphics"), Toy.LastKinematicModel, modelData?.ModelId);

            CommonInitialization();
        }
        private bool _isComputing;
        /// <summary>
        /// The setter raises the change notification even when the value is unchanged.
        /// </summary>
        public override bool IsComputing
        {
            get { return _isComputing; }
            set
            {
                _isComputing = value;
                RaisePropertyChanged("IsComputing");
            }
        }
        /// <summary>
        /// Builds a fresh `MeasurementController` on every call and derives `Type` from the add-in
        /// category. The four named categories map to themselves; any other category, for example
        /// one not listed here, becomes `TRACKER`.
        /// </summary>
        protected void CommonInitialization()
        {
            MeasurementController = new MeasurementController(this);

            switch (AddInHelper.Category)
            {
                case InstType.CMM:
                    Type = InstType.CMM;
                    break;
                case InstType.PHOTOGRAMMETRY:
                    Type = InstType.PHOTOGRAMMETRY;
                    break;
                case InstType.ROOMSCANNER:
                    Type = InstType.ROOMSCANNER;
                    break;
                case InstType.ALRINOR_AT930:
                    Type = InstType.ALRINOR_AT930;
                    break;
                default:
                    Type = InstType.TRACKER;
                    break;
            }
        }

        /// <summary>
        /// The graphics object is deleted first, then this object's graphics are removed from the
        /// pane manager, and only then does base disposal run.
        /// </summary>
        protected override void OnDispose()
        {
            Graphics.OnDelete();

            _gfxPaneMgr.RemoveGraphicsForObjects(this.Yield());

            base.OnDispose();
        }

        /// <summary>
        /// `ALRINOR_AT930` reuses the tracker icon. The default branch is reached only when `Type`
        /// holds a value that `CommonInitialization` does not assign.
        /// </summary>
        public override string IconResource
        {
            get
            {
                switch (Type)
                {
                    case InstType.CMM:
                        return "ArmTreeIcon";
                    case InstType.PHOTOGRAMMETRY:
                        return "PhotogrammetryTreeIcon";
                    case InstType.ROOMSCANNER:
                        return "RoomScannerTreeIcon";
                    case InstType.TRACKER:
                        return "TrackerTreeIcon";
                    case InstType.ALRINOR_AT930:
                        return "TrackerTreeIcon";
                    default:
                        return "UndefinedIcon";
                }
            }
        }

        /// <summary>
        /// Reading this property also sets `AdornmentToolTip` as a side effect. The checks run in
        /// priority order: connecting, then disconnecting, then connected, then disconnected. A
        /// connection still in progress shows "Computing" even if a live view model already exists.
        /// </summary>
        public override string AdornmentIconResource
        {
            get
            {
                if (ConnectionInProgress)
                {
                    AdornmentToolTip = Strings.ConnectionInProgressTooltip;
                    return "Computing";
                }
                else if (DisconnectInProgress)
                {
                    AdornmentToolTip = Strings.DisconnectionInProgressTooltip;
                    return "Computing";
                }
                else if (LiveInstrumentVM != null)
                {
                    AdornmentToolTip = Strings.ClickToDisconnectTooltip;
                    return "InstConnectedTreeIcon";
                }
                else
                {
                    AdornmentToolTip = Strings.ClickToConnectTooltip;
                    return "InstDisconnectedIcon";
                }
            }
        }

        [NonSerialized]
        private AsyncDelegateCommand _onAdornmentClick;

        /// <summary>
        /// Marked non-serialized and created lazily, so after deserialization a new command is
        /// built on first use. Each click either connects or disconnects, depending on the current
        /// state.
        /// </summary>
        public override ICommand OnAdornmentClick => _onAdornmentClick ?? (_onAdornmentClick = new AsyncDelegateCommand(async (param) => await ToggleConnection()));

        #region Display Properties

        #region Details

        /// <summary>
        /// Shows `_systemInfo`, which `OnInstrumentConnected` fills in; until then it shows the "no
        /// details" text.
        /// </summary>
        private TextValue _hardwareDetails;
        [Property(Group.None, true, MappingConstants.DefaultPriority,
            PreferedTemplate = nameof(PropertyTemplate.TextEntryLabelLeft),
            Intersectable = false,
            Group = Group.None, Order = 30)]
        public  TextValue HardwareDetails => _hardwareDetails ?? (_hardwareDetails = new TextValue(
                     () => Facade, () => UI.Localization.Strings.Hardware_Details)
        { DataSource = () => _systemInfo ?? UI.Localization.Strings.NoDetailsAvailable });
        #endregion

        #region Transform Group

        private TransformValue _instrumentTransformDisplay;

        [Property(Group.None, true, MappingConstants.DefaultPriority,
            PreferedTemplate = nameof(PropertyTemplate.ToyTransformTemplate),
            Intersectable = true,
            Group = Group.TransformGroup, Order = 10)]
        public TransformValue InstrumentTransformDisplay
        {
            get
            {
                if (_instrumentTransformDisplay == null)
                {
                    // Reads the toy's current transform on each refresh. A user edit becomes a
                    // `SetInstrumentTransformCommand` carrying the value being built in the
                    // editor.
                    _instrumentTransformDisplay = new TransformValue(() => Facade, () => Strings.Transform, DisplayPropertyTooltip.None, true)
                    {
                        DataSource = () => Toy.InstTrans,
                        OnUserChanged = () => new SetInstrumentTransformCommand(this.Facade, Toy.Yield<Instrument>(), _instrumentTransformDisplay.BuildingValue)
                    };
                }
                return _instrumentTransformDisplay;
            }
        }

        /// <summary>
        /// Controls the other scale properties: Manual enables the scale editor, From_CTE shows the
        /// CTE button, and From_Scale_Bar shows the scale bar pick button.
        /// </summary>
        private ScaleMethod _scaleMethod;

        private SelectableValue<ScaleMethod> _scaleMethodDisplay;

        [Property(Group.None, true, MappingConstants.DefaultPriority,
            Intersectable = true,
            Composite = CompositeGroup.InstrumentScale,
            Group = Group.TransformGroup, Order = 20)]
        public SelectableValue<ScaleMethod> ScaleMethodDisplay
        {
            get
            {
                if (_scaleMethodDisplay == null)
                {
                    // Every value of `ScaleMethod` is offered, in enum order.
                    var methodTypes = Enum.GetValues(typeof(ScaleMethod)).OfType<ScaleMethod>().ToList();

                    // A user choice is not written to the field directly. Instead, a
                    // `SetViewModelPropertyCommand` is handed the `_scaleMethod` field (looked up
                    // by name) together with the chosen value.
                    _scaleMethodDisplay = new SelectableValue<ScaleMethod>(false, () => methodTypes, () => _scaleMethod, () => Strings.Scale_Method)
                    {
                        OnUserChanged = () => new SetViewModelPropertyCommand(this.Facade,
                            this.GetPropOrField(nameof(_scaleMethod)),
                            this.Toy, toyVm => toyVm, _scaleMethodDisplay.BuildingValue),
                        NamerFunc = (type) => EnumHelper.GetLocalizationKey(type).Translate()
                    };
                }
                return _scaleMethodDisplay;
            }
        }

        private ScaleValue _instrumentScale;

        [Property(Group.None, true, MappingConstants.DefaultPriority,
            Intersectable = true,
            Composite = CompositeGroup.InstrumentScale,
            Group = Group.TransformGroup, Order = 30)]
        public ScaleValue InstrumentScale
        {
            get
            {
                if (_instrumentScale == null)
                {
                    // Always displays the toy's overall scale, but it can only be edited while the
                    // scale method is Manual.
                    _instrumentScale = new ScaleValue(() => Facade, () => Strings.Scale)
                    {
                        DataSource = () => Toy.GetOverallInstrumentScale(),
                        EnabledCheck = () => _scaleMethod == ScaleMethod.Manual,
                        OnUserChanged = () => new SetInstrumentScaleCommand(
                            this.Facade, Toy.YieldList<Instrument>(), this._instrumentScale.BuildingValue),
                    };
                }
                return _instrumentScale;
            }
        }

        private ButtonValue _editCTE;

        [Property(Group.None, true, MappingConstants.DefaultPriority,
            Composite = CompositeGroup.InstrumentScale,
            Group = Group.TransformGroup)]
        public ButtonValue EditCTE
        {
            get
            {
                if (_editCTE == null)
                {
                    // The click opens the CTE dialog without waiting for it and returns null
                    // rather than a command. The reset button, by contrast, returns a command.
                    _editCTE = new ButtonValue(() => Strings.Set, () => Strings.Set, horizontalAlignment: HorizontalAlignment.Stretch)
                    {
                        VisibilityCheck = () => _scaleMethod == ScaleMethod.From_CTE,
                        OnUserClicked = () =>
                        {
                            var vm = new ScaleCTEViewModel(this.Facade, this);
                            vm.ShowAndForget();
                            return null;
                        }
                    };
                }

                return _editCTE;
            }
        }

        private PromptToggleButtonValue _pickScaleBarForInstrumentScale;

        [Property(Group.None, true, MappingConstants.DefaultPriority,
            Composite = CompositeGroup.InstrumentScale,
            Group = Group.TransformGroup)]
        public PromptToggleButtonValue PickScaleBarForInstrumentScale
        {
            get
            {
                if (_pickScaleBarForInstrumentScale == null)
                {
                    // Runs a one-step prompt workflow in which the user picks a scale bar for this
                    // toy. The button is visible only when the scale method is From_Scale_Bar.
                    _pickScaleBarForInstrumentScale = new PromptToggleButtonValue(
                         () => Facade.PromptingManager, () => Strings.Select_Scale_Bar,
                         () => Strings.Pick___,
                         DisplayPropertyTooltip.None, HorizontalAlignment.Center)
                    {
                        Workflow = () => new PromptWorkflow(this.Facade,
                                new List<IPromptStep>() { new SelectScaleBarStep(() => Strings.Select_Scale_Bar, Toy) },
                        () => Strings.Select_Scale_Bar),
                        VisibilityCheck = () => _scaleMethod == ScaleMethod.From_Scale_Bar
                    };
                }
                return _pickScaleBarForInstrumentScale;
            }
        }

        private ButtonValue _resetScale;

        [Property(Group.None, true, MappingConstants.DefaultPriority,
            Composite = CompositeGroup.InstrumentScale,
            Group = Group.TransformGroup)]
        public ButtonValue ResetInstrumentScale
        {
            get
            {
                if (_resetScale == null)
                {
                    // Enabled only while the overall scale is not 1.0 within tolerance. A click
                    // issues a scale command that sets the scale to exactly 1.0.
                    _resetScale = new ButtonValue(() => Strings.Reset, () => Strings.Reset, horizontalAlignment: HorizontalAlignment.Stretch)
                    {
                        EnabledCheck = () => !Toy.GetOverallInstrumentScale().IsEqualWithinTolerance(1.0),
                        OnUserClicked = () => new SetInstrumentScaleCommand(this.Facade, Toy.YieldList<Instrument>(), 1.0)
                    };
                }
                return _resetScale;
            }
        }

        #endregion
        #endregion

        #region Toy Specific Methods

        [Refreshable]
        public IMeasurementController MeasurementController { get; set; }

        public IInstrumentGraphics Graphics { get; private set; }

        public IInstrumentAddInInfo AddInHelper { get; private set; }
        /// <summary>
        /// Besides replacing the add-in, this parses the add-in's uncertainty profile into the toy
        /// and renames the toy unless the user has already renamed it. It does not rerun
        /// `CommonInitialization`, so `Type` keeps the earlier category.
        /// </summary>
        public void SetAddInHelper(IInstrumentAddInInfo addIn)
        {
            AddInHelper = addIn;

            Toy.UncertaintyProfile = NetworkAlignmentUncertaintyProfile.ParseFromString(addIn.UncertaintyProfile);

            if (!NameChangedByUser)
                Toy.Name = addIn.Name.Translate();
            RaisePropertyChanged("AddInHelper");
        }

        [Refreshable]
        public ILiveInstrument LiveInstrument => LiveInstrumentVM;

        /// <summary>
        /// Null when no add-in is resolved.
        /// </summary>
        public string InstrumentModelId => AddInHelper?.ModelId;

        public override InstType Type { get; protected set; }

        private bool _connectionInProgress;

        /// <summary>
        /// Unchanged values are ignored. A real change also refreshes the adornment, because the
        /// icon depends on this flag.
        /// </summary>
        public bool ConnectionInProgress
        {
            get { return _connectionInProgress; }
            set
            {
                if (value == _connectionInProgress)
                    return;

                _connectionInProgress = value;
                RaisePropertyChanged("ConnectionInProgress");
                AdornerChanged();
            }
        }

        /// <summary>
        /// A plain property that raises no notification, which is why `Disconnect` calls
        /// `AdornerChanged` itself after changing it.
        /// </summary>
        public bool DisconnectInProgress { get; set; }

        /// <summary>
        /// The adornment notification is raised before the base refresh. The kinematic model update
        /// is skipped under unit tests.
        /// </summary>
        public override void ProcessorRefresh()
        {
            RaisePropertyChanged("AdornmentIconResource");

            base.ProcessorRefresh();

            if(!Globals.InUnitTest)
                Graphics.UpdateKinematicModel();
        }

        /// <summary>
        /// Only one of Connect or Disconnect is offered, chosen by whether a live view model
        /// exists. Reading `ConnectionAttributes` here can throw if none can be obtained for the
        /// add-in.
        /// </summary>
        public override List<IUserAction> GetMenuItems()
        {
            var menu = base.GetMenuItems();

            if (LiveInstrumentVM == null)
            {
                menu.Add(new ConnectInstrumentUserAction(this.Facade));
            }
            else
            {
                menu.Add(new DisconnectInstrumentUserAction(this.Facade));
            }

            var instrumentId = AddInHelper.ModelId;
            // "Set as default" is left out when this model is already the configured default
            // instrument.
            if (instrumentId != OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.DefaultInstrumentKey)
            {
                var setAsDefaultAction = new SetDefaultInstrumentUserAction(facade: this.Facade)
                {
                    InstrumentKey = instrumentId,
                };
                menu.Add(setAsDefaultAction);
            }

            menu.Add(new JumpInstrumentUserAction(facade: this.Facade));

            menu.Add(new PointSelectedInstrumentUserAction
            {
                Facade = this.Facade
            });

            menu.Add(new AddAutomeasureUserAction
            {
                Facade = this.Facade,
                UseSelectedInstrument = true
            });

            menu.Add(new AddDriftCheckUserAction
            {
                Facade = this.Facade,
                UseSelectedInstrument = true
            });

            // Connection parameters can be configured only while disconnected, and only if the
            // add-in defines any.
            if (ConnectionAttributes.hasConnectionParameters && LiveInstrumentVM == null)
                menu.Add(new ConfigureConnectionParametersUserAction(facade: this.Facade));

            menu.Add(new AddPlayInstrumentConnectionUserAction(facade: this.Facade));
            menu.Add(new AddPlayJumpInstrumentUserAction(facade: this.Facade));
            menu.Add(new AddPlaySetProbeUserAction(facade: this.Facade));
            menu.Add(new AddPlaySetToolingUserAction(facade: this.Facade));

            return menu;
        }

        /// <summary>
        /// Connecting runs on a thread-pool task. Disconnecting goes through a
        /// `DisconnectInstrumentCommand` for this toy.
        /// </summary>
        private Task ToggleConnection()
        {
            if (LiveInstrumentVM == null)
                return Task.Run(async () => await ConnectInstrumentUserAction.ConnectInstrument(this, this.Facade));

            var vm = new DisconnectInstrumentCommand(this.Facade, new List<Instrument> { Toy });
            return vm.Run();
        }

        /// <summary>
        /// Each read of this property builds a new command instance.
        /// </summary>
        public ICommand SetAsActiveHud => new DelegateCommand(async () =>
        {
            var vm = new SetActiveInstrumentCommand(this.Facade, Toy);
            await vm.Run();
        });
        public bool Connected => LiveInstrumentVM != null;

        public void ShowToast(IToast load)
        {
            GarsaliaLightVmBase.Aggregator.GetEvent<ShowToastEvent>().Publish((ShowToastPayload)load);
        }

        public void RemoveToast(hudStatusType status)
        {
            Facade.MainGraphicsViewModel.ToastOverlayViewModel.RemoveToast(this, (int)status);
        }

        /// <summary>
        /// Moves this instrument's live connection onto another instrument view model. The cast
        /// throws for any other `IInstrumentToyViewModel` implementation. If this instance is not
        /// connected, the result is false and the target's `LiveInstrumentVM` is set to null.
        /// </summary>
        public bool JumpInstrument(IInstrumentToyViewModel newIInstVm)
        {
            var newInstVm = (InstrumentToyViewModel)newIInstVm;

            var result = LiveInstrumentVM?.JumpToNewInstrument(newInstVm) ?? false;
            // The handover must come before `OnInstrumentConnected`, which throws unless the
            // target already reports `Connected`.
            newInstVm.LiveInstrumentVM = this.LiveInstrumentVM;

            //must call connected machanisms if new inst is connected
            if (newInstVm.LiveInstrumentVM != null)
                newInstVm.OnInstrumentConnected();

            // Clearing this side afterwards makes this instance report disconnected, and the
            // published event tells listeners so.
            LiveInstrumentVM = null;

            GarsaliaLightVmBase.Aggregator.GetEvent<InstrumentConnectedEvent>().Publish(
                             new InstrumentConnectedPayload { InstrumentToyVm = this, Connected = false });

            //make sure the underlying toys are updated too
            Toy.GetBuilding()?.OnToyCosmeticChange(Toy);

            return result;
        }

        /// <summary>
        /// Finishes a connection that `Connect` started. It requires `LiveInstrumentVM` to be set,
        /// marks this as the primary HUD model, collects hardware details, resumes sound, and then
        /// notifies listeners.
        /// </summary>
        public void OnInstrumentConnected()
        {
            if (!Connected)
                throw new InvalidOperationException("Should not be getting connected event if we're not connected!");

            logger.Info("OnInstrumentConnected Called " + Toy.Name);

            ConnectionInProgress = false;
            AdornerChanged();

            //always set the connected instrument as the hud model
            Facade.InstManager.PrimaryHudModel = this;

            var systemInfo = LiveInstrumentVM?.LiveInstrument?.GetSystemInfo();

            if (systemInfo == null)
            {
                // Retries up to ten more times, 150 ms apart, on the calling thread. If the info
                // never arrives, that is about 1.5 s of blocking, `_systemInfo` ends up null, and
                // the hardware details show the fallback text.
                for (int i = 0; systemInfo == null && i < 10; i++)
                {
                    Thread.Sleep(150);
                    systemInfo = LiveInstrumentVM?.LiveInstrument?.GetSystemInfo();
                }
            }

            // Multi-part system info is stored as one string with one part per line.
            _systemInfo = systemInfo != null ? string.Join(Environment.NewLine, systemInfo) : null;

            Toy.GetBuilding()?.OnToyCosmeticChange(Toy);

            logger.Debug("Completed connection to " + Toy.Name + " Ser# - " + Toy.SerialNumber);
            SoundManager.ResumeSoundBuffer();
            SoundManager.OnInstrumentConnected();

            RaisePropertyChanged("LiveInstrument"); //raise this last

            // Published after the `LiveInstrument` notification, so subscribers see the connected
            // state already in place.
            GarsaliaLightVmBase.Aggregator.GetEvent<InstrumentConnectedEvent>().Publish(
                new InstrumentConnectedPayload { InstrumentToyVm = this, Connected = true });

            EventManager.Fire(ToyVmEvent.Connected);
        }

        /// <summary>
        /// Returns false without connecting if already connected, if the add-in fails to load, or
        /// if messaging preparation fails; in the latter two cases the new interface is disposed.
        /// The out parameters stay null on those early exits.
        /// </summary>
        public bool Connect(out ConnectionAttributes connectionAttributes, out StatusChangedEventArgs statusChangedEventArgs)
        {
            connectionAttributes = null;
            statusChangedEventArgs = null;

            if (LiveInstrumentVM != null)
                return false;

            logger.Debug("InstrumentToyViewModel Connect");

            var addIn = AddInHelper;
            var instrument = new LiveInstrumentInterface();
            if (!instrument.LoadAddIn(addIn.AddIn, InstrumentManager.HostAssemblyDirectory, InstrumentManager.AddInAssemblyDirectory))
            {
                instrument.Dispose();
                return false;
            }

            var attributes = ConnectionAttributes;
            if (attributes == null || !instrument.PrepareConnectionMessaging(Facade?.GetBackplane(), Toy))
            {
                instrument.Dispose();
                return false;
            }

            // Assigned before the conduit's Connect call, so `Connected` already reports true
            // while that call runs.
            LiveInstrumentVM = new LiveInstrumentViewModel(instrument, this);

            //call connect on the instrument
            logger.Debug("Calling InstrumentConduit Connect");
            var result = instrument.Connect(attributes, out connectionAttributes, out statusChangedEventArgs);
            logger.Debug($"InstrumentConduit Connect returned {result} with status {statusChangedEventArgs.hudStat} and info {statusChangedEventArgs.generalStatusMsg}");

            // On success, the live instrument receives this view model's measurement controller,
            // and the attributes returned by the conduit replace the stored ones.
            if (result)
            {
                LiveInstrumentVM.LiveInstrument.SetIMeasurementPlacement(MeasurementController);

                logger.Debug($"InstrumentConduit Connect returned with model Id{connectionAttributes.modelID}");
                ConnectionAttributes = connectionAttributes;

                if(!Globals.InUnitTest)
                {
                    // Usage is reported three ways: by instrument category, by the connected model
                    // id, and as a connect start; reporting is skipped under unit tests.
                    IoC.Current.Container.GetInstance<ILicenseAndAnalyticsWrapper>().SignalInstrumentUse(AddInHelper.Category.ToString());
                    IoC.Current.Container.GetInstance<ILicenseAndAnalyticsWrapper>().SignalInstrumentUse(ConnectionAttributes.modelID);
                    IoC.Current.Container.GetInstance<ILicenseAndAnalyticsWrapper>().SignalInstrumentStart("Connect");
                }
            }
            else
            {
                if (!Globals.InUnitTest)
                    IoC.Current.Container.GetInstance<ILicenseAndAnalyticsWrapper>().SignalInstrumentUse("Failed");
            }

            return result;
        }

        /// <summary>
        /// Called with the model id the hardware reports. It swaps only when local model data
        /// exists and its id differs from the current graphics model. The graphics object is kept;
        /// only the toy's kinematic model changes, the old graphics are removed and a redraw is
        /// requested.
        /// </summary>
        public void UpdateGraphicsOnInstrumentSwap(string modelID)
        {
            var modelData = InstrumentManager.GetLocalModelData(modelID.GetAddInInfo());

            if (modelData != null)
            {
                if (modelData.ModelId != Graphics.InstModel?.ModelId)
                {
                    logger.Info($"Swapping instrument model from {Graphics.InstModel?.ModelId} to {modelData.ModelId}");

                    Toy.LastKinematicModel = modelData.CadGroupToBase.ToList();
                    if (!Globals.InUnitTest)
                        Graphics.RemoveGraphics();
                    Facade.RequestGraphicsUpdateForObjects(this.Yield());
                }
            }
        }

        /// <summary>
        /// Unlike `UpdateGraphicsOnInstrumentSwap`, this loads the model from a file in the
        /// InstrumentModels folder next to the executing assembly and replaces the whole `Graphics`
        /// object. Nothing happens if the id already matches or the file import fails.
        /// </summary>
        public void UpdateInstrumentGraphicsModel(string modelID, string modelFileName)
        {
            logger.Info("InstrumentToyViewModel::UpdateInstrumentGraphicsModel Called");
            logger.Info("InstrumentToyViewModel::UpdateInstrumentGraphicsModel ModelID = " + modelID);

            if (Graphics.InstModel?.ModelId != modelID)
            {
                string instExecDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (InstrumentModelFileParser.ImportLstFile(Path.Combine(instExecDir, "InstrumentModels", modelFileName)))
                {
                    var modelData = InstrumentModelFileParser.Model[modelID];

                    Toy.LastKinematicModel = modelData.CadGroupToBase.ToList();

                    // The old graphics object is deleted and its graphics removed before the
                    // reference is replaced. The new object receives the parsed model data before
                    // it updates its kinematic model.
                    Graphics.OnDelete();

                    var graphics = new InstrumentGraphics(this, new GarsaliaQueueEx("Inst Graphics"), Toy.LastKinematicModel, modelID);
                    Graphics.RemoveGraphics();
                    graphics.SetInstModel(modelData);
                    Graphics = graphics;
                    Graphics.UpdateKinematicModel();
                    Facade.RequestGraphicsUpdateForObjects(this.Yield());

                    logger.Info("InstrumentToyViewModel::UpdateInstrumentGraphicsModel Completed");
                }
            }
        }
        #endregion
        // Information being stored with the instrument.
        private ConnectionAttributes _connectionAttributes;
        /// <summary>
        /// Newline-joined hardware info captured on connect. It is serialized and is not cleared by
        /// `Disconnect`, so the details stay visible afterwards.
        /// </summary>
        private string _systemInfo;
        /// <summary>
        /// Fetched lazily from the add-in's connection parameters, and throws
        /// `InvalidOperationException` if none are available. Setting it to null makes the next
        /// read fetch them again.
        /// </summary>
        public ConnectionAttributes ConnectionAttributes
        {
            get
            {
                if (_connectionAttributes == null)
                {
                    _connectionAttributes = InstrumentConnectionViewModel.GetConnectionParameters(AddInHelper);
                    if (_connectionAttributes == null)
                        throw new InvalidOperationException($"{Name} does not have ConnectionAttributes!!");
                }
                return _connectionAttributes;
            }

            set { _connectionAttributes = value; }
        }
        /// <summary>
        /// Writes the backing field directly, with the same effect as the property setter.
        /// </summary>
        public void SetConnectionParametersOnWrapped(ConnectionAttributes connectionAttributes)
        {
            _connectionAttributes = connectionAttributes;
        }

        /// <summary>
        /// Returns true immediately when there are no connection parameters to edit. Otherwise it
        /// shows the connection dialog and returns whether the user cancelled it.
        /// </summary>
        public async Task<bool> ModifyConnectionOrCancel()
        {
            if (!ConnectionAttributes.hasConnectionParameters)
                return true;


            var vm = new InstrumentConnectionViewModel(ConnectionAttributes, AddInHelper, Toy);

            await vm.Show();

            return vm.Canceled;
        }

        /// <summary>
        /// Tears down a live connection. When nothing is connected, only the progress flags toggle
        /// and the disconnected event is published. `DisconnectInProgress` stays true for the whole
        /// teardown, so the adornment shows "Computing" throughout.
        /// </summary>
        public void Disconnect()
        {
            if (ConnectionInProgress)
                logger.Warn("InstrumentToyViewModel Disconnect called while connection in progress!");

            ConnectionInProgress = false;
            DisconnectInProgress = true;
            AdornerChanged();

            if (LiveInstrument != null)
            {
                if(!Globals.InUnitTest)
                    IoC.Current.Container.GetInstance<ILicenseAndAnalyticsWrapper>().SignalInstrumentEnd("Connect");

                //if we are disconnecting what is the primary hud model then change it
                if (Facade.InstManager.PrimaryHudModel == this)
                {
                    // Picks the last other connected instrument that is not still connecting. For
                    // example, with connected instruments A, B and this one, where B is still
                    // connecting, A becomes primary. If no instrument qualifies, the primary
                    // becomes null.
                    var newPrimary = Facade.InstManager.ConnectedInstruments.LastOrDefault(i => i != this && !i.ConnectionInProgress);

                    Facade.InstManager.PrimaryHudModel = newPrimary;

                    if (newPrimary != null)
                    {
                        var toy = newPrimary.GetToy();
                        // The building is notified of a cosmetic change to the new primary's toy,
                        // so its HUD state redraws.
                        Toy.GetBuilding()?.OnToyCosmeticChange(toy);
                    }
                }

                // The live view model is disposed before the reference is cleared. The setter then
                // raises the `LiveInstrument` and `Connected` changes.
                LiveInstrumentVM.Dispose();
                LiveInstrumentVM = null;

                logger.Trace("Completed disconnect to " + Toy.Name + " Ser# - " + Toy.SerialNumber);
                GarsaliaLightVmBase.Aggregator.GetEvent<RemoveFromInstrumentsDisplayEvent>().Publish(null);

                Toy.GetBuilding()?.OnToyCosmeticChange(Toy);

                WatchWindowManager.CloseWatchWindows(Toy);

                MeasurementController.OnInstrumentDisconnected();

                SoundManager.OnInstrumentDisconnected();
            }

            DisconnectInProgress = false;
            AdornerChanged();

            // This event is published only if the instrument really ended up disconnected.
            if (!Connected)
            {
                GarsaliaLightVmBase.Aggregator.GetEvent<InstrumentConnectedEvent>().Publish(
                    //semantically this is odd - have to use connected = false so prism does not invoke us again with the disconnected event
                    new InstrumentConnectedPayload { InstrumentToyVm = this, Connected = false });
            }
        }
    }
}
