/*
 * Combines resolving, publishing and creating model items in one manager, and adds item
 * registration, status notices, update scheduling and renaming. IModelPublisher declares one
 * method per kind of change event: creation, deletion, dependency, property, list, transform and
 * geometry changes.
 */
using System.Collections.Generic;
using FennoVan.Communication.Messaging;
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.StatusObjects;

namespace FennoVan.Backend.Model.Interfaces
{
    public interface IModelManager : IModelResolver, IModelPublisher, IModelFactory
    {
        /// <summary>
        /// Ties a publish callback and sender component to a given thread id.
        /// </summary>
        void RegisterPublisherContext(int threadId, SenderComponent sender, System.Action<Event> publish);
        T Clone<T>(T item) where T : Item;
        void RegisterItem(Item item);
        void Notify(StatusObject status);
        /// <summary>
        /// Alignment and BestFitAlignment call this when their dependencies or reference target
        /// change.
        /// </summary>
        void ScheduleUpdate(Item item);
        /// <summary>
        /// These two members have the same signatures as those of IUniqueNamesService.
        /// </summary>
        bool CanRenameTo(Item item, string name);
        void UpdateName(Item item, string name);
    }

    public interface IModelPublisher
    {
        void Publish(Event message);
        void PublishCreated(Item item);
        void PublishDeleted(Item item);
        void PublishDependencyChanged(Item item);
        /// <summary>
        /// Most publish methods default isUndoable to true, so a caller must pass false explicitly
        /// for a change that is not meant to be undoable.
        /// </summary>
        void PublishPropertyChanged(Item item, string propertyName, object oldValue, object newValue, bool isUndoable = true);
        void PublishListCleared(Item listParent, string listName, IEnumerable<Item> items, bool isUndoable = true);
        void PublishListItemAdded(Item listParent, string listName, Item item, bool isUndoable = true);
        /// <summary>
        /// A removal carries the index the item had; a move carries both its old and new index.
        /// </summary>
        void PublishListItemRemoved(Item listParent, string listName, Item item, int index, bool isUndoable = true);
        void PublishListItemInserted(Item listParent, string listName, Item item, int index, bool isUndoable = true);
        void PublishListItemSet(Item listParent, string listName, Item oldItem, Item newItem, int index, bool isUndoable = true);
        void PublishListItemMoved(Item listParent, string listName, Item item, int oldIndex, int newIndex, bool isUndoable = true);
        void PublishListRangeAdded(Item listParent, string listName, IEnumerable<Item> items, bool isUndoable = true);
        void PublishListRangeInserted(Item listParent, string listName, IEnumerable<Item> items, int index, bool isUndoable = true);
        void PublishTransformChanged(Item item, Transform oldTransform, Transform transform, bool isUndoable = true);
        void PublishGeometryChanged(Item geometry);
    }
}
