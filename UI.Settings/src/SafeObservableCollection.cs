/*
 * Keeps a list that any thread may change and reports each change to binding-style listeners.
 * Every change, whether through Collection<T>'s Add, Insert, Remove and indexer overrides or
 * through the extra range, stack and move methods, alters Items while holding _lock, then calls
 * Raise after the lock is released. Raise drops the event while events are shut off. Otherwise it
 * raises Count (when the size changed), Item[] and CollectionChanged, passing them through the
 * creating thread's SynchronizationContext when NeverOnUiThread is false. Enumeration works on a
 * copy taken under the lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;

namespace UI.Settings
{
    /// <summary>
    /// An observable collection that may be changed from any thread. Changes are made under the
    /// lock (GetLockObject) and the change events are raised after it is released. Unless
    /// NeverOnUiThread, the events are raised on the thread the collection was created on (the UI
    /// thread, through its SynchronizationContext). While ShutOffCollectionChangedEventsOnUiThread
    /// is set no change event is raised; clearing it raises one Reset.
    /// </summary>
    [Serializable]
    public class SafeObservableCollection<T> : Collection<T>, IEnumerable<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        [NonSerialized] private object _lock = new object();
        /// <summary>
        /// Captured at construction. It is null when the creating thread has no context, and after
        /// formatter deserialization, which runs no field initializers (OnDeserialized recreates
        /// only _lock). In either case Raise uses the changing thread.
        /// </summary>
        [NonSerialized] private SynchronizationContext _context = SynchronizationContext.Current;
        [NonSerialized] private bool _eventsShutOff;

        [field: NonSerialized]
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public SafeObservableCollection()
        {
        }

        /// <summary>
        /// Copies the source into a new list, so later changes to the source are not seen; null
        /// gives an empty collection.
        /// </summary>
        public SafeObservableCollection(IEnumerable<T> items) : base(items?.ToList() ?? new List<T>())
        {
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) => _lock = new object();

        /// <summary>False: change events go to the creating (UI) thread. True (default): raised on the changing thread.</summary>
        public bool NeverOnUiThread { get; set; } = true;

        public bool ShutOffCollectionChangedEventsOnUiThread
        {
            get => _eventsShutOff;
            set
            {
                var wasOff = _eventsShutOff;
                _eventsShutOff = value;
                // Only a change from off to on raises a Reset, so listeners catch up on whatever
                // changed while events were off; setting false when already false raises nothing.
                if (wasOff && !value)
                {
                    RaiseReset();
                }
            }
        }

        public object GetLockObject() => _lock;

        public void AddRange(IEnumerable<T> items)
        {
            // The source is copied before taking the lock, so its enumeration runs unlocked; the
            // whole batch then reports one Reset instead of one Add per item.
            var toAdd = items?.ToList();
            if (toAdd == null || toAdd.Count == 0) return;
            lock (_lock)
            {
                foreach (var item in toAdd) Items.Add(item);
            }
            RaiseReset();
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            var toRemove = items?.ToList();
            if (toRemove == null || toRemove.Count == 0) return;
            bool any = false;
            lock (_lock)
            {
                // Each entry removes only the first equal item: removing [a] from [a, a, b] leaves
                // [a, b]. Reset is raised only if something was removed.
                foreach (var item in toRemove) any |= Items.Remove(item);
            }
            if (any) RaiseReset();
        }

        /// <summary>Adds the item unless it is already held; true when added.</summary>
        public bool AddIfNew(T item)
        {
            int index;
            // The check and the add share one lock, so two threads cannot both add the same item,
            // and the index is read before another thread can append.
            lock (_lock)
            {
                if (Items.Contains(item)) return false;
                Items.Add(item);
                index = Items.Count - 1;
            }
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index), true);
            return true;
        }

        /// <summary>Puts the item on top (index 0) of the collection used as a stack.</summary>
        public void Push(T item) => Insert(0, item);

        /// <summary>Takes the top (index 0) item off, or default when empty.</summary>
        public T Pop()
        {
            T item;
            lock (_lock)
            {
                // An empty collection returns default without raising any event.
                if (Items.Count == 0) return default(T);
                item = Items[0];
                Items.RemoveAt(0);
            }
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, 0), true);
            return item;
        }

        public void Move(int oldIndex, int newIndex)
        {
            T item;
            // Changes Items directly rather than through RemoveItem and InsertItem, so only one
            // Move event is raised. For example, Move(0, 2) on [a, b, c] removes a to give [b, c],
            // then inserts it at 2, giving [b, c, a].
            lock (_lock)
            {
                item = Items[oldIndex];
                Items.RemoveAt(oldIndex);
                Items.Insert(newIndex, item);
            }
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex), false);
        }

        public new IEnumerator<T> GetEnumerator()
        {
            List<T> copy;
            // The copy lets callers enumerate while other threads change the collection; changes
            // made after the copy are not seen.
            lock (_lock) copy = Items.ToList();
            return copy.GetEnumerator();
        }

        /// <summary>
        /// Points the interface at the copying enumerator, so LINQ and other IEnumerable&lt;T&gt;
        /// callers also get the copy.
        /// </summary>
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();

        protected override void InsertItem(int index, T item)
        {
            lock (_lock) base.InsertItem(index, item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index), true);
        }

        protected override void RemoveItem(int index)
        {
            T item;
            lock (_lock)
            {
                item = Items[index];
                base.RemoveItem(index);
            }
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index), true);
        }

        protected override void SetItem(int index, T item)
        {
            T old;
            lock (_lock)
            {
                old = Items[index];
                base.SetItem(index, item);
            }
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, old, index), false);
        }

        protected override void ClearItems()
        {
            lock (_lock) base.ClearItems();
            RaiseReset();
        }

        private void RaiseReset() => Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset), true);

        private void Raise(NotifyCollectionChangedEventArgs args, bool countChanged)
        {
            if (_eventsShutOff)
            {
                return;
            }
            void RaiseAll()
            {
                if (countChanged)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
                }
                // "Item[]" is the name that bindings to the indexer listen for. Count is raised
                // only when countChanged is set, so Move and Replace leave it out.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
                CollectionChanged?.Invoke(this, args);
            }

            var context = _context;
            // Send waits until the handlers finish on the context's thread; a caller already on
            // that thread raises the events directly.
            if (!NeverOnUiThread && context != null && SynchronizationContext.Current != context)
            {
                context.Send(_ => RaiseAll(), null);
            }
            else
            {
                RaiseAll();
            }
        }
    }
}
