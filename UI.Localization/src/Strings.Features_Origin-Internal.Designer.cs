#pragma warning disable 1591

namespace UI.Localization {
    using System.CodeDom.Compiler;
    
    
    public partial class Strings {
        
        /// <summary>
        /// Every property here follows one pattern: it looks up its own name as a key through
        /// ResourceManager, using the culture held in resourceCulture. The key string must match
        /// the resource entry exactly, including case and underscores. If a property is renamed,
        /// the literal key must stay as it is unless the resource entry is renamed too.
        /// </summary>
        public static string Features_Origin {
            get {
                // GetString falls back through the culture chain to the neutral resources. It
                // returns null when no level holds the key, so callers can receive null rather
                // than text.
                return ResourceManager.GetString("Features_Origin", resourceCulture);
            }
        }
        
        public static string Feet {
            get {
                return ResourceManager.GetString("Feet", resourceCulture);
            }
        }
        
        public static string Feet_Abbreviated {
            get {
                return ResourceManager.GetString("Feet_Abbreviated", resourceCulture);
            }
        }
        
        public static string Fiberglass {
            get {
                return ResourceManager.GetString("Fiberglass", resourceCulture);
            }
        }
        
        public static string Fields {
            get {
                return ResourceManager.GetString("Fields", resourceCulture);
            }
        }
        
        public static string Figure {
            get {
                return ResourceManager.GetString("Figure", resourceCulture);
            }
        }
        
        public static string File {
            get {
                return ResourceManager.GetString("File", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key spells out a placeholder position. Callers probably pass the returned text to
        /// string.Format with the file name as argument zero. A translation that drops or renumbers
        /// that placeholder changes what the user sees.
        /// </summary>
        public static string File___0___does_not_exist__561_0__ {
            get {
                // The key must be copied character for character, including the run of underscores
                // and the digits after them. If the key and the resource entry differ even
                // slightly, this property returns null.
                return ResourceManager.GetString("File___0___does_not_exist__561_0__", resourceCulture);
            }
        }
        
        public static string File_Not_Found {
            get {
                return ResourceManager.GetString("File_Not_Found", resourceCulture);
            }
        }
        
        public static string FileName {
            get {
                return ResourceManager.GetString("FileName", resourceCulture);
            }
        }
        
        public static string Fill {
            get {
                return ResourceManager.GetString("Fill", resourceCulture);
            }
        }
        
        public static string Filter_Geometry {
            get {
                return ResourceManager.GetString("Filter_Geometry", resourceCulture);
            }
        }
        
        public static string Filtering {
            get {
                return ResourceManager.GetString("Filtering", resourceCulture);
            }
        }
        
        public static string Final_Mesh {
            get {
                return ResourceManager.GetString("Final_Mesh", resourceCulture);
            }
        }
        
        public static string Finalize {
            get {
                return ResourceManager.GetString("Finalize", resourceCulture);
            }
        }
        
        public static string FindTarget {
            get {
                return ResourceManager.GetString("FindTarget", resourceCulture);
            }
        }
        
        public static string Finish_measuring_this_target {
            get {
                return ResourceManager.GetString("Finish_measuring_this_target", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key names a slot for one argument. Callers likely format this text with the
        /// measurement value, so translations should keep a single placeholder numbered zero.
        /// </summary>
        public static string First_Measurement___0_ {
            get {
                return ResourceManager.GetString("First_Measurement___0_", resourceCulture);
            }
        }
        
        public static string Fit_All {
            get {
                return ResourceManager.GetString("Fit_All", resourceCulture);
            }
        }
        
        public static string Fit_Details {
            get {
                return ResourceManager.GetString("Fit_Details", resourceCulture);
            }
        }
        
        public static string Fit_Errors {
            get {
                return ResourceManager.GetString("Fit_Errors", resourceCulture);
            }
        }
        
        public static string Fit_Scan_Passes {
            get {
                return ResourceManager.GetString("Fit_Scan_Passes", resourceCulture);
            }
        }
        
        public static string Fit_Selected {
            get {
                return ResourceManager.GetString("Fit_Selected", resourceCulture);
            }
        }
        
        public static string Fit_Settings {
            get {
                return ResourceManager.GetString("Fit_Settings", resourceCulture);
            }
        }
        
        public static string Fit_Summary {
            get {
                return ResourceManager.GetString("Fit_Summary", resourceCulture);
            }
        }
        
        public static string Fit_to_Cloud {
            get {
                return ResourceManager.GetString("Fit_to_Cloud", resourceCulture);
            }
        }
        
        public static string Fit_To_Points {
            get {
                return ResourceManager.GetString("Fit_To_Points", resourceCulture);
            }
        }
        
        public static string Fit_Type {
            get {
                return ResourceManager.GetString("Fit_Type", resourceCulture);
            }
        }
        
        public static string FitAllTooltip {
            get {
                return ResourceManager.GetString("FitAllTooltip", resourceCulture);
            }
        }
        
        public static string FitDetails {
            get {
                return ResourceManager.GetString("FitDetails", resourceCulture);
            }
        }
        
        /// <summary>
        /// This long key holds a placeholder for how many worst magnitudes are shown. A translation
        /// with a placeholder index above zero would make string.Format throw a FormatException
        /// when only one argument is passed.
        /// </summary>
        public static string FitDetailsBindable_ShowSettings_Showing_worst__0__magnitudes__Click_to_change__ {
            get {
                // The key is the property name in full. Shortening the property for readability
                // must not shorten this literal.
                return ResourceManager.GetString("FitDetailsBindable_ShowSettings_Showing_worst__0__magnitudes__Click_to_change__", resourceCulture);
            }
        }
        
        public static string FitSelectedTooltip {
            get {
                return ResourceManager.GetString("FitSelectedTooltip", resourceCulture);
            }
        }
        
        public static string FitSucceededNoResults {
            get {
                return ResourceManager.GetString("FitSucceededNoResults", resourceCulture);
            }
        }
        
        public static string Flat_Nest {
            get {
                return ResourceManager.GetString("Flat_Nest", resourceCulture);
            }
        }
        
        public static string Flatness {
            get {
                return ResourceManager.GetString("Flatness", resourceCulture);
            }
        }
        
        public static string Focal_Length {
            get {
                return ResourceManager.GetString("Focal_Length", resourceCulture);
            }
        }
        
        public static string Focal_Point {
            get {
                return ResourceManager.GetString("Focal_Point", resourceCulture);
            }
        }
        
        public static string Focus {
            get {
                return ResourceManager.GetString("Focus", resourceCulture);
            }
        }
        
        public static string ForceRefreshMenuTitle {
            get {
                return ResourceManager.GetString("ForceRefreshMenuTitle", resourceCulture);
            }
        }
        
        public static string Form {
            get {
                return ResourceManager.GetString("Form", resourceCulture);
            }
        }
        
        public static string Format {
            get {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        public static string Format_already_exists {
            get {
                return ResourceManager.GetString("Format_already_exists", resourceCulture);
            }
        }
        
        public static string Format_For_Rename {
            get {
                return ResourceManager.GetString("Format_For_Rename", resourceCulture);
            }
        }
        
        public static string Frame {
            get {
                return ResourceManager.GetString("Frame", resourceCulture);
            }
        }
        
        public static string Frame_Alignment {
            get {
                return ResourceManager.GetString("Frame_Alignment", resourceCulture);
            }
        }
        
        public static string Frame_in_View {
            get {
                return ResourceManager.GetString("Frame_in_View", resourceCulture);
            }
        }
        
        public static string Frame_Size {
            get {
                return ResourceManager.GetString("Frame_Size", resourceCulture);
            }
        }
        
        public static string FrameFeature {
            get {
                return ResourceManager.GetString("FrameFeature", resourceCulture);
            }
        }
        
        public static string Frames {
            get {
                return ResourceManager.GetString("Frames", resourceCulture);
            }
        }
        
        public static string Freeze {
            get {
                return ResourceManager.GetString("Freeze", resourceCulture);
            }
        }
        
        public static string Freeze_Thaw {
            get {
                return ResourceManager.GetString("Freeze_Thaw", resourceCulture);
            }
        }
        
        public static string Freq {
            get {
                return ResourceManager.GetString("Freq", resourceCulture);
            }
        }
        
        public static string Frequency {
            get {
                return ResourceManager.GetString("Frequency", resourceCulture);
            }
        }
        
        public static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        public static string From_CAD {
            get {
                return ResourceManager.GetString("From_CAD", resourceCulture);
            }
        }
        
        public static string From_Cloud {
            get {
                return ResourceManager.GetString("From_Cloud", resourceCulture);
            }
        }
        
        public static string From_CTE {
            get {
                return ResourceManager.GetString("From_CTE", resourceCulture);
            }
        }
        
        public static string From_Disk___ {
            get {
                return ResourceManager.GetString("From_Disk___", resourceCulture);
            }
        }
        
        public static string From_Features {
            get {
                return ResourceManager.GetString("From_Features", resourceCulture);
            }
        }
        
        public static string From_Instrument {
            get {
                return ResourceManager.GetString("From_Instrument", resourceCulture);
            }
        }
        
        public static string From_Measured {
            get {
                return ResourceManager.GetString("From_Measured", resourceCulture);
            }
        }
        
        public static string From_Object {
            get {
                return ResourceManager.GetString("From_Object", resourceCulture);
            }
        }
        
        public static string From_Object_Axis {
            get {
                return ResourceManager.GetString("From_Object_Axis", resourceCulture);
            }
        }
        
        public static string From_Scale_Bar {
            get {
                return ResourceManager.GetString("From_Scale_Bar", resourceCulture);
            }
        }
        
        public static string From_Selection {
            get {
                return ResourceManager.GetString("From_Selection", resourceCulture);
            }
        }
        
        public static string From_Source {
            get {
                return ResourceManager.GetString("From_Source", resourceCulture);
            }
        }
        
        public static string FromCloudTooltip {
            get {
                return ResourceManager.GetString("FromCloudTooltip", resourceCulture);
            }
        }
        
        public static string FromFacesText {
            get {
                return ResourceManager.GetString("FromFacesText", resourceCulture);
            }
        }
        
        public static string Front_View {
            get {
                return ResourceManager.GetString("Front_View", resourceCulture);
            }
        }
        
        public static string Frozen {
            get {
                return ResourceManager.GetString("Frozen", resourceCulture);
            }
        }
        
        public static string Full {
            get {
                return ResourceManager.GetString("Full", resourceCulture);
            }
        }
        
        public static string Full_Name__ {
            get {
                return ResourceManager.GetString("Full_Name__", resourceCulture);
            }
        }
        
        public static string Full_Page {
            get {
                return ResourceManager.GetString("Full_Page", resourceCulture);
            }
        }
        
        public static string Fusion_Arm_7axis {
            get {
                return ResourceManager.GetString("Fusion_Arm_7axis", resourceCulture);
            }
        }
        
        public static string GD_T_Annotation_Text {
            get {
                return ResourceManager.GetString("GD_T_Annotation_Text", resourceCulture);
            }
        }
        
        public static string GD_T_Editor {
            get {
                return ResourceManager.GetString("GD_T_Editor", resourceCulture);
            }
        }
        
        public static string GD_T_Extract_Failed {
            get {
                return ResourceManager.GetString("GD_T_Extract_Failed", resourceCulture);
            }
        }
        
        public static string GD_T_Extract_Failed_Message {
            get {
                return ResourceManager.GetString("GD_T_Extract_Failed_Message", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key carries a zero placeholder, so a formatted call supplies one item name. A
        /// missing entry yields null, and string.Format throws on a null format.
        /// </summary>
        public static string GD_T_for__0_ {
            get {
                return ResourceManager.GetString("GD_T_for__0_", resourceCulture);
            }
        }
        
        public static string Gdt {
            get {
                return ResourceManager.GetString("Gdt", resourceCulture);
            }
        }
        
        public static string GDT_Checks {
            get {
                return ResourceManager.GetString("GDT_Checks", resourceCulture);
            }
        }
        
        public static string GDTAngularity {
            get {
                return ResourceManager.GetString("GDTAngularity", resourceCulture);
            }
        }
        
        public static string GDTCircularity {
            get {
                return ResourceManager.GetString("GDTCircularity", resourceCulture);
            }
        }
        
        public static string GDTCircularRunout {
            get {
                return ResourceManager.GetString("GDTCircularRunout", resourceCulture);
            }
        }
        
        public static string GDTCompositeLineProfile {
            get {
                return ResourceManager.GetString("GDTCompositeLineProfile", resourceCulture);
            }
        }
        
        public static string GDTCompositeSurfaceProfile {
            get {
                return ResourceManager.GetString("GDTCompositeSurfaceProfile", resourceCulture);
            }
        }
        
        public static string GDTCompositeTruePosition {
            get {
                return ResourceManager.GetString("GDTCompositeTruePosition", resourceCulture);
            }
        }
        
        public static string GDTConcentricity {
            get {
                return ResourceManager.GetString("GDTConcentricity", resourceCulture);
            }
        }
        
        public static string GDTCylindricity {
            get {
                return ResourceManager.GetString("GDTCylindricity", resourceCulture);
            }
        }
        
        public static string GdtDefaults {
            get {
                return ResourceManager.GetString("GdtDefaults", resourceCulture);
            }
        }
        
        public static string GDTDiameter {
            get {
                return ResourceManager.GetString("GDTDiameter", resourceCulture);
            }
        }
        
        public static string GDTFlatness {
            get {
                return ResourceManager.GetString("GDTFlatness", resourceCulture);
            }
        }
        
        public static string GDTLineProfile {
            get {
                return ResourceManager.GetString("GDTLineProfile", resourceCulture);
            }
        }
        
        public static string GDTOptionsViewModel_EnableGDTExtract_Check_Pre_Eval_Validator {
            get {
                return ResourceManager.GetString("GDTOptionsViewModel_EnableGDTExtract_Check_Pre_Eval_Validator", resourceCulture);
            }
        }
        
        public static string GDTParallelism {
            get {
                return ResourceManager.GetString("GDTParallelism", resourceCulture);
            }
        }
        
        public static string GDTPerpendicularity {
            get {
                return ResourceManager.GetString("GDTPerpendicularity", resourceCulture);
            }
        }
        
        public static string GDTRadius {
            get {
                return ResourceManager.GetString("GDTRadius", resourceCulture);
            }
        }
        
        public static string GDTStraightness {
            get {
                return ResourceManager.GetString("GDTStraightness", resourceCulture);
            }
        }
        
        public static string GDTSurfaceProfile {
            get {
                return ResourceManager.GetString("GDTSurfaceProfile", resourceCulture);
            }
        }
        
        public static string GDTTotalRunout {
            get {
                return ResourceManager.GetString("GDTTotalRunout", resourceCulture);
            }
        }
        
        public static string GDTTruePosition {
            get {
                return ResourceManager.GetString("GDTTruePosition", resourceCulture);
            }
        }
        
        public static string GDTWidth {
            get {
                return ResourceManager.GetString("GDTWidth", resourceCulture);
            }
        }
        
        public static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }
        
        /// <summary>
        /// The lookup happens on every read, with no caching in this class. Changing
        /// resourceCulture between reads changes which language a later read returns.
        /// </summary>
        public static string General_license_error___Please_contact_customer_support_ {
            get {
                return ResourceManager.GetString("General_license_error___Please_contact_customer_support_", resourceCulture);
            }
        }
        
        public static string GeneralPower {
            get {
                return ResourceManager.GetString("GeneralPower", resourceCulture);
            }
        }
        
        public static string GeneralSurfaces {
            get {
                return ResourceManager.GetString("GeneralSurfaces", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key names a placeholder for what is being generated. Callers likely insert the name
        /// with string.Format, so a translation should keep the zero placeholder.
        /// </summary>
        public static string Generating__0____ {
            get {
                return ResourceManager.GetString("Generating__0____", resourceCulture);
            }
        }
        
        public static string Generating_Report {
            get {
                return ResourceManager.GetString("Generating_Report", resourceCulture);
            }
        }
        
        public static string GENERIC {
            get {
                return ResourceManager.GetString("GENERIC", resourceCulture);
            }
        }
        
        public static string Geometry {
            get {
                return ResourceManager.GetString("Geometry", resourceCulture);
            }
        }
        
        public static string Geometry_Extraction_Failed_ {
            get {
                return ResourceManager.GetString("Geometry_Extraction_Failed_", resourceCulture);
            }
        }
        
        public static string Geometry_Feature {
            get {
                return ResourceManager.GetString("Geometry_Feature", resourceCulture);
            }
        }
        
        public static string Geometry_Fit {
            get {
                return ResourceManager.GetString("Geometry_Fit", resourceCulture);
            }
        }
        
        public static string GeometryExtraction {
            get {
                return ResourceManager.GetString("GeometryExtraction", resourceCulture);
            }
        }
        
        public static string Getting_Started {
            get {
                return ResourceManager.GetString("Getting_Started", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key is very long, but it is an ordinary resource name. ResourceManager places no
        /// length limit that this code depends on, so it must simply match the resource file.
        /// </summary>
        public static string GettingStartedViewModel_GettingStartedViewModel_What_GD_T_evaluation_method_would_you_like_to_use_by_default_in_your_projects_ {
            get {
                return ResourceManager.GetString("GettingStartedViewModel_GettingStartedViewModel_What_GD_T_evaluation_method_would_you_like_to_use_by_default_in_your_projects_", resourceCulture);
            }
        }
        
        public static string Glass {
            get {
                return ResourceManager.GetString("Glass", resourceCulture);
            }
        }
        
        public static string Gons {
            get {
                return ResourceManager.GetString("Gons", resourceCulture);
            }
        }
        
        public static string Gons_Abbreviated {
            get {
                return ResourceManager.GetString("Gons_Abbreviated", resourceCulture);
            }
        }
        
        public static string Granite {
            get {
                return ResourceManager.GetString("Granite", resourceCulture);
            }
        }
        
        public static string Graphics {
            get {
                return ResourceManager.GetString("Graphics", resourceCulture);
            }
        }
        
        public static string Graphite_AeroCarbonFiber {
            get {
                return ResourceManager.GetString("Graphite_AeroCarbonFiber", resourceCulture);
            }
        }
        
        public static string Graphite_CommCarbonFiber {
            get {
                return ResourceManager.GetString("Graphite_CommCarbonFiber", resourceCulture);
            }
        }
        
        public static string Grid {
            get {
                return ResourceManager.GetString("Grid", resourceCulture);
            }
        }
        
        public static string Grid_Cloud {
            get {
                return ResourceManager.GetString("Grid_Cloud", resourceCulture);
            }
        }
        
        public static string Grid_Settings {
            get {
                return ResourceManager.GetString("Grid_Settings", resourceCulture);
            }
        }
        
        public static string Grid_Size {
            get {
                return ResourceManager.GetString("Grid_Size", resourceCulture);
            }
        }
        
        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        
        public static string Group_Name {
            get {
                return ResourceManager.GetString("Group_Name", resourceCulture);
            }
        }
        
        public static string Guidance {
            get {
                return ResourceManager.GetString("Guidance", resourceCulture);
            }
        }
        
        public static string Guide_measurement_to_within_ {
            get {
                return ResourceManager.GetString("Guide_measurement_to_within_", resourceCulture);
            }
        }
        
        public static string Guide_Point {
            get {
                return ResourceManager.GetString("Guide_Point", resourceCulture);
            }
        }
        
        public static string Guide_Points {
            get {
                return ResourceManager.GetString("Guide_Points", resourceCulture);
            }
        }
        
        public static string GuidePointCreation {
            get {
                return ResourceManager.GetString("GuidePointCreation", resourceCulture);
            }
        }
        
        public static string Halt_ {
            get {
                return ResourceManager.GetString("Halt_", resourceCulture);
            }
        }
        
        public static string Hardpoint {
            get {
                return ResourceManager.GetString("Hardpoint", resourceCulture);
            }
        }
        
        public static string Hardpoints {
            get {
                return ResourceManager.GetString("Hardpoints", resourceCulture);
            }
        }
        
        public static string Hardware_Details {
            get {
                return ResourceManager.GetString("Hardware_Details", resourceCulture);
            }
        }
        
        public static string Has_Actual {
            get {
                return ResourceManager.GetString("Has_Actual", resourceCulture);
            }
        }
        
        public static string Has_Delta {
            get {
                return ResourceManager.GetString("Has_Delta", resourceCulture);
            }
        }
        
        public static string Has_Nominal {
            get {
                return ResourceManager.GetString("Has_Nominal", resourceCulture);
            }
        }
        
        public static string Height {
            get {
                return ResourceManager.GetString("Height", resourceCulture);
            }
        }
        
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        public static string Hexagon {
            get {
                return ResourceManager.GetString("Hexagon", resourceCulture);
            }
        }
        
        public static string HexagonAreaScanner_Zeus {
            get {
                return ResourceManager.GetString("HexagonAreaScanner_Zeus", resourceCulture);
            }
        }
        
        public static string HexagonArmScanner {
            get {
                return ResourceManager.GetString("HexagonArmScanner", resourceCulture);
            }
        }
        
        public static string Hidden {
            get {
                return ResourceManager.GetString("Hidden", resourceCulture);
            }
        }
        
        public static string HiddenEyeballTooltip {
            get {
                return ResourceManager.GetString("HiddenEyeballTooltip", resourceCulture);
            }
        }
        
        public static string Hide {
            get {
                return ResourceManager.GetString("Hide", resourceCulture);
            }
        }
        
        public static string Hide_All {
            get {
                return ResourceManager.GetString("Hide_All", resourceCulture);
            }
        }
        
        public static string Hide_Panels {
            get {
                return ResourceManager.GetString("Hide_Panels", resourceCulture);
            }
        }
        
        public static string HideAllTooltip {
            get {
                return ResourceManager.GetString("HideAllTooltip", resourceCulture);
            }
        }
        
        public static string HideBackfaceColor {
            get {
                return ResourceManager.GetString("HideBackfaceColor", resourceCulture);
            }
        }
        
        public static string HideColorbar {
            get {
                return ResourceManager.GetString("HideColorbar", resourceCulture);
            }
        }
        
        public static string HideNormalsText {
            get {
                return ResourceManager.GetString("HideNormalsText", resourceCulture);
            }
        }
        
        public static string HidePointLabelsText {
            get {
                return ResourceManager.GetString("HidePointLabelsText", resourceCulture);
            }
        }
        
        public static string High {
            get {
                return ResourceManager.GetString("High", resourceCulture);
            }
        }
        
        public static string High__Mag_ {
            get {
                return ResourceManager.GetString("High__Mag_", resourceCulture);
            }
        }
        
        public static string High__X_ {
            get {
                return ResourceManager.GetString("High__X_", resourceCulture);
            }
        }
        
        public static string High__Y_ {
            get {
                return ResourceManager.GetString("High__Y_", resourceCulture);
            }
        }
        
        public static string High__Z_ {
            get {
                return ResourceManager.GetString("High__Z_", resourceCulture);
            }
        }
        
        public static string High_Limit {
            get {
                return ResourceManager.GetString("High_Limit", resourceCulture);
            }
        }
        
        public static string High_Point {
            get {
                return ResourceManager.GetString("High_Point", resourceCulture);
            }
        }
        
        public static string High_Tol {
            get {
                return ResourceManager.GetString("High_Tol", resourceCulture);
            }
        }
        
        public static string High_Tolerance {
            get {
                return ResourceManager.GetString("High_Tolerance", resourceCulture);
            }
        }
        
        public static string High_Warning {
            get {
                return ResourceManager.GetString("High_Warning", resourceCulture);
            }
        }
        
        public static string Highest_PlaneFitType {
            get {
                return ResourceManager.GetString("Highest_PlaneFitType", resourceCulture);
            }
        }
        
        public static string HighLowPoints {
            get {
                return ResourceManager.GetString("HighLowPoints", resourceCulture);
            }
        }
        
        public static string HomeButtonTooltip {
            get {
                return ResourceManager.GetString("HomeButtonTooltip", resourceCulture);
            }
        }
        
        public static string How_To_Manipulate_The_View {
            get {
                return ResourceManager.GetString("How_To_Manipulate_The_View", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key differs from How_To_Manipulate_The_View only in case and trailing underscores.
        /// ResourceManager compares keys case-sensitively by default, so these two are separate
        /// entries, and either one can be missing on its own.
        /// </summary>
        public static string How_to_Manipulate_the_View___ {
            get {
                return ResourceManager.GetString("How_to_Manipulate_the_View___", resourceCulture);
            }
        }
        
        public static string Humidity {
            get {
                return ResourceManager.GetString("Humidity", resourceCulture);
            }
        }
        
        public static string Hz {
            get {
                return ResourceManager.GetString("Hz", resourceCulture);
            }
        }
        
        public static string HzLeft {
            get {
                return ResourceManager.GetString("HzLeft", resourceCulture);
            }
        }
        
        public static string HzResolution {
            get {
                return ResourceManager.GetString("HzResolution", resourceCulture);
            }
        }
        
        public static string HzRight {
            get {
                return ResourceManager.GetString("HzRight", resourceCulture);
            }
        }
        
        public static string If_ {
            get {
                return ResourceManager.GetString("If_", resourceCulture);
            }
        }
        
        /// <summary>
        /// The message is long, but it is looked up like any other entry. A translator edits the
        /// resource value, never this key.
        /// </summary>
        public static string If_you_continue__you_will_no_longer_be_able_to_run_this_application_on_this_computer_unless_you_reactivate_your_license_ {
            get {
                return ResourceManager.GetString("If_you_continue__you_will_no_longer_be_able_to_run_this_application_on_this_computer_unless_you_reactivate_your_license_", resourceCulture);
            }
        }
        
        public static string Ignore_Edge_Projections {
            get {
                return ResourceManager.GetString("Ignore_Edge_Projections", resourceCulture);
            }
        }
        
        public static string Ignored {
            get {
                return ResourceManager.GetString("Ignored", resourceCulture);
            }
        }
        
        public static string Ignored_Lines {
            get {
                return ResourceManager.GetString("Ignored_Lines", resourceCulture);
            }
        }
        
        public static string Image {
            get {
                return ResourceManager.GetString("Image", resourceCulture);
            }
        }
        
        public static string Image_Dimensions {
            get {
                return ResourceManager.GetString("Image_Dimensions", resourceCulture);
            }
        }
        
        public static string Imperial__in_ {
            get {
                return ResourceManager.GetString("Imperial__in_", resourceCulture);
            }
        }
        
        public static string Import {
            get {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }
        
        public static string Import_As {
            get {
                return ResourceManager.GetString("Import_As", resourceCulture);
            }
        }
        
        public static string Import_CAD {
            get {
                return ResourceManager.GetString("Import_CAD", resourceCulture);
            }
        }
        
        public static string Import_CAD_Failure {
            get {
                return ResourceManager.GetString("Import_CAD_Failure", resourceCulture);
            }
        }
        
        public static string Import_CAD_Tooltip {
            get {
                return ResourceManager.GetString("Import_CAD_Tooltip", resourceCulture);
            }
        }
        
        public static string Import_Construction_And_References {
            get {
                return ResourceManager.GetString("Import_Construction_And_References", resourceCulture);
            }
        }
        
        public static string Import_failed__No_data_found_that_matches_import_format_ {
            get {
                return ResourceManager.GetString("Import_failed__No_data_found_that_matches_import_format_", resourceCulture);
            }
        }
        
        public static string Import_Failure {
            get {
                return ResourceManager.GetString("Import_Failure", resourceCulture);
            }
        }
        
        public static string Import_In_Progress {
            get {
                return ResourceManager.GetString("Import_In_Progress", resourceCulture);
            }
        }
        
        public static string Import_Instrument {
            get {
                return ResourceManager.GetString("Import_Instrument", resourceCulture);
            }
        }
        
        public static string Import_Points {
            get {
                return ResourceManager.GetString("Import_Points", resourceCulture);
            }
        }
        
        public static string Import_Project {
            get {
                return ResourceManager.GetString("Import_Project", resourceCulture);
            }
        }
        
        public static string Import_PSL_File {
            get {
                return ResourceManager.GetString("Import_PSL_File", resourceCulture);
            }
        }
        
        public static string Import_Recent {
            get {
                return ResourceManager.GetString("Import_Recent", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key marks one placeholder for the file name. Callers format the result, so a
        /// translation should keep the zero index.
        /// </summary>
        public static string Import_Text_File___0__ {
            get {
                return ResourceManager.GetString("Import_Text_File___0__", resourceCulture);
            }
        }
        
        public static string ImportedUnitlessCadFile {
            get {
                return ResourceManager.GetString("ImportedUnitlessCadFile", resourceCulture);
            }
        }
        
        public static string Importing_CAD___ {
            get {
                return ResourceManager.GetString("Importing_CAD___", resourceCulture);
            }
        }
        
        public static string Importing_CAD_file___ {
            get {
                return ResourceManager.GetString("Importing_CAD_file___", resourceCulture);
            }
        }
        
        public static string ImportUnitlessCadIn {
            get {
                return ResourceManager.GetString("ImportUnitlessCadIn", resourceCulture);
            }
        }
        
        public static string In_accordance_with_the_Software_License_Agreement__the_software_will_automatically_attempt_to_activate_over_the_internet_ {
            get {
                return ResourceManager.GetString("In_accordance_with_the_Software_License_Agreement__the_software_will_automatically_attempt_to_activate_over_the_internet_", resourceCulture);
            }
        }
        
        public static string Inches {
            get {
                return ResourceManager.GetString("Inches", resourceCulture);
            }
        }
        
        public static string Inches_Abbreviated {
            get {
                return ResourceManager.GetString("Inches_Abbreviated", resourceCulture);
            }
        }
        
        public static string InchesOfMercury {
            get {
                return ResourceManager.GetString("InchesOfMercury", resourceCulture);
            }
        }
        
        public static string InchesOfMercury_Abbreviated {
            get {
                return ResourceManager.GetString("InchesOfMercury_Abbreviated", resourceCulture);
            }
        }
        
        public static string InchesOfWater {
            get {
                return ResourceManager.GetString("InchesOfWater", resourceCulture);
            }
        }
        
        public static string InchesOfWater_Abbreviated {
            get {
                return ResourceManager.GetString("InchesOfWater_Abbreviated", resourceCulture);
            }
        }
        
        public static string Include {
            get {
                return ResourceManager.GetString("Include", resourceCulture);
            }
        }
        
        public static string Included_Angle {
            get {
                return ResourceManager.GetString("Included_Angle", resourceCulture);
            }
        }
        
        public static string Included_Half_Angle {
            get {
                return ResourceManager.GetString("Included_Half_Angle", resourceCulture);
            }
        }
        
        public static string Inconel {
            get {
                return ResourceManager.GetString("Inconel", resourceCulture);
            }
        }
        
        public static string Increment {
            get {
                return ResourceManager.GetString("Increment", resourceCulture);
            }
        }
        
        public static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }
        
        public static string Input {
            get {
                return ResourceManager.GetString("Input", resourceCulture);
            }
        }
        
        public static string Input_buckets_cannot_be_deleted_ {
            get {
                return ResourceManager.GetString("Input_buckets_cannot_be_deleted_", resourceCulture);
            }
        }
        
        public static string Inputs {
            get {
                return ResourceManager.GetString("Inputs", resourceCulture);
            }
        }
        
        public static string Inside {
            get {
                return ResourceManager.GetString("Inside", resourceCulture);
            }
        }
        
        public static string Inspire_Exiting {
            get {
                return ResourceManager.GetString("Inspire_Exiting", resourceCulture);
            }
        }
        
        public static string Inspire_Files {
            get {
                return ResourceManager.GetString("Inspire_Files", resourceCulture);
            }
        }
        
        public static string Inspire_is_now_deactivated_on_this_computer_ {
            get {
                return ResourceManager.GetString("Inspire_is_now_deactivated_on_this_computer_", resourceCulture);
            }
        }
        
        public static string Inspire_is_shutting_down___ {
            get {
                return ResourceManager.GetString("Inspire_is_shutting_down___", resourceCulture);
            }
        }
        
        public static string Inspire_Ready {
            get {
                return ResourceManager.GetString("Inspire_Ready", resourceCulture);
            }
        }
        
        public static string Inspire_Settings_Discrepancy {
            get {
                return ResourceManager.GetString("Inspire_Settings_Discrepancy", resourceCulture);
            }
        }
        
        /// <summary>
        /// The text reserves argument zero for an error value. If the entry is absent for every
        /// culture, GetString returns null. Formatting that null then throws, on a path that is
        /// already reporting a failure.
        /// </summary>
        public static string Inspire_will_now_shut_down__Please_contact_your_support_representative_to_resolve_this_issue___Error___0__ {
            get {
                return ResourceManager.GetString("Inspire_will_now_shut_down__Please_contact_your_support_representative_to_resolve_this_issue___Error___0__", resourceCulture);
            }
        }
        
        public static string Instrument {
            get {
                return ResourceManager.GetString("Instrument", resourceCulture);
            }
        }
        
        public static string Instrument_does_not_have_a_last_driven_point_ {
            get {
                return ResourceManager.GetString("Instrument_does_not_have_a_last_driven_point_", resourceCulture);
            }
        }
        
        public static string Instrument_Scale {
            get {
                return ResourceManager.GetString("Instrument_Scale", resourceCulture);
            }
        }
        
        public static string Instrument_Settings {
            get {
                return ResourceManager.GetString("Instrument_Settings", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keys are plain identifiers derived from the English text. Changing the English wording
        /// in the resource does not require changing the key, and changing the key alone breaks the
        /// lookup.
        /// </summary>
        public static string Instrument_to_receive_connection_cannot_already_be_connected_before_jump_ {
            get {
                return ResourceManager.GetString("Instrument_to_receive_connection_cannot_already_be_connected_before_jump_", resourceCulture);
            }
        }
        
        public static string InstrumentCameraTooltip {
            get {
                return ResourceManager.GetString("InstrumentCameraTooltip", resourceCulture);
            }
        }
        
        public static string InstrumentDoesNotContainMatchingSelectableTarget {
            get {
                return ResourceManager.GetString("InstrumentDoesNotContainMatchingSelectableTarget", resourceCulture);
            }
        }
        
        public static string InstrumentDoesNotSupportSelectableProbesOfThisType {
            get {
                return ResourceManager.GetString("InstrumentDoesNotSupportSelectableProbesOfThisType", resourceCulture);
            }
        }
        
        public static string Instruments {
            get {
                return ResourceManager.GetString("Instruments", resourceCulture);
            }
        }
        
        public static string Insufficient_Data {
            get {
                return ResourceManager.GetString("Insufficient_Data", resourceCulture);
            }
        }
        
        public static string InsufficientPointPairsText {
            get {
                return ResourceManager.GetString("InsufficientPointPairsText", resourceCulture);
            }
        }
        
        public static string Interface {
            get {
                return ResourceManager.GetString("Interface", resourceCulture);
            }
        }
        
        public static string Internal {
            get {
                // Each property reads from the shared ResourceManager, so adding a new text needs
                // both a resource entry and a property with a matching key. A property whose entry
                // is missing compiles cleanly and only returns null at run time.
                return ResourceManager.GetString("Internal", resourceCulture);
            }
        }
    }
}
