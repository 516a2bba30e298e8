/*
 * Exported as one shared ITranslate. It looks the key up in the Strings resource table for
 * Strings.Culture. It falls back to TranslateTestDouble's default string when the lookup returns
 * null or throws.
 */
using System.Composition;
using System.Runtime.CompilerServices;
using GARSALIA.Core;
using UI.Localization;

namespace UI.BusinessLogic
{
    [Export(typeof(ITranslate))]
    [Shared]
    public class BuildingTranslator: ITranslate
    {
        /// attempt to translate the string by checking our string localization table
        public string GetString([CallerMemberName] string key = null)
        {
            try
            {
                return Strings.ResourceManager.GetString(key, Strings.Culture) ?? TranslateTestDouble.GetDefaultString(key);
            }
            catch
            {
                return TranslateTestDouble.GetDefaultString(key);
            }
        }
    }
}
