using System.Reflection;

namespace GARSALIA.GDT {

    /// <summary>
    /// A helper class for gdt-person-specific translation operations, specifically to transform enumerations into
    /// exception-safe translations for nice looking items on reports.
    /// </summary>
    public static class GdtTranslationHelper {

        /// <summary>
        /// Attempts to retrieve the string localization key from the provided datum order type.
        /// </summary>
        /// <remarks>
        /// For custom further items not resolved explicitly, will evaluate .ToString() and attempt to localize from that.
        /// </remarks>
        /// <param name="orderType"></param>
        /// <returns>A string-localization value tied to the provided order-type enumeration.</returns>
        public static string GetLocalizationKey(this GDTDatumOrder orderType) {
            // An undefined enum value falls through to an empty string rather than throwing, so
            // callers building report text never fail on a cast from an unexpected integer.
            switch(orderType) {
                case GDTDatumOrder.Invalid: return GDTStrings.Invalid;
                case GDTDatumOrder.Primary: return GDTStrings.Primary;
                case GDTDatumOrder.Secondary: return GDTStrings.Secondary;
                case GDTDatumOrder.Tertiary: return GDTStrings.Tertiary;
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Strict sense attempt to retrieve the designated localization key from the GDTStrings table; if not found, return original value.
        /// </summary>
        /// <param name="localizationKey">The unique key with which to search the <see cref="GDTStrings.Translator"/> for the request string.</param>
        /// <returns>The corresponding localization, if found, or the <paramref name="localizationKey"/>.</returns>
        public static string TranslateGDT(this string localizationKey) {
            // The key is matched against public static property names on GDTStrings, so only keys
            // spelled exactly like those properties (case-sensitive) are translated.
            var propKey = typeof(GDTStrings).GetProperty(localizationKey);
            // Static properties take a null target; the property getter passes its own name as the
            // lookup key to Translator.
            if((propKey != null) && propKey.CanRead) { return propKey.GetValue(null)?.ToString(); }
            // Unknown keys come back unchanged so the caller can show the raw text.
            return localizationKey;
        }
        

    }
}
