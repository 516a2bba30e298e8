namespace UI.Localization {
    public partial class Strings {
        
        public static string PrizMetrikError_34 {
            get {
                return ResourceManager.GetString("PrizMetrikError_34", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_35 {
            get {
                return ResourceManager.GetString("PrizMetrikError_35", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_36 {
            get {
                return ResourceManager.GetString("PrizMetrikError_36", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_37 {
            get {
                return ResourceManager.GetString("PrizMetrikError_37", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_38 {
            get {
                return ResourceManager.GetString("PrizMetrikError_38", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_39 {
            get {
                return ResourceManager.GetString("PrizMetrikError_39", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_4 {
            get {
                return ResourceManager.GetString("PrizMetrikError_4", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_40 {
            get {
                return ResourceManager.GetString("PrizMetrikError_40", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_41 {
            get {
                return ResourceManager.GetString("PrizMetrikError_41", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_42 {
            get {
                return ResourceManager.GetString("PrizMetrikError_42", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_43 {
            get {
                return ResourceManager.GetString("PrizMetrikError_43", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_44 {
            get {
                return ResourceManager.GetString("PrizMetrikError_44", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_45 {
            get {
                return ResourceManager.GetString("PrizMetrikError_45", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_46 {
            get {
                return ResourceManager.GetString("PrizMetrikError_46", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_47 {
            get {
                return ResourceManager.GetString("PrizMetrikError_47", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_48 {
            get {
                return ResourceManager.GetString("PrizMetrikError_48", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_49 {
            get {
                return ResourceManager.GetString("PrizMetrikError_49", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_5 {
            get {
                return ResourceManager.GetString("PrizMetrikError_5", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_50 {
            get {
                return ResourceManager.GetString("PrizMetrikError_50", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_51 {
            get {
                return ResourceManager.GetString("PrizMetrikError_51", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_52 {
            get {
                return ResourceManager.GetString("PrizMetrikError_52", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_53 {
            get {
                return ResourceManager.GetString("PrizMetrikError_53", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_54 {
            get {
                return ResourceManager.GetString("PrizMetrikError_54", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_55 {
            get {
                return ResourceManager.GetString("PrizMetrikError_55", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_56 {
            get {
                return ResourceManager.GetString("PrizMetrikError_56", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_57 {
            get {
                return ResourceManager.GetString("PrizMetrikError_57", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_58 {
            get {
                return ResourceManager.GetString("PrizMetrikError_58", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_59 {
            get {
                return ResourceManager.GetString("PrizMetrikError_59", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_6 {
            get {
                return ResourceManager.GetString("PrizMetrikError_6", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_60 {
            get {
                return ResourceManager.GetString("PrizMetrikError_60", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_61 {
            get {
                return ResourceManager.GetString("PrizMetrikError_61", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_62 {
            get {
                return ResourceManager.GetString("PrizMetrikError_62", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_63 {
            get {
                return ResourceManager.GetString("PrizMetrikError_63", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_64 {
            get {
                return ResourceManager.GetString("PrizMetrikError_64", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_65 {
            get {
                return ResourceManager.GetString("PrizMetrikError_65", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_66 {
            get {
                return ResourceManager.GetString("PrizMetrikError_66", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_67 {
            get {
                return ResourceManager.GetString("PrizMetrikError_67", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_68 {
            get {
                return ResourceManager.GetString("PrizMetrikError_68", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_69 {
            get {
                return ResourceManager.GetString("PrizMetrikError_69", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_7 {
            get {
                return ResourceManager.GetString("PrizMetrikError_7", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_70 {
            get {
                return ResourceManager.GetString("PrizMetrikError_70", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_71 {
            get {
                return ResourceManager.GetString("PrizMetrikError_71", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_72 {
            get {
                return ResourceManager.GetString("PrizMetrikError_72", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_73 {
            get {
                return ResourceManager.GetString("PrizMetrikError_73", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_74 {
            get {
                return ResourceManager.GetString("PrizMetrikError_74", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_75 {
            get {
                return ResourceManager.GetString("PrizMetrikError_75", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_76 {
            get {
                return ResourceManager.GetString("PrizMetrikError_76", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_77 {
            get {
                return ResourceManager.GetString("PrizMetrikError_77", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_78 {
            get {
                return ResourceManager.GetString("PrizMetrikError_78", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_79 {
            get {
                return ResourceManager.GetString("PrizMetrikError_79", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_8 {
            get {
                return ResourceManager.GetString("PrizMetrikError_8", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_80 {
            get {
                return ResourceManager.GetString("PrizMetrikError_80", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_81 {
            get {
                return ResourceManager.GetString("PrizMetrikError_81", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_82 {
            get {
                return ResourceManager.GetString("PrizMetrikError_82", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_83 {
            get {
                return ResourceManager.GetString("PrizMetrikError_83", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_84 {
            get {
                return ResourceManager.GetString("PrizMetrikError_84", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_85 {
            get {
                return ResourceManager.GetString("PrizMetrikError_85", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_86 {
            get {
                return ResourceManager.GetString("PrizMetrikError_86", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_87 {
            get {
                return ResourceManager.GetString("PrizMetrikError_87", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_88 {
            get {
                return ResourceManager.GetString("PrizMetrikError_88", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_89 {
            get {
                return ResourceManager.GetString("PrizMetrikError_89", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_9 {
            get {
                return ResourceManager.GetString("PrizMetrikError_9", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_90 {
            get {
                return ResourceManager.GetString("PrizMetrikError_90", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_91 {
            get {
                return ResourceManager.GetString("PrizMetrikError_91", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_92 {
            get {
                return ResourceManager.GetString("PrizMetrikError_92", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_93 {
            get {
                return ResourceManager.GetString("PrizMetrikError_93", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_94 {
            get {
                return ResourceManager.GetString("PrizMetrikError_94", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_95 {
            get {
                return ResourceManager.GetString("PrizMetrikError_95", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_96 {
            get {
                return ResourceManager.GetString("PrizMetrikError_96", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_97 {
            get {
                return ResourceManager.GetString("PrizMetrikError_97", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_98 {
            get {
                return ResourceManager.GetString("PrizMetrikError_98", resourceCulture);
            }
        }
        
        public static string PrizMetrikError_99 {
            get {
                return ResourceManager.GetString("PrizMetrikError_99", resourceCulture);
            }
        }
        
        public static string Probe {
            get {
                return ResourceManager.GetString("Probe", resourceCulture);
            }
        }
        
        public static string Probe_Diameter {
            get {
                return ResourceManager.GetString("Probe_Diameter", resourceCulture);
            }
        }
        
        public static string Probe_Reflector {
            get {
                return ResourceManager.GetString("Probe_Reflector", resourceCulture);
            }
        }
        
        public static string ProbeAndToolingTooltip {
            get {
                return ResourceManager.GetString("ProbeAndToolingTooltip", resourceCulture);
            }
        }
        
        public static string ProbingOnly {
            get {
                return ResourceManager.GetString("ProbingOnly", resourceCulture);
            }
        }
        
        public static string ProblemLoadingWorkspaceTitle {
            get {
                return ResourceManager.GetString("ProblemLoadingWorkspaceTitle", resourceCulture);
            }
        }
        
        public static string Process {
            get {
                return ResourceManager.GetString("Process", resourceCulture);
            }
        }
        
        public static string Processed__0__models___1__failures {
            get {
                return ResourceManager.GetString("Processed__0__models___1__failures", resourceCulture);
            }
        }
        
        public static string Product_Activation {
            get {
                return ResourceManager.GetString("Product_Activation", resourceCulture);
            }
        }
        
        public static string Project_To {
            get {
                return ResourceManager.GetString("Project_To", resourceCulture);
            }
        }
        
        public static string Projected_Angles {
            get {
                return ResourceManager.GetString("Projected_Angles", resourceCulture);
            }
        }
        
        public static string ProjectFileLoading {
            get {
                return ResourceManager.GetString("ProjectFileLoading", resourceCulture);
            }
        }
        
        public static string ProjectFileSaving {
            get {
                return ResourceManager.GetString("ProjectFileSaving", resourceCulture);
            }
        }
        
        public static string Projection_Plane__ {
            get {
                return ResourceManager.GetString("Projection_Plane__", resourceCulture);
            }
        }
        
        public static string Projection_Plane___0___Click_to_change_ {
            get {
                return ResourceManager.GetString("Projection_Plane___0___Click_to_change_", resourceCulture);
            }
        }
        
        public static string Projection_plane_deleted_ {
            get {
                return ResourceManager.GetString("Projection_plane_deleted_", resourceCulture);
            }
        }
        
        public static string Projection_planes_deleted_ {
            get {
                return ResourceManager.GetString("Projection_planes_deleted_", resourceCulture);
            }
        }
        
        public static string ProjectionPlane {
            get {
                return ResourceManager.GetString("ProjectionPlane", resourceCulture);
            }
        }
        
        public static string ProjectionPlaneAutoTooltip {
            get {
                return ResourceManager.GetString("ProjectionPlaneAutoTooltip", resourceCulture);
            }
        }
        
        public static string ProjectionPlaneCustomTooltip {
            get {
                return ResourceManager.GetString("ProjectionPlaneCustomTooltip", resourceCulture);
            }
        }
        
        public static string ProjectionPlaneOffTooltip {
            get {
                return ResourceManager.GetString("ProjectionPlaneOffTooltip", resourceCulture);
            }
        }
        
        public static string ProjectionPlanePerFeatureTooltip {
            get {
                return ResourceManager.GetString("ProjectionPlanePerFeatureTooltip", resourceCulture);
            }
        }
        
        public static string ProjectSettingsViewModel_Title_Project_Settings {
            get {
                return ResourceManager.GetString("ProjectSettingsViewModel_Title_Project_Settings", resourceCulture);
            }
        }
        
        public static string Prompt_for_FileName {
            get {
                return ResourceManager.GetString("Prompt_for_FileName", resourceCulture);
            }
        }
        
        public static string Properties {
            get {
                return ResourceManager.GetString("Properties", resourceCulture);
            }
        }
        
        public static string PsiAbsolute {
            get {
                return ResourceManager.GetString("PsiAbsolute", resourceCulture);
            }
        }
        
        public static string PsiAbsolute_Abbreviated {
            get {
                return ResourceManager.GetString("PsiAbsolute_Abbreviated", resourceCulture);
            }
        }
        
        public static string Pt1 {
            get {
                return ResourceManager.GetString("Pt1", resourceCulture);
            }
        }
        
        public static string PtGroup1 {
            get {
                return ResourceManager.GetString("PtGroup1", resourceCulture);
            }
        }
        
        public static string Pure {
            get {
                return ResourceManager.GetString("Pure", resourceCulture);
            }
        }
        
        public static string Quadrant {
            get {
                return ResourceManager.GetString("Quadrant", resourceCulture);
            }
        }
        
        public static string Quantum_Arm_7axis {
            get {
                return ResourceManager.GetString("Quantum_Arm_7axis", resourceCulture);
            }
        }
        
        public static string Quantum_S_M_Arm_6axis {
            get {
                return ResourceManager.GetString("Quantum_S_M_Arm_6axis", resourceCulture);
            }
        }
        
        public static string Quantum_S_M_Arm_7axis {
            get {
                return ResourceManager.GetString("Quantum_S_M_Arm_7axis", resourceCulture);
            }
        }
        
        public static string Question {
            get {
                return ResourceManager.GetString("Question", resourceCulture);
            }
        }
        
        public static string Quick_Alignment {
            get {
                return ResourceManager.GetString("Quick_Alignment", resourceCulture);
            }
        }
        
        public static string QuickComparisonHUDIconTooltip {
            get {
                return ResourceManager.GetString("QuickComparisonHUDIconTooltip", resourceCulture);
            }
        }
        
        public static string r {
            get {
                return ResourceManager.GetString("r", resourceCulture);
            }
        }
        
        public static string Radial {
            get {
                return ResourceManager.GetString("Radial", resourceCulture);
            }
        }
        
        public static string Radial_Bandwidth {
            get {
                return ResourceManager.GetString("Radial_Bandwidth", resourceCulture);
            }
        }
        
        public static string Radial_Offset {
            get {
                return ResourceManager.GetString("Radial_Offset", resourceCulture);
            }
        }
        
        public static string RadialDirectionText {
            get {
                return ResourceManager.GetString("RadialDirectionText", resourceCulture);
            }
        }
        
        public static string RadialSettings {
            get {
                return ResourceManager.GetString("RadialSettings", resourceCulture);
            }
        }
        
        public static string Radian_Laser_Tracker {
            get {
                return ResourceManager.GetString("Radian_Laser_Tracker", resourceCulture);
            }
        }
        
        public static string Radians {
            get {
                return ResourceManager.GetString("Radians", resourceCulture);
            }
        }
        
        public static string Radians_Abbreviated {
            get {
                return ResourceManager.GetString("Radians_Abbreviated", resourceCulture);
            }
        }
        
        public static string Radius {
            get {
                return ResourceManager.GetString("Radius", resourceCulture);
            }
        }
        
        public static string Radius__ {
            get {
                return ResourceManager.GetString("Radius__", resourceCulture);
            }
        }
        
        public static string Ratio_Measured_to_Nominal {
            get {
                return ResourceManager.GetString("Ratio_Measured_to_Nominal", resourceCulture);
            }
        }
        
        public static string Raw {
            get {
                return ResourceManager.GetString("Raw", resourceCulture);
            }
        }
        
        public static string RDSControlPanel {
            get {
                return ResourceManager.GetString("RDSControlPanel", resourceCulture);
            }
        }
        
        public static string Re_Initialize {
            get {
                return ResourceManager.GetString("Re_Initialize", resourceCulture);
            }
        }
        
        public static string Re_Initialize_Instrument {
            get {
                return ResourceManager.GetString("Re_Initialize_Instrument", resourceCulture);
            }
        }
        
        public static string ReadAndSetLeft {
            get {
                return ResourceManager.GetString("ReadAndSetLeft", resourceCulture);
            }
        }
        
        public static string ReadAndSetRight {
            get {
                return ResourceManager.GetString("ReadAndSetRight", resourceCulture);
            }
        }
        
        public static string ReadDistance {
            get {
                return ResourceManager.GetString("ReadDistance", resourceCulture);
            }
        }
        
        public static string Ready {
            get {
                return ResourceManager.GetString("Ready", resourceCulture);
            }
        }
        
        public static string Realign__Scale_Fixed {
            get {
                return ResourceManager.GetString("Realign__Scale_Fixed", resourceCulture);
            }
        }
        
        public static string Realign__Scale_Free {
            get {
                return ResourceManager.GetString("Realign__Scale_Free", resourceCulture);
            }
        }
        
        public static string RecalculateButtonTooltip {
            get {
                return ResourceManager.GetString("RecalculateButtonTooltip", resourceCulture);
            }
        }
        
        public static string Recent_file_not_found_ {
            get {
                return ResourceManager.GetString("Recent_file_not_found_", resourceCulture);
            }
        }
        
        public static string Recenter_the_View {
            get {
                return ResourceManager.GetString("Recenter_the_View", resourceCulture);
            }
        }
        
        public static string RecomputedItemsList {
            get {
                return ResourceManager.GetString("RecomputedItemsList", resourceCulture);
            }
        }
        
        public static string RecomputeSelectedItemsMenuTitle {
            get {
                return ResourceManager.GetString("RecomputeSelectedItemsMenuTitle", resourceCulture);
            }
        }
        
        public static string Rectangle {
            get {
                return ResourceManager.GetString("Rectangle", resourceCulture);
            }
        }
        
        public static string RectangleToolTooltip {
            get {
                return ResourceManager.GetString("RectangleToolTooltip", resourceCulture);
            }
        }
        
        public static string Redo_ {
            get {
                return ResourceManager.GetString("Redo_", resourceCulture);
            }
        }
        
        public static string Redoing_ {
            get {
                return ResourceManager.GetString("Redoing_", resourceCulture);
            }
        }
        
        public static string Redundancy_Detected {
            get {
                return ResourceManager.GetString("Redundancy_Detected", resourceCulture);
            }
        }
        
        public static string Reference {
            get {
                return ResourceManager.GetString("Reference", resourceCulture);
            }
        }
        
        public static string Reference_ {
            get {
                return ResourceManager.GetString("Reference_", resourceCulture);
            }
        }
        
        public static string Reference_Frame {
            get {
                return ResourceManager.GetString("Reference_Frame", resourceCulture);
            }
        }
        
        public static string Reference_Points {
            get {
                return ResourceManager.GetString("Reference_Points", resourceCulture);
            }
        }
        
        public static string Reference_Temperature {
            get {
                return ResourceManager.GetString("Reference_Temperature", resourceCulture);
            }
        }
        
        public static string References {
            get {
                return ResourceManager.GetString("References", resourceCulture);
            }
        }
        
        public static string ReflectionFilter {
            get {
                return ResourceManager.GetString("ReflectionFilter", resourceCulture);
            }
        }
        
        public static string Reflectorless {
            get {
                return ResourceManager.GetString("Reflectorless", resourceCulture);
            }
        }
        
        public static string RefreshComplete {
            get {
                return ResourceManager.GetString("RefreshComplete", resourceCulture);
            }
        }
        
        public static string Region_Radius {
            get {
                return ResourceManager.GetString("Region_Radius", resourceCulture);
            }
        }
        
        public static string Regional_Callout {
            get {
                return ResourceManager.GetString("Regional_Callout", resourceCulture);
            }
        }
        
        public static string Reject_Measurements {
            get {
                return ResourceManager.GetString("Reject_Measurements", resourceCulture);
            }
        }
        
        public static string Reject_Outliers {
            get {
                return ResourceManager.GetString("Reject_Outliers", resourceCulture);
            }
        }
        
        public static string Relationship {
            get {
                return ResourceManager.GetString("Relationship", resourceCulture);
            }
        }
        
        public static string Relationship_Alignment {
            get {
                return ResourceManager.GetString("Relationship_Alignment", resourceCulture);
            }
        }
        
        public static string Relationships {
            get {
                return ResourceManager.GetString("Relationships", resourceCulture);
            }
        }
        
        public static string RelativeToWorkingFrame {
            get {
                return ResourceManager.GetString("RelativeToWorkingFrame", resourceCulture);
            }
        }
        
        public static string ReleaseNotesString {
            get {
                return ResourceManager.GetString("ReleaseNotesString", resourceCulture);
            }
        }
        
        public static string Remeasure {
            get {
                return ResourceManager.GetString("Remeasure", resourceCulture);
            }
        }
        
        public static string RemeasureAllTooltip {
            get {
                return ResourceManager.GetString("RemeasureAllTooltip", resourceCulture);
            }
        }
        
        public static string RemeasureTooltip {
            get {
                return ResourceManager.GetString("RemeasureTooltip", resourceCulture);
            }
        }
        
        public static string Remote_Session_license_block_ {
            get {
                return ResourceManager.GetString("Remote_Session_license_block_", resourceCulture);
            }
        }
        
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        public static string Remove_All {
            get {
                return ResourceManager.GetString("Remove_All", resourceCulture);
            }
        }
        
        public static string Remove_All_Unmeasured_Features {
            get {
                return ResourceManager.GetString("Remove_All_Unmeasured_Features", resourceCulture);
            }
        }
        
        public static string Remove_Callout {
            get {
                return ResourceManager.GetString("Remove_Callout", resourceCulture);
            }
        }
        
        public static string Remove_Cloud_Points_ {
            get {
                return ResourceManager.GetString("Remove_Cloud_Points_", resourceCulture);
            }
        }
        
        public static string Remove_Data_Field {
            get {
                return ResourceManager.GetString("Remove_Data_Field", resourceCulture);
            }
        }
        
        public static string Remove_Faces {
            get {
                return ResourceManager.GetString("Remove_Faces", resourceCulture);
            }
        }
        
        public static string Remove_Feature {
            get {
                return ResourceManager.GetString("Remove_Feature", resourceCulture);
            }
        }
        
        public static string Remove_Pass_Fits {
            get {
                return ResourceManager.GetString("Remove_Pass_Fits", resourceCulture);
            }
        }
        
        public static string RemoveMeasurements {
            get {
                return ResourceManager.GetString("RemoveMeasurements", resourceCulture);
            }
        }
        
        public static string Ren350_Blue {
            get {
                return ResourceManager.GetString("Ren350_Blue", resourceCulture);
            }
        }
        
        public static string Ren450_Brown {
            get {
                return ResourceManager.GetString("Ren450_Brown", resourceCulture);
            }
        }
        
        public static string Ren460_Brown {
            get {
                return ResourceManager.GetString("Ren460_Brown", resourceCulture);
            }
        }
        
        public static string Ren470_LtGray {
            get {
                return ResourceManager.GetString("Ren470_LtGray", resourceCulture);
            }
        }
        
        public static string Ren540_LtGray {
            get {
                return ResourceManager.GetString("Ren540_LtGray", resourceCulture);
            }
        }
        
        public static string Ren550_Cream {
            get {
                return ResourceManager.GetString("Ren550_Cream", resourceCulture);
            }
        }
        
        public static string Ren560_White {
            get {
                return ResourceManager.GetString("Ren560_White", resourceCulture);
            }
        }
        
        public static string Rename {
            get {
                return ResourceManager.GetString("Rename", resourceCulture);
            }
        }
        
        public static string Rename_Points {
            get {
                return ResourceManager.GetString("Rename_Points", resourceCulture);
            }
        }
        
        public static string RenameActualsToMatchNominals {
            get {
                return ResourceManager.GetString("RenameActualsToMatchNominals", resourceCulture);
            }
        }
        
        public static string RenderOptionsTooltip {
            get {
                return ResourceManager.GetString("RenderOptionsTooltip", resourceCulture);
            }
        }
        
        public static string Repeated {
            get {
                return ResourceManager.GetString("Repeated", resourceCulture);
            }
        }
        
        public static string Replace_Measurement {
            get {
                return ResourceManager.GetString("Replace_Measurement", resourceCulture);
            }
        }
        
        public static string Report {
            get {
                return ResourceManager.GetString("Report", resourceCulture);
            }
        }
        
        public static string Report_Item {
            get {
                return ResourceManager.GetString("Report_Item", resourceCulture);
            }
        }
        
        public static string Report_Items {
            get {
                return ResourceManager.GetString("Report_Items", resourceCulture);
            }
        }
        
        public static string Report_Sections {
            get {
                return ResourceManager.GetString("Report_Sections", resourceCulture);
            }
        }
        
        public static string Report_Templates {
            get {
                return ResourceManager.GetString("Report_Templates", resourceCulture);
            }
        }
        
        public static string Reporting {
            get {
                return ResourceManager.GetString("Reporting", resourceCulture);
            }
        }
        
        public static string Reporting_Frame {
            get {
                return ResourceManager.GetString("Reporting_Frame", resourceCulture);
            }
        }
        
        public static string ReportOptions {
            get {
                return ResourceManager.GetString("ReportOptions", resourceCulture);
            }
        }
        
        public static string Requires_2_linear_objects {
            get {
                return ResourceManager.GetString("Requires_2_linear_objects", resourceCulture);
            }
        }
        
        public static string Requires_2_lines {
            get {
                return ResourceManager.GetString("Requires_2_lines", resourceCulture);
            }
        }
        
        public static string Requires_2_planes {
            get {
                return ResourceManager.GetString("Requires_2_planes", resourceCulture);
            }
        }
        
        public static string Reset {
            get {
                return ResourceManager.GetString("Reset", resourceCulture);
            }
        }
        
        public static string Reset_Aspect_Ratio {
            get {
                return ResourceManager.GetString("Reset_Aspect_Ratio", resourceCulture);
            }
        }
        
        public static string Reset_Settings {
            get {
                return ResourceManager.GetString("Reset_Settings", resourceCulture);
            }
        }
        
        public static string ResetToOne {
            get {
                return ResourceManager.GetString("ResetToOne", resourceCulture);
            }
        }
        
        public static string Residuals {
            get {
                return ResourceManager.GetString("Residuals", resourceCulture);
            }
        }
        
        public static string Resize_your_item__NOTE__An_embedded_graphics_item_is_resized__Anything_else_is_scaled_ {
            get {
                return ResourceManager.GetString("Resize_your_item__NOTE__An_embedded_graphics_item_is_resized__Anything_else_is_scaled_", resourceCulture);
            }
        }
        
        public static string Resource_Limitation_Encountered_ {
            get {
                return ResourceManager.GetString("Resource_Limitation_Encountered_", resourceCulture);
            }
        }
        
        public static string Restart_the_application_with_an_Internet_Connection_ {
            get {
                return ResourceManager.GetString("Restart_the_application_with_an_Internet_Connection_", resourceCulture);
            }
        }
        
        public static string Restore_Defaults {
            get {
                return ResourceManager.GetString("Restore_Defaults", resourceCulture);
            }
        }
        
        public static string Restore_Factory_Default_Page_Template {
            get {
                return ResourceManager.GetString("Restore_Factory_Default_Page_Template", resourceCulture);
            }
        }
        
        public static string Restore_Factory_Default_Title_Page {
            get {
                return ResourceManager.GetString("Restore_Factory_Default_Title_Page", resourceCulture);
            }
        }
        
        public static string Restrict_measurements_to_guidance_envelope {
            get {
                return ResourceManager.GetString("Restrict_measurements_to_guidance_envelope", resourceCulture);
            }
        }
        
        public static string Result {
            get {
                return ResourceManager.GetString("Result", resourceCulture);
            }
        }
        
        public static string Results {
            get {
                return ResourceManager.GetString("Results", resourceCulture);
            }
        }
        
        public static string Results_Summary {
            get {
                return ResourceManager.GetString("Results_Summary", resourceCulture);
            }
        }
        
        public static string Retro_Probe {
            get {
                return ResourceManager.GetString("Retro_Probe", resourceCulture);
            }
        }
        
        public static string Retry {
            get {
                return ResourceManager.GetString("Retry", resourceCulture);
            }
        }
        
        public static string Reverse {
            get {
                return ResourceManager.GetString("Reverse", resourceCulture);
            }
        }
        
        public static string Reverse_CAD_Faces {
            get {
                return ResourceManager.GetString("Reverse_CAD_Faces", resourceCulture);
            }
        }
        
        public static string Reverse_CAD_Faces_Tooltip {
            get {
                return ResourceManager.GetString("Reverse_CAD_Faces_Tooltip", resourceCulture);
            }
        }
        
        public static string Reverse_Direction {
            get {
                return ResourceManager.GetString("Reverse_Direction", resourceCulture);
            }
        }
        
        public static string Reverse_Faces {
            get {
                return ResourceManager.GetString("Reverse_Faces", resourceCulture);
            }
        }
        
        public static string Reverse_Normal {
            get {
                return ResourceManager.GetString("Reverse_Normal", resourceCulture);
            }
        }
        
        public static string Reverse_Offset {
            get {
                return ResourceManager.GetString("Reverse_Offset", resourceCulture);
            }
        }
        
        public static string Reverse_Projection_Offset {
            get {
                return ResourceManager.GetString("Reverse_Projection_Offset", resourceCulture);
            }
        }
        
        public static string Reverse_View {
            get {
                return ResourceManager.GetString("Reverse_View", resourceCulture);
            }
        }
        
        public static string Right_View {
            get {
                return ResourceManager.GetString("Right_View", resourceCulture);
            }
        }
        
        public static string RMS {
            get {
                return ResourceManager.GetString("RMS", resourceCulture);
            }
        }
        
        public static string RMS_ {
            get {
                return ResourceManager.GetString("RMS_", resourceCulture);
            }
        }
        
        public static string RMS_Error {
            get {
                return ResourceManager.GetString("RMS_Error", resourceCulture);
            }
        }
        
        public static string RMS_Error__ {
            get {
                return ResourceManager.GetString("RMS_Error__", resourceCulture);
            }
        }
        
        public static string RMS_Error___0__ {
            get {
                return ResourceManager.GetString("RMS_Error___0__", resourceCulture);
            }
        }
        
        public static string RMS_Error__Best_Fit_ {
            get {
                return ResourceManager.GetString("RMS_Error__Best_Fit_", resourceCulture);
            }
        }
        
        public static string RMS_Error__Best_Fit_Scale_Free___0__ {
            get {
                return ResourceManager.GetString("RMS_Error__Best_Fit_Scale_Free___0__", resourceCulture);
            }
        }
        
        public static string Robustness_Factor {
            get {
                return ResourceManager.GetString("Robustness_Factor", resourceCulture);
            }
        }
    }
}
