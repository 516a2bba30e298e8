using System.Runtime.CompilerServices;

namespace GARSALIA.Core
{
    /// <summary>Looks up the text of a string key in the current culture.</summary>
    public interface ITranslate
    {
        string GetString([CallerMemberName] string key = null);
    }

    /// <summary>Marks a class of static translated strings looked up by property name.</summary>
    public interface ITranslationTable
    {
    }

    /// <summary>
    /// Translator used where no localisation table is installed (tests, start-up): the text of a
    /// key is the key itself with underscores as spaces.
    /// </summary>
    public class TranslateTestDouble : ITranslate
    {
        public string GetString([CallerMemberName] string key = null) => GetDefaultString(key);

        public static string GetDefaultString(string key) => key?.Replace('_', ' ') ?? string.Empty;
    }
}
