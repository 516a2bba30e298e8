/*
 * Wraps a List<Item> that belongs to one owner Item and is named by ListName, and guards reads and
 * writes with a lock on the collection instance itself. Local edits (Add, Insert, Move, Remove,
 * the indexer, Clear and the range methods) set each new item's parent, change _inner, initialize
 * new items if the owner was initialized, then publish the change through the model manager and
 * call the owner's OnListChanged. HandleListChanged dispatches change events by type; the handlers
 * taking BfKey resolve keys through the model manager and change _inner without publishing
 * anything. Enumeration and ForEach walk a copy, so the list can change while they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FennoVan.Backend.Model.Interfaces;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Interfaces;

namespace FennoVan.Backend.Model.Collections
{
    /// <summary>
    /// Implements IObservableList&lt;Item&gt; and IThreadSafeList&lt;Item&gt;; the second exposes
    /// the lock object and the raw list, so another such list can copy from this one under the
    /// right lock.
    /// </summary>
    public class ObservableCollection : IObservableList<Item>, IThreadSafeList<Item>
    {
        /// <summary>
        /// Backing store, read and written under lock(this), except through UnsafeGetInner, which
        /// hands out this live list.
        /// </summary>
        private readonly List<Item> _inner = new List<Item>();
        /// <summary>
        /// Becomes the parent of added items, decides through WasInitialized whether new items get
        /// initialized, and receives OnListChanged after each published change.
        /// </summary>
        private readonly Item _owner;
        private readonly IModelManager _modelManager;

        /// <summary>
        /// listname is the name used in every published event and OnListChanged call, and the name
        /// AmIThisList compares against.
        /// </summary>
        public ObservableCollection(Item owner, string listname, IModelManager manger)
        {
            ListName = listname;
            _owner = owner;
            _modelManager = manger;
        }

        public string ListName { get; }

        public int Count
        {
            get
            {
                lock (this)
                {
                    return _inner.Count;
                }
            }
        }

        public bool IsReadOnly
        {
            get
            {
                lock (this)
                {
                    // Reports the inner list's flag; for List<T> this is false, so the collection
                    // is writable.
                    return ((ICollection<Item>)_inner).IsReadOnly;
                }
            }
        }

        /// <summary>
        /// Plain string equality: ordinal and case-sensitive, against the name given at
        /// construction.
        /// </summary>
        internal bool AmIThisList(string listName)
        {
            return ListName == listName;
        }

        /// <summary>
        /// Walks a snapshot without holding the lock, so an item's initialization can change this
        /// list without disturbing the loop.
        /// </summary>
        internal void InitializeInternal(bool publish)
        {
            foreach (var item in this)
            {
                item.InitializeInternal(publish);
            }
        }
        /// <summary>
        /// Holds the lock for the whole pass. Monitor locks are reentrant, so an item's deletion
        /// that calls back into this list on the same thread does not block, while other threads
        /// wait until every item is done.
        /// </summary>
        internal void DeleteInternal()
        {
            lock (this)
            {
                foreach (var item in this)
                {
                    item.DeleteInternal();
                }
            }
        }
        /// <summary>
        /// Each item runs its own IterateAllTopDown over its subtree; the loop walks a snapshot of
        /// this list.
        /// </summary>
        internal void IterateTopDown(Action<Item> actionOnItem)
        {
            foreach (var item in this)
            {
                item.IterateAllTopDown(actionOnItem);
            }
        }
        internal void IterateTreeTopDown(Action<Item> actionOnItem)
        {
            foreach (var item in this)
            {
                item.IterateTreeTopDown(actionOnItem);
            }
        }
        /// <summary>
        /// Copies _inner under the lock; enumeration and ToList hand out this copy, so later
        /// changes to the collection don't show in it.
        /// </summary>
        private IList<Item> GetCopy()
        {
            lock (this)
            {
                return _inner.ToList();
            }
        }
        /// <summary>
        /// Returns a separate list; changing it leaves the collection unchanged.
        /// </summary>
        public IList<Item> ToList()
        {
            return GetCopy();
        }
        /// <summary>
        /// True when the owner's Id is not in internalItems; an empty set makes every owner
        /// external.
        /// </summary>
        public bool IsOwnerExternal(HashSet<BfKey> internalItems)
        {
            lock (this)
            {
                return !internalItems.Contains(_owner.Id);
            }
        }

        /// <summary>
        /// Enumerates a snapshot taken at call time, so a foreach over the collection may add or
        /// remove items without the inner list throwing InvalidOperationException.
        /// </summary>
        public IEnumerator<Item> GetEnumerator()
        {
            return GetCopy().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        /// <summary>
        /// Sets the parent through the dependency manager directly rather than the virtual
        /// SetParent, and, unlike Add, does not initialize, publish or notify the owner.
        /// </summary>
        internal void AddOnLoad(Item item)
        {
            lock (this)
            {
                item.DependencyManager.SetParent(_owner, this);
                _inner.Add(item);
            }
        }
        /// <summary>
        /// Inside the lock the order is parent, append, then OnItemAdded, which initializes the
        /// item if the owner was initialized, publishes the addition and calls owner.OnListChanged.
        /// </summary>
        public virtual void Add(Item item)
        {
            lock (this)
            {
                SetParent(item);
                _inner.Add(item);
                OnItemAdded(item);
            }
        }

        /// <summary>
        /// Removing the item first shifts later items down by one, so a target after the current
        /// position is decremented. Example: in [a,b,c,d,e,f], moving b (index 1) to 4 removes it,
        /// inserts at 3 and gives [a,c,d,b,e,f], with b just before e. The event carries the
        /// uncorrected newIndex, and the key-based OnItemMoved applies the same correction.
        /// </summary>
        public virtual void Move(Item item, int newIndex)
        {
            lock (this)
            {
                int currentIndex = _inner.IndexOf(item);

                int correctedNewIndex = newIndex;
                if (newIndex > currentIndex)
                {
                    correctedNewIndex--;
                }

                _inner.Remove(item);
                _inner.Insert(correctedNewIndex, item);
                OnItemMoved(item, currentIndex, newIndex);
            }
        }

        /// <summary>
        /// The items are copied before clearing so the cleared event can carry what was removed.
        /// </summary>
        public virtual void Clear()
        {
            lock (this)
            {
                var list = _inner.ToList();
                _inner.Clear();
                OnCleared(list);
            }
        }

        /// <summary>
        /// Calls Delete on each item of a snapshot without holding the lock; this method itself
        /// removes nothing from _inner.
        /// </summary>
        public virtual void DeleteAll()
        {
            foreach (var item in this)
            {
                item.Delete();
            }
        }

        public virtual bool Contains(Item item)
        {
            lock (this)
            {
                return _inner.Contains(item);
            }
        }

        /// <summary>
        /// The array needs room for Count items from arrayIndex, or List.CopyTo throws
        /// ArgumentException.
        /// </summary>
        public virtual void CopyTo(Item[] array, int arrayIndex)
        {
            lock (this)
            {
                _inner.CopyTo(array, arrayIndex);
            }
        }

        /// <summary>
        /// The index is read before removal because it is published with the event. If the item is
        /// absent, nothing is published and false is returned.
        /// </summary>
        public virtual bool Remove(Item item)
        {
            lock (this)
            {
                int index = _inner.IndexOf(item);
                if (!_inner.Remove(item))
                {
                    return false;
                }
                OnItemRemoved(item, index);
            }

            return true;
        }

        public virtual int IndexOf(Item item)
        {
            lock (this)
            {
                return _inner.IndexOf(item);
            }
        }

        /// <summary>
        /// index must lie in 0..Count, or List.Insert throws ArgumentOutOfRangeException.
        /// </summary>
        public virtual void Insert(int index, Item item)
        {
            lock (this)
            {
                SetParent(item);
                _inner.Insert(index, item);
                OnItemInserted(item, index);
            }
        }

        /// <summary>
        /// The new item takes beforeThis's position and pushes beforeThis one place later. If
        /// beforeThis is absent, IndexOf gives -1 and List.Insert throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public virtual void InsertBefore(Item beforeThis, Item item)
        {
            lock (this)
            {
                SetParent(item);
                var index = _inner.IndexOf(beforeThis);
                _inner.Insert(index, item);
                OnItemInserted(item, index);
            }
        }

        /// <summary>
        /// Inserts one place past afterThis. With afterThis at index 2 the item goes to 3; with
        /// afterThis last the index equals Count and the item is appended.
        /// </summary>
        public virtual void InsertAfter(Item afterThis, Item item)
        {
            lock (this)
            {
                SetParent(item);
                var index = _inner.IndexOf(afterThis) + 1;
                _inner.Insert(index, item);
                OnItemInserted(item, index);
            }
        }

        /// <summary>
        /// An index outside 0..Count-1 is ignored silently rather than throwing, and nothing is
        /// published.
        /// </summary>
        public virtual void RemoveAt(int index)
        {
            lock (this)
            {
                if (index < 0 || index >= _inner.Count)
                {
                    return;
                }

                Item item = _inner[index];
                _inner.RemoveAt(index);
                OnItemRemoved(item, index);
            }
        }
        public Item this[int index]
        {
            get
            {
                lock (this)
                {
                    return _inner[index];
                }
            }
            // The replaced item is read before it is overwritten so the set event can carry both
            // old and new items. An out-of-range index throws from the inner list.
            set
            {
                lock (this)
                {
                    SetParent(value);
                    Item original = _inner[index];
                    _inner[index] = value;
                    OnItemSet(original, value, index);
                }
            }
        }

        /// <summary>
        /// Dispatches on the event's concrete type, and event types not listed are ignored. The
        /// whole dispatch holds the lock, so the handlers' own lock(this) blocks simply re-enter it
        /// on this thread.
        /// </summary>
        public void HandleListChanged(Communication.Messaging.Data.ListChangedEvent e)
        {
            lock (this)
            {
                if (e is Communication.Messaging.Data.ListClearedEvent cleared)
                {
                    OnListCleared(cleared.Items);
                }
                else if (e is Communication.Messaging.Data.ListItemAddedEvent added)
                {
                    OnItemAdded(added.Item);
                }
                else if (e is Communication.Messaging.Data.ListItemRemovedEvent removed)
                {
                    OnItemRemoved(removed.Item);
                }
                else if (e is Communication.Messaging.Data.ListItemInsertedEvent inserted)
                {
                    OnItemInserted(inserted.Item, inserted.Index);
                }
                else if (e is Communication.Messaging.Data.ListItemSetEvent set)
                {
                    OnItemSet(set.NewItem, set.OldItem, set.Index);
                }
                else if (e is Communication.Messaging.Data.ListItemMovedEvent moved)
                {
                    OnItemMoved(moved.Item, moved.OldIndex, moved.NewIndex);
                }
                else if (e is Communication.Messaging.Data.ListRangeAddedEvent rangeadded)
                {
                    OnRangeAdded(rangeadded.Items);
                }
                else if (e is Communication.Messaging.Data.ListRangeInsertedEvent rangeinserted)
                {
                    OnRangeInserted(rangeinserted.Items, rangeinserted.Index);
                }
            }
        }

        /// <summary>
        /// Resolves each key through the model manager and skips keys that don't resolve. Each
        /// resolved item is parented and appended under the lock, then initialized outside it if
        /// the owner was initialized.
        /// </summary>
        private void OnRangeAdded(IEnumerable<BfKey> items)
        {
            foreach (var key in items)
            {
                if (_modelManager.TryResolve<Item>(key, out Item item))
                {

                    lock (this)
                    {
                        SetParent(item);
                        _inner.Add(item);
                    }
                    if (_owner.WasInitialized)
                    {
                        item?.Initialize(true);
                    }
                }
            }
            
        }

        /// <summary>
        /// index++ keeps the resolved items contiguous and in order: starting at 2, keys a, b and c
        /// land at 2, 3 and 4. A key that fails to resolve takes no slot.
        /// </summary>
        private void OnRangeInserted(IEnumerable<BfKey> items, int index)
        {
            foreach (var key in items)
            {
                if (_modelManager.TryResolve<Item>(key, out Item item))
                {
                    lock (this)
                    {
                        SetParent(item);
                        _inner.Insert(index++, item);
                    }
                    if (_owner.WasInitialized)
                    {
                        item?.Initialize(true);
                    }
                }
            }
        }
        /// <summary>
        /// The key is not used; the item at oldIndex is moved. When the target lies after the
        /// source the same decrement as Move applies, so oldIndex 1 and newIndex 4 reinsert at 3.
        /// </summary>
        private void OnItemMoved(BfKey key, int oldIndex, int newIndex)
        {
            lock (this)
            {
                var item = _inner[oldIndex];
                _inner.RemoveAt(oldIndex);
                _inner.Insert(newIndex > oldIndex ? newIndex - 1 : newIndex, item);
            }
        }
        private void OnItemInserted(BfKey key, int index)
        {
            if (_modelManager.TryResolve<Item>(key, out Item item))
            {
                lock (this)
                {
                    SetParent(item);
                    _inner.Insert(index, item);
                }
                if (_owner.WasInitialized)
                {
                    item?.Initialize(true);
                }
            }
            
        }

        /// <summary>
        /// Only the new key is resolved; the item at index is overwritten without consulting
        /// oldItem.
        /// </summary>
        private void OnItemSet(BfKey newItem, BfKey oldItem, int index)
        {
            if (_modelManager.TryResolve<Item>(newItem, out Item item))
            {
                lock (this)
                {
                    SetParent(item);
                    _inner[index] = item;
                }
                if (_owner.WasInitialized)
                {
                    item?.Initialize(true);
                }
            }
        }

        /// <summary>
        /// Removes the first occurrence of the resolved item. An unresolved key, or an item not in
        /// the list, changes nothing.
        /// </summary>
        private void OnItemRemoved(BfKey key)
        {
            if(_modelManager.TryResolve(key, out Item item))
            {
                lock (this)
                {
                    _inner.Remove(item);
                }
            }
        }

        private void OnItemAdded(BfKey key)
        {
            if (_modelManager.TryResolve<Item>(key, out Item item))
            {
                lock (this)
                {
                    SetParent(item);
                    _inner.Add(item);
                }
                if (_owner.WasInitialized)
                {
                    item?.Initialize(true);
                }
            }
            
        }
        /// <summary>
        /// The keys are not consulted; the whole list is emptied.
        /// </summary>
        private void OnListCleared(IEnumerable<BfKey> clearedItems)
        {
            lock (this)
            {
                _inner.Clear();
            }
        }

        /// <summary>
        /// Each Item-based handler runs after a local edit, with the caller's lock still held. It
        /// initializes new items when the owner has been initialized, publishes the change through
        /// the model manager, then calls owner.OnListChanged with this list's name.
        /// </summary>
        private void OnItemSet(Item oldItme, Item newItem, int index)
        {
            if (_owner.WasInitialized)
            {
                newItem?.Initialize(true);
            }
            _modelManager.PublishListItemSet(_owner, ListName, oldItme, newItem, index, true);
            _owner.OnListChanged(ListName);
        }

        private void OnItemAdded(Item item)
        {
            if (_owner.WasInitialized)
            {
                item?.Initialize(true);
            }
            _modelManager.PublishListItemAdded(_owner, ListName, item, true);
            _owner.OnListChanged(ListName);
        }

        /// <summary>
        /// The published newIndex is the caller's value, before Move's decrement.
        /// </summary>
        private void OnItemMoved(Item item, int oldIndex, int newIndex)
        {
            if (_owner.WasInitialized)
            {
                item?.Initialize(true);
            }
            _modelManager.PublishListItemMoved(_owner, ListName, item, oldIndex, newIndex, true);
            _owner.OnListChanged(ListName);
        }

        /// <summary>
        /// When the owner has been initialized, each item of the range is initialized, then the
        /// whole range is published as one event.
        /// </summary>
        private void OnRangeAdded(IEnumerable<Item> items)
        {
            if (_owner.WasInitialized)
            {
                foreach (var item in items)
                {
                    item?.Initialize(true);
                }
            }
            _modelManager.PublishListRangeAdded(_owner, ListName, items, true);
            _owner.OnListChanged(ListName);
        }

        private void OnRangeInserted(int index, IEnumerable<Item> items)
        {
            if (_owner.WasInitialized)
            {
                foreach (var item in items)
                {
                    item?.Initialize(true);
                }
            }
            _modelManager.PublishListRangeInserted(_owner, ListName, items, index, true);
            _owner.OnListChanged(ListName);
        }
        /// <summary>
        /// A removed item is not initialized; the handler only publishes and notifies.
        /// </summary>
        private void OnItemRemoved(Item item, int index)
        {
            _modelManager.PublishListItemRemoved(_owner, ListName, item, index, true);
            _owner.OnListChanged(ListName);
        }
        private void OnItemInserted(Item item, int index)
        {
            if (_owner.WasInitialized)
            {
                item?.Initialize(true);
            }
            _modelManager.PublishListItemInserted(_owner, ListName, item, index, true);
            _owner.OnListChanged(ListName);
        }

        /// <summary>
        /// The published event carries the snapshot that Clear took before emptying the list.
        /// </summary>
        private void OnCleared(IEnumerable<Item> items)
        {
            _modelManager.PublishListCleared(_owner, ListName, items, true);
            _owner.OnListChanged(ListName);
        }

        /// <summary>
        /// Virtual so subclasses can change parenting. Add, the Insert methods, the indexer setter,
        /// the range methods and the key-based add, insert and set handlers call it before an item
        /// enters _inner; AddOnLoad bypasses it.
        /// </summary>
        protected virtual void SetParent(Item item)
        {
            item.DependencyManager.SetParent(_owner, this);
        }

        #region IThreadSafeList
        /// <summary>
        /// With another thread-safe list as the source, the source is copied under its own lock
        /// first, so the items parented are the ones added. The two locks are never held together.
        /// </summary>
        public virtual void AddRange(IEnumerable<Item> source)
        {
            if (source is IThreadSafeList<Item> source2)
            {
                // sourceInner is a separate List, so later changes to the source do not alter what
                // is appended and published.
                List<Item> sourceInner;
                lock (source2.GetLock())
                {
                    sourceInner = source2.UnsafeGetInner().ToList();
                }
                lock (this)
                {
                    foreach (var item in sourceInner)
                    {
                        SetParent(item);
                    }
                    _inner.AddRange(sourceInner);
                    OnRangeAdded(sourceInner);
                }
            }
            else
            {
                lock (this)
                {
                    foreach (var item in source)
                    {
                        SetParent(item);
                    }
                    _inner.AddRange(source);
                    OnRangeAdded(source);
                }
            }
            if (_owner.WasInitialized)
            {
                foreach (var item in source)
                {
                    item.Initialize(true);
                }
            }
        }
        /// <summary>
        /// With a thread-safe source, this list's lock is taken first and the source's lock inside
        /// it, and the source's live inner list is inserted while both are held.
        /// </summary>
        public virtual void InsertRange(int index, IEnumerable<Item> source)
        {
            if (source is IThreadSafeList<Item> source2)
            {
                lock (this)
                {
                    lock (source2.GetLock())
                    {
                        var sourceInner = source2.UnsafeGetInner();
                        foreach (var item in source)
                        {
                            SetParent(item);
                        }
                        _inner.InsertRange(index, sourceInner);
                        OnRangeInserted(index, sourceInner);
                    }
                }
            }
            else
            {
                lock (this)
                {
                    foreach (var item in source)
                    {
                        SetParent(item);
                    }
                    // index must lie in 0..Count, or List.InsertRange throws
                    // ArgumentOutOfRangeException.
                    _inner.InsertRange(index, source);
                    OnRangeInserted(index, source);
                }
            }
            if (_owner.WasInitialized)
            {
                foreach (var item in source)
                {
                    item.Initialize(true);
                }
            }
        }
        /// <summary>
        /// If beforeThis is not in the list, the method returns at once. The return also skips the
        /// initialization loop after the locks, so no item is parented, inserted, published or
        /// initialized.
        /// </summary>
        public virtual void InsertRangeBefore(Item beforeThis, IEnumerable<Item> source)
        {
            if (source is IThreadSafeList<Item> source2)
            {
                lock (this)
                {
                    lock (source2.GetLock())
                    {
                        var sourceInner = source2.UnsafeGetInner();
                        if (!_inner.Contains(beforeThis))
                        {
                            return;
                        }
                        foreach (var item in source)
                        {
                            SetParent(item);
                        }
                        // The range starts at beforeThis's index: with beforeThis at 3 and two new
                        // items, they take 3 and 4 and beforeThis moves to 5.
                        var index = _inner.IndexOf(beforeThis);
                        _inner.InsertRange(index, sourceInner);
                        OnRangeInserted(index, sourceInner);
                    }
                }
            }
            else
            {
                lock (this)
                {
                    if (!_inner.Contains(beforeThis))
                    {
                        return;
                    }
                    foreach (var item in source)
                    {
                        SetParent(item);
                    }
                    var index = _inner.IndexOf(beforeThis);
                    _inner.InsertRange(index, source);
                    OnRangeInserted(index, source);
                }
            }
            if (_owner.WasInitialized)
            {
                foreach (var item in source)
                {
                    item.Initialize(true);
                }
            }
        }
        /// <summary>
        /// Returns early when afterThis is absent, as InsertRangeBefore does. Otherwise the range
        /// starts one past afterThis, so with afterThis at 0 the first new item lands at 1.
        /// </summary>
        public virtual void InsertRangeAfter(Item afterThis, IEnumerable<Item> source)
        {
            if (source is IThreadSafeList<Item> source2)
            {
                lock (this)
                {
                    lock (source2.GetLock())
                    {
                        if (!_inner.Contains(afterThis))
                        {
                            return;
                        }
                        var sourceInner = source2.UnsafeGetInner();
                        foreach (var item in source)
                        {
                            SetParent(item);
                        }
                        var index = _inner.IndexOf(afterThis) + 1;
                        _inner.InsertRange(index, sourceInner);
                        OnRangeInserted(index, sourceInner);
                    }
                }
            }
            else
            {
                lock (this)
                {
                    if (!_inner.Contains(afterThis))
                    {
                        return;
                    }
                    foreach (var item in source)
                    {
                        SetParent(item);
                    }
                    var index = _inner.IndexOf(afterThis) + 1;
                    _inner.InsertRange(index, source);
                    OnRangeInserted(index, source);
                }
            }
            if (_owner.WasInitialized)
            {
                foreach (var item in source)
                {
                    item.Initialize(true);
                }
            }
        }
        /// <summary>
        /// Returns null on an empty list rather than throwing.
        /// </summary>
        public Item FirstOrDefault()
        {
            lock(this)
            {
                return _inner.Count < 1 ? null : _inner[0];
            }
        }
        /// <summary>
        /// The predicate runs while the lock is held.
        /// </summary>
        public Item FirstOrDefault(Func<Item, bool> predicate)
        {
            lock (this)
            {
                return _inner.FirstOrDefault(predicate);
            }
        }
        public bool Any()
        {
            lock (this)
            {
                return _inner.Count > 0;
            }
        }
        public bool Any(Func<Item, bool> predicate)
        {
            lock (this)
            {
                return _inner.Any(predicate);
            }
        }
        public Item Find(Predicate<Item> predicate)
        {
            lock (this)
            {
                return _inner.Find(predicate);
            }
        }
        /// <summary>
        /// List.FindAll builds a new list, so the result does not track later changes.
        /// </summary>
        public List<Item> FindAll(Predicate<Item> predicate)
        {
            lock (this)
            {
                return _inner.FindAll(predicate);
            }
        }
        /// <summary>
        /// These queries return snapshots of their results, built entirely under the lock.
        /// </summary>
        public IEnumerable<TR> Select<TR>(Func<Item, TR> selector)
        {
            lock (this)
            {
                return _inner.Select(selector).ToList();
            }
        }
        public IEnumerable<Item> Where(Func<Item, bool> predicate)
        {
            lock (this)
            {
                return _inner.Where(predicate).ToList();
            }
        }
        public IEnumerable<TC> OfType<TC>()
        {
            lock (this)
            {
                return _inner.OfType<TC>().ToList();
            }
        }
        /// <summary>
        /// Throws InvalidOperationException on an empty list, unlike FirstOrDefault().
        /// </summary>
        public Item First()
        {
            lock (this)
            {
                return _inner.First();
            }
        }
        /// <summary>
        /// Throws InvalidOperationException on an empty list.
        /// </summary>
        public Item Last()
        {
            lock (this)
            {
                return _inner.Last();
            }
        }
        /// <summary>
        /// Runs the action on a snapshot outside the lock, so the action may change this
        /// collection; items added during the loop are not visited.
        /// </summary>
        public void ForEach(Action<Item> action)
        {
            foreach (var item in this)
            {
                action(item);
            }
        }

        /// <summary>
        /// The collection instance is the object this class's methods lock on, so another list that
        /// locks it excludes them.
        /// </summary>
        object IThreadSafeList<Item>.GetLock()
        {
            return this;
        }
        /// <summary>
        /// Hands out the live backing list; callers must hold GetLock() while using it, as the
        /// range methods do with their sources.
        /// </summary>
        IList<Item> IThreadSafeList<Item>.UnsafeGetInner()
        {
            return _inner;
        }
        #endregion
    }
}
