using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using GARSALIA.Logging;
using GARSALIA.Core;

namespace UI.Localization {
    public static class StringsExtensions {
        private static readonly Dictionary<string, string> _reverseLookup = new Dictionary<string, string>();
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("Strings.Extensions");

        /// <summary>
        /// Runs once per process; any exception here leaves the whole class unusable.
        /// </summary>
        static StringsExtensions()
        {
            //Generate a list of all our string resources, so that we can do reverse lookup.
            //IOW - to allow asking for our string resources, either by their key or their value.
            var rs = Strings.ResourceManager?.GetResourceSet(CultureInfo.InvariantCulture, !Globals.InUnitTest, true);
            if (rs != null) //Might be null in some unit tests, if we never have the need to translate any strings.
            {
                // Each entry maps a resource key to its invariant-culture text; the map is
                // inverted so an original wording can be turned back into its key.
                foreach (DictionaryEntry entry in rs) {
                    // Value.ToString() assumes every resource in the set is non-null; a null value
                    // would throw inside the static constructor.
                    string key = entry.Value.ToString();
                    // When two keys share the same text, the first one enumerated wins and later
                    // duplicates are ignored, so a wording maps to only one key.
                    if (!_reverseLookup.ContainsKey(key)) {
                        _reverseLookup.Add(key, entry.Key.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Translates the given string, treating it either as a resource key or as a resource value.
        /// </summary>
        /// <param name="info">Do you want to use a set language. You can also not set this, and set the thread's language</param>
        /// <returns>The translated string</returns>
        public static string Translate(this string value, CultureInfo info = null)
        {
            // Null, empty and whitespace-only input return an empty string without a lookup or a
            // warning.
            if (string.IsNullOrWhiteSpace(value)) return string.Empty;

            //NOTICE : this only works for the default ResourceManager. 
            //If you have multiple differenct ResourceManagers, then this approach doesn't apply.
            //And neither to ressources added in code aka AddString("key", "dynamic value");
            var rm = Strings.ResourceManager;
            
            //First try finding the string by treating the given string, as an entry (aka key) in the resource manager.
            var result = rm.GetString(value, info);
            // A null CultureInfo makes GetString use the current thread's UI culture.
            if (result != null)
                return result;

            //Nope, not found, then try it the other way around.
            //Check if we have the given string as a value in our list of resources.
            if (_reverseLookup.TryGetValue(value, out var key))
            {
                //Found a result, so now try again like before, but with the found key.   
                result = rm.GetString(key, info);
                // A key found by reverse lookup can still yield null for the requested culture, so
                // this falls through to the warning and default text.
                if (result != null)
                    return result;
            }

            //Nope, wasn't able to find a translated version of the provided string.
            //That means it's neither a key, nor a value in our resource managers.
            logger.Warn($"Couldn't find a translated string for the provided key {value} for the language {info?.ThreeLetterISOLanguageName ?? "null CultureInfo"}, even though we checked with forward and reverse lookup!");
            
            //Instead, return a default string now.
            return TranslateTestDouble.GetDefaultString(value);
        }
    }
}
