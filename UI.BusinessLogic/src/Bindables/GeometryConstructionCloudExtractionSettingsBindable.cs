/*
 * Binds the point-cloud extraction settings of one GeometryConstruction to editable property
 * values: auto and advanced mode, an extraction tolerance and, for circles, the extraction method
 * plus offset and bandwidth lengths. Every getter reads the settings anew through
 * BuildingExtensionMethods from the construction's behavior view models. Every user edit becomes a
 * command over the construction instead of being written directly. The constructor creates the
 * shape-specific child bindables that match the runtime type of the settings, and their presence
 * decides whether the mode toggles are shown. The children derive from TypedSettingsBindableBase,
 * which exposes the settings only when they have the expected type.
 */
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Constructions;
using static GARSALIA.Fitting.Geometry.CircleExtraction;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    public class GeometryConstructionCloudExtractionSettingsBindable : RefreshableVmBase, IGeometryConstructionCloudExtractionSettingsBindable
    {
        protected readonly IFacade _facade;

        private BoolValue _inAutoMode;
        private BoolValue _inAdvancedMode;
        private LengthValue _extractionTolerance;
        
        public GeometryConstruction Construction { get; }

        /// <summary>
        /// _facade and Construction must be set before CreateConstructionSettings runs, because the
        /// children it creates take both values from these fields rather than from its parameters.
        /// </summary>
        public GeometryConstructionCloudExtractionSettingsBindable(IFacade facade, GeometryConstruction toy)
        {
            _facade = facade;
            Construction = toy;
            CreateConstructionSettings(facade, Construction);
        }

        /// <summary>
        /// Visible only when the settings view model has cloud extraction settings and the behavior
        /// view model asks to show them. A missing behavior view model counts as false.
        /// </summary>
        public bool IsVisible => BuildingExtensionMethods.GetConstructionBehaviorSettingsViewModel(Construction, _facade)?.CloudExtractionSettings != null
                                 && (BuildingExtensionMethods.GetConstructionBehaviorViewModel(Construction, _facade)?.ShowCloudExtractionSettings ?? false);

        [Property(Group.Inputs_CloudExtraction, true, MappingConstants.DefaultPriority, null, CompositeGroup.GeometryConstructionCloudExtractionSettingsAutoAdvanced)]
        public BoolValue InAutoMode
        {
            get
            {
                if (_inAutoMode == null)
                {
                    _inAutoMode = new BoolValue(() => GARSALIA.Data.Metrology.Strings.Auto, DisplayProperties.DisplayPropertyTooltip.None);

                    // The chain is null-conditional throughout, so the source yields null when
                    // there is no settings view model or no cloud extraction settings.
                    _inAutoMode.DataSource = () => BuildingExtensionMethods.GetConstructionBehaviorSettingsViewModel(Construction, _facade)?.CloudExtractionSettings?.Automatic;

                    // Both mode toggles issue the same command type: true here, false in
                    // InAdvancedMode.
                    _inAutoMode.OnUserChanged = () => new SetCloudExtractionAutoModeCommand(_facade, Construction.Yield(), true);
                    // The mode toggles appear only when the constructor created a shape-specific
                    // child bindable.
                    _inAutoMode.VisibilityCheck = () => HasAdvancedSettings;
                }
                return _inAutoMode;
            }
        }

        /// <summary>
        /// True when any of the five child bindables is set. They are assigned in
        /// CreateConstructionSettings, although their setters are public.
        /// </summary>
        private bool HasAdvancedSettings
            => CircleGeometryConstructionCloudExtractionSettingsBindable != null
            || CylinderGeometryConstructionCloudExtractionSettingsBindable != null
            || ConeGeometryConstructionCloudExtractionSettingsBindable != null
            || PointGeometryConstructionCloudExtractionSettingsBindable != null
            || SlotGeometryConstructionCloudExtractionSettingsBindable != null;

        [Property(Group.Inputs_CloudExtraction, true, MappingConstants.DefaultPriority, null, CompositeGroup.GeometryConstructionCloudExtractionSettingsAutoAdvanced)]
        public BoolValue InAdvancedMode
        {
            get
            {
                if (_inAdvancedMode == null)
                {
                    // Negating a null Automatic keeps it null. So when no settings exist, both
                    // toggles have a null source rather than one of them reading true.
                    _inAdvancedMode = new BoolValue(() => Strings.Advanced, DisplayProperties.DisplayPropertyTooltip.None)
                    {
                        DataSource = () => !(BuildingExtensionMethods.GetConstructionBehaviorSettingsViewModel(Construction, _facade)?.CloudExtractionSettings?.Automatic),
                        OnUserChanged = () => new SetCloudExtractionAutoModeCommand(_facade, Construction.Yield(), false), 
                        VisibilityCheck = () => HasAdvancedSettings
                    };
                }
                return _inAdvancedMode;
            }
        }

        [Property(Group.Inputs_CloudExtraction, true, MappingConstants.DefaultPriority, null, CompositeGroup.GeometryConstructionCloudExtractionSettingsAutoAdvanced)]
        public LengthValue ExtractionTolerance
        {
            get
            {
                if (_extractionTolerance == null)
                {
                    // The command takes _extractionTolerance.BuildingValue at the moment the user
                    // changes it. The tolerance is hidden when the construction's behavior is a
                    // PointBehavior.
                    _extractionTolerance = new LengthValue(() => _facade, () => Strings.Tolerance, DisplayProperties.DisplayPropertyTooltip.None, false)
                    {
                        DataSource = () => BuildingExtensionMethods.GetConstructionBehaviorSettingsViewModel(Construction, _facade)?.CloudExtractionSettings?.Tolerance,
                        OnUserChanged = () => new SetCloudExtractionToleranceCommand(_facade, Construction.Yield(), _extractionTolerance.BuildingValue),
                        VisibilityCheck = () => !(Construction.Behavior is PointBehavior)
                    };
                }
                return _extractionTolerance;
            }
        }

    #region Advanced Settings

        /// <summary>
        /// Applies the same negation as InAdvancedMode, but GetValueOrDefault turns the null case
        /// into false, so advanced settings stay hidden when no settings exist. Example: Automatic
        /// false gives true, Automatic true gives false, and Automatic null gives false.
        /// </summary>
        public bool ShowAdvanced => (!(BuildingExtensionMethods.GetConstructionBehaviorSettingsViewModel(Construction, _facade)?.CloudExtractionSettings?.Automatic)).GetValueOrDefault();

        [Drillable(Group.None)]
        public CircleGeometryConstructionCloudExtractionSettingsBindable CircleGeometryConstructionCloudExtractionSettingsBindable {get;set;}

        [Drillable(Group.None)]
        public CylinderGeometryConstructionCloudExtractionSettingsBindable CylinderGeometryConstructionCloudExtractionSettingsBindable { get; set; }

        [Drillable(Group.None)]
        public ConeGeometryConstructionCloudExtractionSettingsBindable ConeGeometryConstructionCloudExtractionSettingsBindable { get; set; }

        [Drillable(Group.None)]
        public PointGeometryConstructionCloudExtractionSettingsBindable PointGeometryConstructionCloudExtractionSettingsBindable { get; set; }

        [Drillable(Group.None)]
        public SlotGeometryConstructionCloudExtractionSettingsBindable SlotGeometryConstructionCloudExtractionSettingsBindable { get; set; }

        /// <summary>
        /// The facade and constructions parameters serve only for the lookups; the children are
        /// built from the _facade and Construction fields.
        /// </summary>
        public void CreateConstructionSettings(IFacade facade, GeometryConstruction constructions)
        {
            var settings = BuildingExtensionMethods.GetConstructionBehaviorSettingsViewModel(constructions, facade)?.CloudExtractionSettings;
            // With no cloud extraction settings no child is created, so HasAdvancedSettings stays
            // false and both mode toggles stay hidden.
            if (settings == null)
                return;

            // Re-reads the settings and proceeds only when their runtime type matches the first
            // read.
            if (BuildingExtensionMethods.GetConstructionBehaviorSettingsViewModel(constructions, facade)?.CloudExtractionSettings?.GetType() == settings.GetType())
            {

                // These are separate ifs, not else-ifs, so a settings object that is an instance
                // of more than one of these types gets a child for each.
                if (settings is CircleCloudExtractionSettings)
                {
                    CircleGeometryConstructionCloudExtractionSettingsBindable = new CircleGeometryConstructionCloudExtractionSettingsBindable(_facade, Construction); 
                }

                if (settings is CylinderCloudExtractionSettings)
                {
                    CylinderGeometryConstructionCloudExtractionSettingsBindable = new CylinderGeometryConstructionCloudExtractionSettingsBindable(_facade, Construction); 
                }

                 if (settings is ConeCloudExtractionSettings)
                {
                    ConeGeometryConstructionCloudExtractionSettingsBindable = new ConeGeometryConstructionCloudExtractionSettingsBindable(_facade, Construction); 
                }

                if (settings is PointCloudExtractionSettings)
                {
                    PointGeometryConstructionCloudExtractionSettingsBindable = new PointGeometryConstructionCloudExtractionSettingsBindable(_facade, Construction);
                }

                if (settings is SlotCloudExtractionSettings)
                {
                    SlotGeometryConstructionCloudExtractionSettingsBindable = new SlotGeometryConstructionCloudExtractionSettingsBindable(_facade, Construction); 
                }
            }
        }

        #endregion

        /// <summary>
        /// Only IsVisible and ShowAdvanced are announced here. Both are computed on every read, so
        /// listeners must be told to re-read them.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(IsVisible));
            RaisePropertyChanged(nameof(ShowAdvanced));

        }
    }

    #region Cloud Extraction - Advanced Settings

    /// <summary>
    /// Base for the shape-specific children. T is the settings type that a child edits, and _facade
    /// and Construction identify where the settings are read from and which construction commands
    /// target.
    /// </summary>
    public abstract class TypedSettingsBindableBase<T> : RefreshableVmBase where T : GeometryConstructionCloudExtractionSettings
    {

        protected readonly IFacade _facade;

        public GeometryConstruction Construction { get; }

        protected TypedSettingsBindableBase(IFacade facade, GeometryConstruction constructions)
        {
            _facade = facade;
            Construction = constructions;
        }

        /// <summary>
        /// Looks the settings up again on every read, so a child never holds a stale settings
        /// object.
        /// </summary>
        public T Settings
        {
            get
            {
                // The explicit cast throws if a non-null behavior view model does not implement
                // this interface. A null view model or null settings give null, and settings of
                // any type other than T also give null.
                switch(((IConstructionBehaviorViewModelBase<IGeometryBehaviorSettingsViewModel>)BuildingExtensionMethods.GetConstructionBehaviorViewModel(Construction, _facade))?.Settings?.CloudExtractionSettings)
                {
                    case T settings:
                        return settings;
                    default:
                        return null;
                }
            }
        }
    }

    /// <summary>
    /// Circle extraction offers three methods as separate toggles. At most one toggle reads true,
    /// because each one compares the single DesiredExtractionMethod against a different value. The
    /// class also exposes radial and depth offset and bandwidth lengths.
    /// </summary>
    public class CircleGeometryConstructionCloudExtractionSettingsBindable : TypedSettingsBindableBase<CircleCloudExtractionSettings>
    {
        private LengthValue _radialOffset;
        private LengthValue _radialBandwidth;
        private LengthValue _depthOffset;
        private LengthValue _depthBandwidth;
        private BoolValue _useThickAlgorithm;
        private BoolValue _useThinAlgorithm;
        private BoolValue _useSectionCutAlgorithm;

        public CircleGeometryConstructionCloudExtractionSettingsBindable(IFacade facade, GeometryConstruction toys) :
        base(facade, toys)
        {
        }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, Composite = CompositeGroup.CircleCloudExtractionSettings)]
        public BoolValue UseThickAlgorithm
        {
            get
            {
                if (_useThickAlgorithm == null)
                {
                    _useThickAlgorithm = new BoolValue(() => Strings.Thick, DisplayProperties.DisplayPropertyTooltip.None);
                    // Thick maps to CylinderAndPlane. A null Settings compares unequal, so the
                    // toggle reads false.
                    _useThickAlgorithm.DataSource = () => Settings?.DesiredExtractionMethod == CircleExtractionMethod.CylinderAndPlane;

                    // Choosing a toggle sends a command that sets the single method value, so the
                    // other two toggles read false after the next refresh.
                    _useThickAlgorithm.OnUserChanged = () => new SetCircleCloudExtractionAlgorithmCommand(_facade, Construction.Yield(), CircleExtractionMethod.CylinderAndPlane);
                }
                return _useThickAlgorithm;
            }
        }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, Composite = CompositeGroup.CircleCloudExtractionSettings)]
        public BoolValue UseThinAlgorithm
        {
            get
            {
                if (_useThinAlgorithm == null)
                {
                    _useThinAlgorithm = new BoolValue(() => Strings.Thin, DisplayProperties.DisplayPropertyTooltip.None);

                    // Thin maps to PlaneOnly.
                    _useThinAlgorithm.DataSource = () => Settings?.DesiredExtractionMethod == CircleExtractionMethod.PlaneOnly;

                    _useThinAlgorithm.OnUserChanged = () => new SetCircleCloudExtractionAlgorithmCommand(_facade, Construction.Yield(), CircleExtractionMethod.PlaneOnly);
                }
                return _useThinAlgorithm;
            }

        }
        [Property(Group.Inputs_CloudExtraction_Advanced, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, Composite = CompositeGroup.CircleCloudExtractionSettings)]
        public BoolValue UseSectionCutAlgorithm
        {
            get
            {
                if (_useSectionCutAlgorithm == null)
                {
                    _useSectionCutAlgorithm = new BoolValue(() => Strings.Cross_Section, DisplayProperties.DisplayPropertyTooltip.None);

                    // Cross section maps to SectionCut.
                    _useSectionCutAlgorithm.DataSource = () => Settings?.DesiredExtractionMethod == CircleExtractionMethod.SectionCut;

                    _useSectionCutAlgorithm.OnUserChanged = () => new SetCircleCloudExtractionAlgorithmCommand(_facade, Construction.Yield(), CircleExtractionMethod.SectionCut);
                }
                return _useSectionCutAlgorithm;
            }
        }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, Composite = CompositeGroup.CircleCloudExtractionSettings)]
        public LengthValue RadialOffset
        {
            get
            {
                if (_radialOffset == null)
                {
                    _radialOffset = new LengthValue(() => _facade, () => Strings.Radial_Offset, DisplayProperties.DisplayPropertyTooltip.None, false);
                    _radialOffset.DataSource = () => Settings?.RadialOffset;
                    // Each length edit sends a command for this one construction, carrying the
                    // value object's BuildingValue at the time of the change.
                    _radialOffset.OnUserChanged = () => new SetRadialOffsetCloudSettingCommand(_facade, (Construction.Yield()), _radialOffset.BuildingValue);
                    // Hidden while the section-cut toggle's value is true. Reading
                    // UseSectionCutAlgorithm here creates that toggle if it does not exist yet.
                    _radialOffset.VisibilityCheck = () => !UseSectionCutAlgorithm.BuildingValue;
                }
                return _radialOffset;
            }
        }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, Composite = CompositeGroup.CircleCloudExtractionSettings)]
        public LengthValue RadialBandwidth
        {
            get
            {
                if (_radialBandwidth == null)
                {
                    _radialBandwidth = new LengthValue(() => _facade, () => Strings.Radial_Bandwidth, DisplayProperties.DisplayPropertyTooltip.None, false);
                    // Unlike RadialOffset, no VisibilityCheck is assigned here, so visibility does
                    // not depend on the chosen method.
                    _radialBandwidth.DataSource = () => Settings?.RadialBandwith;
                    _radialBandwidth.OnUserChanged = () => new SetRadialBandwidthCloudSettingCommand(_facade, (Construction.Yield()), _radialBandwidth.BuildingValue);
                }
                return _radialBandwidth;
            }
        }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, Composite = CompositeGroup.CircleCloudExtractionSettings)]
        public LengthValue DepthOffset
        {
            get
            {
                if (_depthOffset == null)
                {
                    _depthOffset = new LengthValue(() => _facade, () => Strings.Depth_Offset, DisplayProperties.DisplayPropertyTooltip.None, false);
                    _depthOffset.DataSource = () => Settings?.DepthOffset;
                    _depthOffset.OnUserChanged = () => new SetDepthOffsetCloudSettingsCommand(_facade, (Construction.Yield()), _depthOffset.BuildingValue);
                    // Hidden for the PlaneOnly method. When Settings is null the comparison is
                    // false, so the value stays visible.
                    _depthOffset.VisibilityCheck = () => !(Settings?.DesiredExtractionMethod == CircleExtractionMethod.PlaneOnly);
                }
                return _depthOffset;
            }
        }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, Composite = CompositeGroup.CircleCloudExtractionSettings)]
        public LengthValue DepthBandwidth
        {
            get
            {
                if (_depthBandwidth == null)
                {
                    _depthBandwidth = new LengthValue(() => _facade, () => Strings.Depth_Bandwidth, DisplayProperties.DisplayPropertyTooltip.None, false);
                    // No VisibilityCheck is assigned here either, so DepthBandwidth does not
                    // follow the PlaneOnly rule that hides DepthOffset.
                    _depthBandwidth.DataSource = () => Settings?.DepthBandwith;
                    _depthBandwidth.OnUserChanged = () => new SetDepthBandwidthCloudSettingsCommand(_facade, (Construction.Yield()), _depthBandwidth.BuildingValue);
                }
                return _depthBandwidth;
            }
        }
    }
    #endregion
}
