/*
 * Finds the index of the smallest element; with ties it gives the first, so [3, 1, 1] yields 1.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanreFen.FennoVan.Core.Extensions
{
    public static class LinqExtensions
    {
        public static int MinIndex<T>(this IEnumerable<T> array)
        {
            List<T> list = array.ToList();
            return list.ToList().IndexOf(list.Min());
        }
    }
}
