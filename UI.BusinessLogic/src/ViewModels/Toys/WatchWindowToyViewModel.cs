/*
 * Backs a watch-window toy with display flags, offsets, tolerances and the saved window placement,
 * and opens, updates, closes and deletes that window. State is persisted with the ISerializable
 * pattern: GetObjectData writes named values and the protected serialization constructor reads the
 * same keys back, filling in defaults for values older data lacks. Projection targets are read
 * from the toy and cached in ProjectTo. OnComputed refreshes that cache and either closes the
 * window, when every target has gone, or tells WatchWindowManager the toy changed. Commands start
 * a prompt workflow to pick a reference frame and open a tolerance editor built from
 * EditToleranceComponent rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Input;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using Prism.Commands;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Bindables.Instruments;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using UI.Localization;
using UI.Settings;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class WatchWindowToyViewModel : ToyViewModel<WatchWindowToy>
    {
        #region constructoruction / serialization

        /// <summary>
        /// Expanded by default; ProjectToWrapper names Group.Inputs as its group.
        /// </summary>
        [Container(Group.Inputs, Group.None, Order = 50)] public ContainerDetail InputsGroup { get; } = new ContainerDetail { IsExpanded = true };

        /// <summary>
        /// Only this initializer sets the default; neither constructor assigns it, and the
        /// serialization constructor overwrites it from the stored value.
        /// </summary>
        public bool ShowHighLow = true;

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base writes its own state first, and the serialization constructor reads the
            // base through base(info, context) before reading these keys.
            base.GetObjectData(info, context);

            // Every key here must match a key read in the serialization constructor; renaming one
            // on only one side leaves that value at its default when data is loaded.
            info.AddValue("ShowDx", ShowDx);
            info.AddValue("ShowDy", ShowDy);
            info.AddValue("ShowDz", ShowDz);
            info.AddValue("ShowDr", ShowDr);
            info.AddValue("ShowTheta", ShowTheta);
            info.AddValue("ShowMag", ShowMag);
            info.AddValue("ShowXYZ", ShowXYZ);
            info.AddValue("CoordinateDisplay", CoordinateDisplay);

            info.AddValue("ShowTolerance", ShowTolerance);
            // The offsets are written from their nullable backing fields, so a null offset is
            // stored as null.
            info.AddValue("OffsetX", _offsetX);
            info.AddValue("OffsetY", _offsetY);
            info.AddValue("OffsetZ", _offsetZ);
            info.AddValue("OffsetR", _offsetR);
            info.AddValue("OffsetTheta", _offsetTheta);
            info.AddValue("OffsetMag", _offsetMag);
            // The tolerance objects are stored whole; the constructor rebuilds empty ones when
            // these keys can't be read.
            info.AddValue("Tolerance", _tolerance);
            info.AddValue("RTolerance", _rTolerance);
            info.AddValue("ThetaTolerance", _thetaTolerance);
            info.AddValue("ShowHighLow", ShowHighLow);

            // Placement is nullable; the constructor treats a readable PositionTop as the sign
            // that the whole placement block was saved.
            info.AddValue("PositionTop", PositionTop);
            info.AddValue("PositionLeft", PositionLeft);
            info.AddValue("Width", Width);
            info.AddValue("Height", Height);
            info.AddValue("WindowState", WindowState);
        }

        protected WatchWindowToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            info.GetValue("ShowDx", out ShowDx);
            info.GetValue("ShowDy", out ShowDy);
            info.GetValue("ShowDz", out ShowDz);
            info.GetValue("ShowDr", out ShowDr);
            info.GetValue("ShowTheta", out ShowTheta);
            info.GetValue("ShowMag", out ShowMag);
            info.GetValue("ShowXYZ", out ShowXYZ);
            info.GetValue("CoordinateDisplay", out CoordinateDisplay);

            info.GetValue("ShowTolerance", out ShowTolerance);
            info.GetValue("OffsetX", out _offsetX);
            info.GetValue("OffsetY", out _offsetY);
            info.GetValue("OffsetZ", out _offsetZ);
            info.GetValue("OffsetR", out _offsetR);
            info.GetValue("OffsetTheta", out _offsetTheta);
            info.GetValue("OffsetMag", out _offsetMag);
            // The tolerance fields are readonly and assigned only here or in the other
            // constructor; the fallbacks keep them non-null for data saved without them, because
            // ShowTolerances dereferences them.
            if (!info.GetValue("Tolerance", out _tolerance))
            {
                _tolerance = new ToleranceNVector();
            }
            if (!info.GetValue("RTolerance", out _rTolerance))
            {
                _rTolerance = new ToleranceDouble();
            }
            if (!info.GetValue("ThetaTolerance", out _thetaTolerance))
            {
                _thetaTolerance = new ToleranceDouble();
            }
            info.GetValue("ShowHighLow", out ShowHighLow);

            // When PositionTop can't be read, the other placement keys are not read at all and
            // everything is reset to defaults instead.
            if (info.GetValue("PositionTop", out PositionTop))
            {
                info.GetValue("PositionLeft", out PositionLeft);
                info.GetValue("Width", out Width);
                info.GetValue("Height", out Height);

                if (!info.GetValue("WindowState", out WindowState))
                {
                    // Legacy support for older format where WindowState was an int, not Enum 
                    if (info.GetValue("WindowState", out object legacy))
                    {
                        // The legacy value is parsed from its text, so an int 2 becomes "2" and
                        // parses to the enum member with value 2; if parsing fails, TryParse
                        // leaves WindowState at the enum's default.
                        Enum.TryParse(legacy.ToString(), out WindowState);
                    }
                }
            }
            else
            {
                ZeroOutPositionAndSize();
            }
        }

        public override string IconResource => "WatchWindowIcon";

        /// <summary>
        /// New toys show every delta component and the tolerance display; offsets stay null and
        /// CoordinateDisplay keeps its type default until InitializeDisplayForProjectionTargets
        /// sets it.
        /// </summary>
        public WatchWindowToyViewModel(WatchWindowToy toy, IFacade facade) : base(toy, facade, VisibilityState.Visible)
        {
            ShowXYZ = true;
            ShowTolerance = true;

            ShowDx = true;
            ShowDy = true;
            ShowDz = true;
            ShowDr = true;
            ShowTheta = true;
            ShowMag = true;

            _tolerance = new ToleranceNVector();
            _rTolerance = new ToleranceDouble();
            _thetaTolerance = new ToleranceDouble();
        }

        /// <summary>
        /// Produces the same state as loading data that has no PositionTop: a Normal window with no
        /// stored position or size.
        /// </summary>
        public void ZeroOutPositionAndSize()
        {
            WindowState = GarsaliaWindowState.Normal;
            PositionTop = null;
            PositionLeft = null;
            Width = null;
            Height = null;
        }

        #endregion

        #region Main Display Properties
        public double? PositionTop;
        public double? PositionLeft;
        public double? Width;
        public double? Height;
        public GarsaliaWindowState WindowState;

        /// <summary>
        /// Created on first access and reused, so the click handler is attached once.
        /// </summary>
        private ButtonValue _showWindow;
        [Property(Group.None, true, PreferedTemplate = "ButtonNoLabel", Order = 15)]
        public ButtonValue ShowWindow
        {
            get
            {
                if (_showWindow == null)
                {
                    // The label is a lambda, so Strings.Show is read each time it is needed, not
                    // once at creation.
                    _showWindow = new ButtonValue(null, () => Strings.Show, DisplayPropertyTooltip.None, HorizontalAlignment.Center);
                    _showWindow.OnUserClicked = () =>
                    {
                        // The primary HUD toy may be null when there is no primary HUD model; it
                        // is passed to Show as is.
                        var cubby = Facade.InstManager.PrimaryHudModel?.Toy;
                        WatchWindowManager.Show(Toy, cubby);
                        return null;
                    };
                }
                return _showWindow;
            }
        }

        public CoordinateSystem CoordinateDisplay;

        public bool ShowDx;
        public bool ShowDy;
        public bool ShowDz;
        public bool ShowDr;
        public bool ShowTheta;
        public bool ShowMag;
        public bool ShowXYZ;

        public bool ShowTolerance;
        #endregion

        #region Sub Display Properties

        #region ReferenceFrame
        /// <summary>
        /// Built lazily because it needs Facade and Toy.
        /// </summary>
        private PromptInputsWrapper _projectToWrapper;
        [Property(Group.None, true, Group = Group.Inputs, Order = 51, PreferedTemplate = "WrappedPhysicalToyInputsDataTemplateWithoutXYZ")]
        public PromptInputsWrapper ProjectToWrapper
        {
            get
            {
                if (_projectToWrapper == null)
                {
                    // The step receives a lambda rather than the toy itself, so it reads Toy at
                    // the time it runs.
                    var addTargetstep = new AddProjectionTargetsToWatchWindow(() => Toy);
                    // The wrapper gets the toy's reference bucket as its only input and the
                    // add-targets step as its only step.
                    _projectToWrapper = new PromptInputsWrapper(Facade, Toy.GetReferenceBucket().YieldList(), addTargetstep.YieldList(), () => Strings.Project_To, () => GARSALIA.Data.Metrology.Strings.Input);
                }
                return _projectToWrapper;
            }
        }

        /// <summary>
        /// Runs the reference-frame command immediately with a null frame, without prompting.
        /// </summary>
        private void OnSetWorkingFrame()
        {
            ICommandBase command = new SetWatchWindowReferenceFrameCommand(null, Toy, Facade);
            command.Run();
        }

        /// <summary>
        /// A new DelegateCommand is created on every read of this property.
        /// </summary>
        public ICommand SetWorkingFrame => new DelegateCommand(OnSetWorkingFrame);

        private ICommand _pickFrame;
        public ICommand PickFrame
        {
            get
            {
                // Unlike SetWorkingFrame, this command is created once and cached.
                return _pickFrame ?? (_pickFrame = new DelegateCommand(() =>
                {
                    // The chosen toy is cast with as, so a non-FrameToy selection yields a null
                    // frame; the filter hides the toy that is already the frame of reference.
                    SelectFrameStep selectFrame = new SelectFrameStep(cubbyVm => new SetWatchWindowReferenceFrameCommand((cubbyVm.GetToy() as FrameToy), Toy, Facade), toy => toy != Toy.GetFrameOfReference());
                    PromptWorkflow workflow = new PromptWorkflow(Facade, selectFrame, () => Strings.Select_reference_frame_);
                    // The re-enable callback is registered before the selector is disabled and the
                    // prompt begins, so the selector stays disabled only while the workflow is
                    // running.
                    workflow.DoWhenEnded(() => FrameSelectorEnabled = true);
                    FrameSelectorEnabled = false;
                    Facade.PromptingManager.BeginPrompt(workflow);
                }));
            }
        }

        private bool _frameSelectorEnabled = true;
        public bool FrameSelectorEnabled
        {
            get { return _frameSelectorEnabled; }
            set
            {
                // Skips the notification when the value is unchanged, so repeated sets raise no
                // redundant PropertyChanged events.
                if (_frameSelectorEnabled == value)
                    return;
                _frameSelectorEnabled = value;
                RaisePropertyChanged("FrameSelectorEnabled");
            }
        }
        #endregion

        #region Offsets
        /// <summary>
        /// Plain backing fields; the properties below raise no change notification.
        /// </summary>
        private double? _offsetX;
        private double? _offsetY;
        private double? _offsetZ;
        private double? _offsetR;
        private double? _offsetTheta;
        private double? _offsetMag;
        #endregion

        /// <summary>
        /// Only the contents change: the tolerance editor binds to and edits these instances
        /// directly.
        /// </summary>
        private readonly ToleranceNVector _tolerance;
        private readonly ToleranceDouble _rTolerance;
        private readonly ToleranceDouble _thetaTolerance;

        private List<IProjectionTarget> _projectTo;
        /// <summary>
        /// Caches the toy's targets until ClearProjectTo; a null result from the toy becomes an
        /// empty list, so this property never returns null.
        /// </summary>
        public List<IProjectionTarget> ProjectTo => _projectTo ?? (_projectTo = Toy.GetProjectionTargets()?.ToList() ?? new List<IProjectionTarget>());

        /// <summary>
        /// Filtered on every read and not cached, so it follows the current ProjectTo cache.
        /// </summary>
        public List<IProjectionTarget> ProjectToValid => Toy.FilterValidProjectionTargets(ProjectTo);

        /// <summary>
        /// The setter stores the value without notifying bindings.
        /// </summary>
        public double? OffsetX
        {
            get { return _offsetX; }

            set { _offsetX = value; }
        }

        public double? OffsetY
        {
            get { return _offsetY; }

            set { _offsetY = value; }
        }

        public double? OffsetZ
        {
            get { return _offsetZ; }

            set { _offsetZ = value; }
        }

        public double? OffsetR
        {
            get { return _offsetR; }

            set { _offsetR = value; }
        }

        public double? OffsetTheta
        {
            get { return _offsetTheta; }

            set { _offsetTheta = value; }
        }

        public double? OffsetMag
        {
            get { return _offsetMag; }

            set { _offsetMag = value; }
        }

        public ToleranceNVector Tolerance => _tolerance;
        public ToleranceDouble RTolerance => _rTolerance;
        public ToleranceDouble ThetaTolerance => _thetaTolerance;

        /// <summary>
        /// The next read of ProjectTo queries the toy again.
        /// </summary>
        public void ClearProjectTo()
        {
            _projectTo = null;
        }

        /// <summary>
        /// ProjectTo is never null, so only the empty case takes this branch: every delta component
        /// except Mag is shown in Cartesian form.
        /// </summary>
        public void InitializeDisplayForProjectionTargets()
        {
            if (ProjectTo == null || ProjectTo.Count == 0)
            {
                ShowMag = false;
                ShowDx = true;
                ShowDy = true;
                ShowDz = true;
                ShowDr = true;
                ShowTheta = true;
                CoordinateDisplay = CoordinateSystem.Cartesian;
                return;
            }

            // With at least one target, Mag is always shown; the other flags change only when a
            // CAD or plane target is present.
            ShowMag = true;

            // For example, targets [PlaneToy] hide dX, dY, dZ, dR and Theta and leave Mag visible;
            // targets with no CAD or plane toy keep whatever flags were already set.
            if (ProjectTo.Any(e => e is CADToy || e is PlaneToy))
            {
                ShowDx = false;
                ShowDy = false;
                ShowDz = false;
                ShowDr = false;
                ShowTheta = false;
            }

            // Cartesian display is forced in every case, so a polar choice does not survive this
            // call.
            CoordinateDisplay = CoordinateSystem.Cartesian;
        }
        #endregion

        #region Commands
        /// <summary>
        /// Adds the two watch-window actions after whatever the base menu holds.
        /// </summary>
        public override List<IUserAction> GetMenuItems()
        {
            var menuItems = base.GetMenuItems();
            menuItems.Add(new ShowWatchWindowUserAction { Facade = Facade });
            menuItems.Add(new AddPlayWatchWindowUserAction(Facade));
            return menuItems;
        }
        #endregion

        public override void OnComputed()
        {
            // The old list is kept before the cache is cleared so old and new target counts can be
            // compared.
            List<IProjectionTarget> previousProjectTo = ProjectTo;
            ClearProjectTo();

            // The window closes only on a change from some targets to none; for example 2 to 0
            // closes it, while 0 to 0 or 2 to 1 only notifies it.
            if (previousProjectTo.Count > 0 && ProjectTo.Count == 0)
            {
                WatchWindowManager.CloseWatchWindow(Toy);
            }
            else
            {
                WatchWindowManager.NotifyWindowThatToyHasChanged(Toy);
            }

            base.OnComputed();
        }

        /// <summary>
        /// The window is closed before base disposal.
        /// </summary>
        protected override void OnDispose()
        {
            WatchWindowManager.CloseWatchWindow(Toy);
            base.OnDispose();
        }

        /// <summary>
        /// The window is notified before the base refresh runs.
        /// </summary>
        public override void ProcessorRefresh()
        {
            WatchWindowManager.NotifyWindowThatToyHasChanged(Toy);
            base.ProcessorRefresh();
        }

        public ICommand RemoveWindow => new AsyncDelegateCommand<object>(async _ =>
        {
            // Deletes the toy's first holder, not the toy itself, with DeletionMode.DeleteAll.
            DeleteCommand deleteCommand = new DeleteCommand(Facade, Toy.GetFirstHolderOfMe().Yield(), DeletionMode.DeleteAll);
            await deleteCommand.Run();
        });

        /// <summary>
        /// Builds one editor row per displayed component; the DataSource lambdas read the tolerance
        /// objects each time they are called, so edits made there reach the persisted tolerances.
        /// </summary>
        public ICommand ShowTolerances => new AsyncDelegateCommand<object>(async _ =>
        {
            var toleranceParameters = new List<EditToleranceComponent>();

            // Cartesian mode edits X, Y, Z and Mag from the vector tolerance; any other mode edits
            // R and Theta from their own tolerances, with Theta shown as an angle, plus the same Z
            // and Mag entries.
            if (CoordinateDisplay == CoordinateSystem.Cartesian)
            {
                toleranceParameters = new List<EditToleranceComponent>
                    {
                        new EditToleranceComponent { Label = Strings.dX,
                            ToleranceLowValue = new LengthValue(() => Facade) { DataSource = () => Tolerance.XTol.LowTol},
                            ToleranceHighValue = new LengthValue(() => Facade) { DataSource = () => Tolerance.XTol.HighTol},
                            SourceData = Tolerance.XTol },
                        new EditToleranceComponent { Label = Strings.dY,
                            ToleranceLowValue = new LengthValue(() => Facade) { DataSource = () => Tolerance.YTol.LowTol},
                            ToleranceHighValue = new LengthValue(() => Facade) { DataSource = () => Tolerance.YTol.HighTol},
                            SourceData = Tolerance.YTol },
                        new EditToleranceComponent { Label = Strings.dZ,
                            ToleranceLowValue = new LengthValue(() => Facade) { DataSource = () => Tolerance.ZTol.LowTol},
                            ToleranceHighValue = new LengthValue(() => Facade) { DataSource = () => Tolerance.ZTol.HighTol},
                            SourceData = Tolerance.ZTol },
                        new EditToleranceComponent { Label = Strings.Mag,
                            ToleranceLowValue = new LengthValue(() => Facade) { DataSource = () => Tolerance.MagTol.LowTol},
                            ToleranceHighValue = new LengthValue(() => Facade) { DataSource = () => Tolerance.MagTol.HighTol},
                            SourceData = Tolerance.MagTol }
                    };
            }
            else
            {
                toleranceParameters = new List<EditToleranceComponent>
                    {
                        new EditToleranceComponent { Label = Strings.dR,
                            ToleranceLowValue = new LengthValue(() => Facade) { DataSource = () => RTolerance.LowTol},
                            ToleranceHighValue = new LengthValue(() => Facade) { DataSource = () => RTolerance.HighTol},
                            SourceData = RTolerance },
                        new EditToleranceComponent { Label = Strings.dTheta,
                            ToleranceLowValue = new AngleValue(() => Facade) { DataSource = () => ThetaTolerance.LowTol},
                            ToleranceHighValue = new AngleValue(() => Facade) { DataSource = () => ThetaTolerance.HighTol},
                            SourceData = ThetaTolerance },
                        new EditToleranceComponent { Label = Strings.dZ,
                            ToleranceLowValue = new LengthValue(() => Facade) { DataSource = () => Tolerance.ZTol.LowTol},
                            ToleranceHighValue = new LengthValue(() => Facade) { DataSource = () => Tolerance.ZTol.HighTol},
                            SourceData = Tolerance.ZTol },
                        new EditToleranceComponent { Label = Strings.Mag,
                            ToleranceLowValue = new LengthValue(() => Facade) { DataSource = () => Tolerance.MagTol.LowTol},
                            ToleranceHighValue = new LengthValue(() => Facade) { DataSource = () => Tolerance.MagTol.HighTol},
                            SourceData = Tolerance.MagTol }
                    };
            }

            // Runs the tolerance editor and completes when Show completes.
            var toleranceBindable = new WatchWindowToleranceViewModel(Facade, Toy, toleranceParameters);
            await toleranceBindable.Show();
        });
    }

    /// <summary>
    /// One row of the tolerance editor: a label, the low and high values shown as display
    /// properties, and the ToleranceDouble those values come from.
    /// </summary>
    public class EditToleranceComponent
    {
        public string Label { get; set; }
        public DisplayProperty ToleranceHighValue { get; set; }
        public DisplayProperty ToleranceLowValue { get; set; }
        public ToleranceDouble SourceData { get; set; }
    }
}
