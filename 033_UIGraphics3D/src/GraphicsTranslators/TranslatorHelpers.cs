using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace UI.Graphics3D
{
    internal static class ColorExtensionMethods
    {
        /// <summary>Black on light colours, white on dark ones (by perceived luminance).</summary>
        public static Color GetBlackOrWhiteWithMostContrast(this Color color)
        {
            var luminance = 0.299 * color.R + 0.587 * color.G + 0.114 * color.B;
            return luminance > 127.5 ? Color.Black : Color.White;
        }
    }

    internal static class ListExtensions
    {
        /// <summary>Same items in the same order.</summary>
        public static bool HasSameContentAs<T>(this IList<T> list, IList<T> other)
        {
            return other != null && list.Count == other.Count && list.SequenceEqual(other);
        }
    }

    internal static class CadConstants
    {
        /// <summary>
        /// How far (model units, metres) a feature fitted to CAD is drawn off the CAD surface, so
        /// the two do not fight for the same pixels.
        /// </summary>
        public static double FitScaleBackOffAmount()
        {
            return 0.0001;
        }
    }
}
