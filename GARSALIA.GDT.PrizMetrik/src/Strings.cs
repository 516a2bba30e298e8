// Translated texts of the PrizMetrik GD&T analysis, looked up by key like GARSALIA.GDT.GDTStrings.
using System.Linq;
using GARSALIA.Core;
using PrizMetrik.GdtAnalysis;

namespace GARSALIA.GDT.PrizMetrik
{
    /// <summary>
    /// Each text property passes its own name to GetString as the lookup key, so renaming a
    /// property changes which translation it finds; the names must match the keys exactly, case
    /// included.
    /// </summary>
    internal class Strings : ITranslationTable
    {
        public static string Check_evaluated_with_warnings => GetString();
        public static string Feature => GetString();
        public static string Simple_Form_Check => GetString();
        public static string UNNAMED_CHECK => GetString();
        public static string Unable_to_setup_feature_for_datum => GetString();
        public static string Unknown_evaluation_error => GetString();
        public static string check_has_no_features => GetString();
        public static string check_missing_nominal_geometry => GetString();
        public static string check_missing_nominal_geometry_should_use_template => GetString();
        public static string check_missing_nominal_geometry_with_invalid_template => GetString();
        public static string check_nominal_is_of_unexpected_type => GetString();
        public static string datum_has_no_features => GetString();
        public static string datum_missing_nominal_geometry => GetString();
        public static string datum_missing_nominal_geometry_should_use_template => GetString();
        public static string datum_missing_nominal_geometry_with_invalid_template => GetString();
        public static string datum_nominal_is_of_unexpected_type => GetString();
        public static string datum_use_in_check_without_any_datum => GetString();
        public static string datums_specified_but_not_supported_for_check_type => GetString();
        public static string failed_to_automatically_create_nominal_geom_manual_addition_of_nominal_geom_is_necessary => GetString();
        public static string mixed_measurement_offsets_not_supported_for_simple_form_checks => GetString();
        public static string no_features => GetString();
        public static string no_measurements => GetString();
        public static string no_nominal_geometry_for_feature => GetString();
        public static string no_primary_datum_in_datum_set_for_check => GetString();
        public static string nominal_geom_needed_for_straightness_check => GetString();
        public static string prizmetrik_error_severity_fatal => GetString();
        public static string prizmetrik_error_severity_info => GetString();
        public static string prizmetrik_error_severity_no_error => GetString();
        public static string prizmetrik_error_severity_severe => GetString();
        public static string prizmetrik_error_severity_warning => GetString();
        public static string unable_to_create_annotation_object_due_to_unsupported_check_type => GetString();
        public static string unable_to_create_dummy_nominal_feature_due_to_unexpected_check_type => GetString();
        public static string unable_to_set_measurements_on_feature => GetString();
        public static string unexpected_simple_form_check_type => GetString();
        public static string unsupported_feature_type => GetString();

        /// <summary>
        /// The text of an engine message number (resource key PrizMetrikError_N, as DumpProviderErrorStringsAsResx writes
        /// them); without a translation, the engine's own text.
        /// </summary>
        public static string GetPrizMetrikErrorString(int errorNumber)
        {
            // The engine's number is built into the key, e.g. errorNumber 42 gives
            // "PrizMetrikError_42".
            string key = "PrizMetrikError_" + errorNumber;
            string text = Translator.GetString(key);
            // A translation is used only if it differs from TranslateTestDouble's default for the
            // same key and is non-empty; a null text fails this test, since null?.Length > 0 is
            // false.
            if (text != TranslateTestDouble.GetDefaultString(key) && text?.Length > 0)
            {
                return text;
            }
            // Without a usable translation, the engine's raw message list is loaded on each call
            // and searched for the first entry with a matching number.
            var raw = new ErrorMessageCollection();
            raw.GetRawErrorMessages();
            // If no entry matches, or the match has a null ErrorString, the key itself is
            // returned, so the result is never null.
            return raw.FirstOrDefault(e => e.ErrorNumber == errorNumber)?.ErrorString ?? key;
        }

        /// <summary>
        /// CallerMemberName fills key with the name of the calling property, e.g. reading Feature
        /// looks up "Feature"; callers should not pass key themselves.
        /// </summary>
        private static string GetString([System.Runtime.CompilerServices.CallerMemberName] string key = default)
        {
            return Translator.GetString(key);
        }

        /// <summary>
        /// Reads TranslationInstanceHolder on every lookup and caches nothing, so replacing the
        /// translator there affects all later lookups, including ones through the static properties
        /// above.
        /// </summary>
        public static ITranslate Translator
        {
            get { return TranslationInstanceHolder.Translator; }
        }
    }

    /// <summary>The translator of this part's texts, set by IGDTAnalysis.SetTranslationProvider.</summary>
    internal static class TranslationInstanceHolder
    {
        /// <summary>
        /// Holds a TranslateTestDouble until something in the assembly assigns another translator;
        /// the setter does no null check.
        /// </summary>
        public static ITranslate Translator { get; set; } = new TranslateTestDouble();
    }
}
