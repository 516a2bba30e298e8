/*
 * Wraps a HashSet so that each operation runs while holding one private lock object, and
 * enumeration walks a list copied under that lock. The lock is recreated after deserialization,
 * and GetLockObject lets a caller group several calls into one step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace GARSALIA.Core
{
    /// <summary>
    /// A hash set whose every operation takes its lock; enumeration walks a copy.
    /// </summary>
    [Serializable]
    public class GarsaliaThreadSafeHashSet<T> : ICollection<T>, IReadOnlyCollection<T>
    {
        private readonly HashSet<T> _set;
        /// <summary>
        /// Not serialized; OnDeserialized below gives it a new object, because otherwise every lock
        /// statement would throw.
        /// </summary>
        [NonSerialized] private object _lock = new object();

        public GarsaliaThreadSafeHashSet()
        {
            _set = new HashSet<T>();
        }

        public GarsaliaThreadSafeHashSet(IEnumerable<T> items)
        {
            _set = items == null ? new HashSet<T>() : new HashSet<T>(items);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) => _lock = new object();

        public object GetLockObject() => _lock;

        public int Count { get { lock (_lock) return _set.Count; } }

        public bool IsReadOnly => false;

        public bool Add(T item) { lock (_lock) return _set.Add(item); }

        /// <summary>
        /// The ICollection form discards the bool result, so a duplicate is dropped without any
        /// sign.
        /// </summary>
        void ICollection<T>.Add(T item) => Add(item);

        public void AddRange(IEnumerable<T> items)
        {
            // The source is copied before locking, so a lazy sequence runs outside the lock; a
            // null source is ignored, and duplicates are dropped by the set.
            var toAdd = items?.ToList();
            if (toAdd == null) return;
            lock (_lock) _set.UnionWith(toAdd);
        }

        public void UnionWith(IEnumerable<T> items) => AddRange(items);

        public void ExceptWith(IEnumerable<T> items)
        {
            // A null argument is ignored here instead of throwing.
            var toRemove = items?.ToList();
            if (toRemove == null) return;
            lock (_lock) _set.ExceptWith(toRemove);
        }

        public bool Remove(T item) { lock (_lock) return _set.Remove(item); }

        public bool Contains(T item) { lock (_lock) return _set.Contains(item); }

        public void Clear() { lock (_lock) _set.Clear(); }

        public void CopyTo(T[] array, int arrayIndex) { lock (_lock) _set.CopyTo(array, arrayIndex); }

        public IEnumerator<T> GetEnumerator()
        {
            List<T> copy;
            lock (_lock) copy = _set.ToList();
            return copy.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
