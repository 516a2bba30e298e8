/*
 * Keeps each value twice. A dictionary maps the value to its entry, which is the value plus an
 * insertion number. A sorted set orders the same entries by CompareTo, then by that number. Every
 * add and remove updates both. Removal looks the entry up in the dictionary first so the sorted
 * set removes that exact entry.
 */
using System;
using System.Collections.Generic;

namespace LanreFen.FennoVan.Core.Math.Collections
{
    /// <summary>
    /// A set ordered by IComparable with lookup by Equals: values that compare equal but are not
    /// Equal are all kept (in insertion order).
    /// </summary>
    public class QuickPrioritySet<T> : IPrioritySet<T>
        where T : IComparable
    {
        private readonly Dictionary<T, KeyValuePair<T, long>> _lookup = new Dictionary<T, KeyValuePair<T, long>>();
        private readonly SortedSet<KeyValuePair<T, long>> _ordered = new SortedSet<KeyValuePair<T, long>>(new EntryComparer());
        /// <summary>
        /// Grows on each successful add and is never reset, so an entry's number stays unique even
        /// after Clear.
        /// </summary>
        private long _next;

        public bool Add(T value)
        {
            // A value Equal to one already present is refused, even if it would sort elsewhere.
            if (_lookup.ContainsKey(value)) return false;
            var entry = new KeyValuePair<T, long>(value, _next++);
            _lookup[value] = entry;
            _ordered.Add(entry);
            return true;
        }

        public bool TryGetValue(T value, out T actualValue)
        {
            if (_lookup.TryGetValue(value, out var entry))
            {
                actualValue = entry.Key;
                return true;
            }
            actualValue = default(T);
            return false;
        }

        public T GetAndRemoveMinimumValue()
        {
            // Ties in CompareTo go to the value added first.
            var entry = _ordered.Min;
            _ordered.Remove(entry);
            _lookup.Remove(entry.Key);
            return entry.Key;
        }

        public bool Remove(T value)
        {
            if (!_lookup.TryGetValue(value, out var entry)) return false;
            _lookup.Remove(value);
            return _ordered.Remove(entry);
        }

        public int Count() => _ordered.Count;

        public void Clear()
        {
            _lookup.Clear();
            _ordered.Clear();
        }

        private sealed class EntryComparer : IComparer<KeyValuePair<T, long>>
        {
            public int Compare(KeyValuePair<T, long> x, KeyValuePair<T, long> y)
            {
                int c = x.Key.CompareTo(y.Key);
                return c != 0 ? c : x.Value.CompareTo(y.Value);
            }
        }
    }
}
