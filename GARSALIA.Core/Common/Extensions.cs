using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace GARSALIA.Core
{
    /// <summary>Small general extension methods on sequences, lists and single objects.</summary>
    public static class IEnumerableExtensions
    {
        /// <summary>True when the sequence is not null and holds at least one element.</summary>
        public static bool HasElements<T>(this IEnumerable<T> items) => items != null && items.Any();

        /// <summary>The item as a one-element sequence.</summary>
        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }

        /// <summary>The item as a one-element list.</summary>
        public static List<T> YieldList<T>(this T item) => new List<T> { item };


        /// <summary>Adds the items to the end of the list, in place (unlike Enumerable.Append).</summary>
        public static void Append<T>(this List<T> list, IEnumerable<T> items)
        {
            if (items != null)
            {
                list.AddRange(items);
            }
        }

        public static void Swap<T>(this IList<T> list, int index1, int index2)
        {
            var item = list[index1];
            list[index1] = list[index2];
            list[index2] = item;
        }

        /// <summary>Puts the items in random order, in place.</summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                list.Swap(i, Globals.Rand.GetInt(0, i));
            }
        }
    }

    /// <summary>Extension methods on strings.</summary>
    public static class StringExtensions
    {
        private static readonly Regex TitleCaseWords = new Regex(@"[A-Z]+(?![a-z])|[A-Z]?[a-z]+|\d+", RegexOptions.Compiled);

        /// <summary>
        /// The name with its trailing number increased by increment ("Pin1" gives "Pin2");
        /// unchanged when it ends with no number.
        /// </summary>
        public static string IncrementName(this string name, int increment = 1)
        {
            StringHelper.IncrementName(ref name, increment);
            return name;
        }

        /// <summary>
        /// The name with its trailing number increased by one, or with "1" appended when it ends with
        /// no number, so a loop that skips taken names always moves on.
        /// </summary>
        public static string IncrementOrStartNumbering(this string name)
        {
            string incremented = name.IncrementName();
            return incremented == name ? name + "1" : incremented;
        }

        /// <summary>The words of a TitleCase name: "ShadedWithEdges" gives Shaded, With, Edges.</summary>
        public static IEnumerable<string> SplitTitleCase(this string text)
        {
            return string.IsNullOrEmpty(text) ? Enumerable.Empty<string>() : TitleCaseWords.Matches(text).Cast<Match>().Select(m => m.Value);
        }

        /// <summary>The enum value of the name, ignoring case.</summary>
        public static T ParseEnum<T>(this string text) where T : struct => (T)Enum.Parse(typeof(T), text.Trim(), true);

        /// <summary>The number written in invariant culture, or null when the text is not one.</summary>
        public static double? ParseDouble(this string text)
        {
            return double.TryParse(text?.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var value) ? value : (double?)null;
        }

        /// <summary>The whole number written in invariant culture, or null when the text is not one.</summary>
        public static int? ParseInt(this string text)
        {
            return int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : (int?)null;
        }
    }
}
