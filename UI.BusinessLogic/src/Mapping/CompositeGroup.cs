using UI.Interfaces.Attributes;

namespace UI.BusinessLogic.Mapping
{
    /// <summary>
    /// 
    /// An enum for groups that will have a composite
    /// control, such as Vector fits.
    /// 
    /// </summary>
    public enum CompositeGroup
    {
        /// <summary>
        /// The none
        /// </summary>
        None,

        /// <summary>
        /// The direction of a plane or line
        /// </summary>
        [Template("ToyDirectionTemplate")]
        Direction,

        /// <summary>
        /// The vector grouping
        /// </summary>
        [Template("VectorGroupTemplate")]
        VectorGroup,

        /// <summary>
        /// The center to axis vector grouping
        /// </summary>
        [Template("VectorGroupTemplate")]
        CenterToAxisVectorGroup,

        /// <summary>
        /// The center to center vector grouping
        /// </summary>
        [Template("VectorGroupTemplate")]
        CenterToCenterVectorGroup,

        /// <summary>
        /// The colorizer
        /// </summary>
        [Template("ColorizerTemplate")]
        Colorizer,

        /// <summary>
        /// The cad to cloud or mesh fit settings class
        /// </summary>
        [Template("CloudToCadFitSettingsTemplate")]
        CloudToCadOrMeshSettings,

        /// <summary>
        /// The relationship summary
        /// </summary>
        [Template("RelationshipAlignmentSummaryTemplate")]
        RelationshipSummary,

        /// <summary>
        /// The relationship tolerances
        /// </summary>
        [Template("RelationshipAlignmentToleranceTemplate")]
        RelationshipTolerance,

        /// <summary>
        /// The construction methods
        /// </summary>
        [Template("ConstructionMethodTemplate")]
        ConstructionMethods,

        /// <summary>
        /// The create nominal
        /// </summary>
        [Template("ConstructionCreateNominalTemplate")]
        CreateNominal,

        /// <summary>
        /// The dimension inputs
        /// </summary>
        [Template("AngleDimensionAngularPickTemplate")]
        DimensionInputs,

        /// <summary>
        /// The auto advanced extraction settings
        /// </summary>
        [Template("GeometryConstructionCloudExtractionSettingsAutoAdvancedTemplate")]
        GeometryConstructionCloudExtractionSettingsAutoAdvanced,

		/// <summary>
		/// Base template to show normals.
		/// </summary>
		[Template("ToyNormalTemplate")]
		Normal,

        /// <summary>
        /// The radial settings
        /// </summary>
        [Template("ConstructionSettingsRadialFitTemplate")]
        RadialSettings,

        /// <summary>
        /// The comparison summary
        /// </summary>
        [Template("ComparisonSummaryTemplate")]
        ComparisonSummary,

        /// <summary>
        /// The report option details
        /// </summary>
        [Template("ReportBoolOptionsCompositeTemplate")]
        ReportOptionDetails,

        /// <summary>
        /// The combined scale for combined data mode
        /// </summary>
        [Template("AlignmentCombinedScaleTemplate")]
        AlignmentCombinedScale,

        /// <summary>
        /// The circle cloud extraction settings
        /// </summary>
        [Template("CircleSlotExtractGutsTemplate")]
        CircleCloudExtractionSettings,

        /// <summary>
        /// The slot cloud extraction settings
        /// </summary>
        [Template("CircleSlotExtractGutsTemplate")]
        SlotCloudExtractionSettings,

        /// <summary>
        /// The point cloud extraction settings
        /// </summary>
        [Template("PointGeometryConstructionCloudExtractionSettingsTemplate")]
        PointCloudExtractionSettings,

        /// <summary>
        /// The cylinder cone cloud extraction settings
        /// </summary>
        [Template("ConeCylinderExtractGutsTemplate")]
        CylinderConeCloudExtractionSettings,

        /// <summary>
        /// The trigger instrument control for the alignment.
        /// </summary>
        [Template("AlignmentActiveInstrumentTemplate")]
        AlignmentActiveInstrument,

        /// <summary>
        /// The cut statistics
        /// </summary>
        [Template("CutStatisticsTemplate")]
        CutStatistics,

        /// <summary>
        /// The play instruction duration
        /// </summary>
        [Template("PlayInstructionDurationTemplate")]
        PlayInstructionDuration,

        /// <summary>
        /// The measurement limit
        /// </summary>
        [Template("MeasurementLimitTemplate")]
        MeasurementLimit,

        /// <summary>
        /// the line settings
        /// </summary>
        [Template("ConstructionSettingLineTemplate")]
        LineSetting,

        /// <summary>
        /// The guidance tolerance
        /// </summary>
        [Template("GuidanceToleranceTemplate")]
        GuidanceTolerance,

        /// <summary>
        /// The cross section fit results
        /// </summary>
        [Template("CrossSectionFitResultsTemplate")]
        CrossSectionFitResults,

        /// <summary>
        /// The alignment fit summary template for RPS alignments.
        /// It eschews the state label that pops up a second dialog
        /// and instead puts it in a property above the 'OK' button.
        /// </summary>
        [Template("RpsAlignmentFitSummaryWithStatusTemplate")]
        RpsAlignmentFitSummaryWithStatus,

        /// <summary>
        /// The auto measure measurements bottom
        /// </summary>
        [Template("AutoMeasureMeasurementsBottomTemplate")]
        AutoMeasureMeasurementsBottom,

        /// <summary>
        /// The auto measure mode control
        /// </summary>
        [Template("AutoMeasureModeControlTemplate")]
        AutoMeasureModeControl,

        /// <summary>
        /// The measured by
        /// </summary>
        [Template("MeasuredByTemplate")]
        MeasuredBy,

        /// <summary>
        /// The instrument scale
        /// </summary>
        [Template("InstrumentScaleTemplate")]
        InstrumentScale,

        /// <summary>
        /// The drift check checks
        /// </summary>
        [Template("DriftCheckChecksTemplate")]
        DriftCheckChecks,

        /// <summary>
        /// groups measurement baseline references
        /// </summary>
        [Template("GroupBaselineTableTemplate")]
        GroupMeasurementBaselineReferences,

        /// <summary>
        /// Sphere and Cylinder Toys
        /// </summary>
        [Template("ToyRadiusDiameterTemplate")]
        ToyRadiusDiameter,

        /// <summary>
        /// Plane and Cone Toys
        /// </summary>
        [Template("ToyMajorMinorRadiusDiameterTemplate")]
        ToyMajorMinorRadiusDiameter,

        /// <summary>
        /// Grid size
        /// </summary>
        [Template("GridSizeTemplate")]
        GridSize,

        /// <summary>
        /// Graphics size
        /// </summary>
        [Template("GraphicSizeTemplate")]
        GraphicSizeDisplay,

        /// <summary>
        /// Dimension label size
        /// </summary>
        [Template("DimensionLabelSizeTemplate")]
        DimensionLabelSize,

        /// <summary>
        /// Test templates.
        /// </summary>
        [Template("TestTemplate1")]
        Test1,

        /// <summary>
        /// Test template entries like Test1, each tied to its own template name. Every other value
        /// here picks a view by the name in its Template attribute, so renaming a template breaks
        /// the match. Some templates are shared: VectorGroupTemplate serves the plain,
        /// center-to-axis and center-to-center vector groups, and CircleSlotExtractGutsTemplate
        /// serves both circle and slot extraction. Adding a value means adding a template under the
        /// same name.
        /// </summary>
        [Template("TestTemplate2")]
        Test2,

        /// <summary>
        /// Test template entry like Test1.
        /// </summary>
        [Template("TestTemplate3")]
        Test3,

        /// <summary>
        /// Test template entry like Test1.
        /// </summary>
        [Template("TestTemplate4")]
        Test4,
    }
}
