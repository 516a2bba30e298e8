using System;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Core
{
    /// <summary>
    /// A stack of limited capacity: pushing onto a full stack drops the oldest item. Thread-safe.
    /// </summary>
    public class DropOutStack<T>
    {
        private readonly LinkedList<T> _items = new LinkedList<T>();
        private readonly object _lock = new object();

        public DropOutStack(int capacity)
        {
            Capacity = Math.Max(1, capacity);
        }

        public int Capacity { get; }

        public int Count { get { lock (_lock) return _items.Count; } }

        public void Push(T item)
        {
            lock (_lock)
            {
                _items.AddFirst(item);
                if (_items.Count > Capacity)
                {
                    _items.RemoveLast();
                }
            }
        }

        /// <summary>Removes and returns the newest item (default when empty).</summary>
        public T Pop()
        {
            lock (_lock)
            {
                if (_items.Count == 0) return default(T);
                var first = _items.First.Value;
                _items.RemoveFirst();
                return first;
            }
        }

        /// <summary>The items, newest first.</summary>
        public List<T> GetAllItems()
        {
            lock (_lock) return _items.ToList();
        }
    }
}
