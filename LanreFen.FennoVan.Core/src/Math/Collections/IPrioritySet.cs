/*
 * Set of comparable items supporting add, lookup, remove, taking the minimum, count and clear.
 */
using System;  // IComparable.

namespace LanreFen.FennoVan.Core.Math.Collections
{
    public interface IPrioritySet<T>
        where T : IComparable
    {
        bool Add(T value);
        bool TryGetValue(T value, out T actualValue);
        T GetAndRemoveMinimumValue();
        bool Remove(T value);

        int Count();
        void Clear();
    }
}
