using System;

namespace UI.BusinessLogic.Mapping
{
	/// <summary>
	/// Enum of known groups, used in the template selection process.
	/// </summary>
	public enum Group
	{
		/// <summary>
		/// No group
		/// </summary>
		None,
		/// <summary>
		/// Output
		/// </summary>
		Output,
		/// <summary>
		/// Nominal
		/// </summary>
		Nominal,
		/// <summary>
		/// Nominal creation
		/// </summary>
		NominalCreate,
		/// <summary>
		/// Actual
		/// </summary>
		Actual,
		/// <summary>
		/// Geometry (BF) results summary
		/// </summary>
		Geomfit_Summary,
		/// <summary>
		/// Geometry (BF) settings
		/// </summary>
		Geomfit_Settings,
		/// <summary>
		/// Geometry (BF) results details
		/// </summary>
		Geomfit_Details,
		/// <summary>
		/// Vector fit results
		/// </summary>
		Vectors,
		/// <summary>
		/// Errors from any fit type
		/// </summary>
		Fit_Errors,
		/// <summary>
		/// Center to Axis Vector results
		/// </summary>
		CenterToAxisVectors,
		/// <summary>
		/// Center to Center Vector results
		/// </summary>
		CenterToCenterVectors,
		/// <summary>
		/// Vector Group results
		/// </summary>
		VectorGroup,
		/// <summary>
		/// Vector settings
		/// </summary>
		VectorSettings,
		/// <summary>
		/// Vector clipping planes
		/// </summary>
		ClippingPlanes,
		/// <summary>
		/// Geometry (BF) summary calculations
		/// </summary>
		Geometry,
		/// <summary>
		/// Geometry (BF) details
		/// </summary>
		Geometry_Details,
		/// <summary>
		/// Geometry(BF) Projected Angles
		/// </summary>
		Geometry_ProjectedAngles,
		/// <summary>
		/// Geometry (BF) Offsets
		/// </summary>
		Geometry_Offsets,
		/// <summary>
		/// Cloud extraction criteria
		/// </summary>
		Criteria,
		/// <summary>
		/// Cloud statistics
		/// </summary>
		Statistics,
		/// <summary>
		/// 
		/// Points, usually identified by the first string to be included in the name.
		/// 
		/// </summary>
		Points,
		/// <summary>
		/// Generic summary information and settings for an object
		/// </summary>
		Summary,
		/// <summary>
		/// Details
		/// </summary>
		Details,
		/// <summary>
		/// Advanced properties
		/// </summary>
		Advanced,
		/// <summary>
		/// The inputs that effect an output
		/// </summary>
		Inputs,
		/// <summary>
		/// The Inputs that effect cloud extraction
		/// </summary>
		Inputs_CloudExtraction,
		/// <summary>
		/// The Inputs that effect cloud extraction that require advanced mode to be on.
		/// </summary>
		Inputs_CloudExtraction_Advanced,
		/// <summary>
		/// Fit settings
		/// </summary>
		FitSettings,
		/// <summary>
		/// Colorizer
		/// </summary>
		Colorization,
		/// <summary>
		/// Center to Axis colorizer
		/// </summary>
		CenterToAxisColorization,
		/// <summary>
		/// Center to Center colorizer
		/// </summary>
		CenterToCenterColorization,
		/// <summary>
		/// The cloud settings
		/// </summary>
		CloudSettings,
		/// <summary>
		/// The Mesh Settings
		/// </summary>
		MeshSettings,
		/// <summary>
		/// 
		/// Frame properties, usually identified by the first string to be included in the name.
		/// 
		/// </summary>
		FrameFeature,
		/// <summary>
		/// 
		/// CoordinateGroups, usually identified by the first string to be included in the name.
		/// 
		/// </summary>
		Hardpoints,
		/// <summary>
		/// 
		/// Tolerance, usually identified by the first string to be included in the name.
		/// 
		/// </summary>
		Tolerances,
		/// <summary>
		/// 
		/// Characteristics, e.g. Diameter, usually identified by the first string to
		/// be included in the name.
		/// 
		/// </summary>
		Features,
        /// <summary>
        /// 
        /// End information.  e.g. Starting coordinates.  Usually identified by the first string to be included in the name.
        /// 
        /// </summary>
        Endpoints,
        /// <summary>
        /// 
        /// Dimension inputs
        /// 
        /// </summary>
        DimensionInputs,
        /// <summary>
        /// Baseline
        /// </summary>
        Baseline,
		/// <summary>
		/// The checks
		/// </summary>
		Checks,
		/// <summary>
		/// The measurements
		/// </summary>
		Measurements,
		/// <summary>
		/// The reference points
		/// </summary>
		ReferencePoints,
		/// <summary>
		/// The voxel cloud
		/// </summary>
		VoxelCloud,
        /// <summary>
        /// The settings
        /// </summary>
        Settings,
        /// <summary>
		/// The sections with settings in sections tab
		/// </summary>
        SectionContents,

		/// <summary>
		/// Report Item Options
		/// </summary>
		ReportItemOptions,
		/// <summary>
		/// Bool Report Item Options
		/// </summary>
		BoolReportItemOptions,
		/// <summary>
		/// Report Sections
		/// </summary>
		ReportSections,
        /// <summary>
        /// Cross Sections
        /// </summary>
        CrossSections,
		/// <summary>
		/// Group of things shown in drawings dialog prompt
		/// </summary>
		DrawingItems,

		/// <summary>
		/// Group of settings shown in drawings dialog prompt
		/// </summary>
		DrawingOptions,

        /// <summary>
        /// Fields that the user can select in certain reports.
        /// </summary>
        Fields,
        /// <summary>
        /// Groups with no description of their own; they are used in the template selection process
        /// like the values above.
        /// </summary>
        NominalBestFitDetails,
        PatternInputs,
        TranslationRotation,
        TransformGroup,
        Message,
        MakeVectors,

		//FOR TESTING ONLY!!!
		Test1,
		/// <summary>
		/// Test values follow the real groups. New real groups should go before them so the test
		/// values sit at the end of the list.
		/// </summary>
		Test2,
		Test3,
		Test4,
		Test5,
		Test6,
		Test7,
		Test8,
		Test9,
		Test10,
		Test11,
	}
}
