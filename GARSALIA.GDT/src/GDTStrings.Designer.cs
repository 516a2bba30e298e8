#pragma warning disable 1591

namespace GARSALIA.GDT {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public class GDTStrings : GARSALIA.Core.ITranslationTable {
        public static string Invalid { 
            get {
                return GetString();
            }
        }

        public static string Primary { 
            get {
                return GetString();
            }
        }

        public static string Secondary { 
            get {
                return GetString();
            }
        }

        public static string Tertiary { 
            get {
                return GetString();
            }
        }

        private static string GetString([System.Runtime.CompilerServices.CallerMemberName] string key = default) {
            return Translator.GetString(key);
        }

        public GDTStrings() {
        }

        public static GARSALIA.Core.ITranslate Translator { get; set; } = new GARSALIA.Core.TranslateTestDouble();
    }
}

#pragma warning restore 1591
