/*
 * Exposes translated text as static properties, each of which asks the shared translator for the
 * entry keyed by its own property name. GetString receives that name through CallerMemberName, so
 * no getter passes a key by hand and the identifier itself is the lookup key. GetKey recovers the
 * same key from a lambda without calling the translator, for code that needs the key rather than
 * the text.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Implements ITranslationTable, but every string here is a static property, so callers read
    /// values such as Strings.Angle without creating an instance.
    /// </summary>
    public class Strings : ITranslationTable
    {
        /// <summary>
        /// The key sent is "Name"; ResidualContributorSummary uses this value as its fallback label
        /// when no toy is attached.
        /// </summary>
        public static string Name { get { return GetString(); } }
        /// <summary>
        /// Underscores stay part of the key: Cross_Section_Cut asks the translator for
        /// "Cross_Section_Cut", so the table entry must be spelled with underscores too.
        /// </summary>
        public static string Cross_Section_Cut { get { return GetString(); } }
        public static string Cross_Section_Analysis { get { return GetString(); } }
        public static string Section { get { return GetString(); } }
        public static string Instrument { get { return GetString(); } }
        /// <summary>
        /// Instrument and Instruments are separate keys; singular and plural text is never derived
        /// from one another here, so each needs its own table entry.
        /// </summary>
        public static string Instruments { get { return GetString(); } }

        /// <summary>
        /// Renaming any property changes the key sent to the translator, so the matching table
        /// entry must be renamed in step.
        /// </summary>
        public static string World { get { return GetString(); } }
        public static string Point { get { return GetString(); } }
        public static string Cylinder { get { return GetString(); } }
        public static string Plane { get { return GetString(); } }
        public static string Sphere { get { return GetString(); } }
        public static string Line { get { return GetString(); } }

        public static string Input { get { return GetString(); } }
        public static string Nominal { get { return GetString(); } }
        public static string Features { get { return GetString(); } }
        /// <summary>
        /// Feature and Features, like Instrument and Instruments above, are looked up independently
        /// by their exact names.
        /// </summary>
        public static string Feature { get { return GetString(); } }
        public static string Actual { get { return GetString(); } }

        public static string Alignment_Error_Vectors { get { return GetString(); } }
        public static string Network_Alignment { get { return GetString(); } }
        public static string Error_Cloud { get { return GetString(); } }
        public static string Relationships { get { return GetString(); } }
        public static string Guide_Points { get { return GetString(); } }
        /// <summary>
        /// _Vectors keeps its leading underscore in the key, because CallerMemberName passes the
        /// identifier exactly as declared.
        /// </summary>
        public static string _Vectors { get { return GetString(); } }
        public static string Fit_Error_Vectors { get { return GetString(); } }
        public static string Extraction_Cloud { get { return GetString(); } }

        public static string Angular_Dimension { get { return GetString(); } }
        /// <summary>
        /// Ang is its own key, distinct from Angle further down; merging or renaming either one
        /// changes which table entry is read.
        /// </summary>
        public static string Ang { get { return GetString(); } }
        public static string Linear_Dimension { get { return GetString(); } }
        public static string Length { get { return GetString(); } }
        public static string Width { get { return GetString(); } }
        public static string X_Length { get { return GetString(); } }
        public static string Y_Length { get { return GetString(); } }
        public static string Z_Length { get { return GetString(); } }
        public static string XY_Length { get { return GetString(); } }
        public static string XZ_Length { get { return GetString(); } }
        public static string YZ_Length { get { return GetString(); } }
        /// <summary>
        /// The single-letter keys X, Y and Z are separate from X_Length and the other axis-length
        /// keys above, and each is looked up on its own.
        /// </summary>
        public static string X { get { return GetString(); } }
        public static string Y { get { return GetString(); } }
        public static string Z { get { return GetString(); } }
        /// <summary>
        /// r and theta are declared in lowercase, so their keys are sent in lowercase exactly as
        /// written.
        /// </summary>
        public static string r { get { return GetString(); } }
        public static string theta { get { return GetString(); } }
        public static string Distance { get { return GetString(); } }
        public static string Angle_Between { get { return GetString(); } }

        public static string Flatness { get { return GetString(); } }
        public static string Straightness { get { return GetString(); } }
        public static string Radius { get { return GetString(); } }
        public static string Surface_Deviation { get { return GetString(); } }
        public static string Diameter { get { return GetString(); } }
        public static string Cylindricity { get { return GetString(); } }

        public static string Point_Projector { get { return GetString(); } }
        public static string Center { get { return GetString(); } }
        public static string Slot { get { return GetString(); } }
        public static string Vertex { get { return GetString(); } }
        public static string Included_Angle { get { return GetString(); } }
        public static string Included_Half_Angle { get { return GetString(); } }
        public static string Cone { get { return GetString(); } }

        /// <summary>
        /// SmartFeature has no underscore, so its key is one run-together word, unlike the
        /// underscore-separated keys around it.
        /// </summary>
        public static string SmartFeature { get { return GetString(); } }
        public static string Circle { get { return GetString(); } }
        public static string Circularity { get { return GetString(); } }
        public static string Ellipse { get { return GetString(); } }
        public static string Major_Axis { get { return GetString(); } }
        public static string Minor_Axis { get { return GetString(); } }

        public static string GDT_Checks { get { return GetString(); } }
        public static string Primary_Datums { get { return GetString(); } }
        public static string Secondary_Datums { get { return GetString(); } }
        public static string Tertiary_Datums { get { return GetString(); } }
        public static string Direction_Features { get { return GetString(); } }
        public static string Paraboloid { get { return GetString(); } }
        public static string Focal_Point { get { return GetString(); } }
        public static string Focal_Length { get { return GetString(); } }
        public static string Torus { get { return GetString(); } }
        public static string Major_Radius { get { return GetString(); } }
        public static string Minor_Radius { get { return GetString(); } }

        public static string Cloud { get { return GetString(); } }
        public static string Clipping { get { return GetString(); } }
        public static string Scans { get { return GetString(); } }
        public static string CAD_or_Mesh { get { return GetString(); } }
        public static string Measurements { get { return GetString(); } }
        public static string Cut_Planes { get { return GetString(); } }
        public static string Sections { get { return GetString(); } }
        public static string Voxel_Cloud { get { return GetString(); } }
        public static string Grid_Cloud { get { return GetString(); } }
        public static string Vertex_Cloud { get { return GetString(); } }
        public static string Final_Mesh { get { return GetString(); } }
        public static string Reference { get { return GetString(); } }
        public static string Scale_Bar { get { return GetString(); } }

        public static string Report { get { return GetString(); } }
        public static string Primary_Axis { get { return GetString(); } }
        public static string Secondary_Axis { get { return GetString(); } }
        public static string Origin { get { return GetString(); } }
        public static string Point_Cloud { get { return GetString(); } }
        public static string Target { get { return GetString(); } }
        public static string Observations { get { return GetString(); } }

        public static string Vector_Group { get { return GetString(); } }
        public static string Error_Mesh { get { return GetString(); } }

        public static string Pattern_of_Features { get { return GetString(); } }

        public static string Relationship_Alignment { get { return GetString(); } }
        public static string Best_Fit_to_Points_Alignment { get { return GetString(); } }
        public static string Cloud_to_CAD_Alignment { get { return GetString(); } }
        public static string RPS_Alignment { get { return GetString(); } }
        public static string Frame_Alignment { get { return GetString(); } }
        public static string Quick_Alignment { get { return GetString(); } }

        /// <summary>
        /// Angle is a different key from Ang and Angle_Between; each property reaches only the
        /// entry with its own full name.
        /// </summary>
        public static string Angle { get { return GetString(); } }

        /// <summary>
        /// These keys begin in lowercase and are sent that way, the same as every other property in
        /// the class.
        /// </summary>
        public static string datum_has_no_nominal { get { return GetString(); } }
        public static string check_has_no_nominal { get { return GetString(); } }
        public static string datum_nominal_has_no_geom { get { return GetString(); } }
        public static string check_nominal_has_no_geom { get { return GetString(); } }
        public static string datum_has_no_nominal_and_unable_to_create_default_geom { get { return GetString(); } }
        public static string check_has_no_nominal_and_unable_to_create_default_geom { get { return GetString(); } }
        public static string Feature_has_no_measurements { get { return GetString(); } }
        public static string Datum { get { return GetString(); } }
        public static string unable_to_setup_feature { get { return GetString(); } }
        public static string Geometry_Feature { get { return GetString(); } }
        public static string Arc { get { return GetString(); } }

        public static string CAD_Model { get { return GetString(); } }
        /// <summary>
        /// The whole identifier Pass_Noun is the key, suffix included, so the table entry must
        /// carry that suffix too.
        /// </summary>
        public static string Pass_Noun { get { return GetString(); } }
        public static string Fail { get { return GetString(); } }
        public static string Unknown { get { return GetString(); } }
        public static string Level_Frame { get { return GetString(); } }

        /// <summary>
        /// Guide_Point is separate from Guide_Points above; the trailing s makes a different
        /// lookup.
        /// </summary>
        public static string Guide_Point { get { return GetString(); } }

        public static string Dimension { get { return GetString(); } }

        public static string Dimensions { get { return GetString(); } }
        public static string Line_Profile { get { return GetString(); } }
        public static string Parallelism { get { return GetString(); } }
        public static string Perpendicularity { get { return GetString(); } }
        public static string Surface_Profile { get { return GetString(); } }
        public static string Total_Runout { get { return GetString(); } }
        public static string True_Position { get { return GetString(); } }
        public static string Angularity { get { return GetString(); } }
        public static string Clip_Plane { get { return GetString(); } }

        public static string Measurement_Order { get { return GetString(); } }
        public static string Playlist { get { return GetString(); } }

        public static string Circular_Runout { get { return GetString(); } }
        public static string Composite_Line_Profile { get { return GetString(); } }
        public static string Composite_Surface_Profile { get { return GetString(); } }
        public static string Composite_True_Position { get { return GetString(); } }
        public static string Concentricity { get { return GetString(); } }
        public static string Point_Group { get { return GetString(); } }
        public static string Image { get { return GetString(); } }
        public static string Automeasure { get { return GetString(); } }
        public static string Drift_Check { get { return GetString(); } }
        public static string World_Frame { get { return GetString(); } }

        public static string Frame { get { return GetString(); } }
        public static string Measured_Cloud { get { return GetString(); } }
        public static string Mesh { get { return GetString(); } }
        public static string Computed_Nominal { get { return GetString(); } }
        public static string Callouts { get { return GetString(); } }

        public static string Auto { get { return GetString(); } }
        public static string Composite_Group { get { return GetString(); } }
        public static string Point_Groups { get { return GetString(); } }
        public static string Nominal_Points { get { return GetString(); } }
        public static string Max_Fit_Error { get { return GetString(); } }
        public static string Duplicate { get { return GetString(); } }


        public static string Surface { get { return GetString(); } }

        public static string Max { get { return GetString(); } }
        public static string Min { get { return GetString(); } }
        public static string RMS { get { return GetString(); } }
        public static string Distance_To_Axis { get { return GetString(); } }
        public static string Rx_from_Y { get { return GetString(); } }
        public static string Ry_from_Z { get { return GetString(); } }
        public static string Rz_from_X { get { return GetString(); } }

        /// <summary>
        /// _0__Nominal is sent with its leading underscore and doubled underscore intact. GetString
        /// does no formatting, so any value substitution into the returned text is left to the
        /// caller.
        /// </summary>
        public static string _0__Nominal { get { return GetString(); } }
        public static string Options { get { return GetString(); } }

        public static string Group_Name { get { return GetString(); } }
        public static string View { get { return GetString(); } }
        public static string Callout { get { return GetString(); } }
        public static string High_Point { get { return GetString(); } }
        public static string Low_Point { get { return GetString(); } }

        public static string Checks { get { return GetString(); } }

        public static string Shown { get { return GetString(); } }
        public static string Hidden { get { return GetString(); } }

        public static string Cloud_Slice { get { return GetString(); } }
        /// <summary>
        /// Nominal_to_Actual_1 and Nominal_to_Actual_2 are distinct keys; the digit suffix is part
        /// of each lookup.
        /// </summary>
        public static string Nominal_to_Actual_1 { get { return GetString(); } }
        public static string Nominal_to_Actual_2 { get { return GetString(); } }
        public static string Nominal_Axis_to_Actual_Center { get { return GetString(); } }
        public static string Nominal_Center_to_Actual_Center { get { return GetString(); } }


        /// <summary>
        /// Sentence-like keys such as these must still be valid C# identifiers, so a key can hold
        /// no spaces or punctuation; any such characters in the displayed text come from the table
        /// entry.
        /// </summary>
        public static string Insufficient_Data { get { return GetString(); } }
        public static string Invalid_inputs { get { return GetString(); } }
        public static string Could_not_determine_computation_method { get { return GetString(); } }
        public static string Missing_nominal_geometry { get { return GetString(); } }
        public static string Missing_cloud_data { get { return GetString(); } }

        public static string Missing_planar_nominal { get { return GetString(); } }
        public static string Missing_a_single_point { get { return GetString(); } }
        public static string Missing_a_single_line { get { return GetString(); } }
        public static string Point_to_plane_distance_exceeds_probe_radius { get { return GetString(); } }
        public static string Missing_a_single_plane { get { return GetString(); } }
        public static string Missing_a_single_cylinder { get { return GetString(); } }
        public static string Intersection_not_found { get { return GetString(); } }
        public static string Missing_a_single_cone { get { return GetString(); } }
        /// <summary>
        /// Digits inside a key, as in Requires_2_planes, belong to the identifier and are sent
        /// unchanged.
        /// </summary>
        public static string Requires_2_planes { get { return GetString(); } }
        public static string Requires_2_linear_objects { get { return GetString(); } }
        public static string Requires_a_linear_object { get { return GetString(); } }
        public static string Requires_2_lines { get { return GetString(); } }
        public static string Missing_a_linear_object { get { return GetString(); } }
        public static string Missing_a_single_object { get { return GetString(); } }
        public static string Too_many_planes_given { get { return GetString(); } }
        public static string Missing_3_planes { get { return GetString(); } }
        public static string Nominal_direction_required_for_cylindric_extraction_region { get { return GetString(); } }
        public static string Reference_input_invalid { get { return GetString(); } }
        public static string Nothing_to_project_to { get { return GetString(); } }
        public static string Requires_CAD_or_mesh { get { return GetString(); } }
        public static string Requires_a_single_CAD_or_mesh { get { return GetString(); } }
        public static string Unable_to_set_error_mesh_values { get { return GetString(); } }

        public static string Measurements_from_different_instruments_are_not_allowed { get { return GetString(); } }
        public static string Nominal_data_contains_measurements_from_the_instrument { get { return GetString(); } }
        public static string Unable_to_find_matching_points { get { return GetString(); } }
        public static string Fit_error_too_large { get { return GetString(); } }
        public static string Invalid_nominal_data { get { return GetString(); } }
        public static string Failed_to_compute_alignment { get { return GetString(); } }
        public static string Missing_features { get { return GetString(); } }
        public static string Missing_actual_frame { get { return GetString(); } }
        public static string Missing_instruments { get { return GetString(); } }
        public static string Requires_3_points_with_matching_names { get { return GetString(); } }
        public static string Nominal_fit_requires_3_points_with_matching_names { get { return GetString(); } }
        public static string Failed_to_compute_nominal_alignment { get { return GetString(); } }

        public static string Thickness_measurement_not_possible_with_the_given_data { get { return GetString(); } }

        public static string Secondary_axis_not_allowed_for_selected_method { get { return GetString(); } }
        public static string Missing_valid_primary_axis_object { get { return GetString(); } }
        public static string Missing_valid_secondary_axis_object { get { return GetString(); } }
        public static string Missing_valid_origin_object { get { return GetString(); } }
        public static string Missing_data_to_define_actual_frame { get { return GetString(); } }
        public static string Invalid_frame_definition { get { return GetString(); } }
        public static string Method_requires_scan_data_with_scanner_direction { get { return GetString(); } }

        public static string Mesh_algorithm_failed { get { return GetString(); } }

        public static string License_does_not_include_cloud_operations { get { return GetString(); } }

        public static string Import_Instrument { get { return GetString(); } } // Passthrough for Command Line Scanning - Need Instrument Creator
        /// <summary>
        /// Adding a string takes only a property shaped like this one, plus a table entry whose key
        /// matches the new property name.
        /// </summary>
        public static string Points { get { return GetString(); } }

        // **************************UTILITY METHODS************************************
        public static string GetKey(Expression<Func<string>> stringProp)
        {
            // Reads the member name from the lambda body. For example, GetKey(() => Strings.Angle)
            // returns "Angle", the same key GetString would use. A body that is not a plain member
            // access, such as () => "text", fails the cast with InvalidCastException. The lambda
            // is never compiled or invoked, so the translator is not called.
            return ((MemberExpression)stringProp.Body).Member.Name;
        }

        /// <summary>
        /// CallerMemberName makes the compiler fill in the calling member's name, so each getter's
        /// bare GetString() call becomes GetString with the property name; an argument passed
        /// explicitly would replace it.
        /// </summary>
        private static string GetString([CallerMemberName] string key = null)
        {
            // Goes to the translator held by ProviderStubHub on every read with no caching here,
            // so the text reflects the translator's state at the moment the property is read.
            return ProviderStubHub.Translator.GetString(key);
        }

    }

}
