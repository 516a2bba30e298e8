using System;
using System.Drawing;
using System.Linq;

namespace GARSALIA.Core
{
	/// <summary>The enum helper the renderer's dump calls.</summary>
	public static class EnumExtensions
	{
		/// <summary>The names of the flags set in the value, joined by the separator; a plain value gives its name.</summary>
		public static string GetIndividualFlags(this Enum value, string separator)
		{
			var type = value.GetType();
			var bits = Convert.ToUInt64(value);
			var names = Enum.GetValues(type).Cast<Enum>()
				.Where(v => { var b = Convert.ToUInt64(v); return b != 0 && (b & (b - 1)) == 0 && (bits & b) == b; })
				.Select(v => v.ToString()).Distinct().ToList();
			return names.Count > 1 ? string.Join(separator, names) : value.ToString();
		}
	}

	/// <summary>The colour helper the renderer's colour theme and the graphics translators call.</summary>
	public static class ColorExtensionMethods
	{
		/// <summary>Black on light colours, white on dark ones (by perceived luminance).</summary>
		public static Color GetBlackOrWhiteWithMostContrast(this Color color)
		{
			var luminance = 0.299 * color.R + 0.587 * color.G + 0.114 * color.B;
			return luminance > 127.5 ? Color.Black : Color.White;
		}
	}
}
