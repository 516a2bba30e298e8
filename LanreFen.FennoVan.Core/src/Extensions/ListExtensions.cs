/*
 * Copies a thread-safe list into a plain list while holding only the source's lock; the
 * destination is not locked, and a null argument makes it a no-op.
 */
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Interfaces;

namespace LanreFen.FennoVan.Core.Extensions
{
    public static class ListExtensions
    {
        public static void AddRangeHalfThreadSafe<T>(this List<T> dest, IThreadSafeList<T> source)
        {
            if (dest == null) return;
            if (source == null) return;

            lock (source.GetLock())
            {
                dest.AddRange(source.UnsafeGetInner());
            }
        }
    }
}
