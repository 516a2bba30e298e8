/*
 * Wraps one tooling profile for an instrument as both a menu item and a set of editable
 * properties. It reports whether the profile is active or usable for the instrument's current tip,
 * and lazily builds values for tooling type, offsets, probe radius, name and units. Most user
 * edits turn into a command that receives the facade, the instrument and the profile, usually with
 * a callback that asks the facade to refresh this object. A subscription to changes of the
 * profile's ToolingDefinitionType calls ProcessorRefresh, which re-raises change notices for the
 * derived read-only properties. GetToolingFor builds the list of these wrappers from the saved
 * profiles, and OnDispose releases the subscription and the retro-probe view model.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Settings.Instruments;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using UI.Settings.SettingsModels;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables.Instruments
{
    public class ToolingDefinitionBindable : RefreshableVmBase, IHudTargetAndToolingMenuItemProps
    {
        /// <summary>
        /// Shared entry point that is handed to every command and value built here, and used to
        /// request refreshes of this object.
        /// </summary>
        protected readonly IFacade _facade;
        private readonly Instrument _instrument;

        private DisplayOnlyLengthValue _radialOffsetValue;
        private DisplayOnlyLengthValue _planarOffsetValue;
        private TextValue _profileName;
        /// <summary>
        /// Subscription created in the constructor and released in OnDispose.
        /// </summary>
        private readonly IDisposable _toolingDefinitionTypeChangedToken;

        /// <summary>
        /// Resolved again on every read and may be null, which is why Active, Enabled and IsVisible
        /// all guard against a missing live view model.
        /// </summary>
        public LiveInstrumentViewModel LiveInstrumentVm => _instrument.GetViewModel<InstrumentToyViewModel>(_facade)?.LiveInstrumentVM;

        private BoolValue _usingInches;
        private BoolValue _usingMillimeters;
        private SelectableValue<RadiusWithUnits> _radiusOptions;
        private RetroProbeToolingTypeViewModel _retroProbeToolingTypeViewModel;
        private List<ToolingType> _toolingTypes;
        private SelectableValue<ToolingType> _toolingType;

        public ToolingDefinition ToolingDefinition { get; }

        /// <summary>
        /// Only a retro-probe tooling type hides the target icon; None and every nest type show it.
        /// </summary>
        public bool ShowTargetIconInHud
        {
            get
            {
                return !(ToolingDefinition.ToolingDefinitionType is RetroProbeToolingType);
            }
        }

        public ToolingDefinitionBindable(IFacade facade, ToolingDefinition toolingDefinition, Instrument instrument)
        {
            _facade = facade;
            _instrument = instrument;
            ToolingDefinition = toolingDefinition;

            // Only changes to ToolingDefinitionType trigger a refresh here; other profile edits
            // rely on the RequestRefresh callbacks passed to the commands.
            _toolingDefinitionTypeChangedToken = ToolingDefinition.ObservePropertyChanged()
                .Where(args => args.EventArgs.PropertyName == nameof(ToolingDefinition.ToolingDefinitionType))
                .Subscribe(_ => ProcessorRefresh());
        }

        /// <summary>
        /// Each read creates a new DelegateCommand, and each run awaits a freshly built
        /// SetToolingCommand from SetActiveCmd.
        /// </summary>
        public ICommand SetAsActive => new DelegateCommand(async () =>
        {
            await SetActiveCmd.Run();
        });

        /// <summary>
        /// Builds a new command on every read, so it always captures the current facade, instrument
        /// and profile.
        /// </summary>
        protected ICommandBase SetActiveCmd
        {
            get
            {
                return new SetToolingCommand(_facade, _instrument, ToolingDefinition);
            }
        }

        public string MenuHeader => ToolingDefinition.DisplayName;
        public string MenuDescription => ToolingDefinition.ToolingDefinitionType.Name.Translate();

        /// <summary>
        /// The None item is the only one that can be active while no tooling is set on the live
        /// instrument.
        /// </summary>
        public bool Active
        {
            get
            {
                // None is active when no tooling is set
                if (ToolingDefinition.ToolingDefinitionType as NoneToolingType != null && LiveInstrumentVm?.ActiveTooling == null)
                {
                    return true;
                }

                // Uses equality on ToolingDefinition, as CurrentTooling does, so an equal-valued
                // copy of the profile held as ActiveTooling also reads as active.
                return LiveInstrumentVm?.ActiveTooling == ToolingDefinition;
            }
        }

        public bool Enabled
        {
            get
            {
                return CheckIfToolingUsable(LiveInstrumentVm, ToolingDefinition);
            }
        }

        /// <summary>
        /// A null profile or a None type is always usable. Any other profile needs a current tip
        /// whose target can take tooling, with a radial offset that matches ForProbeRadius in
        /// inches. If the live view model or its tip is missing, the result is false. Example: a
        /// tip offset of 6.35 in millimetre units converts to 0.25 in, which matches a profile with
        /// ForProbeRadius 0.25.
        /// </summary>
        public static bool CheckIfToolingUsable(LiveInstrumentViewModel liveInstrumentVm, ToolingDefinition toolingDefinition)
        {
            if (toolingDefinition == null || toolingDefinition.ToolingDefinitionType as NoneToolingType != null)
            {
                return true;
            }
            
            // Comparing to true turns a null anywhere in the chain into false instead of entering
            // the branch.
            if (liveInstrumentVm?.CurrentTip?.SelectableTarget.targAtt.canAccommodateTooling == true)
            {
                var radial = liveInstrumentVm.CurrentTip.SelectableTarget.radialOffset;
                if (liveInstrumentVm.InstUnits.LengthUnits != UnitOfLength.UnitType.Inch)
                {
                    radial = UnitOfLength.Convert(radial, liveInstrumentVm.InstUnits.LengthUnits, UnitOfLength.UnitType.Inch);
                }
                return CheckRadiusMatch(radial, toolingDefinition.ForProbeRadius);
            }

            return false;
        }

        /// <summary>
        /// Both values pass through Quantize with step 1e-5 before the 1e-14 tolerance check, so
        /// the match depends on the quantized values and not on raw conversion noise.
        /// </summary>
        private static bool CheckRadiusMatch(double first, double second)
        {
            var f = first.Quantize(1e-5);
            var s = second.Quantize(1e-5);

            return f.IsEqualWithinTolerance(s, 1e-14);
        }

        /// <summary>
        /// Always false; setting tooling here is never reported as in progress.
        /// </summary>
        public bool IsSetInProgress => false;


        public bool IsVisible => LiveInstrumentVm?.CanSelectAcqProfile ?? false;

        /// <summary>
        /// Built once and then kept, so later type changes do not rebuild it. The list always holds
        /// four entries in a fixed order: pin nest, edge nest, flat nest and retro probe. The slot
        /// matching the profile's current type holds that exact instance, so the selectable value's
        /// current selection is among the options. Every other slot holds a new default. A None
        /// profile therefore gets four defaults.
        /// </summary>
        public List<ToolingType> ToolingTypes
        {
            get
            {
                if(_toolingTypes == null)
                {
                    _toolingTypes = new List<ToolingType>();

                    // add the current one 1st if can, otherwise add something default
                    if (ToolingDefinition.ToolingDefinitionType is PinNestToolingType)
                    {
                        _toolingTypes.Add(ToolingDefinition.ToolingDefinitionType);
                    }
                    else
                    {
                        _toolingTypes.Add(new PinNestToolingType(0.125,1.0));
                    }

                    // the rest of the types
                    if (ToolingDefinition.ToolingDefinitionType is EdgeNestToolingType)
                    {
                        _toolingTypes.Add(ToolingDefinition.ToolingDefinitionType);
                    }
                    else
                    {
                        _toolingTypes.Add(new EdgeNestToolingType(1.0));
                    }

                    // the rest of the types
                    if (ToolingDefinition.ToolingDefinitionType is FlatNestToolingType)
                    {
                        _toolingTypes.Add(ToolingDefinition.ToolingDefinitionType);
                    }
                    else
                    {
                        _toolingTypes.Add(new FlatNestToolingType(1.0));
                    }

                    // the rest of the types
                    if (ToolingDefinition.ToolingDefinitionType is RetroProbeToolingType)
                    {
                        _toolingTypes.Add(ToolingDefinition.ToolingDefinitionType);
                    }
                    else
                    {
                        _toolingTypes.Add(new RetroProbeToolingType(0.11811023622047245, 0.11811023622047245));
                    }
                }
                return _toolingTypes;
            }
        }

        /// <summary>
        /// The options come from ToolingTypes, the current selection is read from the profile, and
        /// items are shown by Name. A user pick produces SetToolingTypeCommand with the chosen
        /// type, followed by a refresh request.
        /// </summary>
        [Property(PreferedTemplate = "SelectableValueLabelLeft", Order = 30)]
        public SelectableValue<ToolingType> ToolingType
        {
            get
            {
                if (_toolingType == null)
                {
                    _toolingType = new SelectableValue<ToolingType>(false, new Func<IEnumerable<ToolingType>>(() => { return ToolingTypes; }),
                        () => ToolingDefinition.ToolingDefinitionType,
                        () => Strings.Tooling,
                        DisplayPropertyTooltip.None,
                        null,
                        item => item?.Name,
                        null)
                    {
                        OnUserChanged = () => new SetToolingTypeCommand(_facade, _instrument, ToolingDefinition, _toolingType.CurrentSelection, () => _facade.RequestRefresh(this))
                    };
                }
                return _toolingType;
            }
        }


        /// <summary>
        /// Uses the retro-probe entry of ToolingTypes, which always exists, so First cannot fail.
        /// The predicate tells the view model whether the profile currently uses that type. The
        /// instance is created once and disposed in OnDispose.
        /// </summary>
        [Property(PreferedTemplate = "RetroProbeToolingTypeTemplate", Order = 40)]
        public RetroProbeToolingTypeViewModel RetroProbeToolingTypeViewModel
        {
            get
            {
                return _retroProbeToolingTypeViewModel ?? (_retroProbeToolingTypeViewModel =
                           new RetroProbeToolingTypeViewModel(_facade, this,  _instrument,
                               ToolingTypes.OfType<RetroProbeToolingType>().First(),
                               () => ToolingDefinition.ToolingDefinitionType is RetroProbeToolingType));
            }
        }

        /// <summary>
        /// Shows the type's RadialOffset in the profile's DisplayAs units. It is hidden for types
        /// that do not affect radial offset, and for retro probes, which are edited through
        /// RetroProbeToolingTypeViewModel.
        /// </summary>
        [Property(PreferedTemplate = "TextEntryLabelLeft", Order = 60)]
        public DisplayOnlyLengthValue RadialOffsetValue
        {
            get
            {
                if (_radialOffsetValue == null)
                {
                    _radialOffsetValue = new DisplayOnlyLengthValue(() => _facade, () => Strings.Radial_Offset, () => ToolingDefinition.DisplayAs)
                    {
                        DataSource = () => ToolingDefinition.ToolingDefinitionType.RadialOffset,
                        OnUserChanged = () => new SetToolingRadialOffsetCommand(_facade, _instrument, ToolingDefinition, _radialOffsetValue.BuildingValue, () => _facade.RequestRefresh(this)),
                        VisibilityCheck = () =>
                            ToolingDefinition.ToolingDefinitionType.AffectsRadialOffset &&
                            !(ToolingDefinition.ToolingDefinitionType is RetroProbeToolingType)
                    };
                }

                return _radialOffsetValue;
            }
        }

        /// <summary>
        /// Same pattern as RadialOffsetValue but for PlanarOffset, with visibility governed only by
        /// AffectsPlanarOffset.
        /// </summary>
        [Property(PreferedTemplate = "TextEntryLabelLeft", Order = 50)]
        public DisplayOnlyLengthValue PlanarOffsetValue
        {
            get
            {
                if (_planarOffsetValue == null)
                {
                    _planarOffsetValue = new DisplayOnlyLengthValue(() => _facade, () => Strings.Planar_Offset, () => ToolingDefinition.DisplayAs)
                    {
                        DataSource = () => ToolingDefinition.ToolingDefinitionType.PlanarOffset,
                        OnUserChanged = () => new SetToolingPlanarOffsetCommand(_facade, _instrument, ToolingDefinition, _planarOffsetValue.BuildingValue, () => _facade.RequestRefresh(this)),
                        VisibilityCheck = () => ToolingDefinition.ToolingDefinitionType.AffectsPlanarOffset
                    };
                }

                return _planarOffsetValue;
            }
        }

        /// <summary>
        /// The label getter returns null. Renames pass no refresh callback, unlike the other edits
        /// here.
        /// </summary>
        [Refreshable]
        public TextValue ProfileName
        {
            get
            {
                if (_profileName == null)
                {
                    _profileName = new TextValue(() => _facade, () => null);
                    _profileName.DataSource = () => ToolingDefinition.ProfileName;
                    _profileName.OnUserChanged = () => new SetToolingProfileNameCommand(_facade, _instrument, ToolingDefinition, _profileName.BuildingValue);
                    // Returns an error string to reject a name, or null to accept it. The result
                    // of RenameToyUserAction.IsValidName wins whenever it is non-null.
                    _profileName.ValidChange = newName =>
                    {
                        var validName = RenameToyUserAction.IsValidName(newName);

                        if (validName != null)
                        {
                            return validName;
                        }

                        // A name equal to the current one is never a duplicate. Example: with the
                        // current name "A", typing "A" passes, while "B" fails only if InvalidName
                        // is set and returns true for "B".
                        return (newName != ToolingDefinition.ProfileName && InvalidName != null && InvalidName(newName))
                            ? Strings.Duplidate_profile_name
                            : null;
                    };
                }

                return _profileName;
            }
        }

        /// <summary>
        /// Supplied by the owner of the list. While it is null, no duplicate check is made.
        /// </summary>
        public Func<string, bool> InvalidName { get; set; }

        /// <summary>
        /// Translates the localization key of the DisplayAs unit enum value.
        /// </summary>
        public string UnitsLabel => EnumHelper.GetLocalizationKey(ToolingDefinition.DisplayAs, true).Translate();

        /// <summary>
        /// Checked when the profile displays inches. Only checking it produces a command;
        /// unchecking returns null and changes nothing, so units switch only by checking the other
        /// option.
        /// </summary>
        [Refreshable]
        public BoolValue UsingInches
        {
            get
            {
                if (_usingInches == null)
                {
                    _usingInches = new BoolValue(() => nameof(UsingInches));
                    _usingInches.DataSource = () => ToolingDefinition.DisplayAs == UnitOfLength.UnitType.Inch;
                    _usingInches.OnUserChanged = () =>
                    {
                        if (_usingInches.BuildingValue)
                        {
                            return new SetToolingOffsetsUnitsCommand(_facade, _instrument, ToolingDefinition, UnitOfLength.UnitType.Inch, () => _facade.RequestRefresh(this));
                        }

                        return null;
                    };
                }

                return _usingInches;
            }
        }

        /// <summary>
        /// Mirror of UsingInches for millimetres; together the two act as a pair in which only a
        /// new true value issues SetToolingOffsetsUnitsCommand.
        /// </summary>
        [Refreshable]
        public BoolValue UsingMillimeters
        {
            get
            {
                if (_usingMillimeters == null)
                {
                    _usingMillimeters = new BoolValue(() => nameof(UsingMillimeters));
                    _usingMillimeters.DataSource = () => ToolingDefinition.DisplayAs == UnitOfLength.UnitType.Millimeter;
                    _usingMillimeters.OnUserChanged = () =>
                    {
                        if (_usingMillimeters.BuildingValue)
                        {
                            return new SetToolingOffsetsUnitsCommand(_facade, _instrument, ToolingDefinition, UnitOfLength.UnitType.Millimeter, () => _facade.RequestRefresh(this));
                        }

                        return null;
                    };
                }

                return _usingMillimeters;
            }
        }

        /// <summary>
        /// Finds the first static option whose radius, converted to inches, is within 1e-14 of
        /// ForProbeRadius. It yields the default when none match, and unlike CheckRadiusMatch it
        /// does not quantize.
        /// </summary>
        public RadiusWithUnits SelectedProbeRadius => RadiusWithUnits.StaticRadiusOptions.FirstOrDefault(rad => UnitOfLength.Convert(rad.Radius, rad.Unit, UnitOfLength.UnitType.Inch).IsEqualWithinTolerance(ToolingDefinition.ForProbeRadius, 1e-14));

        [Property(PreferedTemplate = "SelectableValueLabelLeft", Order = 20)]
        public SelectableValue<RadiusWithUnits> RadiusOptions
        {
            get
            {
                if (_radiusOptions == null)
                {
                    // The current selection is read through SelectedProbeRadius, so it follows the
                    // profile's stored radius.
                    _radiusOptions = RadiusWithUnits.GetDiameterOptions(() => SelectedProbeRadius);
                    _radiusOptions.OnUserChanged = () =>
                    {
                        // The profile stores the radius in inches, so any other unit is converted
                        // first. Example: a 2 mm option becomes about 0.07874 before the command
                        // is built.
                        var radius = _radiusOptions.CurrentSelection.Radius;
                        if (_radiusOptions.CurrentSelection.Unit != UnitOfLength.UnitType.Inch)
                        {
                            radius = UnitOfLength.Convert(radius, _radiusOptions.CurrentSelection.Unit, UnitOfLength.UnitType.Inch);
                        }
                        return new SetToolingProbeRadiusCommand(_facade, _instrument, ToolingDefinition, radius, () => _facade.RequestRefresh(this));
                    };
                }

                return _radiusOptions;
            }
        }

        /// <summary>
        /// When no instrument is given, it uses the primary HUD model's toy, which is null if that
        /// model is not an InstrumentToyViewModel. Each wrapper holds the MakeCopy result of a
        /// saved profile, taken from a ToList snapshot of ToolingProfiles.
        /// </summary>
        public static List<ToolingDefinitionBindable> GetToolingFor(IFacade facade, Instrument instrument = null)
        {
            if (instrument == null)
            {
                instrument = (facade.InstManager.PrimaryHudModel as InstrumentToyViewModel)?.Toy;
            }
            var res = new List<ToolingDefinitionBindable>();
            foreach (var definition in OverwriteSettingsProfile<ToolingSettings>.Instance.ToolingProfiles.ToList())
            {
                res.Add(new ToolingDefinitionBindable(facade, definition.MakeCopy(), instrument));
            }

            // Sort list alphabetically for nicer view
            res = res.OrderBy(t => t.ToolingDefinition.ProfileName).ToList();

            // The None entry is inserted after sorting so it stays first regardless of profile
            // names.
            res.Insert(0, new ToolingDefinitionBindable(facade,
                new ToolingDefinition { ToolingDefinitionType = new NoneToolingType() }, instrument));

            return res;
        }

        /// <summary>
        /// Runs the base refresh, then raises notices for the computed properties, which have no
        /// refreshable value of their own.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(Active));
            RaisePropertyChanged(nameof(UnitsLabel));
            RaisePropertyChanged(nameof(Enabled));
            RaisePropertyChanged(nameof(MenuHeader));
            RaisePropertyChanged(nameof(MenuDescription));
            RaisePropertyChanged(nameof(SelectedProbeRadius));
            RaisePropertyChanged(nameof(ShowTargetIconInHud));
        }

        /// <summary>
        /// Only the header and the description depend on translated or display text, so only those
        /// two are re-raised; the base is not called.
        /// </summary>
        public override void OnCultureChanged()
        {
            RaisePropertyChanged(nameof(MenuHeader));
            RaisePropertyChanged(nameof(MenuDescription));
        }

        /// <summary>
        /// Releases the type-change subscription, then the retro-probe view model if it was ever
        /// created, then the base resources.
        /// </summary>
        protected override void OnDispose()
        {
            _toolingDefinitionTypeChangedToken.Dispose();
            _retroProbeToolingTypeViewModel?.Dispose();
            base.OnDispose();
        }
    }
}
