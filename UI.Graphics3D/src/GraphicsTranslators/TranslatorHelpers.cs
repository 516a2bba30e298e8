using System.Collections.Generic;
using System.Linq;

namespace UI.Graphics3D
{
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
