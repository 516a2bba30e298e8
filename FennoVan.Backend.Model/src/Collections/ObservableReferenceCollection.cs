/*
 * A list of model Items that belongs to an owner Item and is named by ListName. Each local change
 * runs under lock(this), registers or unregisters this collection with the item's
 * DependencyManager, and publishes the change through the model manager. HandleListChanged takes
 * an incoming change event and dispatches it by type. The key-based callbacks resolve each key
 * through the model manager and change the inner list without publishing anything. Reads either
 * run under the lock or work on a snapshot copy, so an enumeration never sees a change made while
 * it runs.
 */
namespace FennoVan.Backend.Model.Collections {

    using Communication.Messaging.Data;
    using BfKey = LanreFen.FennoVan.Core.Data.BfKey;
    using LanreFen.FennoVan.Core.Interfaces;
    using Interfaces;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// IThreadSafeList exposes the monitor and the raw list, so another collection can copy from
    /// this one under its lock, as AddRange does.
    /// </summary>
    public class ObservableReferenceCollection : IObservableList<Item>, IThreadSafeList<Item> {
        /// <summary>
        /// Guarded by lock(this). Every member that touches it takes that lock, except
        /// UnsafeGetInner.
        /// </summary>
        private readonly List<Item> _inner = new List<Item>();
        protected readonly Item _owner;
        /// <summary>
        /// Used both to publish local changes and to resolve keys in incoming ones.
        /// </summary>
        private readonly IModelManager _modelManager;

        public ObservableReferenceCollection(Item owner, string listname, IModelManager manger) {
            ListName = listname;
            _owner = owner;
            _modelManager = manger;
        }

        public string ListName { get; }

        public int Count {
            get {
                lock (this) {
                    return _inner.Count;
                }
            }
        }

        /// <summary>
        /// List&lt;T&gt; reports false here, so the collection is always writable.
        /// </summary>
        public bool IsReadOnly {
            get {
                lock (this) {
                    return ((ICollection<Item>) _inner).IsReadOnly;
                }
            }
        }


        /// <summary>
        /// The snapshot is taken under the lock. The caller can use it after the lock is released,
        /// and later changes do not show up in it.
        /// </summary>
        private IList<Item> GetCopy() {
            lock (this) {
                return _inner.ToList();
            }
        }

        public IList<Item> ToList() {
            return GetCopy();
        }

        /// <summary>
        /// True when the owner's Id is not among the given keys.
        /// </summary>
        public bool IsOwnerExternal(HashSet<BfKey> internalItems) {
            lock (this) {
                return !(internalItems.Contains(_owner.Id));
            }
        }

        /// <summary>
        /// Gives access to the unsafe list. WARNING: Not thread safe!
        /// </summary>
        IList<Item> IThreadSafeList<Item>.UnsafeGetInner() { return _inner; }

        /// <summary>
        /// Removes and unregisters every item without publishing anything, unlike Clear. Removing
        /// inside the loop works because foreach over this walks a snapshot, not _inner.
        /// </summary>
        internal void DeleteInternal() {
            lock (this) {
                foreach (var item in this) {
                    _inner.Remove(item);
                    UnregisterContainingCollection(item);
                }
            }
        }

        /// <summary>
        /// Calls IterateAllTopDown on each item of a snapshot. The lock is not held while the
        /// actions run.
        /// </summary>
        internal void IterateTopDown(Action<Item> actionOnItem) {
            foreach (var item in this) {
                item.IterateAllTopDown(actionOnItem);
            }
        }

        /// <summary>
        /// Same as IterateTopDown, but uses each item's IterateTreeTopDown.
        /// </summary>
        internal void IterateTreeTopDown(Action<Item> actionOnItem) {
            foreach (var item in this) {
                item.IterateTreeTopDown(actionOnItem);
            }
        }

        /// <summary>
        /// Enumerates a copy. ForEach, the iterate methods and callers' foreach loops therefore
        /// hold no lock and do not fail when the list changes meanwhile; they simply do not see the
        /// change.
        /// </summary>
        public IEnumerator<Item> GetEnumerator() {
            return GetCopy().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }


        /// <summary>
        /// Adds, registers and publishes under one lock. Duplicates are accepted, and each Add
        /// registers the item again.
        /// </summary>
        public virtual void Add(Item item) {
            lock (this) {
                _inner.Add(item);
                RegisterContainingCollection(item);
                OnItemAdded(item);
            }
        }

        /// <summary>
        /// newIndex is the position, in the current list, before which the item should end up.
        /// </summary>
        public virtual void Move(Item item, int newIndex) {
            lock (this) {
                var oldIndex = _inner.IndexOf(item);
                var actualnewIndex = newIndex;
                // Removing the item shifts later positions down by one. Example: moving A from 0
                // to 3 in [A,B,C,D] removes A, lowers 3 to 2 and gives [B,C,A,D]. The requested 3,
                // not 2, is published.
                if (newIndex > oldIndex) {
                    actualnewIndex--;
                }
                _inner.Remove(item);
                _inner.Insert(actualnewIndex, item);
                OnItemMoved(item, oldIndex, newIndex);
            }
        }

        /// <summary>
        /// Items are unregistered first. A copy is taken before clearing, so the published event
        /// still carries the removed items.
        /// </summary>
        public virtual void Clear() {
            lock (this) {
                foreach (var item in _inner) {
                    UnregisterContainingCollection(item);
                }

                var oldItems = _inner.ToList();
                _inner.Clear();
                OnCleared(oldItems);
            }
        }


        public virtual bool Contains(Item item) {
            lock (this) {
                return _inner.Contains(item);
            }
        }


        public virtual void CopyTo(Item[] array, int arrayIndex) {
            lock (this) {
                _inner.CopyTo(array, arrayIndex);
            }
        }

        /// <summary>
        /// A missing item returns false and publishes nothing.
        /// </summary>
        public virtual bool Remove(Item item) {
            lock (this) {
                // The index is taken before removal, so the event carries the position the item
                // had.
                var index = _inner.IndexOf(item);
                if (!_inner.Remove(item)) {
                    return false;
                }

                UnregisterContainingCollection(item);
                OnItemRemoved(item, index);
            }
            return true;
        }

        public virtual int IndexOf(Item item) {
            lock (this) {
                return _inner.IndexOf(item);
            }
        }

        /// <summary>
        /// index must lie in 0..Count. Otherwise List.Insert throws before anything is registered
        /// or published.
        /// </summary>
        public virtual void Insert(int index, Item item) {
            lock (this) {
                _inner.Insert(index, item);
                RegisterContainingCollection(item);
                OnItemInserted(item, index);
            }
        }
        
        /// <summary>
        /// beforeThis must be in the list. Otherwise IndexOf gives -1 and Insert throws.
        /// </summary>
        public virtual void InsertBefore(Item beforeThis, Item item) {
            lock (this) {
                var index = _inner.IndexOf(beforeThis);
                _inner.Insert(index, item);
                RegisterContainingCollection(item);
                OnItemInserted(item, index);
            }
        }

        /// <summary>
        /// afterThis at position 2 gives index 3. A missing afterThis gives -1 + 1 = 0, so the item
        /// goes to the front.
        /// </summary>
        public virtual void InsertAfter(Item afterThis, Item item) {
            lock (this) {
                var index = _inner.IndexOf(afterThis) + 1;
                _inner.Insert(index, item);
                RegisterContainingCollection(item);
                OnItemInserted(item, index);
            }
        }


        /// <summary>
        /// An out-of-range index is ignored without throwing or publishing.
        /// </summary>
        public virtual void RemoveAt(int index) {
            lock (this) {
                if (index < 0 || index >= _inner.Count) {
                    return;
                }

                var oldItem = _inner[index];
                _inner.RemoveAt(index);
                UnregisterContainingCollection(oldItem);
                OnItemRemoved(oldItem, index);
            }
        }

        /// <summary>
        /// Every add and insert path calls this per item. Subclasses override it to add
        /// notifications.
        /// </summary>
        protected virtual void RegisterContainingCollection(Item item) {
            item.DependencyManager.Register(this);
        }

        /// <summary>
        /// Every removal path, Clear and the indexer setter call this for the items that leave the
        /// list.
        /// </summary>
        protected virtual void UnregisterContainingCollection(Item item) {
            item.DependencyManager.Unregister(this);
        }

        /// <summary>
        /// The source list is copied under its own lock before this list is locked, so the two
        /// locks are never held together.
        /// </summary>
        public virtual void AddRange(IEnumerable<Item> source) {
            if (source is IThreadSafeList<Item>) {
                // ReSharper disable once SuspiciousTypeConversion.Global
                var otherList = (IThreadSafeList<Item>) source;
                List<Item> otherListUnsafeItems;
                lock (otherList.GetLock()) {
                    otherListUnsafeItems = otherList.UnsafeGetInner().ToList();
                }
                lock (this) {
                    _inner.AddRange(otherListUnsafeItems);
                    foreach (var item in otherListUnsafeItems) {
                        RegisterContainingCollection(item);
                    }

                    // The snapshot, not the source list, is published, so later changes to the
                    // source do not alter the event.
                    OnRangeAdded(otherListUnsafeItems);
                }
            } else {
                // A plain enumerable is walked by List.AddRange, by the registration loop and
                // again by the publisher, so it must yield the same items each time.
                lock (this) {
                    _inner.AddRange(source);
                    foreach (var item in source) {
                        RegisterContainingCollection(item);
                    }

                    OnRangeAdded(source);
                }
            }
        }

        /// <summary>
        /// Locks this list then the source list; same enumeration rules as AddRange.
        /// </summary>
        public virtual void InsertRange(int index, IEnumerable<Item> source) {
            if (source is IThreadSafeList<Item>) {
                // ReSharper disable once SuspiciousTypeConversion.Global
                var otherList = (IThreadSafeList<Item>) source;
                // Both locks are held while the source's raw list is inserted, registered and
                // published.
                lock (this) {
                    lock (otherList.GetLock()) {
                        var otherListUnsafeItems = otherList.UnsafeGetInner();
                        _inner.InsertRange(index, otherListUnsafeItems);
                        foreach (var item in otherListUnsafeItems) {
                            RegisterContainingCollection(item);
                        }

                        OnRangeInserted(index, otherListUnsafeItems);
                    }
                }
            } else {
                lock (this) {
                    _inner.InsertRange(index, source);
                    foreach (var item in source) {
                        RegisterContainingCollection(item);
                    }
                    OnRangeInserted(index, source);
                }
            }
        }

        /// <summary>
        /// beforeThis must be in the list, as for InsertBefore.
        /// </summary>
        public virtual void InsertRangeBefore(Item beforeThis, IEnumerable<Item> source) {
            if (source is IThreadSafeList<Item>) {
                // ReSharper disable once SuspiciousTypeConversion.Global
                var otherList = (IThreadSafeList<Item>) source;
                lock (this) {
                    lock (otherList.GetLock()) {
                        var otherListUnsafeItems = otherList.UnsafeGetInner();
                        var index = _inner.IndexOf(beforeThis);
                        _inner.InsertRange(index, otherListUnsafeItems);
                        foreach (var item in otherListUnsafeItems) {
                            RegisterContainingCollection(item);
                        }

                        OnRangeInserted(index, otherListUnsafeItems);
                    }
                }
            } else {
                lock (this) {
                    var index = _inner.IndexOf(beforeThis);
                    _inner.InsertRange(index, source);
                    foreach (var item in source) {
                        RegisterContainingCollection(item);
                    }

                    OnRangeInserted(index, source);
                }
            }
        }

        public virtual void InsertRangeAfter(Item afterThis, IEnumerable<Item> source) {
            if (source is IThreadSafeList<Item>) {
                // ReSharper disable once SuspiciousTypeConversion.Global
                var otherList = (IThreadSafeList<Item>) source;
                lock (this) {
                    lock (otherList.GetLock()) {
                        var otherListUnsafeItems = otherList.UnsafeGetInner();
                        // A missing afterThis inserts the range at the front, as InsertAfter does.
                        var index = _inner.IndexOf(afterThis) + 1;
                        _inner.InsertRange(index, otherListUnsafeItems);
                        foreach (var item in otherListUnsafeItems) {
                            RegisterContainingCollection(item);
                        }

                        OnRangeInserted(index, otherListUnsafeItems);
                    }
                }
            } else {
                lock (this) {
                    var index = _inner.IndexOf(afterThis) + 1;
                    _inner.InsertRange(index, source);
                    foreach (var item in source) {
                        RegisterContainingCollection(item);
                    }

                    OnRangeInserted(index, source);
                }
            }

        }

        /// <summary>
        /// Returns null when the list is empty, where First throws.
        /// </summary>
        public Item FirstOrDefault() {
            lock (this) {
                return _inner.Count < 1 ? null : _inner[0];
            }
        }

        /// <summary>
        /// The predicate runs under the lock, so it must not wait on another thread that needs this
        /// collection.
        /// </summary>
        public Item FirstOrDefault(Func<Item, bool> predicate) {
            lock (this) {
                return _inner.FirstOrDefault(predicate);
            }
        }

        public bool Any() {
            lock (this) {
                return _inner.Count > 0;
            }
        }

        public bool Any(Func<Item, bool> predicate) {
            lock (this) {
                return _inner.Any(predicate);
            }
        }

        public Item Find(Predicate<Item> predicate) {
            lock (this) {
                return _inner.Find(predicate);
            }
        }

        /// <summary>
        /// Returns a new list, so changes to it do not reach the collection.
        /// </summary>
        public List<Item> FindAll(Predicate<Item> predicate) {
            lock (this) {
                return _inner.FindAll(predicate);
            }
        }

        /// <summary>
        /// The LINQ queries run under the lock and their results are copied.
        /// </summary>
        public IEnumerable<TR> Select<TR>(Func<Item, TR> selector) {
            lock (this) {
                return _inner.Select(selector).ToList();
            }
        }

        public IEnumerable<Item> Where(Func<Item, bool> predicate) {
            lock (this) {
                return _inner.Where(predicate).ToList();
            }
        }

        public IEnumerable<TC> OfType<TC>() {
            lock (this) {
                return _inner.OfType<TC>().ToList();
            }
        }

        /// <summary>
        /// Throws on an empty list, as LINQ First does.
        /// </summary>
        public Item First() {
            lock (this) {
                return _inner.First();
            }
        }

        /// <summary>
        /// Throws on an empty list, as LINQ Last does.
        /// </summary>
        public Item Last() {
            lock (this) {
                return _inner.Last();
            }
        }

        /// <summary>
        /// Deletes all Items in this collection. If they are not owned they will only be removed from this list.
        /// </summary>
        public void DeleteAll() {
            // Only calls Clear: items are unregistered and removed and one clear event is
            // published. Nothing here deletes the items themselves.
            Clear();
        }

        /// <summary>
        /// The action runs on a snapshot outside the lock, so it may change this collection.
        /// </summary>
        public void ForEach(Action<Item> action) {
            foreach (var item in this) {
                action(item);
            }
        }

        /// <summary>
        /// Returns this, the monitor every member locks. A caller holding it keeps all other access
        /// out.
        /// </summary>
        object IThreadSafeList<Item>.GetLock() { return this; }

        /// <summary>
        /// The setter publishes the change, registers the new item and unregisters the old
        /// one.
        /// </summary>
        public Item this[int index] {
            get {
                lock (this) {
                    return _inner[index];
                }
            }
            set {
                lock (this) {
                    var oldItme = _inner[index];
                    _inner[index] = value;
                    // Setting the same item skips unregistering but still registers it again and
                    // publishes.
                    if (oldItme != value) UnregisterContainingCollection(oldItme);
                    RegisterContainingCollection(value);
                    OnItemSet(oldItme, value, index);
                }
            }
        }


        /// <summary>
        /// Events are tested by concrete type in turn. The first match returns, and an event of no
        /// listed type is ignored. The lock is reentrant, so callbacks that take lock(this) again
        /// do not block.
        /// </summary>
        public virtual void HandleListChanged(ListChangedEvent e) {
            lock (this) {
                var clearedEvent = e as ListClearedEvent;
                if (clearedEvent != null) {
                    OnListCleared(clearedEvent.Items);
                    return;
                }

                var addedEvent = e as ListItemAddedEvent;
                if (addedEvent != null) {
                    OnItemAdded(addedEvent.Item);
                    return;
                }

                var removedEvent = e as ListItemRemovedEvent;
                if (removedEvent != null) {
                    OnItemRemoved(removedEvent.Item);
                    return;
                }

                var insertedEvent = e as ListItemInsertedEvent;
                if (insertedEvent != null) {
                    OnItemInserted(insertedEvent.Item, insertedEvent.Index);
                    return;
                }

                var setEvent = e as ListItemSetEvent;
                if (setEvent != null) {
                    // The key-based set callback takes (new, old, index), which matches the order
                    // of arguments here.
                    OnItemSet(setEvent.NewItem, setEvent.OldItem, setEvent.Index);
                    return;
                }

                var movedEvent = e as ListItemMovedEvent;
                if (movedEvent != null) {
                    OnItemMoved(movedEvent.Item, movedEvent.OldIndex, movedEvent.NewIndex);
                    return;
                }

                var rangeAddedEvent = e as ListRangeAddedEvent;
                if (rangeAddedEvent != null) {
                    OnRangeAdded(rangeAddedEvent.Items);
                    return;
                }

                var rangeInsertedEvent = e as ListRangeInsertedEvent;
                if (rangeInsertedEvent != null) {
                    OnRangeInserted(rangeInsertedEvent.Items, rangeInsertedEvent.Index);
                }
            }
        }
        
        #region Callbacks
        /// <summary>
        /// Keys that do not resolve are skipped. Resolved items are appended and registered, and
        /// nothing is published.
        /// </summary>
        private void OnRangeAdded(IEnumerable<BfKey> items) {
            foreach (var key in items) {
                Item item;

                if (_modelManager.TryResolve(key, out item)) {
                    lock (this) {
                        _inner.Add(item);
                        RegisterContainingCollection(item);
                    }
                }
            }
        }

        /// <summary>
        /// index++ keeps the keys in order, and skipped keys use no slot. Example: keys k1,k2,k3 at
        /// 2 with k2 unresolved put k1 at 2 and k3 at 3.
        /// </summary>
        private void OnRangeInserted(IEnumerable<BfKey> items, int index) {
            foreach (var key in items) {
                Item item;
                if (_modelManager.TryResolve(key, out item)) {
                    lock (this) {
                        _inner.Insert(index++, item);
                        RegisterContainingCollection(item);
                    }
                }
            }
        }

        /// <summary>
        /// The message carries the requested index, so the same adjustment as in Move is made.
        /// </summary>
        private void OnItemMoved(BfKey key, int oldIndex, int newIndex) {
            // The key is not used; the item is taken from oldIndex.
            lock (this) {
                var item = _inner[oldIndex];
                _inner.RemoveAt(oldIndex);
                _inner.Insert(newIndex > oldIndex ? newIndex - 1 : newIndex, item);
            }
        }

        /// <summary>
        /// An unresolved key leaves the list unchanged. A resolved item is inserted at the received
        /// index and registered.
        /// </summary>
        private void OnItemInserted(BfKey key, int index) {
            Item item;
            if (_modelManager.TryResolve(key, out item)) {
                lock (this) {
                    _inner.Insert(index, item);
                    RegisterContainingCollection(item);
                }
            }
        }

        /// <summary>
        /// The replaced item is unregistered, as in the indexer.
        /// </summary>
        private void OnItemSet(BfKey newItem, BfKey oldItem, int index) {
            // The old key is not used. The item currently at index is the one replaced.
            Item item;
            if (_modelManager.TryResolve(newItem, out item)) {
                lock (this) {
                    var replaced = _inner[index];
                    _inner[index] = item;
                    if (replaced != item) UnregisterContainingCollection(replaced);
                    RegisterContainingCollection(item);
                }
            }
        }

        /// <summary>
        /// The event carries no index, so the first occurrence of the resolved item is removed.
        /// </summary>
        private void OnItemRemoved(BfKey key) {
            Item item;
            if (_modelManager.TryResolve(key, out item)) {
                lock (this) {
                    _inner.Remove(item);
                    UnregisterContainingCollection(item);
                }
            }
        }

        private void OnItemAdded(BfKey key) {
            Item item;
            if (_modelManager.TryResolve(key, out item)) {
                lock (this) {
                    _inner.Add(item);
                    RegisterContainingCollection(item);
                }
            }
        }

        /// <summary>
        /// The listed keys are not used: the whole local list is unregistered and cleared.
        /// </summary>
        private void OnListCleared(IEnumerable<BfKey> clearedItems) {
            lock (this) {
                foreach (var item in _inner) {
                    UnregisterContainingCollection(item);
                }
                _inner.Clear();
            }
        }

        #endregion

        #region Publishing

        /// <summary>
        /// Each publisher passes the owner and ListName, so receivers can tell which list of which
        /// item changed.
        /// </summary>
        private void OnItemSet(Item oldItme, Item newItem, int index) {
            _modelManager.PublishListItemSet(_owner, ListName, oldItme, newItem, index, true);
        }

        private void OnItemAdded(Item item) {
            _modelManager.PublishListItemAdded(_owner, ListName, item, true);
        }

        private void OnItemMoved(Item item, int oldIndex, int newIndex) {
            _modelManager.PublishListItemMoved(_owner, ListName, item, oldIndex, newIndex, true);
        }

        /// <summary>
        /// Receives the items as passed in. On the AddRange path with an IThreadSafeList source,
        /// that is the snapshot copy.
        /// </summary>
        private void OnRangeAdded(IEnumerable<Item> items) {
            _modelManager.PublishListRangeAdded(_owner, ListName, items, true);
        }

        private void OnRangeInserted(int index, IEnumerable<Item> items) {
            _modelManager.PublishListRangeInserted(_owner, ListName, items, index, true);
        }

        private void OnItemRemoved(Item item, int index) {
            _modelManager.PublishListItemRemoved(_owner, ListName, item, index, true);
        }

        private void OnItemInserted(Item item, int index) {
            _modelManager.PublishListItemInserted(_owner, ListName, item, index, true);
        }

        private void OnCleared(IEnumerable<Item> items) {
            _modelManager.PublishListCleared(_owner, ListName, items, true);
        }

        #endregion
    }
}
