/*
 * Wraps a Dictionary so that each read and write runs while holding one private lock object. Keys,
 * Values and enumeration hand back copies made under that lock, so callers can walk them while
 * other threads keep writing. The lock field is not serialized and is recreated after
 * deserialization. GetLockObject exposes the lock so a caller can group several calls into one
 * step. SafeAdd and TryGetValueAndRemoveKey each check and change the dictionary under a single
 * hold of the lock, so no other call can slip in between.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace GARSALIA.Core
{
    /// <summary>
    /// A dictionary whose every operation takes its lock. Keys, Values and enumeration are copies
    /// taken under the lock.
    /// </summary>
    [Serializable]
    public class GarsaliaThreadSafeDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _dict;
        /// <summary>
        /// Not serialized, so it is null right after deserialization until OnDeserialized sets it
        /// again.
        /// </summary>
        [NonSerialized] private object _lock = new object();

        public GarsaliaThreadSafeDictionary()
        {
            _dict = new Dictionary<TKey, TValue>();
        }

        public GarsaliaThreadSafeDictionary(IDictionary<TKey, TValue> items)
        {
            _dict = items == null ? new Dictionary<TKey, TValue>() : new Dictionary<TKey, TValue>(items);
        }

        /// <summary>
        /// Without this, _lock would stay null after deserialization and every lock statement would
        /// throw ArgumentNullException.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) => _lock = new object();

        public object GetLockObject() => _lock;

        public TValue this[TKey key]
        {
            // The getter throws KeyNotFoundException for an absent key; the setter adds the key or
            // replaces its value.
            get { lock (_lock) return _dict[key]; }
            set { lock (_lock) _dict[key] = value; }
        }

        /// <summary>
        /// Returns a new list, so later changes to the dictionary do not show in it, and changing
        /// the list does not touch the dictionary.
        /// </summary>
        public ICollection<TKey> Keys { get { lock (_lock) return _dict.Keys.ToList(); } }

        public ICollection<TValue> Values { get { lock (_lock) return _dict.Values.ToList(); } }

        IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys => Keys;

        IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values => Values;

        public int Count { get { lock (_lock) return _dict.Count; } }

        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value) { lock (_lock) _dict.Add(key, value); }

        public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        /// <summary>Adds or replaces each pair.</summary>
        public void AddRange(IEnumerable<KeyValuePair<TKey, TValue>> items)
        {
            // The sequence is turned into a list before taking the lock, so a lazy source runs
            // outside the lock; for a repeated key the later pair wins, e.g. (a,1) then (a,2)
            // leaves a = 2.
            var toAdd = items?.ToList();
            if (toAdd == null) return;
            lock (_lock)
            {
                foreach (var pair in toAdd) _dict[pair.Key] = pair.Value;
            }
        }

        /// <summary>Adds the key when absent; false (and the first value kept) when it is there.</summary>
        public bool SafeAdd(TKey key, TValue value) { lock (_lock) { if (_dict.ContainsKey(key)) return false; _dict[key] = value; return true; } }

        /// <summary>Removes the key if present; true when it was.</summary>
        public bool SafeRemove(TKey key) { lock (_lock) return _dict.Remove(key); }

        /// <summary>Takes the value of the key out, in one step; false when the key is absent.</summary>
        public bool TryGetValueAndRemoveKey(TKey key, out TValue value)
        {
            lock (_lock)
            {
                // When TryGetValue fails, Remove is skipped, value is left at default and the
                // result is false.
                return _dict.TryGetValue(key, out value) && _dict.Remove(key);
            }
        }

        public bool Remove(TKey key) { lock (_lock) return _dict.Remove(key); }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes the pair only when both its key and its value match, with the value compared
            // by default equality.
            lock (_lock) return ((ICollection<KeyValuePair<TKey, TValue>>)_dict).Remove(item);
        }

        public bool ContainsKey(TKey key) { lock (_lock) return _dict.ContainsKey(key); }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            lock (_lock) return ((ICollection<KeyValuePair<TKey, TValue>>)_dict).Contains(item);
        }

        public bool TryGetValue(TKey key, out TValue value) { lock (_lock) return _dict.TryGetValue(key, out value); }

        public void Clear() { lock (_lock) _dict.Clear(); }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            lock (_lock) ((ICollection<KeyValuePair<TKey, TValue>>)_dict).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            List<KeyValuePair<TKey, TValue>> copy;
            // The snapshot is taken under the lock, and the enumerator walks it after the lock is
            // released.
            lock (_lock) copy = _dict.ToList();
            return copy.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
