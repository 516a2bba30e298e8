using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UI.WpfCore.Localization.Engine
{
    /// <summary>
    /// The cultures the program's string resources are shipped in: the neutral one plus every
    /// culture folder beside UI.Localization that holds its satellite assembly.
    /// </summary>
    public class LocalizeDictionary
    {
        private const string ResourceAssemblyName = "UI.Localization";

        private static readonly Lazy<LocalizeDictionary> _instance = new Lazy<LocalizeDictionary>(() => new LocalizeDictionary());

        private List<CultureInfo> _cultures;

        public static LocalizeDictionary Instance => _instance.Value;

        public IEnumerable<CultureInfo> MergedAvailableCultures => _cultures ?? (_cultures = FindCultures());

        /// <summary>
        /// A language can be chosen only when more than one is shipped.
        /// </summary>
        public bool CanChooseLanguage => MergedAvailableCultures.Count() > 1;

        private static List<CultureInfo> FindCultures()
        {
            var cultures = new List<CultureInfo> { CultureInfo.InvariantCulture };
            var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return cultures;
            foreach (var sub in Directory.GetDirectories(folder))
            {
                if (!File.Exists(Path.Combine(sub, ResourceAssemblyName + ".resources.dll")))
                    continue;
                try
                {
                    cultures.Add(CultureInfo.GetCultureInfo(Path.GetFileName(sub)));
                }
                catch (CultureNotFoundException)
                {
                }
            }
            return cultures;
        }
    }
}
