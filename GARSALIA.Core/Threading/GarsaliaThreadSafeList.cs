using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace GARSALIA.Core
{
    /// <summary>
    /// A list whose every operation takes its lock. Enumerating walks a copy taken under the lock,
    /// so the list may change while it is being enumerated. Lock GetLockObject() to make several
    /// operations one step.
    /// </summary>
    [Serializable]
    public class GarsaliaThreadSafeList<T> : IList<T>, IReadOnlyList<T>, IList
    {
        private readonly List<T> _list;
        [NonSerialized] private object _lock = new object();

        public GarsaliaThreadSafeList()
        {
            _list = new List<T>();
        }

        public GarsaliaThreadSafeList(IEnumerable<T> items)
        {
            _list = items == null ? new List<T>() : new List<T>(items);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) => _lock = new object();

        public object GetLockObject() => _lock;

        public int Count { get { lock (_lock) return _list.Count; } }

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get { lock (_lock) return _list[index]; }
            set { lock (_lock) _list[index] = value; }
        }

        public void Add(T item) { lock (_lock) _list.Add(item); }

        public void AddRange(IEnumerable<T> items)
        {
            var toAdd = items?.ToList();
            if (toAdd == null) return;
            lock (_lock) _list.AddRange(toAdd);
        }

        public void Insert(int index, T item) { lock (_lock) _list.Insert(index, item); }

        public bool Remove(T item) { lock (_lock) return _list.Remove(item); }

        public void RemoveAt(int index) { lock (_lock) _list.RemoveAt(index); }

        public int RemoveAll(Predicate<T> match) { lock (_lock) return _list.RemoveAll(match); }

        /// <summary>Removes every occurrence of the item; returns how many were removed.</summary>
        public int RemoveAll(T item)
        {
            var comparer = EqualityComparer<T>.Default;
            lock (_lock) return _list.RemoveAll(x => comparer.Equals(x, item));
        }

        public void Clear() { lock (_lock) _list.Clear(); }

        public bool Contains(T item) { lock (_lock) return _list.Contains(item); }

        public int IndexOf(T item) { lock (_lock) return _list.IndexOf(item); }

        public void CopyTo(T[] array, int arrayIndex) { lock (_lock) _list.CopyTo(array, arrayIndex); }

        /// <summary>Replaces the whole content in one step.</summary>
        public void ReplaceWith(IEnumerable<T> items)
        {
            var newItems = items?.ToList() ?? new List<T>();
            lock (_lock)
            {
                _list.Clear();
                _list.AddRange(newItems);
            }
        }

        /// <summary>Removes and returns the last item (default when empty).</summary>
        public T Pop()
        {
            lock (_lock)
            {
                if (_list.Count == 0) return default(T);
                var last = _list[_list.Count - 1];
                _list.RemoveAt(_list.Count - 1);
                return last;
            }
        }

        /// <summary>Adds the items under this list's lock only; the source is read unlocked.</summary>
        public void AddRangeHalfThreadSafe(IEnumerable<T> source) => AddRange(source);

        /// <summary>Adds a copy of the other list's items, taken under its lock, under this list's lock.</summary>
        public void AddRangeFullySafe(GarsaliaThreadSafeList<T> source)
        {
            if (source == null) return;
            AddRange(source.ToList());
        }

        public void InsertRangeFullySafe(int index, GarsaliaThreadSafeList<T> source)
        {
            if (source == null) return;
            var items = source.ToList();
            lock (_lock) _list.InsertRange(index, items);
        }

        /// <summary>Moves every item of the source to the end of this list, leaving the source empty.</summary>
        public void TransferElements(GarsaliaThreadSafeList<T> source)
        {
            if (source == null || ReferenceEquals(source, this)) return;
            List<T> moved;
            lock (source._lock)
            {
                moved = new List<T>(source._list);
                source._list.Clear();
            }
            AddRange(moved);
        }

        public int AddAndGetIndex(T item)
        {
            lock (_lock)
            {
                _list.Add(item);
                return _list.Count - 1;
            }
        }

        /// <summary>Removes the item; returns the index it had, or -1 when absent.</summary>
        public int RemoveAndGetIndex(T item)
        {
            lock (_lock)
            {
                var index = _list.IndexOf(item);
                if (index >= 0) _list.RemoveAt(index);
                return index;
            }
        }

        /// <summary>Removes the item and returns a copy of what is left, in one step.</summary>
        public List<T> RemoveAndGetCopy(T item)
        {
            lock (_lock)
            {
                _list.Remove(item);
                return new List<T>(_list);
            }
        }

        /// <summary>Replaces every occurrence of oldItem with newItem; returns how many were replaced.</summary>
        public int ReplaceAll(T oldItem, T newItem)
        {
            var comparer = EqualityComparer<T>.Default;
            int replaced = 0;
            lock (_lock)
            {
                for (int i = 0; i < _list.Count; i++)
                {
                    if (comparer.Equals(_list[i], oldItem))
                    {
                        _list[i] = newItem;
                        replaced++;
                    }
                }
            }
            return replaced;
        }

        /// <summary>
        /// Swaps the item with the one at desiredIndex. False when the item is absent or the index
        /// is out of range.
        /// </summary>
        public bool SwapItemToIndex(T item, int desiredIndex)
        {
            lock (_lock)
            {
                var index = _list.IndexOf(item);
                if (index < 0 || desiredIndex < 0 || desiredIndex >= _list.Count) return false;
                _list[index] = _list[desiredIndex];
                _list[desiredIndex] = item;
                return true;
            }
        }

        /// <summary>The only item, or default when the list does not hold exactly one.</summary>
        public T FirstAndOnly()
        {
            lock (_lock) return _list.Count == 1 ? _list[0] : default(T);
        }

        /// <summary>Adds the item at the end, the top of the list used as a stack (see Pop).</summary>
        public void Push(T item) => Add(item);

        /// <summary>The item at the index, false when the index is out of range.</summary>
        public bool TryGet(int index, out T item)
        {
            lock (_lock)
            {
                var ok = index >= 0 && index < _list.Count;
                item = ok ? _list[index] : default(T);
                return ok;
            }
        }

        /// <summary>The list behind this one, unlocked: only for use once no other thread touches it.</summary>
        public List<T> GetInternalUnSafeList() => _list;

        /// <summary>A plain copy of the items.</summary>
        public List<T> GetCopy() => ToList();

        /// <summary>A new thread-safe list holding the same items.</summary>
        public GarsaliaThreadSafeList<T> MakeCopy() => new GarsaliaThreadSafeList<T>(ToList());

        public void Sort(Comparison<T> comparison) { lock (_lock) _list.Sort(comparison); }

        public List<T> ToList() { lock (_lock) return new List<T>(_list); }

        public T[] ToArray() { lock (_lock) return _list.ToArray(); }

        public IEnumerator<T> GetEnumerator() => ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        bool IList.IsFixedSize => false;
        bool ICollection.IsSynchronized => true;
        object ICollection.SyncRoot => _lock;
        object IList.this[int index] { get => this[index]; set => this[index] = (T)value; }
        int IList.Add(object value) { lock (_lock) { _list.Add((T)value); return _list.Count - 1; } }
        bool IList.Contains(object value) => value is T t && Contains(t);
        int IList.IndexOf(object value) => value is T t ? IndexOf(t) : -1;
        void IList.Insert(int index, object value) => Insert(index, (T)value);
        void IList.Remove(object value) { if (value is T t) Remove(t); }
        void ICollection.CopyTo(Array array, int index) { lock (_lock) ((ICollection)_list).CopyTo(array, index); }
    }

    public static class GarsaliaThreadSafeListExtensions
    {
        /// <summary>Adds the items of a thread-safe list, read under its lock, to a plain list.</summary>
        public static void AddRangeHalfThreadSafe<T>(this List<T> dest, GarsaliaThreadSafeList<T> source)
        {
            if (dest == null || source == null) return;
            dest.AddRange(source.ToList());
        }
    }
}
