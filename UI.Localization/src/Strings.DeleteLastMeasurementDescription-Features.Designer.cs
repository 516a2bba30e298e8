namespace UI.Localization {
    public partial class Strings {
        
        public static string DeleteLastMeasurementDescription {
            get {
                return ResourceManager.GetString("DeleteLastMeasurementDescription", resourceCulture);
            }
        }
        
        public static string DeleteLastMeasurementTooltip {
            get {
                return ResourceManager.GetString("DeleteLastMeasurementTooltip", resourceCulture);
            }
        }
        
        public static string DeleteLastPt {
            get {
                return ResourceManager.GetString("DeleteLastPt", resourceCulture);
            }
        }
        
        public static string DeleteSelectedTooltipBody {
            get {
                return ResourceManager.GetString("DeleteSelectedTooltipBody", resourceCulture);
            }
        }
        
        public static string Delimiter {
            get {
                return ResourceManager.GetString("Delimiter", resourceCulture);
            }
        }
        
        public static string Delta {
            get {
                return ResourceManager.GetString("Delta", resourceCulture);
            }
        }
        
        public static string Delta_0_ {
            get {
                return ResourceManager.GetString("Delta_0_", resourceCulture);
            }
        }
        
        public static string Delta_In_Tolerance {
            get {
                return ResourceManager.GetString("Delta_In_Tolerance", resourceCulture);
            }
        }
        
        public static string Demo_License {
            get {
                return ResourceManager.GetString("Demo_License", resourceCulture);
            }
        }
        
        public static string Depth {
            get {
                return ResourceManager.GetString("Depth", resourceCulture);
            }
        }
        
        public static string Depth_Bandwidth {
            get {
                return ResourceManager.GetString("Depth_Bandwidth", resourceCulture);
            }
        }
        
        public static string Depth_Offset {
            get {
                return ResourceManager.GetString("Depth_Offset", resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string Deselect_All {
            get {
                return ResourceManager.GetString("Deselect_All", resourceCulture);
            }
        }
        
        public static string Desired_Point_Count {
            get {
                return ResourceManager.GetString("Desired_Point_Count", resourceCulture);
            }
        }
        
        public static string Details {
            get {
                return ResourceManager.GetString("Details", resourceCulture);
            }
        }
        
        public static string Details__subsampled_to__1__items_ {
            get {
                return ResourceManager.GetString("Details__subsampled_to__1__items_", resourceCulture);
            }
        }
        
        public static string Deviation {
            get {
                return ResourceManager.GetString("Deviation", resourceCulture);
            }
        }
        
        public static string DeviceClass {
            get {
                return ResourceManager.GetString("DeviceClass", resourceCulture);
            }
        }
        
        public static string DeviceConfigDetails {
            get {
                return ResourceManager.GetString("DeviceConfigDetails", resourceCulture);
            }
        }
        
        public static string Diameter {
            get {
                return ResourceManager.GetString("Diameter", resourceCulture);
            }
        }
        
        public static string Diameter__ {
            get {
                return ResourceManager.GetString("Diameter__", resourceCulture);
            }
        }
        
        public static string Diameter_Max {
            get {
                return ResourceManager.GetString("Diameter_Max", resourceCulture);
            }
        }
        
        public static string Diameter_Min {
            get {
                return ResourceManager.GetString("Diameter_Min", resourceCulture);
            }
        }
        
        public static string DidNotFindSpecifiedToolingDefinedOnInstrument {
            get {
                return ResourceManager.GetString("DidNotFindSpecifiedToolingDefinedOnInstrument", resourceCulture);
            }
        }
        
        public static string Digit_Grouping_Separator_ {
            get {
                return ResourceManager.GetString("Digit_Grouping_Separator_", resourceCulture);
            }
        }
        
        public static string Dimension {
            get {
                return ResourceManager.GetString("Dimension", resourceCulture);
            }
        }
        
        public static string Dimension_Each_Hole_from_Previous {
            get {
                return ResourceManager.GetString("Dimension_Each_Hole_from_Previous", resourceCulture);
            }
        }
        
        public static string Dimension_Label_Size {
            get {
                return ResourceManager.GetString("Dimension_Label_Size", resourceCulture);
            }
        }
        
        public static string Dimension_Labels {
            get {
                return ResourceManager.GetString("Dimension_Labels", resourceCulture);
            }
        }
        
        public static string Dimension_Radius_Factor {
            get {
                return ResourceManager.GetString("Dimension_Radius_Factor", resourceCulture);
            }
        }
        
        public static string Dimensions {
            get {
                return ResourceManager.GetString("Dimensions", resourceCulture);
            }
        }
        
        public static string Direction {
            get {
                return ResourceManager.GetString("Direction", resourceCulture);
            }
        }
        
        public static string Direction__ijk_ {
            get {
                return ResourceManager.GetString("Direction__ijk_", resourceCulture);
            }
        }
        
        public static string Direction__ijk__ABC {
            get {
                return ResourceManager.GetString("Direction__ijk__ABC", resourceCulture);
            }
        }
        
        public static string Direction_Features {
            get {
                return ResourceManager.GetString("Direction_Features", resourceCulture);
            }
        }
        
        public static string Disable {
            get {
                return ResourceManager.GetString("Disable", resourceCulture);
            }
        }
        
        public static string DisableAutoArrangeCallouts {
            get {
                return ResourceManager.GetString("DisableAutoArrangeCallouts", resourceCulture);
            }
        }
        
        public static string Disabled {
            get {
                return ResourceManager.GetString("Disabled", resourceCulture);
            }
        }
        
        public static string Discard {
            get {
                return ResourceManager.GetString("Discard", resourceCulture);
            }
        }
        
        public static string Disconnect {
            get {
                return ResourceManager.GetString("Disconnect", resourceCulture);
            }
        }
        
        public static string Disconnect_From_Instrument {
            get {
                return ResourceManager.GetString("Disconnect_From_Instrument", resourceCulture);
            }
        }
        
        public static string Disconnected {
            get {
                return ResourceManager.GetString("Disconnected", resourceCulture);
            }
        }
        
        public static string DisconnectionInProgressTooltip {
            get {
                return ResourceManager.GetString("DisconnectionInProgressTooltip", resourceCulture);
            }
        }
        
        public static string Discovered_Instruments {
            get {
                return ResourceManager.GetString("Discovered_Instruments", resourceCulture);
            }
        }
        
        public static string Discrete_16 {
            get {
                return ResourceManager.GetString("Discrete_16", resourceCulture);
            }
        }
        
        public static string Discrete_32 {
            get {
                return ResourceManager.GetString("Discrete_32", resourceCulture);
            }
        }
        
        public static string Discrete_8 {
            get {
                return ResourceManager.GetString("Discrete_8", resourceCulture);
            }
        }
        
        public static string Display_Units {
            get {
                return ResourceManager.GetString("Display_Units", resourceCulture);
            }
        }
        
        public static string Dist_Max___0___Rms___1_ {
            get {
                return ResourceManager.GetString("Dist_Max___0___Rms___1_", resourceCulture);
            }
        }
        
        public static string Distance {
            get {
                return ResourceManager.GetString("Distance", resourceCulture);
            }
        }
        
        public static string Distance_from_Origin__D_ {
            get {
                return ResourceManager.GetString("Distance_from_Origin__D_", resourceCulture);
            }
        }
        
        public static string Distance_To_Axis {
            get {
                return ResourceManager.GetString("Distance_To_Axis", resourceCulture);
            }
        }
        
        public static string Distance_Tolerance {
            get {
                return ResourceManager.GetString("Distance_Tolerance", resourceCulture);
            }
        }
        
        public static string Distance_Weight {
            get {
                return ResourceManager.GetString("Distance_Weight", resourceCulture);
            }
        }
        
        public static string Do_Nothing {
            get {
                return ResourceManager.GetString("Do_Nothing", resourceCulture);
            }
        }
        
        public static string Document_Settings {
            get {
                return ResourceManager.GetString("Document_Settings", resourceCulture);
            }
        }
        
        public static string Document_Settings_ {
            get {
                return ResourceManager.GetString("Document_Settings_", resourceCulture);
            }
        }
        
        public static string Domain {
            get {
                return ResourceManager.GetString("Domain", resourceCulture);
            }
        }
        
        public static string DP {
            get {
                return ResourceManager.GetString("DP", resourceCulture);
            }
        }
        
        public static string dR {
            get {
                return ResourceManager.GetString("dR", resourceCulture);
            }
        }
        
        public static string Draw_Edges {
            get {
                return ResourceManager.GetString("Draw_Edges", resourceCulture);
            }
        }
        
        public static string DrawDirection {
            get {
                return ResourceManager.GetString("DrawDirection", resourceCulture);
            }
        }
        
        public static string Drawing {
            get {
                return ResourceManager.GetString("Drawing", resourceCulture);
            }
        }
        
        public static string Drawing_Add_Objects {
            get {
                return ResourceManager.GetString("Drawing_Add_Objects", resourceCulture);
            }
        }
        
        public static string Drawing_Item_Position {
            get {
                return ResourceManager.GetString("Drawing_Item_Position", resourceCulture);
            }
        }
        
        public static string Drawing_Items {
            get {
                return ResourceManager.GetString("Drawing_Items", resourceCulture);
            }
        }
        
        public static string Drawing_Options {
            get {
                return ResourceManager.GetString("Drawing_Options", resourceCulture);
            }
        }
        
        public static string Drawing_View {
            get {
                return ResourceManager.GetString("Drawing_View", resourceCulture);
            }
        }
        
        public static string Drawing_View_Visible_Items {
            get {
                return ResourceManager.GetString("Drawing_View_Visible_Items", resourceCulture);
            }
        }
        
        public static string Drawings {
            get {
                return ResourceManager.GetString("Drawings", resourceCulture);
            }
        }
        
        public static string DrawingSelectionToolTooltip {
            get {
                return ResourceManager.GetString("DrawingSelectionToolTooltip", resourceCulture);
            }
        }
        
        public static string DrawingTable {
            get {
                return ResourceManager.GetString("DrawingTable", resourceCulture);
            }
        }
        
        public static string DrawLinesOfSight {
            get {
                return ResourceManager.GetString("DrawLinesOfSight", resourceCulture);
            }
        }
        
        public static string DrawPointLabelsMenuText {
            get {
                return ResourceManager.GetString("DrawPointLabelsMenuText", resourceCulture);
            }
        }
        
        public static string Drift_Check {
            get {
                return ResourceManager.GetString("Drift_Check", resourceCulture);
            }
        }
        
        public static string DriveToPointAndMeasureInCycleCommand_Description_Drive_to_point_and_measure {
            get {
                return ResourceManager.GetString("DriveToPointAndMeasureInCycleCommand_Description_Drive_to_point_and_measure", resourceCulture);
            }
        }
        
        public static string Driving {
            get {
                return ResourceManager.GetString("Driving", resourceCulture);
            }
        }
        
        public static string Driving___ {
            get {
                return ResourceManager.GetString("Driving___", resourceCulture);
            }
        }
        
        public static string Drop__0_ {
            get {
                return ResourceManager.GetString("Drop__0_", resourceCulture);
            }
        }
        
        public static string dTheta {
            get {
                return ResourceManager.GetString("dTheta", resourceCulture);
            }
        }
        
        public static string Duplicate {
            get {
                return ResourceManager.GetString("Duplicate", resourceCulture);
            }
        }
        
        public static string Duplicate_Format {
            get {
                return ResourceManager.GetString("Duplicate_Format", resourceCulture);
            }
        }
        
        public static string Duplicate_item_blocked_ {
            get {
                return ResourceManager.GetString("Duplicate_item_blocked_", resourceCulture);
            }
        }
        
        public static string Duplidate_profile_name {
            get {
                return ResourceManager.GetString("Duplidate_profile_name", resourceCulture);
            }
        }
        
        public static string DwellTime {
            get {
                return ResourceManager.GetString("DwellTime", resourceCulture);
            }
        }
        
        public static string dX {
            get {
                return ResourceManager.GetString("dX", resourceCulture);
            }
        }
        
        public static string dY {
            get {
                return ResourceManager.GetString("dY", resourceCulture);
            }
        }
        
        public static string dZ {
            get {
                return ResourceManager.GetString("dZ", resourceCulture);
            }
        }
        
        public static string Edge_Arm_6ft_6axis {
            get {
                return ResourceManager.GetString("Edge_Arm_6ft_6axis", resourceCulture);
            }
        }
        
        public static string Edge_Arm_7axis {
            get {
                return ResourceManager.GetString("Edge_Arm_7axis", resourceCulture);
            }
        }
        
        public static string Edge_Nest {
            get {
                return ResourceManager.GetString("Edge_Nest", resourceCulture);
            }
        }
        
        public static string EdgePoint {
            get {
                return ResourceManager.GetString("EdgePoint", resourceCulture);
            }
        }
        
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        public static string Edit_Direction {
            get {
                return ResourceManager.GetString("Edit_Direction", resourceCulture);
            }
        }
        
        public static string Edit_GD_T_Check {
            get {
                return ResourceManager.GetString("Edit_GD_T_Check", resourceCulture);
            }
        }
        
        public static string Edit_Normal {
            get {
                return ResourceManager.GetString("Edit_Normal", resourceCulture);
            }
        }
        
        public static string Edit_Tolerance {
            get {
                return ResourceManager.GetString("Edit_Tolerance", resourceCulture);
            }
        }
        
        public static string Edit_Visible_Items {
            get {
                return ResourceManager.GetString("Edit_Visible_Items", resourceCulture);
            }
        }
        
        public static string Edit_Watch_Window_Tolerances {
            get {
                return ResourceManager.GetString("Edit_Watch_Window_Tolerances", resourceCulture);
            }
        }
        
        public static string EditArmSettings {
            get {
                return ResourceManager.GetString("EditArmSettings", resourceCulture);
            }
        }
        
        public static string EditCriteriaItemTooltip {
            get {
                return ResourceManager.GetString("EditCriteriaItemTooltip", resourceCulture);
            }
        }
        
        public static string Effects {
            get {
                return ResourceManager.GetString("Effects", resourceCulture);
            }
        }
        
        public static string EGL {
            get {
                return ResourceManager.GetString("EGL", resourceCulture);
            }
        }
        
        public static string Ellipse {
            get {
                return ResourceManager.GetString("Ellipse", resourceCulture);
            }
        }
        
        public static string EllipseToolTooltip {
            get {
                return ResourceManager.GetString("EllipseToolTooltip", resourceCulture);
            }
        }
        
        public static string Email__ {
            get {
                return ResourceManager.GetString("Email__", resourceCulture);
            }
        }
        
        public static string Embed_Files {
            get {
                return ResourceManager.GetString("Embed_Files", resourceCulture);
            }
        }
        
        public static string EmbedFilesFailed {
            get {
                return ResourceManager.GetString("EmbedFilesFailed", resourceCulture);
            }
        }
        
        public static string Enable {
            get {
                return ResourceManager.GetString("Enable", resourceCulture);
            }
        }
        
        public static string Enable_Advanced_RPS_Alignment {
            get {
                return ResourceManager.GetString("Enable_Advanced_RPS_Alignment", resourceCulture);
            }
        }
        
        public static string Enable_Undo {
            get {
                return ResourceManager.GetString("Enable_Undo", resourceCulture);
            }
        }
        
        public static string EnableAutoArrangeCallouts {
            get {
                return ResourceManager.GetString("EnableAutoArrangeCallouts", resourceCulture);
            }
        }
        
        public static string Enabled {
            get {
                return ResourceManager.GetString("Enabled", resourceCulture);
            }
        }
        
        public static string EnableOrDisableMeasurementLimitFormatString {
            get {
                return ResourceManager.GetString("EnableOrDisableMeasurementLimitFormatString", resourceCulture);
            }
        }
        
        public static string EnablePointNameControlTooltip {
            get {
                return ResourceManager.GetString("EnablePointNameControlTooltip", resourceCulture);
            }
        }
        
        public static string End {
            get {
                return ResourceManager.GetString("End", resourceCulture);
            }
        }
        
        public static string End_A {
            get {
                return ResourceManager.GetString("End_A", resourceCulture);
            }
        }
        
        public static string End_Arrow {
            get {
                return ResourceManager.GetString("End_Arrow", resourceCulture);
            }
        }
        
        public static string End_B {
            get {
                return ResourceManager.GetString("End_B", resourceCulture);
            }
        }
        
        public static string End_User_License_Agreement {
            get {
                return ResourceManager.GetString("End_User_License_Agreement", resourceCulture);
            }
        }
        
        public static string Endpoint_Trim_Depth {
            get {
                return ResourceManager.GetString("Endpoint_Trim_Depth", resourceCulture);
            }
        }
        
        public static string Endpoints {
            get {
                return ResourceManager.GetString("Endpoints", resourceCulture);
            }
        }
        
        public static string Enter_IP_address {
            get {
                return ResourceManager.GetString("Enter_IP_address", resourceCulture);
            }
        }
        
        public static string Enter_the_desired_normal_vector_ {
            get {
                return ResourceManager.GetString("Enter_the_desired_normal_vector_", resourceCulture);
            }
        }
        
        public static string Entity_is_awaiting_recomputation_ {
            get {
                return ResourceManager.GetString("Entity_is_awaiting_recomputation_", resourceCulture);
            }
        }
        
        public static string Entity_is_not_currently_valid_ {
            get {
                return ResourceManager.GetString("Entity_is_not_currently_valid_", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string Error__Ang_ {
            get {
                return ResourceManager.GetString("Error__Ang_", resourceCulture);
            }
        }
        
        public static string Error__Dist_ {
            get {
                return ResourceManager.GetString("Error__Dist_", resourceCulture);
            }
        }
        
        public static string Error__Mag_ {
            get {
                return ResourceManager.GetString("Error__Mag_", resourceCulture);
            }
        }
        
        public static string Error_checking_license_ {
            get {
                return ResourceManager.GetString("Error_checking_license_", resourceCulture);
            }
        }
        
        public static string Error_Cloud {
            get {
                return ResourceManager.GetString("Error_Cloud", resourceCulture);
            }
        }
        
        public static string Error_Color {
            get {
                return ResourceManager.GetString("Error_Color", resourceCulture);
            }
        }
        
        public static string Error_Graph {
            get {
                return ResourceManager.GetString("Error_Graph", resourceCulture);
            }
        }
        
        public static string Error_Mesh {
            get {
                return ResourceManager.GetString("Error_Mesh", resourceCulture);
            }
        }
        
        public static string Error_Message {
            get {
                return ResourceManager.GetString("Error_Message", resourceCulture);
            }
        }
        
        public static string Error_Message__ {
            get {
                return ResourceManager.GetString("Error_Message__", resourceCulture);
            }
        }
        
        public static string Error_Set {
            get {
                return ResourceManager.GetString("Error_Set", resourceCulture);
            }
        }
        
        public static string Error_tolerance_must_be_non_negative_ {
            get {
                return ResourceManager.GetString("Error_tolerance_must_be_non_negative_", resourceCulture);
            }
        }
        
        public static string ErrorMagnitude {
            get {
                return ResourceManager.GetString("ErrorMagnitude", resourceCulture);
            }
        }
        
        public static string ErrorParsingExpressionError {
            get {
                return ResourceManager.GetString("ErrorParsingExpressionError", resourceCulture);
            }
        }
        
        public static string Errors {
            get {
                return ResourceManager.GetString("Errors", resourceCulture);
            }
        }
        
        public static string Errors_Importing_File___0__ {
            get {
                return ResourceManager.GetString("Errors_Importing_File___0__", resourceCulture);
            }
        }
        
        public static string Example_DriftPoint_006__Measured {
            get {
                return ResourceManager.GetString("Example_DriftPoint_006__Measured", resourceCulture);
            }
        }
        
        public static string Executing_script__ {
            get {
                return ResourceManager.GetString("Executing_script__", resourceCulture);
            }
        }
        
        public static string Execution_completed_ {
            get {
                return ResourceManager.GetString("Execution_completed_", resourceCulture);
            }
        }
        
        public static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        public static string Expand_All {
            get {
                return ResourceManager.GetString("Expand_All", resourceCulture);
            }
        }
        
        public static string Expansion_State {
            get {
                return ResourceManager.GetString("Expansion_State", resourceCulture);
            }
        }
        
        public static string Expired_License {
            get {
                return ResourceManager.GetString("Expired_License", resourceCulture);
            }
        }
        
        public static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        public static string Export_Points_To_Csv {
            get {
                return ResourceManager.GetString("Export_Points_To_Csv", resourceCulture);
            }
        }
        
        public static string Export_To_CAD_File {
            get {
                return ResourceManager.GetString("Export_To_CAD_File", resourceCulture);
            }
        }
        
        public static string Export_to_STL_MenuItem {
            get {
                return ResourceManager.GetString("Export_to_STL_MenuItem", resourceCulture);
            }
        }
        
        public static string ExportCriteriaToCSVFile {
            get {
                return ResourceManager.GetString("ExportCriteriaToCSVFile", resourceCulture);
            }
        }
        
        public static string Exported__0__points {
            get {
                return ResourceManager.GetString("Exported__0__points", resourceCulture);
            }
        }
        
        public static string Exporting_Points {
            get {
                return ResourceManager.GetString("Exporting_Points", resourceCulture);
            }
        }
        
        public static string ExportToCad {
            get {
                return ResourceManager.GetString("ExportToCad", resourceCulture);
            }
        }
        
        public static string ExportToCsv {
            get {
                return ResourceManager.GetString("ExportToCsv", resourceCulture);
            }
        }
        
        public static string ExposureTime {
            get {
                return ResourceManager.GetString("ExposureTime", resourceCulture);
            }
        }
        
        public static string ExpressionContainsInvalidUnitsError {
            get {
                return ResourceManager.GetString("ExpressionContainsInvalidUnitsError", resourceCulture);
            }
        }
        
        public static string Extended {
            get {
                return ResourceManager.GetString("Extended", resourceCulture);
            }
        }
        
        public static string ExternalTrigger {
            get {
                return ResourceManager.GetString("ExternalTrigger", resourceCulture);
            }
        }
        
        public static string Extract {
            get {
                return ResourceManager.GetString("Extract", resourceCulture);
            }
        }
        
        public static string Extract_CrossSection_Features {
            get {
                return ResourceManager.GetString("Extract_CrossSection_Features", resourceCulture);
            }
        }
        
        public static string Extract_Embedded_Files {
            get {
                return ResourceManager.GetString("Extract_Embedded_Files", resourceCulture);
            }
        }
        
        public static string Extract_Features_from_CAD {
            get {
                return ResourceManager.GetString("Extract_Features_from_CAD", resourceCulture);
            }
        }
        
        public static string Extract_From_CAD {
            get {
                return ResourceManager.GetString("Extract_From_CAD", resourceCulture);
            }
        }
        
        public static string Extract_From_Cloud {
            get {
                return ResourceManager.GetString("Extract_From_Cloud", resourceCulture);
            }
        }
        
        public static string Extract_Geometry_from_Cloud {
            get {
                return ResourceManager.GetString("Extract_Geometry_from_Cloud", resourceCulture);
            }
        }
        
        public static string Extract_Multiple_CAD_Features_Tooltip {
            get {
                return ResourceManager.GetString("Extract_Multiple_CAD_Features_Tooltip", resourceCulture);
            }
        }
        
        public static string ExtractCircleFromCylinderInitialPrompt {
            get {
                return ResourceManager.GetString("ExtractCircleFromCylinderInitialPrompt", resourceCulture);
            }
        }
        
        public static string ExtractCircleFromCylinderTooltip {
            get {
                return ResourceManager.GetString("ExtractCircleFromCylinderTooltip", resourceCulture);
            }
        }
        
        public static string ExtractCircleFromPlaneInitialPrompt {
            get {
                return ResourceManager.GetString("ExtractCircleFromPlaneInitialPrompt", resourceCulture);
            }
        }
        
        public static string ExtractCircleFromPlaneTooltip {
            get {
                return ResourceManager.GetString("ExtractCircleFromPlaneTooltip", resourceCulture);
            }
        }
        
        public static string ExtractCirclesFromPlaneInitialPrompt {
            get {
                return ResourceManager.GetString("ExtractCirclesFromPlaneInitialPrompt", resourceCulture);
            }
        }
        
        public static string ExtractCirclesFromPlaneTooltip {
            get {
                return ResourceManager.GetString("ExtractCirclesFromPlaneTooltip", resourceCulture);
            }
        }
        
        public static string ExtractCloudCylinderTooltip {
            get {
                return ResourceManager.GetString("ExtractCloudCylinderTooltip", resourceCulture);
            }
        }
        
        public static string ExtractCylinderInitialPrompt {
            get {
                return ResourceManager.GetString("ExtractCylinderInitialPrompt", resourceCulture);
            }
        }
        
        public static string Extracted_Features {
            get {
                return ResourceManager.GetString("Extracted_Features", resourceCulture);
            }
        }
        
        public static string Extracted_Point {
            get {
                return ResourceManager.GetString("Extracted_Point", resourceCulture);
            }
        }
        
        public static string ExtractEdgePointsFromCadTooltip {
            get {
                return ResourceManager.GetString("ExtractEdgePointsFromCadTooltip", resourceCulture);
            }
        }
        
        public static string ExtractFeaturesFromCadUsingPointsMenuTitle {
            get {
                return ResourceManager.GetString("ExtractFeaturesFromCadUsingPointsMenuTitle", resourceCulture);
            }
        }
        
        public static string ExtractFeaturesFromCadUsingPointsTooltip {
            get {
                return ResourceManager.GetString("ExtractFeaturesFromCadUsingPointsTooltip", resourceCulture);
            }
        }
        
        public static string ExtractFeaturesFromCrossSectionCutPrompt {
            get {
                return ResourceManager.GetString("ExtractFeaturesFromCrossSectionCutPrompt", resourceCulture);
            }
        }
        
        public static string ExtractFeaturesFromCrossSectionCutTooltip {
            get {
                return ResourceManager.GetString("ExtractFeaturesFromCrossSectionCutTooltip", resourceCulture);
            }
        }
        
        public static string ExtractFromCadTooltip {
            get {
                return ResourceManager.GetString("ExtractFromCadTooltip", resourceCulture);
            }
        }
        
        public static string ExtractFromCloudTooltip {
            get {
                return ResourceManager.GetString("ExtractFromCloudTooltip", resourceCulture);
            }
        }
        
        public static string ExtractGdtFromCAD {
            get {
                return ResourceManager.GetString("ExtractGdtFromCAD", resourceCulture);
            }
        }
        
        public static string ExtractGeneralSurfaceFeatureTooltip {
            get {
                return ResourceManager.GetString("ExtractGeneralSurfaceFeatureTooltip", resourceCulture);
            }
        }
        
        public static string Extraction_Cloud {
            get {
                return ResourceManager.GetString("Extraction_Cloud", resourceCulture);
            }
        }
        
        public static string Extraction_failed_ {
            get {
                return ResourceManager.GetString("Extraction_failed_", resourceCulture);
            }
        }
        
        public static string Extraction_Zone {
            get {
                return ResourceManager.GetString("Extraction_Zone", resourceCulture);
            }
        }
        
        public static string ExtractMultipleFeaturesFromCadText {
            get {
                return ResourceManager.GetString("ExtractMultipleFeaturesFromCadText", resourceCulture);
            }
        }
        
        public static string ExtractPlaneInitialPrompt {
            get {
                return ResourceManager.GetString("ExtractPlaneInitialPrompt", resourceCulture);
            }
        }
        
        public static string ExtractPlaneTooltip {
            get {
                return ResourceManager.GetString("ExtractPlaneTooltip", resourceCulture);
            }
        }
        
        public static string ExtractPointFromCloudPrompt {
            get {
                return ResourceManager.GetString("ExtractPointFromCloudPrompt", resourceCulture);
            }
        }
        
        public static string ExtractPointFromCloudTooltip {
            get {
                return ResourceManager.GetString("ExtractPointFromCloudTooltip", resourceCulture);
            }
        }
        
        public static string ExtractRoundSlotFromCloudTooltip {
            get {
                return ResourceManager.GetString("ExtractRoundSlotFromCloudTooltip", resourceCulture);
            }
        }
        
        public static string ExtractRoundSlotFromPlanePrompt {
            get {
                return ResourceManager.GetString("ExtractRoundSlotFromPlanePrompt", resourceCulture);
            }
        }
        
        public static string ExtractSphereInitialPrompt {
            get {
                return ResourceManager.GetString("ExtractSphereInitialPrompt", resourceCulture);
            }
        }
        
        public static string ExtractSphereTooltip {
            get {
                return ResourceManager.GetString("ExtractSphereTooltip", resourceCulture);
            }
        }
        
        public static string ExtractSquareSlotFromCloudTooltip {
            get {
                return ResourceManager.GetString("ExtractSquareSlotFromCloudTooltip", resourceCulture);
            }
        }
        
        public static string ExtractSquareSlotFromPlanePrompt {
            get {
                return ResourceManager.GetString("ExtractSquareSlotFromPlanePrompt", resourceCulture);
            }
        }
        
        public static string ExtractSurfacePointsFromCadTooltip {
            get {
                return ResourceManager.GetString("ExtractSurfacePointsFromCadTooltip", resourceCulture);
            }
        }
        
        public static string Eye_Dome_Lighting {
            get {
                return ResourceManager.GetString("Eye_Dome_Lighting", resourceCulture);
            }
        }
        
        public static string Faces {
            get {
                return ResourceManager.GetString("Faces", resourceCulture);
            }
        }
        
        public static string Fahrenheit {
            get {
                return ResourceManager.GetString("Fahrenheit", resourceCulture);
            }
        }
        
        public static string Fahrenheit_Abbreviated {
            get {
                return ResourceManager.GetString("Fahrenheit_Abbreviated", resourceCulture);
            }
        }
        
        public static string Fail {
            get {
                return ResourceManager.GetString("Fail", resourceCulture);
            }
        }
        
        public static string Failed_driving_to_point_ {
            get {
                return ResourceManager.GetString("Failed_driving_to_point_", resourceCulture);
            }
        }
        
        public static string Failed_move_copy_ {
            get {
                return ResourceManager.GetString("Failed_move_copy_", resourceCulture);
            }
        }
        
        public static string failed_to_automatically_create_nominal_geom_manual_addition_of_nominal_geom_is_necessary {
            get {
                return ResourceManager.GetString("failed_to_automatically_create_nominal_geom_manual_addition_of_nominal_geom_is_necessary", resourceCulture);
            }
        }
        
        public static string Failed_to_Connect {
            get {
                return ResourceManager.GetString("Failed_to_Connect", resourceCulture);
            }
        }
        
        public static string Failed_to_create_CAD_model_from_faces {
            get {
                return ResourceManager.GetString("Failed_to_create_CAD_model_from_faces", resourceCulture);
            }
        }
        
        public static string Failed_to_import_CAD_file_ {
            get {
                return ResourceManager.GetString("Failed_to_import_CAD_file_", resourceCulture);
            }
        }
        
        public static string Failed_to_load_newly_created_CAD_model_from_faces {
            get {
                return ResourceManager.GetString("Failed_to_load_newly_created_CAD_model_from_faces", resourceCulture);
            }
        }
        
        public static string Fake {
            get {
                return ResourceManager.GetString("Fake", resourceCulture);
            }
        }
        
        public static string FakeButtons {
            get {
                return ResourceManager.GetString("FakeButtons", resourceCulture);
            }
        }
        
        public static string Faro {
            get {
                return ResourceManager.GetString("Faro", resourceCulture);
            }
        }
        
        public static string Faro6Probe {
            get {
                return ResourceManager.GetString("Faro6Probe", resourceCulture);
            }
        }
        
        public static string FaroArmScanner {
            get {
                return ResourceManager.GetString("FaroArmScanner", resourceCulture);
            }
        }
        
        public static string FaroWindowedSmr {
            get {
                return ResourceManager.GetString("FaroWindowedSmr", resourceCulture);
            }
        }
        
        public static string Fast {
            get {
                return ResourceManager.GetString("Fast", resourceCulture);
            }
        }
        
        public static string Feature {
            get {
                return ResourceManager.GetString("Feature", resourceCulture);
            }
        }
        
        public static string Feature_Extraction {
            get {
                return ResourceManager.GetString("Feature_Extraction", resourceCulture);
            }
        }
        
        public static string Feature_Fit {
            get {
                return ResourceManager.GetString("Feature_Fit", resourceCulture);
            }
        }
        
        public static string Feature_has_no_measurements {
            get {
                return ResourceManager.GetString("Feature_has_no_measurements", resourceCulture);
            }
        }
        
        public static string Features {
            get {
                return ResourceManager.GetString("Features", resourceCulture);
            }
        }
    }
}
