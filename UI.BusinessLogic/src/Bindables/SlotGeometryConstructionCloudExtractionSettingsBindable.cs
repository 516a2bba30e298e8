/*
 * Exposes the slot cloud extraction settings of one geometry construction as lazily built UI
 * values: three toggles for the extraction method and four length fields for the radial and depth
 * bands. Each value reads its display state from the Settings supplied by the base class. Each
 * user edit is answered by building a command against the construction, so nothing here writes the
 * settings directly. The toggles all read DesiredExtractionMethod, so at most one shows as
 * checked. Two band fields hide by method: the radial offset follows the section-cut toggle, and
 * the depth offset follows the stored method.
 */
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting.Geometry;
using UI.BusinessLogic.Mapping;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// Panel for slot cloud extraction. The three algorithm toggles behave like radio buttons over
    /// DesiredExtractionMethod, and some band fields hide depending on the method.
    /// </summary>
    public class SlotGeometryConstructionCloudExtractionSettingsBindable : TypedSettingsBindableBase<SlotCloudExtractionSettings>
    {
        /// <summary>
        /// Each backing field stays null until its property is first read, then holds the one value
        /// object that every later read returns.
        /// </summary>
        LengthValue _radialOffset;
        LengthValue _radialBandwidth;
        LengthValue _depthOffset;
        LengthValue _depthBandwidth;

        /// <summary>
        /// Each toggle only ever sets its own method, so switching happens by selecting another
        /// toggle rather than by unchecking one.
        /// </summary>
        BoolValue _useThickAlgorithm;
        BoolValue _useThinAlgorithm;
        BoolValue _useSectionCutAlgorithm;

        /// <summary>
        /// The facade and construction go to the base class, which supplies the Construction and
        /// Settings members used below.
        /// </summary>
        public SlotGeometryConstructionCloudExtractionSettingsBindable(IFacade facade, GeometryConstruction toys) : base(facade, toys) { }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, Composite = CompositeGroup.SlotCloudExtractionSettings)]
        public BoolValue UseThickAlgorithm
        {
            get
            {
                // Each toggle is checked only when its method is the stored one, and selecting it
                // issues a command that sets that method.
                return _useThickAlgorithm ?? (_useThickAlgorithm = new BoolValue(() => Localization.Strings.Thick)
                {
                    DataSource = () => Settings?.DesiredExtractionMethod == SlotExtraction.SlotExtractionMethod.Thick,
                    OnUserChanged = () => new SetSlotCloudExtractionAlgorithmCommand(_facade, this.Construction.Yield(), SlotExtraction.SlotExtractionMethod.Thick)
                });
            }
        }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, Composite = CompositeGroup.SlotCloudExtractionSettings)]
        public BoolValue UseThinAlgorithm
        {
            get
            {
                return _useThinAlgorithm ?? (_useThinAlgorithm = new BoolValue(() => Localization.Strings.Thin)
                {
                    DataSource = () => Settings?.DesiredExtractionMethod == SlotExtraction.SlotExtractionMethod.Thin,
                    OnUserChanged = () => new SetSlotCloudExtractionAlgorithmCommand(_facade, this.Construction.Yield(), SlotExtraction.SlotExtractionMethod.Thin)
                });
            }
        }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, Composite = CompositeGroup.SlotCloudExtractionSettings)]
        public BoolValue UseSectionCutAlgorithm
        {
            get
            {
                // RadialOffset's visibility check reads this property, so evaluating that check
                // can create the section-cut toggle before this property is read directly.
                return _useSectionCutAlgorithm ?? (_useSectionCutAlgorithm = new BoolValue(() => Localization.Strings.Cross_Section)
                {
                    DataSource = () => Settings?.DesiredExtractionMethod == SlotExtraction.SlotExtractionMethod.SectionCut,
                    OnUserChanged = () => new SetSlotCloudExtractionAlgorithmCommand(_facade, this.Construction.Yield(), SlotExtraction.SlotExtractionMethod.SectionCut)
                });
            }
        }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, Composite = CompositeGroup.SlotCloudExtractionSettings)]
        public LengthValue RadialOffset
        {
            get
            {
                // Visibility reads the section-cut toggle's BuildingValue rather than Settings, so
                // the field hides while that toggle's value is true. The OnUserChanged lambda
                // reads _radialOffset only when it runs, by which time the field has been
                // assigned.
                return _radialOffset ?? (_radialOffset = new LengthValue(() => _facade, () => Localization.Strings.Radial_Offset)
                {
                    DataSource = () => Settings?.RadialOffset,
                    OnUserChanged = () => new SetSlotRadialOffsetCloudSettingCommand(_facade, this.Construction.Yield(), _radialOffset.BuildingValue),
                    VisibilityCheck = () => !UseSectionCutAlgorithm.BuildingValue
                });
            }
        }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, Composite = CompositeGroup.SlotCloudExtractionSettings)]
        public LengthValue RadialBandwidth
        {
            get
            {
                // No visibility check is set, so the radial bandwidth shows under all three
                // methods. With Settings null the data source yields null.
                return _radialBandwidth ?? (_radialBandwidth = new LengthValue(() => _facade, () => Localization.Strings.Radial_Bandwidth)
                {
                    DataSource = () => Settings?.RadialBandwith,
                    OnUserChanged = () => new SetSlotRadialBandwidthCloudSettingCommand(_facade, this.Construction.Yield(), _radialBandwidth.BuildingValue)
                });
            }
        }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, Composite = CompositeGroup.SlotCloudExtractionSettings)]
        public LengthValue DepthOffset
        {
            get
            {
                // Hides only for Thin. With Settings null the comparison null != Thin is true, so
                // the field stays visible, as it does for Thick and SectionCut.
                return _depthOffset ?? (_depthOffset = new LengthValue(() => _facade, () => Localization.Strings.Depth_Offset)
                {
                    DataSource = () => Settings?.DepthOffset,
                    OnUserChanged = () => new SetSlotDepthOffsetCloudSettingsCommand(_facade, this.Construction.Yield(), _depthOffset.BuildingValue),
                    VisibilityCheck = () => Settings?.DesiredExtractionMethod != SlotExtraction.SlotExtractionMethod.Thin
                });
            }
        }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, Composite = CompositeGroup.SlotCloudExtractionSettings)]
        public LengthValue DepthBandwidth
        {
            get
            {
                // Like the radial bandwidth, the depth bandwidth has no visibility check and stays
                // visible under every method.
                return _depthBandwidth ?? (_depthBandwidth = new LengthValue(() => _facade, () => Localization.Strings.Depth_Bandwidth)
                {
                    DataSource = () => Settings?.DepthBandwith,
                    OnUserChanged = () => new SetSlotDepthBandwidthCloudSettingsCommand(_facade, this.Construction.Yield(), _depthBandwidth.BuildingValue)
                });
            }
        }
    }
}
