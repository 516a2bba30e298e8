/*
 * Keeps a watch window showing how far the probe is from a live point or from projection targets,
 * split into X, Y, Z, r, theta and magnitude components. Instrument and toy events lead into
 * ProcessProbeUpdate. It works out deltas in display units, subtracts any zeroing offsets, formats
 * the six strings, and converts the formatted values back to building units for the tolerance
 * packs. UpdateContextData then copies the matching values into two row contexts, chosen by the
 * selected coordinate system. Show flags, tolerances, offsets and the coordinate system live on
 * the toy's view model and are changed through undoable commands. The Invalid flag and a missing
 * Instrument stop any computing.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using System.Linq;
using System;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Localization;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using GARSALIA.Core;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables.Instruments
{
    /// <summary>
    /// The class holds up to three event subscriptions, for HUD-model adoption, instrument disposal
    /// and probe changes, and releases them in OnDispose.
    /// </summary>
    public class WatchWindowViewModel : PaneViewModelBase
    {
        /// <summary>
        /// Shown in all six position strings before the first valid update, while invalid, and
        /// after a failed projection.
        /// </summary>
        private const string NoDataString = "-----";
        /// <summary>
        /// Returned by SliderWidth and SliderHeight for binding.
        /// </summary>
        private const double SliderWidthConst = 100;
        private const double SliderHeightConst = 10;

        /// <summary>
        /// Created once in the constructor and disposed in OnDispose; readonly because it is never
        /// replaced.
        /// </summary>
        private readonly IDisposable _becomeHudModelEventToken;
        
        /// <summary>
        /// Read and written only by ReceiveProbeUpdate; other callers of ProcessProbeUpdate bypass
        /// it.
        /// </summary>
        private bool _updateInProgress;
        
        /// <summary>
        /// Registration for the current instrument view model's Dispose event; replaced whenever
        /// Instrument changes.
        /// </summary>
        private IDisposable _instrumentToken;
        /// <summary>
        /// Registration for the toy view model's ProbingProbeChanged event; replaced whenever Toy
        /// changes.
        /// </summary>
        private IDisposable _toyToken;
        private WatchWindowToy _toy;
        private WatchWindowToyViewModel _toyViewModel;
        /// <summary>
        /// Backing cache for InstToyVm.
        /// </summary>
        private InstrumentToyViewModel _instrumentToyViewModel;
        private Instrument _instrument;
        private string _resultName;

        /// <summary>
        /// Each component has the same six fields: the formatted string, the tolerance pack, lazily
        /// built low and high bound wrappers, a zeroing toggle and a show toggle.
        /// </summary>
        private string _posX;
        private WWTolerancePack _xTol;
        private LengthValue _xLow;
        private LengthValue _xHigh;
        public BoolValue _zeroXValue;
        private BoolValue _showDxValue;
        
        private string _posY;
        private WWTolerancePack _yTol;
        private LengthValue _yLow;
        private LengthValue _yHigh;
        private BoolValue _zeroYValue;
        private BoolValue _showDyValue;

        private string _posZ;
        private WWTolerancePack _zTol;
        private LengthValue _zLow;
        private LengthValue _zHigh;
        private BoolValue _zeroZValue;
        private BoolValue _showDzValue;

        private string _posR;
        private WWTolerancePack _rTol;
        private LengthValue _rLow;
        private LengthValue _rHigh;
        private BoolValue _zeroRValue;
        private BoolValue _showDrValue;

        private string _posTheta;
        private WWTolerancePack _thetaTol;
        private AngleValue _thetaLow;
        private AngleValue _thetaHigh;
        private BoolValue _zeroThetaValue;
        private BoolValue _showThetaValue;

        private string _mag;
        private WWTolerancePack _magTol;
        private LengthValue _magLow;
        private LengthValue _magHigh;
        private BoolValue _zeroMagValue;
        private BoolValue _showMagValue;

        /// <summary>
        /// The lazy wrappers below are built on first access from their properties and then reused.
        /// </summary>
        private SelectableValue<CoordinateSystem> _axisDisplay;
        private BoolValue _showXYZValue;
        private BoolValue _showToleranceValue;
        private BoolValue _showErrorBarsDisplay;

        /// <summary>
        /// Backs Invalid; true while the instrument is missing or not ready to measure.
        /// </summary>
        private bool _invalid;
        /// <summary>
        /// Cache behind ProjectionHandler; set to null on a probe change so it is rebuilt.
        /// </summary>
        private ProjectionBundle _projectionHandler;


        public WatchWindowViewModel(IFacade facade, WatchWindowToy toy, Instrument instrument) : base(facade, true, true, true)
        {
            // Set explicitly, although false is already the default for a bool field.
            _updateInProgress = false;
            // Fields start showing the no-data text until the first valid probe update arrives.
            PosX = PosY = PosZ = PosR = PosTheta = Mag = NoDataString;

            // Starting packs give bindings non-null objects before UpdateTolerancePacks first
            // publishes real ones.
            XTol  = new WWTolerancePack();
            YTol  = new WWTolerancePack();
            ZTol  = new WWTolerancePack();
            RTol  = new WWTolerancePack();
            ThetaTol = new WWTolerancePack();
            MagTol = new WWTolerancePack();

            // The window starts invalid, so nothing is computed until the instrument reports
            // ready.
            Invalid = true;
            // Toy must be set before Instrument. The Instrument setter runs ProcessProbeUpdate,
            // which reads ToyViewModel, its ProjectTo list and its tolerances.
            Toy = toy;
            Instrument = instrument;
            // These calls are needed when no instrument is passed. The Instrument setter then
            // returns early, because null equals the unset field, so only these calls build the
            // row contexts and set ResultName.
            UpdateContextData();
            UpdateResultName();

            // A later instrument is adopted only if none was supplied; once one is set, further
            // events are ignored.
            _becomeHudModelEventToken = Facade.EventAggregator.GetEvent<BecomeHudModel>().Subscribe(inst =>
            {
                // Only the HUD model's toy is taken; a null event or null toy leaves Instrument
                // null, since the setter ignores an unchanged value.
                if (Instrument == null)
                {
                    Instrument = inst?.Toy;
                    // The header includes the instrument name, so it must be re-raised once an
                    // instrument is adopted.
                    RaisePropertyChanged(nameof(WindowHeaderString));
                }
            });
        }

        public double SliderWidth => SliderWidthConst;
        
        public double SliderHeight => SliderHeightConst;

        /// <summary>
        /// Literal half of SliderHeightConst (10); it does not follow the constant if that changes.
        /// </summary>
        public double SliderMidHeight => 5;
        
        /// <summary>
        /// Literal half of SliderWidthConst (100); it does not follow the constant if that changes.
        /// </summary>
        public double SliderMidWidth => 50;

        /// <summary>
        /// Only the constructor assigns Toy. ToyViewModel is raised too because the binding reads
        /// both.
        /// </summary>
        public WatchWindowToy Toy
        {
            get => _toy;
            private set
            {
                if (value == _toy) return;

                _toy = value;
                RaisePropertyChanged(nameof(Toy));
                RaisePropertyChanged(nameof(ToyViewModel));

                // The old registration is released before a new one is made, so one toy never
                // drives two handlers.
                _toyToken?.Dispose();
                // Reading ToyViewModel here may block in WaitForToyToBeWrapped on first access.
                var toyViewModel = ToyViewModel;
                if (toyViewModel != null)
                {
                    _toyToken = toyViewModel.EventManager.Register(ToyVmEvent.ProbingProbeChanged, () =>
                    {
                        // Dropping the cached bundle forces ProjectionHandler to rebuild it from
                        // the current ProjectToValid on the next access.
                        _projectionHandler = null;
                        // Called directly, not through ReceiveProbeUpdate, so the re-entrancy flag
                        // does not apply to probe changes.
                        ProcessProbeUpdate();
                    });
                }
            }
        }

        /// <summary>
        /// Wrapped lazily and cached. The cache is not cleared when Toy changes, so it keeps the
        /// first toy's view model.
        /// </summary>
        public WatchWindowToyViewModel ToyViewModel => _toyViewModel ?? (_toyViewModel = (WatchWindowToyViewModel)Facade.WaitForToyToBeWrapped(_toy));

        /// <summary>
        /// Row 1 shows X in Cartesian mode and r in cylindrical mode; row 2 shows Y or theta. Z and
        /// magnitude have no row context. Both stay null until SetDataContexts runs.
        /// </summary>
        public WatchWindowRowDataContext Coordinate1DataContext { get; private set; }

        public WatchWindowRowDataContext Coordinate2DataContext { get; private set; }

        /// <summary>
        /// Cached on first access. A later Instrument change reuses the old view model unless the
        /// cache was still empty.
        /// </summary>
        public InstrumentToyViewModel InstToyVm => _instrumentToyViewModel ?? (_instrumentToyViewModel = (InstrumentToyViewModel)Facade.ViewModelForToy(_instrument));

        /// <summary>
        /// Setting the same instrument again returns at once, so the Dispose registration is never
        /// duplicated.
        /// </summary>
        public Instrument Instrument
        {
            get => _instrument;
            private set
            {
                if (value == _instrument) return;

                _instrument = value;

                // Validity is decided before re-subscribing and reprocessing, so the probe update
                // that follows sees the new ready state. SetValid already runs ProcessProbeUpdate
                // once, so the call below repeats it.
                SetValid(InstToyVm?.LiveInstrumentVM?.ReadyToMeasure == true);

                _instrumentToken?.Dispose();
                // Deleting the instrument closes this window; the previous instrument's
                // subscription is released first.
                _instrumentToken = InstToyVm?.EventManager.Register(ToyVmEvent.Dispose, () => WatchWindowManager.CloseWatchWindow(this));

                ProcessProbeUpdate();
            }
        }

        /// <summary>
        /// Joins the toy view model's name with the instrument name in parentheses, or the
        /// No_Instrument text when there is none. It depends on ToyViewModel being non-null.
        /// </summary>
        public string WindowHeaderString => $"{ToyViewModel.Name.BindableText} ({(Instrument == null ? Strings.No_Instrument : Instrument.Name)})";
        /// <summary>
        /// Both names hold localized text, and ProcessProbeUpdate re-formats the six strings
        /// through DisplayLength and DisplayAngle under the current settings.
        /// </summary>
        public override void OnCultureChanged()
        {
            base.OnCultureChanged();

            RaisePropertyChanged(nameof(WindowHeaderString));
            RaisePropertyChanged(nameof(ReferenceFrameName));
            ProcessProbeUpdate();
        }

        /// <summary>
        /// Public setter that notifies only when the text changes.
        /// </summary>
        public string ResultName
        {
            get => _resultName;
            set
            {
                if (value == _resultName) return;

                _resultName = value;
                RaisePropertyChanged(nameof(ResultName));
            }
        }

        /// <summary>
        /// With a Toy target it names that toy. Any other target, including a non-Toy
        /// IProjectionTarget or null, falls back to naming from the ProjectTo list.
        /// </summary>
        private void UpdateResultName(IProjectionTarget projectionTarget = null)
        {
            if (projectionTarget is Toy toy)
            {
                // Points inside a group are shown as "group/point" so that identically named
                // points can be told apart.
                if (toy is PointToy pt && pt.GetParent() is PointGroupToy ptGroup)
                {
                    ResultName = $"{ptGroup.Name}/{toy.Name}";
                }
                else
                {
                    ResultName = toy.Name;
                }
            }
            else
            {
                // Example: an empty list gives the instrument view model's name, or the generic
                // Instrument text if there is none. A list of two toys gives MultipleObjects, and
                // so does a single entry that is not a Toy.
                var projectToList = ToyViewModel.ProjectTo;
                // The name depends on how many targets there are: none gives the instrument name,
                // exactly one toy gives its name, and anything else gives the multiple-objects
                // label.
                ResultName =
                    projectToList == null || projectToList.Count == 0 ? InstToyVm?.Name.BindableText ?? GARSALIA.Data.Metrology.Strings.Instrument :
                    projectToList.Count == 1 && projectToList[0] is Toy projectionToy ? projectionToy.Name :
                    Strings.MultipleObjects;
            }
        }

        // X-AXIS DISPLAY
        public string PosX
        {
            // The string comparison means an update that formats to the same text raises no
            // notification.
            get => _posX;
            set
            {
                if (value == _posX) return;

                _posX = value;
                RaisePropertyChanged("PosX");
            }
        }
        /// <summary>
        /// Compared by reference; UpdateTolerancePacks supplies new instances, so each publish
        /// notifies.
        /// </summary>
        public WWTolerancePack XTol
        {
            get => _xTol;
            set
            {
                if (value == _xTol) return;

                _xTol = value;
                RaisePropertyChanged("XTol");
            }
        }

        /// <summary>
        /// Shows the X low bound from the toy's tolerance; it reads null when there is no Tolerance
        /// and is visible only when UseLow is true.
        /// </summary>
        [Refreshable]
        public LengthValue XLow => _xLow ?? (_xLow = new LengthValue(() => Facade, null)
        {
            DataSource = () => ToyViewModel.Tolerance?.XTol.LowTol,
            VisibilityCheck = () => ToyViewModel.Tolerance?.XTol.UseLow == true
        });

        /// <summary>
        /// Mirror of XLow for the high bound and UseHigh.
        /// </summary>
        [Refreshable]
        public LengthValue XHigh => _xHigh ?? (_xHigh = new LengthValue(() => Facade, null)
        {
            DataSource = () => ToyViewModel.Tolerance?.XTol.HighTol,
            VisibilityCheck = () => ToyViewModel.Tolerance?.XTol.UseHigh == true
        });

        /// <summary>
        /// Checked whenever an X offset is stored. A user toggle builds the command from the new
        /// BuildingValue; the lambda reads _zeroXValue only after it has been assigned.
        /// </summary>
        [Refreshable]
        public BoolValue ZeroXValue => _zeroXValue ?? (_zeroXValue = new BoolValue(null)
        {
            DataSource = () => ToyViewModel.OffsetX != null,
            OnUserChanged = () => GetCommandForSettingZeroingOffset(_zeroXValue.BuildingValue, WatchWindowComponent.X)
        });

        /// <summary>
        /// Writes ShowDx through an undoable SetViewModelPropertyCommand. The target property is
        /// found by reflection on ToyViewModel, and the undo label is ToggleWatchWindowComponent.
        /// </summary>
        [Refreshable]
        public BoolValue ShowDxValue => _showDxValue ?? (_showDxValue = new BoolValue()
        {
            DataSource = () => ToyViewModel.ShowDx,
            CommandWhenChanged = val => new SetViewModelPropertyCommand(Facade, ReflectionExtensions.GetPropOrField(ToyViewModel, nameof(ToyViewModel.ShowDx)), Toy, e => e, val, () => Strings.ToggleWatchWindowComponent)
        });

        // Y-AXIS DISPLAY
        public string PosY
        {
            get => _posY;
            set
            {
                if (value == _posY) return;

                _posY = value;
                RaisePropertyChanged("PosY");
            }
        }
        public WWTolerancePack YTol
        {
            get => _yTol;
            set
            {
                if (value == _yTol) return;

                _yTol = value;
                RaisePropertyChanged("YTol");
            }
        }

        /// <summary>
        /// Same pattern as the X bounds, reading the Y sub-tolerance.
        /// </summary>
        [Refreshable]
        public LengthValue YLow => _yLow ?? (_yLow = new LengthValue(() => Facade, null)
        {
            DataSource = () => ToyViewModel.Tolerance?.YTol.LowTol,
            VisibilityCheck = () => ToyViewModel.Tolerance?.YTol.UseLow == true
        });

        [Refreshable]
        public LengthValue YHigh => _yHigh ?? (_yHigh = new LengthValue(() => Facade, null)
        {
            DataSource = () => ToyViewModel.Tolerance?.YTol.HighTol,
            VisibilityCheck = () => ToyViewModel.Tolerance?.YTol.UseHigh == true
        });

        /// <summary>
        /// Same zeroing pattern as X, for the Y offset.
        /// </summary>
        [Refreshable]
        public BoolValue ZeroYValue => _zeroYValue ?? (_zeroYValue = new BoolValue(null)
        {
            DataSource = () => ToyViewModel.OffsetY != null,
            OnUserChanged = () => GetCommandForSettingZeroingOffset(_zeroYValue.BuildingValue, WatchWindowComponent.Y)
        });

        [Refreshable]
        public BoolValue ShowDyValue => _showDyValue ?? (_showDyValue = new BoolValue()
        {
            DataSource = () => ToyViewModel.ShowDy,
            CommandWhenChanged = val => new SetViewModelPropertyCommand(Facade, ReflectionExtensions.GetPropOrField(ToyViewModel, nameof(ToyViewModel.ShowDy)), Toy, e => e, val, () => Strings.ToggleWatchWindowComponent)
        });

        // Z-AXIS DISPLAY
        public string PosZ
        {
            get => _posZ;
            set
            {
                if (value == _posZ) return;

                _posZ = value;
                RaisePropertyChanged("PosZ");
            }
        }
        public WWTolerancePack ZTol
        {
            get => _zTol;
            set
            {
                if (value == _zTol) return;

                _zTol = value;
                RaisePropertyChanged("ZTol");
            }
        }

        /// <summary>
        /// Same pattern as the X bounds, reading the Z sub-tolerance.
        /// </summary>
        [Refreshable]
        public LengthValue ZLow => _zLow ?? (_zLow = new LengthValue(() => Facade, null)
        {
            DataSource = () => ToyViewModel.Tolerance?.ZTol.LowTol,
            VisibilityCheck = () => ToyViewModel.Tolerance?.ZTol.UseLow == true
        });

        [Refreshable]
        public LengthValue ZHigh => _zHigh ?? (_zHigh = new LengthValue(() => Facade, null)
        {
            DataSource = () => ToyViewModel.Tolerance?.ZTol.HighTol,
            VisibilityCheck = () => ToyViewModel.Tolerance?.ZTol.UseHigh == true
        });

        /// <summary>
        /// Same zeroing pattern as X, for the Z offset.
        /// </summary>
        [Refreshable]
        public BoolValue ZeroZValue => _zeroZValue ?? (_zeroZValue = new BoolValue(null)
        {
            DataSource = () => ToyViewModel.OffsetZ != null,
            OnUserChanged = () => GetCommandForSettingZeroingOffset(_zeroZValue.BuildingValue, WatchWindowComponent.Z)
        });

        [Refreshable]
        public BoolValue ShowDzValue => _showDzValue ?? (_showDzValue = new BoolValue()
        {
            DataSource = () => ToyViewModel.ShowDz,
            CommandWhenChanged = val => new SetViewModelPropertyCommand(Facade, ReflectionExtensions.GetPropOrField(ToyViewModel, nameof(ToyViewModel.ShowDz)), Toy, e => e, val, () => Strings.ToggleWatchWindowComponent)
        });

        // R-AXIS DISPLAY
        public string PosR
        {
            get => _posR;
            set
            {
                if (value == _posR) return;

                _posR = value;
                RaisePropertyChanged("PosR");
            }
        }
        public WWTolerancePack RTol
        {
            get => _rTol;
            set
            {
                if (value == _rTol) return;

                _rTol = value;
                RaisePropertyChanged("RTol");
            }
        }

        /// <summary>
        /// r bounds come from the separate RTolerance object, not from a sub-tolerance of
        /// Tolerance.
        /// </summary>
        [Refreshable]
        public LengthValue RLow => _rLow ?? (_rLow = new LengthValue(() => Facade, null)
        {
            DataSource = () => ToyViewModel.RTolerance?.LowTol,
            VisibilityCheck = () => ToyViewModel.RTolerance?.UseLow == true
        });

        [Refreshable]
        public LengthValue RHigh => _rHigh ?? (_rHigh = new LengthValue(() => Facade, null)
        {
            DataSource = () => ToyViewModel.RTolerance?.HighTol,
            VisibilityCheck = () => ToyViewModel.RTolerance?.UseHigh == true
        });

        /// <summary>
        /// Same zeroing pattern as X, for the r offset.
        /// </summary>
        [Refreshable]
        public BoolValue ZeroRValue => _zeroRValue ?? (_zeroRValue = new BoolValue(null)
        {

            DataSource = () => ToyViewModel.OffsetR != null,
            OnUserChanged = () => GetCommandForSettingZeroingOffset(_zeroRValue.BuildingValue, WatchWindowComponent.R)
        });

        [Refreshable]
        public BoolValue ShowDrValue => _showDrValue ?? (_showDrValue = new BoolValue()
        {

            DataSource = () => ToyViewModel.ShowDr,
            CommandWhenChanged = val => new SetViewModelPropertyCommand(Facade, ReflectionExtensions.GetPropOrField(ToyViewModel, nameof(ToyViewModel.ShowDr)), Toy, e => e, val, () => Strings.ToggleWatchWindowComponent)
        });

        // THETA-AXIS DISPLAY
        public string PosTheta
        {
            get => _posTheta;
            set
            {
                if (value == _posTheta) return;

                _posTheta = value;
                RaisePropertyChanged("PosTheta");
            }
        }
        public WWTolerancePack ThetaTol
        {
            get => _thetaTol;
            set
            {
                if (value == _thetaTol) return;

                _thetaTol = value;
                RaisePropertyChanged("ThetaTol");
            }
        }

        /// <summary>
        /// Theta bounds are AngleValue wrappers fed from ThetaTolerance. VisibilityCheck returns
        /// UseLow as it is, with no null-conditional.
        /// </summary>
        [Refreshable]
        public AngleValue ThetaLow => _thetaLow ?? (_thetaLow = new AngleValue(() => Facade, null)
        {
            DataSource = () => ToyViewModel.ThetaTolerance.LowTol,
            VisibilityCheck = () => ToyViewModel.ThetaTolerance.UseLow
        });

        [Refreshable]
        public AngleValue ThetaHigh => _thetaHigh ?? (_thetaHigh = new AngleValue(() => Facade, null)
        {
            DataSource = () => ToyViewModel.ThetaTolerance.HighTol,
            VisibilityCheck = () => ToyViewModel.ThetaTolerance.UseHigh
        });

        /// <summary>
        /// Theta zeroing; GetCommandForSettingZeroingOffset converts this component as an angle,
        /// not a length.
        /// </summary>
        [Refreshable]
        public BoolValue ZeroThetaValue => _zeroThetaValue ?? (_zeroThetaValue = new BoolValue(null)
        {
            DataSource = () => ToyViewModel.OffsetTheta != null,
            OnUserChanged = () => GetCommandForSettingZeroingOffset(_zeroThetaValue.BuildingValue, WatchWindowComponent.Theta)
        });

        [Refreshable]
        public BoolValue ShowThetaValue => _showThetaValue ?? (_showThetaValue = new BoolValue()
        {
            DataSource = () => ToyViewModel.ShowTheta,
            CommandWhenChanged = val => new SetViewModelPropertyCommand(Facade, ReflectionExtensions.GetPropOrField(ToyViewModel, nameof(ToyViewModel.ShowTheta)), Toy, e => e, val, () => Strings.ToggleWatchWindowComponent)
        });

        // MAG DISPLAY
        public string Mag
        {
            get => _mag;
            set
            {
                if (value == _mag) return;

                _mag = value;
                RaisePropertyChanged("Mag");
            }
        }
        public WWTolerancePack MagTol
        {
            get => _magTol;
            set
            {
                if (value == _magTol) return;

                _magTol = value;
                RaisePropertyChanged("MagTol");
            }
        }

        /// <summary>
        /// Magnitude bounds come from the MagTol sub-tolerance of Tolerance.
        /// </summary>
        [Refreshable]
        public LengthValue MagLow => _magLow ?? (_magLow = new LengthValue(() => Facade, null)
        {
            DataSource = () => ToyViewModel.Tolerance?.MagTol.LowTol,
            VisibilityCheck = () => ToyViewModel.Tolerance?.MagTol.UseLow == true
        });

        [Refreshable]
        public LengthValue MagHigh => _magHigh ?? (_magHigh = new LengthValue(() => Facade, null)
        {
            DataSource = () => ToyViewModel.Tolerance?.MagTol.HighTol,
            VisibilityCheck = () => ToyViewModel.Tolerance?.MagTol.UseHigh == true
        });

        /// <summary>
        /// Same zeroing pattern as X, for the magnitude offset.
        /// </summary>
        [Refreshable]
        public BoolValue ZeroMagValue => _zeroMagValue ?? (_zeroMagValue = new BoolValue(null)
        {
            DataSource = () => ToyViewModel.OffsetMag != null,
            OnUserChanged = () => GetCommandForSettingZeroingOffset(_zeroMagValue.BuildingValue, WatchWindowComponent.Mag)
        });

        /// <summary>
        /// The only show toggle given a label, Strings.Magnitude; the others pass none.
        /// </summary>
        [Refreshable]
        public BoolValue ShowMagValue => _showMagValue ?? (_showMagValue = new BoolValue(() => Strings.Magnitude)
        {
            DataSource = () => ToyViewModel.ShowMag,
            CommandWhenChanged = val => new SetViewModelPropertyCommand(Facade, ReflectionExtensions.GetPropOrField(ToyViewModel, nameof(ToyViewModel.ShowMag)), Toy, e => e, val, () => Strings.ToggleWatchWindowComponent)
        });

        /// <summary>
        /// Offers every CoordinateSystem enum value and reads the current choice from
        /// ToyViewModel.CoordinateDisplay. It is not marked Refreshable, unlike the toggles.
        /// </summary>
        public SelectableValue<CoordinateSystem> AxisDisplay => _axisDisplay ?? (_axisDisplay = new SelectableValue<CoordinateSystem>(false, () => Enum.GetValues(typeof(CoordinateSystem)).Cast<CoordinateSystem>(), () => ToyViewModel.CoordinateDisplay, () => Strings.Coordinate)
        {
            // Changing the coordinate system goes through an undoable command on the toy's view
            // model rather than a direct assignment.
            OnUserChanged = () => new SetViewModelPropertyCommand(Facade, ReflectionExtensions.GetPropOrField(ToyViewModel, nameof(ToyViewModel.CoordinateDisplay)), Toy, e => e, _axisDisplay.BuildingValue, () => Strings.SetWatchWindowCoordinateSystem)
        });

        /// <summary>
        /// Its undo label is ToggleWatchWindowErrors, not ToggleWatchWindowComponent.
        /// </summary>
        [Refreshable]
        public BoolValue ShowXYZValue => _showXYZValue ?? (_showXYZValue = new BoolValue()
        {
            DataSource = () => ToyViewModel.ShowXYZ,
            CommandWhenChanged = val => new SetViewModelPropertyCommand(Facade, ReflectionExtensions.GetPropOrField(ToyViewModel, nameof(ToyViewModel.ShowXYZ)), Toy, e => e, val, () => Strings.ToggleWatchWindowErrors)
        });

        /// <summary>
        /// Enabled only when at least one of the three tolerance objects reports active, so
        /// tolerances cannot be shown when none exist.
        /// </summary>
        [Refreshable]
        public BoolValue ShowToleranceValue => _showToleranceValue ?? (_showToleranceValue = new BoolValue()
        {
            DataSource = () => ToyViewModel.ShowTolerance,
            CommandWhenChanged = val => new SetViewModelPropertyCommand(Facade, ReflectionExtensions.GetPropOrField(ToyViewModel, nameof(ToyViewModel.ShowTolerance)), Toy, e => e, val, () => Strings.ToggleWatchWindowTolerances),
            EnabledCheck = () => ToyViewModel.Tolerance.IsActive() || ToyViewModel.RTolerance.IsActive() || ToyViewModel.ThetaTolerance.IsActive()
        });

        /// <summary>
        /// Backed by ShowHighLow on the toy's view model.
        /// </summary>
        [Refreshable]
        public BoolValue ShowErrorBarsDisplay => _showErrorBarsDisplay ?? (_showErrorBarsDisplay = new BoolValue()
        {
            DataSource = () => ToyViewModel.ShowHighLow,
            CommandWhenChanged = val => new SetViewModelPropertyCommand(Facade, ReflectionExtensions.GetPropOrField(ToyViewModel, nameof(ToyViewModel.ShowHighLow)), Toy, e => e, val, () => Strings.ToggleWatchWindowErrorBars)
        });


        /// <summary>
        /// Turning zeroing on captures the current delta, without any existing offsets, as the new
        /// offset in building units. Turning it off, or having no current delta, sends a null
        /// offset, which clears it. Either way an undoable command is returned.
        /// </summary>
        private ICommandBase GetCommandForSettingZeroingOffset(bool isTurningOn, WatchWindowComponent component)
        {
            // Stays null when turning off, or when no current delta is available.
            double? building = null;
            if (isTurningOn)
            {
                var displayValue = WatchWindowManager.GetCurrentDeltaInDisplayButWithoutOffsets(Toy, component);
                if (displayValue != null)
                {
                    // Theta goes through DisplayAngle and every other component through
                    // DisplayLength. The display number is read in the units profile and converted
                    // to building units, so the stored offset does not depend on the display
                    // units.
                    building = component == WatchWindowComponent.Theta
                        ? Facade.Building.Converter.ToBuilding(new DisplayAngle(displayValue.Value, Facade.Settings.UnitsProfile))
                        : Facade.Building.Converter.ToBuilding(new DisplayLength(displayValue.Value, Facade.Settings.UnitsProfile));
                }
            }

            // The component tells the command which one of the six offsets to set or clear.
            return new SetWatchWindowZeroOffsetCommand(Facade, Toy, building, component);
        }

        /// <summary>
        /// Falls back to the Working_Frame text when the toy has no frame or the frame has no view
        /// model. This matches ProcessProbeUpdate, which measures in the working frame in that
        /// case.
        /// </summary>
        public string ReferenceFrameName =>
            Toy.GetFrameOfReference()?.GetViewModel()?.Name.BindableText ?? Strings.Working_Frame;


        /// <summary>
        /// Public setter; SetValid is the path that also clears the strings and reprocesses.
        /// </summary>
        public bool Invalid
        {
            get => _invalid;
            set
            {
                if (value == _invalid) return;

                _invalid = value;
                RaisePropertyChanged("Invalid");
            }
        }

        /// <summary>
        /// Built from ProjectToValid on first access and reused until a probe change nulls the
        /// cache.
        /// </summary>
        public ProjectionBundle ProjectionHandler => _projectionHandler ?? (_projectionHandler = new ProjectionBundle(ToyViewModel.ProjectToValid));

        /// <summary>
        /// The six Delta values hold deltas in display units before offsets are subtracted. They
        /// have private setters and raise no change notifications.
        /// </summary>
        public double DeltaXDisplay { get; private set; }

        public double DeltaYDisplay { get; private set; }

        public double DeltaZDisplay { get; private set; }

        public double DeltaMagDisplay { get; private set; }

        public double DeltaRDisplay { get; private set; }

        public double DeltaThetaDisplay { get; private set; }


        /// <summary>
        /// Re-entrancy guard: a probe update that arrives while one is still being processed is
        /// dropped, not queued. The method never awaits, so the flag is set and cleared within one
        /// synchronous pass, and a throw from ProcessProbeUpdate leaves it set, which blocks every
        /// later update.
        /// </summary>
        public async void ReceiveProbeUpdate()
        {
            if (_updateInProgress) return;

            _updateInProgress = true;
            ProcessProbeUpdate();
            _updateInProgress = false;
        }

        /// <summary>
        /// Computes and publishes every displayed value. The invalid path clears the packs, a
        /// missing projection list leaves the values as they are, and the success path sets deltas,
        /// strings, packs and row contexts in that order.
        /// </summary>
        public void ProcessProbeUpdate()
        {
            // While the instrument is not ready or missing, tolerance packs get no values.
            // ResultName falls back to the instrument name or a placeholder.
            if (Invalid || Instrument == null)
            {
                UpdateTolerancePacks(null, null, null, null, null, null);
                UpdateContextData();
                UpdateResultName();
                return;
            }

            // Read once so all six components come from the same position sample.
            var position = Instrument.LastPositionUpdate;

            // ToyViewModel is captured once; the offset reads below reuse this local.
            var vm = ToyViewModel;
            var projectTo = vm?.ProjectTo;

            // With no projection list the method returns early and leaves the last shown values in
            // place; it does not clear them.
            if (projectTo == null) return;

            // With no frame of reference set on the toy, deltas are expressed in the working
            // frame.
            var frame = Toy.GetFrameOfReference() ?? Facade.Building.Converter.WorkingFrameToy;

            // The factors convert building units to display units and are used only for values not
            // passed through ToDisplay. Example: with a length factor of 2, a stored offset of 0.1
            // building units subtracts 0.2 display units.
            var converter = Facade.Building.Converter;
            var buildingUnits = converter.BuildingUnits;
            var displayUnits = Facade.Settings.UnitsProfile;
            var lengthFactor = UnitOfLength.GetConversionFactor(buildingUnits.LengthUnits, displayUnits.LengthUnits);
            var angleFactor = UnitOfAngle.GetConversionFactor(buildingUnits.AngleUnits, displayUnits.AngleUnits);

            // If we are not displaying to an object, display the delta to the live position
            if (projectTo.Count == 0)
            {
                // Called with no target, so it takes the empty-list path and shows the instrument
                // name.
                UpdateResultName();

                //  Don't compensate for probe when projecting to live point
                var vec = position.GetNVector();
                // ToDisplay returns a nullable, and its value is read directly.
                var deltaInDisplayUnits = converter.ToDisplay(frame.Frame, vec).Value;

                DeltaXDisplay = deltaInDisplayUnits.X;
                DeltaYDisplay = deltaInDisplayUnits.Y;
                DeltaZDisplay = deltaInDisplayUnits.Z;
                DeltaMagDisplay = deltaInDisplayUnits.Length();

                var deltaInCylindrical = new NVectorCylindric(deltaInDisplayUnits);
                DeltaRDisplay = deltaInCylindrical.r;
                // Only theta is multiplied by the angle factor; r is already in display length
                // units because it comes from the display-unit vector. In this branch lengthFactor
                // is never applied, since ToDisplay has already converted.
                DeltaThetaDisplay = deltaInCylindrical.theta * angleFactor;
            }
            else
            {
                // Returns null when no valid target can be projected to; that case is handled just
                // below.
                var projectionResult = ProjectionHandler.ProjectPointAndCompensateForProbe(position);

                if (projectionResult == null)
                {
                    // A failed projection zeroes every delta and shows the no-data text, so stale
                    // numbers never stay on screen.
                    DeltaXDisplay = DeltaYDisplay = DeltaZDisplay = DeltaMagDisplay = DeltaRDisplay = DeltaThetaDisplay = 0;
                    ClearDisplayedValues();
                    UpdateResultName();
                    UpdateTolerancePacks(null, null, null, null, null, null);
                    UpdateContextData();
                    return;
                }

                // Names the item actually projected to, which may be one of several in the list.
                UpdateResultName(projectionResult.itemProjectedTo);

                // Vector from the probe surface point to the projected point, so the sign shows
                // which way the probe must move.
                var deltaVector = projectionResult.projectedPoint - projectionResult.probeSufacePoint;
                var deltaVectorWithDisplayUnits = converter.ToDisplay(frame.Frame, deltaVector).Value;
                
                DeltaXDisplay = deltaVectorWithDisplayUnits.X;
                DeltaYDisplay = deltaVectorWithDisplayUnits.Y;
                DeltaZDisplay = deltaVectorWithDisplayUnits.Z;
                // Magnitude comes from the signed projection distance, not from the vector length.
                // It can be negative on one side of the target, unlike the live-position case,
                // where Length() is never negative.
                DeltaMagDisplay = projectionResult.signedDistance * lengthFactor;

                // Same cylindrical split as the live branch, with only theta scaled by the angle
                // factor.
                var deltaInCylindrical = new NVectorCylindric(deltaVectorWithDisplayUnits);
                DeltaRDisplay = deltaInCylindrical.r;
                DeltaThetaDisplay = deltaInCylindrical.theta * angleFactor;
            }

            // Offsets are subtracted from local copies, so the Delta properties keep their values
            // without offsets.
            var xp = DeltaXDisplay;
            var yp = DeltaYDisplay;
            var zp = DeltaZDisplay;
            var rp = DeltaRDisplay;
            var thetap = DeltaThetaDisplay;
            var mp = DeltaMagDisplay;

            // Offsets are stored in building units, and null means the component is not zeroed.
            // Example: xp = 1.25 display units with bx = 0.25 and a length factor of 1 gives a
            // displayed X of 1.00.
            var bx = vm.OffsetX;
            var by = vm.OffsetY;
            var bz = vm.OffsetZ;
            var br = vm.OffsetR;
            var bt = vm.OffsetTheta;
            var bm = vm.OffsetMag;

            // Display zero offsets
            if (bx != null) xp -= bx.Value * lengthFactor;
            if (by != null) yp -= by.Value * lengthFactor;
            if (bz != null) zp -= bz.Value * lengthFactor;
            if (br != null) rp -= br.Value * lengthFactor;
            if (bt != null) thetap -= bt.Value * angleFactor;
            if (bm != null) mp -= bm.Value * lengthFactor;

            // Wrapping in DisplayLength or DisplayAngle with the current units profile produces
            // the formatted DisplayValue strings.
            var xForDisplay = new DisplayLength(xp, Facade.Settings.UnitsProfile);
            var yForDisplay = new DisplayLength(yp, Facade.Settings.UnitsProfile);
            var zForDisplay = new DisplayLength(zp, Facade.Settings.UnitsProfile);
            var rForDisplay = new DisplayLength(rp, Facade.Settings.UnitsProfile);
            var thetaForDisplay = new DisplayAngle(thetap, Facade.Settings.UnitsProfile);
            var magForDisplay = new DisplayLength(mp, Facade.Settings.UnitsProfile);

            // Each setter notifies only if the formatted text changed.
            PosX = xForDisplay.DisplayValue;
            PosY = yForDisplay.DisplayValue;
            PosZ = zForDisplay.DisplayValue;
            PosR = rForDisplay.DisplayValue;
            PosTheta = thetaForDisplay.DisplayValue;
            Mag = magForDisplay.DisplayValue;

            // Tolerance checks run on the value after it has been rounded and offset for display,
            // converted back to building units. The band colour therefore matches the number the
            // user reads, not the raw delta.
            double xforTol = converter.ToBuilding(xForDisplay);
            double yforTol = converter.ToBuilding(yForDisplay);
            double zforTol = converter.ToBuilding(zForDisplay);
            double rforTol = converter.ToBuilding(rForDisplay);
            double thetaforTol = converter.ToBuilding(thetaForDisplay);
            double magforTol = converter.ToBuilding(magForDisplay);
            // All six values are non-null here, so every pack gets a value.
            UpdateTolerancePacks(xforTol, yforTol, zforTol, rforTol, thetaforTol, magforTol);

            // Runs last so the row contexts pick up the new strings and the newly built packs.
            UpdateContextData();
        }

        /// <summary>
        /// Invalid is set first so the ProcessProbeUpdate call sees it. When invalid, that call
        /// takes the early branch and publishes packs without values.
        /// </summary>
        public void SetValid(bool valid)
        {
            Invalid = !valid;
            if (!valid)
            {
                ClearDisplayedValues();
            }

            ProcessProbeUpdate();
        }

        /// <summary>
        /// Resets all six strings to the no-data text.
        /// </summary>
        private void ClearDisplayedValues()
        {
            PosX = PosY = PosZ = PosR = PosTheta = Mag = NoDataString;
        }


        /// <summary>
        /// All six values must be present for any of them to be set; if even one is null, every
        /// pack is left without a value. Packs are always rebuilt as new instances, so the
        /// reference-equality setters always raise change notifications.
        /// </summary>
        private void UpdateTolerancePacks(
            double? buildingX, double? buildingY, double? buildingZ,
            double? buildingR, double? buildingTheta, double? buildingMag)
        {
            // Each pack copies the current validity, so Invalid must already be updated before
            // this is called.
            var xTol = new WWTolerancePack
            {
                Valid = !Invalid
            };
            var yTol = new WWTolerancePack
            {
                Valid = !Invalid
            };
            var zTol = new WWTolerancePack
            {
                Valid = !Invalid
            };
            var rTol = new WWTolerancePack
            {
                Valid = !Invalid
            };
            var thetaTol = new WWTolerancePack
            {
                Valid = !Invalid
            };
            var magTol = new WWTolerancePack
            {
                Valid = !Invalid
            };
            // Example: the invalid path passes six nulls, so the packs carry only Valid and
            // Tolerance.
            if (buildingX != null && buildingY != null && buildingZ != null
                && buildingR != null && buildingTheta != null && buildingMag != null)
            {
                xTol.Value = buildingX.Value;
                yTol.Value = buildingY.Value;
                zTol.Value = buildingZ.Value;
                rTol.Value = buildingR.Value;
                thetaTol.Value = buildingTheta.Value;
                magTol.Value = buildingMag.Value;
            }

            var vm = ToyViewModel;
            // With no toy view model the packs are built but never published, so the previous
            // packs stay bound.
            if (vm == null) return;

            // X, Y, Z and magnitude take their sub-tolerances from Tolerance; r and theta take
            // their own tolerance objects.
            xTol.Tolerance = vm.Tolerance.XTol;
            yTol.Tolerance = vm.Tolerance.YTol;
            zTol.Tolerance = vm.Tolerance.ZTol;
            rTol.Tolerance = vm.RTolerance;
            thetaTol.Tolerance = vm.ThetaTolerance;
            magTol.Tolerance = vm.Tolerance.MagTol;

            // Each setter raises its own notification, because the reference is new.
            XTol = xTol;
            YTol = yTol;
            ZTol = zTol;
            RTol = rTol;
            ThetaTol = thetaTol;
            MagTol = magTol;
        }


        // DATA CONTEXTS
        private void SetDataContexts()
        {
            // Any coordinate system other than these two leaves the contexts unassigned, so they
            // stay null.
            switch (AxisDisplay.BuildingValue)
            {
                // Cartesian mode puts X in row 1 and Y in row 2, with length bounds.
                case CoordinateSystem.Cartesian:
                    Coordinate1DataContext = new WatchWindowRowDataContext
                    {
                        Label = "X",
                        Pos = PosX,
                        HighLength = XHigh,
                        LowLength = XLow,
                        ZeroValue = ZeroXValue,
                        Tolerance = XTol,
                        ShowRow = ShowDxValue,
                        RowTooltip = Strings.ToggleXTooltip
                    };

                    Coordinate2DataContext = new WatchWindowRowDataContext
                    {
                        Label = "Y",
                        Pos = PosY,
                        HighLength = YHigh,
                        LowLength = YLow,
                        ZeroValue = ZeroYValue,
                        Tolerance = YTol,
                        ShowRow = ShowDyValue,
                        RowTooltip = Strings.ToggleYTooltip
                    };
                    break;
                // Cylindrical mode puts r in row 1 and theta in row 2; the theta row uses angle
                // bounds instead of length bounds.
                case CoordinateSystem.Cylindrical:
                    Coordinate1DataContext = new WatchWindowRowDataContext
                    {
                        Label = "r",
                        Pos = PosR,
                        HighLength = RHigh,
                        LowLength = RLow,
                        ZeroValue = ZeroRValue,
                        Tolerance = RTol,
                        ShowRow = ShowDrValue,
                        RowTooltip = Strings.ToggleRTooltip
                    };

                    Coordinate2DataContext = new WatchWindowRowDataContext
                    {
                        Label = Strings.theta,
                        Pos = PosTheta,
                        HighAngle = ThetaHigh,
                        LowAngle = ThetaLow,
                        ZeroValue = ZeroThetaValue,
                        Tolerance = ThetaTol,
                        ShowRow = ShowThetaValue,
                        RowTooltip = Strings.ToggleThetaTooltip
                    };
                    break;
            }

        }

        /// <summary>
        /// The row contexts are updated in place rather than replaced, so existing bindings survive
        /// a coordinate system switch. Only changed members are reassigned, to limit notification
        /// churn.
        /// </summary>
        private void UpdateContextData()
        {
            // The ternaries choose X values only for Cartesian; any other coordinate system value
            // selects the r values for row 1.
            if (Coordinate1DataContext != null)
            {
                var coordinate1Label = AxisDisplay.BuildingValue == CoordinateSystem.Cartesian ? "X" : "r";
                var coordinate1Pos = AxisDisplay.BuildingValue == CoordinateSystem.Cartesian ? PosX : PosR;
                var coordinate1HighLength = AxisDisplay.BuildingValue == CoordinateSystem.Cartesian ? XHigh : RHigh;
                var coordinate1LowLength = AxisDisplay.BuildingValue == CoordinateSystem.Cartesian ? XLow : RLow;
                var coordinate1ZeroValue = AxisDisplay.BuildingValue == CoordinateSystem.Cartesian ? ZeroXValue : ZeroRValue;
                var coordinate1Tooltip = AxisDisplay.BuildingValue == CoordinateSystem.Cartesian ? Strings.ToggleXTooltip : Strings.ToggleRTooltip;

                if (Coordinate1DataContext.Label != coordinate1Label) Coordinate1DataContext.Label = coordinate1Label;
                if (Coordinate1DataContext.Pos != coordinate1Pos) Coordinate1DataContext.Pos = coordinate1Pos;
                if (Coordinate1DataContext.HighLength != coordinate1HighLength) Coordinate1DataContext.HighLength = coordinate1HighLength;
                if (Coordinate1DataContext.LowLength != coordinate1LowLength) Coordinate1DataContext.LowLength = coordinate1LowLength;
                if (Coordinate1DataContext.ZeroValue != coordinate1ZeroValue) Coordinate1DataContext.ZeroValue = coordinate1ZeroValue;
                // Tolerance is assigned every time because UpdateTolerancePacks always produces
                // new pack instances.
                Coordinate1DataContext.Tolerance = AxisDisplay.BuildingValue == CoordinateSystem.Cartesian ? XTol : RTol;
                if (Coordinate1DataContext.RowTooltip != coordinate1Tooltip) Coordinate1DataContext.RowTooltip = coordinate1Tooltip;
                // ShowRow is assigned unconditionally, unlike the compared members above it.
                Coordinate1DataContext.ShowRow = AxisDisplay.BuildingValue == CoordinateSystem.Cartesian ? ShowDxValue : ShowDrValue;

                // The whole context is raised as changed, on top of any notifications from its own
                // members.
                RaisePropertyChanged(nameof(Coordinate1DataContext));
            }
            else
            {
                // On first use this builds both contexts. The Coordinate2 branch below then sees a
                // non-null context and simply refreshes it.
                SetDataContexts();
            }

            if (Coordinate2DataContext != null)
            {
                // As in row 1, any value other than Cartesian selects the theta label, position
                // and tooltip.
                var coordinate2Label = AxisDisplay.BuildingValue == CoordinateSystem.Cartesian ? "Y" : Strings.theta;
                var coordinate2Pos = AxisDisplay.BuildingValue == CoordinateSystem.Cartesian ? PosY : PosTheta;
                var coordinate2Tooltip = AxisDisplay.BuildingValue == CoordinateSystem.Cartesian ? Strings.ToggleYTooltip : Strings.ToggleThetaTooltip;

                if (Coordinate2DataContext.Label != coordinate2Label) Coordinate2DataContext.Label = coordinate2Label;
                // Row 2 holds either length bounds or angle bounds; the other pair is nulled so
                // the view shows exactly one kind.
                if (AxisDisplay.BuildingValue == CoordinateSystem.Cartesian)
                {
                    Coordinate2DataContext.HighLength = YHigh;
                    Coordinate2DataContext.LowLength = YLow;
                    Coordinate2DataContext.HighAngle = null;
                    Coordinate2DataContext.LowAngle = null;
                }
                else if (AxisDisplay.BuildingValue == CoordinateSystem.Cylindrical)
                {
                    Coordinate2DataContext.HighAngle = ThetaHigh;
                    Coordinate2DataContext.LowAngle = ThetaLow;
                    Coordinate2DataContext.HighLength = null;
                    Coordinate2DataContext.LowLength = null;
                }
                var coordinate2ZeroValue = AxisDisplay.BuildingValue == CoordinateSystem.Cartesian ? ZeroYValue : ZeroThetaValue;
                if (Coordinate2DataContext.Pos != coordinate2Pos) Coordinate2DataContext.Pos = coordinate2Pos;
                if (Coordinate2DataContext.ZeroValue != coordinate2ZeroValue) Coordinate2DataContext.ZeroValue = coordinate2ZeroValue;
                // Assigned every time, for the same reason as row 1's Tolerance.
                Coordinate2DataContext.Tolerance = AxisDisplay.BuildingValue == CoordinateSystem.Cartesian ? YTol : ThetaTol;
                if (Coordinate2DataContext.RowTooltip != coordinate2Tooltip) Coordinate2DataContext.RowTooltip = coordinate2Tooltip;
                Coordinate2DataContext.ShowRow = AxisDisplay.BuildingValue == CoordinateSystem.Cartesian ? ShowDyValue : ShowThetaValue;

                RaisePropertyChanged(nameof(Coordinate2DataContext));
            }
            else
            {
                // Reached when row 2 is still null after the row 1 branch, for example when
                // SetDataContexts assigned nothing for the current coordinate system.
                SetDataContexts();
            }

        }



        /// <summary>
        /// Releases the subscriptions, unregisters from the manager, then runs base disposal.
        /// </summary>
        protected override void OnDispose()
        {
            // No null check is needed: the constructor always assigns this token.
            _becomeHudModelEventToken.Dispose();
            _instrumentToken?.Dispose();
            _toyToken?.Dispose();

            // Unregistering from the manager happens after the subscriptions are released, so no
            // further event can reopen work on a disposed window.
            WatchWindowManager.CloseWatchWindow(this);

            base.OnDispose();
        }

        /// <summary>
        /// Re-raises the name properties and refreshes the row contexts from the current strings;
        /// it does not recompute any deltas.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();

            RaisePropertyChanged(nameof(ReferenceFrameName));
            RaisePropertyChanged(nameof(WindowHeaderString));
            UpdateContextData();
        }
    }
}
