using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace GARSALIA.Core
{
    /// <summary>String helpers for names and CSV fields.</summary>
    public static class StringHelper
    {
        private static readonly Regex TrailingNumber = new Regex(@"^(.*?)(\d+)$", RegexOptions.Compiled);
        private static readonly Regex Chunks = new Regex(@"\d+|\D+", RegexOptions.Compiled);

        /// <summary>
        /// Compares names so that digit runs compare by value: "Point 2" before "Point 10".
        /// Other text compares ordinally ignoring case.
        /// </summary>
        public static int NumberedNameCompare(string x, string y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            var a = Chunks.Matches(x);
            var b = Chunks.Matches(y);
            for (int i = 0; i < Math.Min(a.Count, b.Count); i++)
            {
                var ca = a[i].Value;
                var cb = b[i].Value;
                int result;
                if (char.IsDigit(ca[0]) && char.IsDigit(cb[0]))
                {
                    var ta = ca.TrimStart('0');
                    var tb = cb.TrimStart('0');
                    result = ta.Length != tb.Length ? ta.Length.CompareTo(tb.Length) : string.CompareOrdinal(ta, tb);
                    if (result == 0) result = ca.Length.CompareTo(cb.Length);
                }
                else
                {
                    result = string.Compare(ca, cb, StringComparison.OrdinalIgnoreCase);
                }
                if (result != 0) return result;
            }
            return a.Count.CompareTo(b.Count);
        }

        /// <summary>
        /// Adds increment (default 1) to the number the name ends with ("pt 9" becomes "pt 10";
        /// leading zeros keep the width: "pt 07" becomes "pt 08"). False, and the name unchanged,
        /// when it ends with no number.
        /// </summary>
        public static bool IncrementName(ref string name, int increment = 1)
        {
            if (string.IsNullOrEmpty(name)) return false;
            var match = TrailingNumber.Match(name);
            if (!match.Success) return false;
            var digits = match.Groups[2].Value;
            var next = (decimal.Parse(digits, CultureInfo.InvariantCulture) + increment).ToString(CultureInfo.InvariantCulture).PadLeft(digits.Length, '0');
            name = match.Groups[1].Value + next;
            return true;
        }

        /// <summary>Turns a CSV field back into its text: trims it and removes enclosing quotes, un-doubling inner ones.</summary>
        public static void GetFromCSV(ref string value)
        {
            if (value == null) return;
            var trimmed = value.Trim();
            if (trimmed.Length >= 2 && trimmed[0] == '"' && trimmed[trimmed.Length - 1] == '"')
            {
                trimmed = trimmed.Substring(1, trimmed.Length - 2).Replace("\"\"", "\"");
            }
            value = trimmed;
        }

        /// <summary>Writes text as a CSV field: quoted, with quotes doubled, when it holds a separator, quote or line break.</summary>
        public static string GetAsCSV(string value)
        {
            if (value == null) return string.Empty;
            if (value.IndexOfAny(new[] { ',', ';', '\t', '"', '\r', '\n' }) < 0) return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
