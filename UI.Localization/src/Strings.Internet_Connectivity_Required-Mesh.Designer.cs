namespace UI.Localization {
    public partial class Strings {
                                
        /// <summary>
        ///   Looks up a localized string similar to Internet_Connectivity_Required_.
        /// </summary>
        public static string Internet_Connectivity_Required_ {
            get {
                return ResourceManager.GetString("Internet_Connectivity_Required_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Interpret_length_as_.
        /// </summary>
        public static string Interpret_length_as_ {
            get {
                return ResourceManager.GetString("Interpret_length_as_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Interpret_Units_As.
        /// </summary>
        public static string Interpret_Units_As {
            get {
                return ResourceManager.GetString("Interpret_Units_As", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Intersection_not_found.
        /// </summary>
        public static string Intersection_not_found {
            get {
                return ResourceManager.GetString("Intersection_not_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IntervalMS.
        /// </summary>
        public static string IntervalMS {
            get {
                return ResourceManager.GetString("IntervalMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Intl_Date_Format.
        /// </summary>
        public static string Intl_Date_Format {
            get {
                return ResourceManager.GetString("Intl_Date_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid.
        /// </summary>
        public static string Invalid {
            get {
                return ResourceManager.GetString("Invalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid_Active_Frame.
        /// </summary>
        public static string Invalid_Active_Frame {
            get {
                return ResourceManager.GetString("Invalid_Active_Frame", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid_Files_Detected.
        /// </summary>
        public static string Invalid_Files_Detected {
            get {
                return ResourceManager.GetString("Invalid_Files_Detected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid_inputs.
        /// </summary>
        public static string Invalid_inputs {
            get {
                return ResourceManager.GetString("Invalid_inputs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid_Inputs_.
        /// </summary>
        public static string Invalid_Inputs_ {
            get {
                return ResourceManager.GetString("Invalid_Inputs_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid_License_Notice.
        /// </summary>
        public static string Invalid_License_Notice {
            get {
                return ResourceManager.GetString("Invalid_License_Notice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid_Move_or_Copy_Operation_.
        /// </summary>
        public static string Invalid_Move_or_Copy_Operation_ {
            get {
                return ResourceManager.GetString("Invalid_Move_or_Copy_Operation_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid_PSL_File.
        /// </summary>
        public static string Invalid_PSL_File {
            get {
                return ResourceManager.GetString("Invalid_PSL_File", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid_Section_Cut.
        /// </summary>
        public static string Invalid_Section_Cut {
            get {
                return ResourceManager.GetString("Invalid_Section_Cut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid_Stops.
        /// </summary>
        public static string Invalid_Stops {
            get {
                return ResourceManager.GetString("Invalid_Stops", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid_value_.
        /// </summary>
        public static string Invalid_value_ {
            get {
                return ResourceManager.GetString("Invalid_value_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to InvalidDescription.
        /// </summary>
        public static string InvalidDescription {
            get {
                return ResourceManager.GetString("InvalidDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to InvalidFramesCannotBeActivated.
        /// </summary>
        public static string InvalidFramesCannotBeActivated {
            get {
                return ResourceManager.GetString("InvalidFramesCannotBeActivated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to InvalidPasteDestination.
        /// </summary>
        public static string InvalidPasteDestination {
            get {
                return ResourceManager.GetString("InvalidPasteDestination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invar.
        /// </summary>
        public static string Invar {
            get {
                return ResourceManager.GetString("Invar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invert_Cloud_Selection.
        /// </summary>
        public static string Invert_Cloud_Selection {
            get {
                return ResourceManager.GetString("Invert_Cloud_Selection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inward.
        /// </summary>
        public static string Inward {
            get {
                return ResourceManager.GetString("Inward", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ion_Laser_Tracker.
        /// </summary>
        public static string Ion_Laser_Tracker {
            get {
                return ResourceManager.GetString("Ion_Laser_Tracker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IP.
        /// </summary>
        public static string IP {
            get {
                return ResourceManager.GetString("IP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IProbe.
        /// </summary>
        public static string IProbe {
            get {
                return ResourceManager.GetString("IProbe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to iProbe_6D.
        /// </summary>
        public static string iProbe_6D {
            get {
                return ResourceManager.GetString("iProbe_6D", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is_Inclusion.
        /// </summary>
        public static string Is_Inclusion {
            get {
                return ResourceManager.GetString("Is_Inclusion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to iScan.
        /// </summary>
        public static string iScan {
            get {
                return ResourceManager.GetString("iScan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Iso1983GdtEvalMethod.
        /// </summary>
        public static string Iso1983GdtEvalMethod {
            get {
                return ResourceManager.GetString("Iso1983GdtEvalMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Iso2004GdtEvalMethod.
        /// </summary>
        public static string Iso2004GdtEvalMethod {
            get {
                return ResourceManager.GetString("Iso2004GdtEvalMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Iso2012GdtEvalMethod.
        /// </summary>
        public static string Iso2012GdtEvalMethod {
            get {
                return ResourceManager.GetString("Iso2012GdtEvalMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Item.
        /// </summary>
        public static string Item {
            get {
                return ResourceManager.GetString("Item", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ItemsRecomputed.
        /// </summary>
        public static string ItemsRecomputed {
            get {
                return ResourceManager.GetString("ItemsRecomputed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ItemsSelected.
        /// </summary>
        public static string ItemsSelected {
            get {
                return ResourceManager.GetString("ItemsSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IterateMeasProfile.
        /// </summary>
        public static string IterateMeasProfile {
            get {
                return ResourceManager.GetString("IterateMeasProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Japanese_Date_Format.
        /// </summary>
        public static string Japanese_Date_Format {
            get {
                return ResourceManager.GetString("Japanese_Date_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Jump.
        /// </summary>
        public static string Jump {
            get {
                return ResourceManager.GetString("Jump", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Jump_Instrument.
        /// </summary>
        public static string Jump_Instrument {
            get {
                return ResourceManager.GetString("Jump_Instrument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Jump_Instrument_and_BestFit_Align.
        /// </summary>
        public static string Jump_Instrument_and_BestFit_Align {
            get {
                return ResourceManager.GetString("Jump_Instrument_and_BestFit_Align", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Key.
        /// </summary>
        public static string Key {
            get {
                return ResourceManager.GetString("Key", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Key_Delete.
        /// </summary>
        public static string Key_Delete {
            get {
                return ResourceManager.GetString("Key_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keyboard_Shortcut.
        /// </summary>
        public static string Keyboard_Shortcut {
            get {
                return ResourceManager.GetString("Keyboard_Shortcut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Kilometers_Abbreviated.
        /// </summary>
        public static string Kilometers_Abbreviated {
            get {
                return ResourceManager.GetString("Kilometers_Abbreviated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Kirksite.
        /// </summary>
        public static string Kirksite {
            get {
                return ResourceManager.GetString("Kirksite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Kovar.
        /// </summary>
        public static string Kovar {
            get {
                return ResourceManager.GetString("Kovar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LandscapePageOrientation.
        /// </summary>
        public static string LandscapePageOrientation {
            get {
                return ResourceManager.GetString("LandscapePageOrientation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Language.
        /// </summary>
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Language_Details.
        /// </summary>
        public static string Language_Details {
            get {
                return ResourceManager.GetString("Language_Details", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Large_Point_Import.
        /// </summary>
        public static string Large_Point_Import {
            get {
                return ResourceManager.GetString("Large_Point_Import", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Large_Point_Import_Message.
        /// </summary>
        public static string Large_Point_Import_Message {
            get {
                return ResourceManager.GetString("Large_Point_Import_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Laser_Tracker_Simulator.
        /// </summary>
        public static string Laser_Tracker_Simulator {
            get {
                return ResourceManager.GetString("Laser_Tracker_Simulator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LaserPlumbed.
        /// </summary>
        public static string LaserPlumbed {
            get {
                return ResourceManager.GetString("LaserPlumbed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LaserPointer.
        /// </summary>
        public static string LaserPointer {
            get {
                return ResourceManager.GetString("LaserPointer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LaserPointerOff.
        /// </summary>
        public static string LaserPointerOff {
            get {
                return ResourceManager.GetString("LaserPointerOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LaserPointerOn.
        /// </summary>
        public static string LaserPointerOn {
            get {
                return ResourceManager.GetString("LaserPointerOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LasScanner.
        /// </summary>
        public static string LasScanner {
            get {
                return ResourceManager.GetString("LasScanner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last_Measurement___0_.
        /// </summary>
        public static string Last_Measurement___0_ {
            get {
                return ResourceManager.GetString("Last_Measurement___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Layers.
        /// </summary>
        public static string Layers {
            get {
                return ResourceManager.GetString("Layers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Layout_Editor.
        /// </summary>
        public static string Layout_Editor {
            get {
                return ResourceManager.GetString("Layout_Editor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Least_Material_Condition.
        /// </summary>
        public static string Least_Material_Condition {
            get {
                return ResourceManager.GetString("Least_Material_Condition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Least_Squares_FitType.
        /// </summary>
        public static string Least_Squares_FitType {
            get {
                return ResourceManager.GetString("Least_Squares_FitType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LeaveAsIs.
        /// </summary>
        public static string LeaveAsIs {
            get {
                return ResourceManager.GetString("LeaveAsIs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Left_View.
        /// </summary>
        public static string Left_View {
            get {
                return ResourceManager.GetString("Left_View", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alrinor_AT401_Laser_Tracker.
        /// </summary>
        public static string Alrinor_AT401_Laser_Tracker {
            get {
                return ResourceManager.GetString("Alrinor_AT401_Laser_Tracker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alrinor_AT402_Laser_Tracker.
        /// </summary>
        public static string Alrinor_AT402_Laser_Tracker {
            get {
                return ResourceManager.GetString("Alrinor_AT402_Laser_Tracker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alrinor_AT403_Laser_Tracker.
        /// </summary>
        public static string Alrinor_AT403_Laser_Tracker {
            get {
                return ResourceManager.GetString("Alrinor_AT403_Laser_Tracker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alrinor_AT901_Laser_Tracker.
        /// </summary>
        public static string Alrinor_AT901_Laser_Tracker {
            get {
                return ResourceManager.GetString("Alrinor_AT901_Laser_Tracker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alrinor_AT930_Laser_Tracker.
        /// </summary>
        public static string Alrinor_AT930_Laser_Tracker {
            get {
                return ResourceManager.GetString("Alrinor_AT930_Laser_Tracker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alrinor_AT960_Laser_Tracker.
        /// </summary>
        public static string Alrinor_AT960_Laser_Tracker {
            get {
                return ResourceManager.GetString("Alrinor_AT960_Laser_Tracker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alrinor_ATS600_Laser_Tracker.
        /// </summary>
        public static string Alrinor_ATS600_Laser_Tracker {
            get {
                return ResourceManager.GetString("Alrinor_ATS600_Laser_Tracker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alrinor_Total_Station.
        /// </summary>
        public static string Alrinor_Total_Station {
            get {
                return ResourceManager.GetString("Alrinor_Total_Station", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlrinorBreakResistantReflector.
        /// </summary>
        public static string AlrinorBreakResistantReflector {
            get {
                return ResourceManager.GetString("AlrinorBreakResistantReflector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlrinorRedRingRefletor.
        /// </summary>
        public static string AlrinorRedRingRefletor {
            get {
                return ResourceManager.GetString("AlrinorRedRingRefletor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlrinorSuperCatEyeReflector.
        /// </summary>
        public static string AlrinorSuperCatEyeReflector {
            get {
                return ResourceManager.GetString("AlrinorSuperCatEyeReflector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlrinorToolingBallReflector.
        /// </summary>
        public static string AlrinorToolingBallReflector {
            get {
                return ResourceManager.GetString("AlrinorToolingBallReflector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Length.
        /// </summary>
        public static string Length {
            get {
                return ResourceManager.GetString("Length", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Length_Decimals.
        /// </summary>
        public static string Length_Decimals {
            get {
                return ResourceManager.GetString("Length_Decimals", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Length_Units.
        /// </summary>
        public static string Length_Units {
            get {
                return ResourceManager.GetString("Length_Units", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LengthCriteria.
        /// </summary>
        public static string LengthCriteria {
            get {
                return ResourceManager.GetString("LengthCriteria", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LengthUnitComboTooltip.
        /// </summary>
        public static string LengthUnitComboTooltip {
            get {
                return ResourceManager.GetString("LengthUnitComboTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LengthX.
        /// </summary>
        public static string LengthX {
            get {
                return ResourceManager.GetString("LengthX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LengthXY.
        /// </summary>
        public static string LengthXY {
            get {
                return ResourceManager.GetString("LengthXY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LengthXZ.
        /// </summary>
        public static string LengthXZ {
            get {
                return ResourceManager.GetString("LengthXZ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LengthY.
        /// </summary>
        public static string LengthY {
            get {
                return ResourceManager.GetString("LengthY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LengthYZ.
        /// </summary>
        public static string LengthYZ {
            get {
                return ResourceManager.GetString("LengthYZ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LengthZ.
        /// </summary>
        public static string LengthZ {
            get {
                return ResourceManager.GetString("LengthZ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Level.
        /// </summary>
        public static string Level {
            get {
                return ResourceManager.GetString("Level", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Level_Compensator.
        /// </summary>
        public static string Level_Compensator {
            get {
                return ResourceManager.GetString("Level_Compensator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Level_Frame.
        /// </summary>
        public static string Level_Frame {
            get {
                return ResourceManager.GetString("Level_Frame", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License_Activation.
        /// </summary>
        public static string License_Activation {
            get {
                return ResourceManager.GetString("License_Activation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License_Code.
        /// </summary>
        public static string License_Code {
            get {
                return ResourceManager.GetString("License_Code", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License_Deactivation.
        /// </summary>
        public static string License_Deactivation {
            get {
                return ResourceManager.GetString("License_Deactivation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License_does_not_include_cloud_operations.
        /// </summary>
        public static string License_does_not_include_cloud_operations {
            get {
                return ResourceManager.GetString("License_does_not_include_cloud_operations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License_Error.
        /// </summary>
        public static string License_Error {
            get {
                return ResourceManager.GetString("License_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License_Error__.
        /// </summary>
        public static string License_Error__ {
            get {
                return ResourceManager.GetString("License_Error__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License_Expiration_Warning.
        /// </summary>
        public static string License_Expiration_Warning {
            get {
                return ResourceManager.GetString("License_Expiration_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License_has_been_deactivated_.
        /// </summary>
        public static string License_has_been_deactivated_ {
            get {
                return ResourceManager.GetString("License_has_been_deactivated_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License_Invalid__.
        /// </summary>
        public static string License_Invalid__ {
            get {
                return ResourceManager.GetString("License_Invalid__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License_subscription_period_has_expired_.
        /// </summary>
        public static string License_subscription_period_has_expired_ {
            get {
                return ResourceManager.GetString("License_subscription_period_has_expired_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LicenseCopied.
        /// </summary>
        public static string LicenseCopied {
            get {
                return ResourceManager.GetString("LicenseCopied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LicenseCopiedToClipboard.
        /// </summary>
        public static string LicenseCopiedToClipboard {
            get {
                return ResourceManager.GetString("LicenseCopiedToClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Light.
        /// </summary>
        public static string Light {
            get {
                return ResourceManager.GetString("Light", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Limit.
        /// </summary>
        public static string Limit {
            get {
                return ResourceManager.GetString("Limit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line.
        /// </summary>
        public static string Line {
            get {
                return ResourceManager.GetString("Line", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line_Profile.
        /// </summary>
        public static string Line_Profile {
            get {
                return ResourceManager.GetString("Line_Profile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line_Projected_to_Plane.
        /// </summary>
        public static string Line_Projected_to_Plane {
            get {
                return ResourceManager.GetString("Line_Projected_to_Plane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line_to_Line__Mutual_Perpendicular_Midpoint.
        /// </summary>
        public static string Line_to_Line__Mutual_Perpendicular_Midpoint {
            get {
                return ResourceManager.GetString("Line_to_Line__Mutual_Perpendicular_Midpoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line_to_Line_Bisector.
        /// </summary>
        public static string Line_to_Line_Bisector {
            get {
                return ResourceManager.GetString("Line_to_Line_Bisector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line_to_Plane_Intersection.
        /// </summary>
        public static string Line_to_Plane_Intersection {
            get {
                return ResourceManager.GetString("Line_to_Plane_Intersection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Linear_Dimension.
        /// </summary>
        public static string Linear_Dimension {
            get {
                return ResourceManager.GetString("Linear_Dimension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LinearDimensionThicknessTooltip.
        /// </summary>
        public static string LinearDimensionThicknessTooltip {
            get {
                return ResourceManager.GetString("LinearDimensionThicknessTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to lines.
        /// </summary>
        public static string lines {
            get {
                return ResourceManager.GetString("lines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lines__0___1_were_not_imported_for_a_total_of__2__unimported_lines_.
        /// </summary>
        public static string Lines__0___1_were_not_imported_for_a_total_of__2__unimported_lines_ {
            get {
                return ResourceManager.GetString("Lines__0___1_were_not_imported_for_a_total_of__2__unimported_lines_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LineToLine.
        /// </summary>
        public static string LineToLine {
            get {
                return ResourceManager.GetString("LineToLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LineToolTooltip.
        /// </summary>
        public static string LineToolTooltip {
            get {
                return ResourceManager.GetString("LineToolTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LineWidth.
        /// </summary>
        public static string LineWidth {
            get {
                return ResourceManager.GetString("LineWidth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to List_Separator_.
        /// </summary>
        public static string List_Separator_ {
            get {
                return ResourceManager.GetString("List_Separator_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load_Layout_Template.
        /// </summary>
        public static string Load_Layout_Template {
            get {
                return ResourceManager.GetString("Load_Layout_Template", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LoadDefault.
        /// </summary>
        public static string LoadDefault {
            get {
                return ResourceManager.GetString("LoadDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LoadFromDisk.
        /// </summary>
        public static string LoadFromDisk {
            get {
                return ResourceManager.GetString("LoadFromDisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loading_File___.
        /// </summary>
        public static string Loading_File___ {
            get {
                return ResourceManager.GetString("Loading_File___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LoadPageTemplateTooltip.
        /// </summary>
        public static string LoadPageTemplateTooltip {
            get {
                return ResourceManager.GetString("LoadPageTemplateTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LoadTitlePageTemplate.
        /// </summary>
        public static string LoadTitlePageTemplate {
            get {
                return ResourceManager.GetString("LoadTitlePageTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LoadTitlePageTooltip.
        /// </summary>
        public static string LoadTitlePageTooltip {
            get {
                return ResourceManager.GetString("LoadTitlePageTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LockAspectRatioTooltip.
        /// </summary>
        public static string LockAspectRatioTooltip {
            get {
                return ResourceManager.GetString("LockAspectRatioTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low.
        /// </summary>
        public static string Low {
            get {
                return ResourceManager.GetString("Low", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low__Mag_.
        /// </summary>
        public static string Low__Mag_ {
            get {
                return ResourceManager.GetString("Low__Mag_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low__X_.
        /// </summary>
        public static string Low__X_ {
            get {
                return ResourceManager.GetString("Low__X_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low__Y_.
        /// </summary>
        public static string Low__Y_ {
            get {
                return ResourceManager.GetString("Low__Y_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low__Z_.
        /// </summary>
        public static string Low__Z_ {
            get {
                return ResourceManager.GetString("Low__Z_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low_Limit.
        /// </summary>
        public static string Low_Limit {
            get {
                return ResourceManager.GetString("Low_Limit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low_Point.
        /// </summary>
        public static string Low_Point {
            get {
                return ResourceManager.GetString("Low_Point", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low_Tol.
        /// </summary>
        public static string Low_Tol {
            get {
                return ResourceManager.GetString("Low_Tol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low_Tolerance.
        /// </summary>
        public static string Low_Tolerance {
            get {
                return ResourceManager.GetString("Low_Tolerance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low_Warning.
        /// </summary>
        public static string Low_Warning {
            get {
                return ResourceManager.GetString("Low_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lowest_PlaneFitType.
        /// </summary>
        public static string Lowest_PlaneFitType {
            get {
                return ResourceManager.GetString("Lowest_PlaneFitType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mag.
        /// </summary>
        public static string Mag {
            get {
                return ResourceManager.GetString("Mag", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Magnesium_Alloy.
        /// </summary>
        public static string Magnesium_Alloy {
            get {
                return ResourceManager.GetString("Magnesium_Alloy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Magnification.
        /// </summary>
        public static string Magnification {
            get {
                return ResourceManager.GetString("Magnification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Magnitude.
        /// </summary>
        public static string Magnitude {
            get {
                return ResourceManager.GetString("Magnitude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mains_Power.
        /// </summary>
        public static string Mains_Power {
            get {
                return ResourceManager.GetString("Mains_Power", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Major.
        /// </summary>
        public static string Major {
            get {
                return ResourceManager.GetString("Major", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Major_Axis.
        /// </summary>
        public static string Major_Axis {
            get {
                return ResourceManager.GetString("Major_Axis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Major_Diameter.
        /// </summary>
        public static string Major_Diameter {
            get {
                return ResourceManager.GetString("Major_Diameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Major_Radius.
        /// </summary>
        public static string Major_Radius {
            get {
                return ResourceManager.GetString("Major_Radius", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make.
        /// </summary>
        public static string Make {
            get {
                return ResourceManager.GetString("Make", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make_Active.
        /// </summary>
        public static string Make_Active {
            get {
                return ResourceManager.GetString("Make_Active", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make_Active_Frame.
        /// </summary>
        public static string Make_Active_Frame {
            get {
                return ResourceManager.GetString("Make_Active_Frame", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make_Alignment_Active.
        /// </summary>
        public static string Make_Alignment_Active {
            get {
                return ResourceManager.GetString("Make_Alignment_Active", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make_Cloud.
        /// </summary>
        public static string Make_Cloud {
            get {
                return ResourceManager.GetString("Make_Cloud", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make_Cloud_from_Cloud_Points.
        /// </summary>
        public static string Make_Cloud_from_Cloud_Points {
            get {
                return ResourceManager.GetString("Make_Cloud_from_Cloud_Points", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make_default.
        /// </summary>
        public static string Make_default {
            get {
                return ResourceManager.GetString("Make_default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make_Measurement_Target.
        /// </summary>
        public static string Make_Measurement_Target {
            get {
                return ResourceManager.GetString("Make_Measurement_Target", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make_Offset_Points.
        /// </summary>
        public static string Make_Offset_Points {
            get {
                return ResourceManager.GetString("Make_Offset_Points", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make_Vector_Group.
        /// </summary>
        public static string Make_Vector_Group {
            get {
                return ResourceManager.GetString("Make_Vector_Group", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make_Vectors_.
        /// </summary>
        public static string Make_Vectors_ {
            get {
                return ResourceManager.GetString("Make_Vectors_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make_Vertex_Cloud.
        /// </summary>
        public static string Make_Vertex_Cloud {
            get {
                return ResourceManager.GetString("Make_Vertex_Cloud", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MakeCloudFromCloudPointsTooltip.
        /// </summary>
        public static string MakeCloudFromCloudPointsTooltip {
            get {
                return ResourceManager.GetString("MakeCloudFromCloudPointsTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MakeNewOffsetPlanesViewModel_ExtractPlane_Extract_Plane__.
        /// </summary>
        public static string MakeNewOffsetPlanesViewModel_ExtractPlane_Extract_Plane__ {
            get {
                return ResourceManager.GetString("MakeNewOffsetPlanesViewModel_ExtractPlane_Extract_Plane__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MakeNewOffsetPlanesViewModel_ExtractPlane_Extract_Plane_from_CAD.
        /// </summary>
        public static string MakeNewOffsetPlanesViewModel_ExtractPlane_Extract_Plane_from_CAD {
            get {
                return ResourceManager.GetString("MakeNewOffsetPlanesViewModel_ExtractPlane_Extract_Plane_from_CAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MakeNewOffsetPlanesViewModel_ExtractPlane_Extracted_Plane.
        /// </summary>
        public static string MakeNewOffsetPlanesViewModel_ExtractPlane_Extracted_Plane {
            get {
                return ResourceManager.GetString("MakeNewOffsetPlanesViewModel_ExtractPlane_Extracted_Plane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MakeNewOffsetPlanesViewModel_MakeNewOffsetPlanesViewModel_From_Working_Frame.
        /// </summary>
        public static string MakeNewOffsetPlanesViewModel_MakeNewOffsetPlanesViewModel_From_Working_Frame {
            get {
                return ResourceManager.GetString("MakeNewOffsetPlanesViewModel_MakeNewOffsetPlanesViewModel_From_Working_Frame", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MakeOffsetCopies.
        /// </summary>
        public static string MakeOffsetCopies {
            get {
                return ResourceManager.GetString("MakeOffsetCopies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MakeOffsetCopiesTooltip.
        /// </summary>
        public static string MakeOffsetCopiesTooltip {
            get {
                return ResourceManager.GetString("MakeOffsetCopiesTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MakeSectionCuts.
        /// </summary>
        public static string MakeSectionCuts {
            get {
                return ResourceManager.GetString("MakeSectionCuts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage_Probes___.
        /// </summary>
        public static string Manage_Probes___ {
            get {
                return ResourceManager.GetString("Manage_Probes___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage_Tooling___.
        /// </summary>
        public static string Manage_Tooling___ {
            get {
                return ResourceManager.GetString("Manage_Tooling___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manual.
        /// </summary>
        public static string Manual {
            get {
                return ResourceManager.GetString("Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manual_Activation.
        /// </summary>
        public static string Manual_Activation {
            get {
                return ResourceManager.GetString("Manual_Activation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manual_Entry.
        /// </summary>
        public static string Manual_Entry {
            get {
                return ResourceManager.GetString("Manual_Entry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manual_License_Activation.
        /// </summary>
        public static string Manual_License_Activation {
            get {
                return ResourceManager.GetString("Manual_License_Activation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manually_Adjust_Weather.
        /// </summary>
        public static string Manually_Adjust_Weather {
            get {
                return ResourceManager.GetString("Manually_Adjust_Weather", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manufacturer.
        /// </summary>
        public static string Manufacturer {
            get {
                return ResourceManager.GetString("Manufacturer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ManyVectorsMayResultInPoorPerformance.
        /// </summary>
        public static string ManyVectorsMayResultInPoorPerformance {
            get {
                return ResourceManager.GetString("ManyVectorsMayResultInPoorPerformance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MatchNominalNames.
        /// </summary>
        public static string MatchNominalNames {
            get {
                return ResourceManager.GetString("MatchNominalNames", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Material.
        /// </summary>
        public static string Material {
            get {
                return ResourceManager.GetString("Material", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max.
        /// </summary>
        public static string Max {
            get {
                return ResourceManager.GetString("Max", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max___0___RMS___1_.
        /// </summary>
        public static string Max___0___RMS___1_ {
            get {
                return ResourceManager.GetString("Max___0___RMS___1_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max_Abs.
        /// </summary>
        public static string Max_Abs {
            get {
                return ResourceManager.GetString("Max_Abs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max_Absolute_Error.
        /// </summary>
        public static string Max_Absolute_Error {
            get {
                return ResourceManager.GetString("Max_Absolute_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max_Error.
        /// </summary>
        public static string Max_Error {
            get {
                return ResourceManager.GetString("Max_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max_Error__.
        /// </summary>
        public static string Max_Error__ {
            get {
                return ResourceManager.GetString("Max_Error__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max_Error___0__.
        /// </summary>
        public static string Max_Error___0__ {
            get {
                return ResourceManager.GetString("Max_Error___0__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max_Error__Best_Fit_.
        /// </summary>
        public static string Max_Error__Best_Fit_ {
            get {
                return ResourceManager.GetString("Max_Error__Best_Fit_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max_Error__Best_Fit_Scale_Free____0__.
        /// </summary>
        public static string Max_Error__Best_Fit_Scale_Free____0__ {
            get {
                return ResourceManager.GetString("Max_Error__Best_Fit_Scale_Free____0__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max_Fit_Error.
        /// </summary>
        public static string Max_Fit_Error {
            get {
                return ResourceManager.GetString("Max_Fit_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max_Iterations.
        /// </summary>
        public static string Max_Iterations {
            get {
                return ResourceManager.GetString("Max_Iterations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max_Point_Count.
        /// </summary>
        public static string Max_Point_Count {
            get {
                return ResourceManager.GetString("Max_Point_Count", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max_Points.
        /// </summary>
        public static string Max_Points {
            get {
                return ResourceManager.GetString("Max_Points", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max_Tolerance.
        /// </summary>
        public static string Max_Tolerance {
            get {
                return ResourceManager.GetString("Max_Tolerance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max_Triangle_Size.
        /// </summary>
        public static string Max_Triangle_Size {
            get {
                return ResourceManager.GetString("Max_Triangle_Size", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MaxAngle.
        /// </summary>
        public static string MaxAngle {
            get {
                return ResourceManager.GetString("MaxAngle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MaxCountLimited.
        /// </summary>
        public static string MaxCountLimited {
            get {
                return ResourceManager.GetString("MaxCountLimited", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MaxDistance.
        /// </summary>
        public static string MaxDistance {
            get {
                return ResourceManager.GetString("MaxDistance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum.
        /// </summary>
        public static string Maximum {
            get {
                return ResourceManager.GetString("Maximum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum__abs_.
        /// </summary>
        public static string Maximum__abs_ {
            get {
                return ResourceManager.GetString("Maximum__abs_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum_Inscribed.
        /// </summary>
        public static string Maximum_Inscribed {
            get {
                return ResourceManager.GetString("Maximum_Inscribed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum_Material_Condition.
        /// </summary>
        public static string Maximum_Material_Condition {
            get {
                return ResourceManager.GetString("Maximum_Material_Condition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MaxMagnitude.
        /// </summary>
        public static string MaxMagnitude {
            get {
                return ResourceManager.GetString("MaxMagnitude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MaxRowsPerTable_After.
        /// </summary>
        public static string MaxRowsPerTable_After {
            get {
                return ResourceManager.GetString("MaxRowsPerTable_After", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MaxRowsPerTable_Before.
        /// </summary>
        public static string MaxRowsPerTable_Before {
            get {
                return ResourceManager.GetString("MaxRowsPerTable_Before", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MaxVectorCount.
        /// </summary>
        public static string MaxVectorCount {
            get {
                return ResourceManager.GetString("MaxVectorCount", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to MeasTimeSec.
        /// </summary>
        public static string MeasTimeSec {
            get {
                return ResourceManager.GetString("MeasTimeSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measure.
        /// </summary>
        public static string Measure {
            get {
                return ResourceManager.GetString("Measure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measure_All.
        /// </summary>
        public static string Measure_All {
            get {
                return ResourceManager.GetString("Measure_All", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measure_Level.
        /// </summary>
        public static string Measure_Level {
            get {
                return ResourceManager.GetString("Measure_Level", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measure_Projection_Plane_for__0_.
        /// </summary>
        public static string Measure_Projection_Plane_for__0_ {
            get {
                return ResourceManager.GetString("Measure_Projection_Plane_for__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measure_Selected.
        /// </summary>
        public static string Measure_Selected {
            get {
                return ResourceManager.GetString("Measure_Selected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measure_the_cloud_s_clipping_plane__optional__.
        /// </summary>
        public static string Measure_the_cloud_s_clipping_plane__optional__ {
            get {
                return ResourceManager.GetString("Measure_the_cloud_s_clipping_plane__optional__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MeasureButtonTooltip.
        /// </summary>
        public static string MeasureButtonTooltip {
            get {
                return ResourceManager.GetString("MeasureButtonTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measured__0_.
        /// </summary>
        public static string Measured__0_ {
            get {
                return ResourceManager.GetString("Measured__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measured_By.
        /// </summary>
        public static string Measured_By {
            get {
                return ResourceManager.GetString("Measured_By", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measured_Cloud.
        /// </summary>
        public static string Measured_Cloud {
            get {
                return ResourceManager.GetString("Measured_Cloud", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measured_Value.
        /// </summary>
        public static string Measured_Value {
            get {
                return ResourceManager.GetString("Measured_Value", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measurement.
        /// </summary>
        public static string Measurement {
            get {
                return ResourceManager.GetString("Measurement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measurement_Order.
        /// </summary>
        public static string Measurement_Order {
            get {
                return ResourceManager.GetString("Measurement_Order", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measurement_Rejected.
        /// </summary>
        public static string Measurement_Rejected {
            get {
                return ResourceManager.GetString("Measurement_Rejected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measurement_Sampling_RMS_.
        /// </summary>
        public static string Measurement_Sampling_RMS_ {
            get {
                return ResourceManager.GetString("Measurement_Sampling_RMS_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measurement_Stopped.
        /// </summary>
        public static string Measurement_Stopped {
            get {
                return ResourceManager.GetString("Measurement_Stopped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measurement_Temperature.
        /// </summary>
        public static string Measurement_Temperature {
            get {
                return ResourceManager.GetString("Measurement_Temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measurement_Time.
        /// </summary>
        public static string Measurement_Time {
            get {
                return ResourceManager.GetString("Measurement_Time", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measurement_was_outside_of_guidance_envelope_.
        /// </summary>
        public static string Measurement_was_outside_of_guidance_envelope_ {
            get {
                return ResourceManager.GetString("Measurement_was_outside_of_guidance_envelope_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measurements.
        /// </summary>
        public static string Measurements {
            get {
                return ResourceManager.GetString("Measurements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MeasurementTargetInvalidForMeasurementType.
        /// </summary>
        public static string MeasurementTargetInvalidForMeasurementType {
            get {
                return ResourceManager.GetString("MeasurementTargetInvalidForMeasurementType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MeasureStop.
        /// </summary>
        public static string MeasureStop {
            get {
                return ResourceManager.GetString("MeasureStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measuring.
        /// </summary>
        public static string Measuring {
            get {
                return ResourceManager.GetString("Measuring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measuring___.
        /// </summary>
        public static string Measuring___ {
            get {
                return ResourceManager.GetString("Measuring___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Medium.
        /// </summary>
        public static string Medium {
            get {
                return ResourceManager.GetString("Medium", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemoryType.
        /// </summary>
        public static string MemoryType {
            get {
                return ResourceManager.GetString("MemoryType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Merge_Clouds.
        /// </summary>
        public static string Merge_Clouds {
            get {
                return ResourceManager.GetString("Merge_Clouds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MergeCloudsTooltip.
        /// </summary>
        public static string MergeCloudsTooltip {
            get {
                return ResourceManager.GetString("MergeCloudsTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MergedCloud.
        /// </summary>
        public static string MergedCloud {
            get {
                return ResourceManager.GetString("MergedCloud", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mesh.
        /// </summary>
        public static string Mesh {
            get {
                return ResourceManager.GetString("Mesh", resourceCulture);
            }
        }
    }
}
