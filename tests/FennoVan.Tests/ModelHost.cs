/*
 * Serves the model layer as the manager and factory it calls back into during tests. Items are
 * built by reflection through constructors of any visibility, with this host as the first
 * argument. They are registered by Id for later lookup and converted between model and data form
 * by converters created per call. Each Publish method wraps its arguments in a bus event and sends
 * it through the one publisher passed to the constructor. The status, scheduling and naming hooks
 * do nothing, or always allow the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FennoVan.Backend.Model;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Primitives;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging;
using FennoVan.Communication.Messaging.Data;
using LanreFen.FennoVan.Core.Conversion;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.StatusObjects;
using Data = FennoVan.Core.Data;

namespace FennoVan.Tests
{
    /// <summary>
    /// The caller's part (see FennoVan.Backend.Model/README.md): the backend hands the
    /// model an IModelManager that builds items through their internal constructors, keeps them
    /// by key and sends every change out on the bus.
    /// </summary>
    public sealed class ModelHost : IModelManager, IModelFactoryEx
    {
        /// <summary>
        /// Instance constructors of any visibility, so Activator can reach the model's internal or
        /// private constructors.
        /// </summary>
        private const BindingFlags Ctors = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// Items by Id: RegisterItem overwrites any entry with the same Id, and GetOrCreate reads
        /// entries back when data ids are kept.
        /// </summary>
        private readonly Dictionary<BfKey, Item> _items = new Dictionary<BfKey, Item>();
        /// <summary>
        /// Finds the model type for a data type and is handed to the model-to-data converter; it is
        /// built from the assembly that holds the model Item type.
        /// </summary>
        private readonly TypeMapper _types = new TypeMapper(typeof(Item).Assembly);
        private readonly IPublisher _publisher;

        public ModelHost(IPublisher publisher)
        {
            _publisher = publisher;
        }

        public Repository Repository { get; set; }

        /// <summary>
        /// A new converter on each call, with this host serving as both the manager and the factory
        /// that the converter needs.
        /// </summary>
        public T ToModel<T>(Data.Item data) where T : Item => new DataToModelConverter(this, this).Convert<T>(data);

        public T ToData<T>(Item item) where T : Data.Item => new ModelToDataConverter(_types).Convert<T>(item);

        public bool TryResolve<T>(BfKey key, out T item) where T : Item
        {
            // An absent key and a key whose item is of another type both give null and false.
            item = _items.TryGetValue(key, out var found) ? found as T : null;
            return item != null;
        }

        /// <summary>
        /// Passes this host as the only constructor argument; a type without such a constructor
        /// makes Activator throw MissingMethodException.
        /// </summary>
        public T Create<T>() where T : Item => (T)Activator.CreateInstance(typeof(T), Ctors, null, new object[] { this }, null);

        public T Create<T>(Type coreType) where T : Item
        {
            // Finds the model type for the given core type, then builds it the same way as
            // Create<T>().
            _types.RecursiveGetLocalModelType(coreType, out var modelType);
            return (T)Activator.CreateInstance(modelType, Ctors, null, new object[] { this }, null);
        }

        public CadPrimitive CreateSystemCAD(SystemCadNames cadName)
        {
            // Built through the generic path, so the CAD primitive is created with this host, and
            // the enum member's name becomes its Name.
            var cad = Create<CadPrimitive>();
            cad.Name = cadName.ToString();
            return cad;
        }

        public Item GetOrCreate(DataToModelConverter converter, object dataItem, bool keepDataIds = false)
        {
            // With keepDataIds set, an item already registered under the data's Id is reused
            // instead of built again; without it, a new item is always constructed.
            if (keepDataIds && dataItem is Data.Item data && _items.TryGetValue(data.Id, out var existing)) return existing;
            _types.RecursiveGetLocalModelType(dataItem.GetType(), out var modelType);
            // The model type's converting constructor receives the host, the converter, the data
            // object and the flag, in that order.
            return (Item)Activator.CreateInstance(modelType, Ctors, null, new[] { this, converter, dataItem, keepDataIds }, null);
        }

        /// <summary>
        /// Copies by a round trip: model to data, then back to a model item of type T.
        /// </summary>
        public T Clone<T>(T item) where T : Item => ToModel<T>(ToData<Data.Item>(item));

        /// <summary>
        /// A later registration under the same Id replaces the earlier one.
        /// </summary>
        public void RegisterItem(Item item) => _items[item.Id] = item;
        /// <summary>
        /// These hooks are empty and renaming is always allowed, so tests see no status reports,
        /// scheduled updates or name checks.
        /// </summary>
        public void RegisterPublisherContext(int threadId, SenderComponent sender, Action<Event> publish) { }
        public void Notify(StatusObject status) { }
        public void ScheduleUpdate(Item item) { }
        public bool CanRenameTo(Item item, string name) => true;
        public void UpdateName(Item item, string name) { }

        public void Publish(Event message) => _publisher.Publish(message);
        /// <summary>
        /// Created and deleted events carry a full data copy of the item; the events below carry
        /// only Ids.
        /// </summary>
        public void PublishCreated(Item item) => Publish(new ItemCreatedEvent(ToData<Data.Item>(item)));
        public void PublishDeleted(Item item) => Publish(new ItemDeletedEvent(ToData<Data.Item>(item)));
        public void PublishDependencyChanged(Item item) => Publish(new DependencyChanged(item.Id));
        /// <summary>
        /// A geometry change goes out as the same DependencyChanged event as a dependency change.
        /// </summary>
        public void PublishGeometryChanged(Item geometry) => Publish(new DependencyChanged(geometry.Id));
        public void PublishPropertyChanged(Item item, string propertyName, object oldValue, object newValue, bool isUndoable = true)
            => Publish(new PropertyChangedEvent(item.Id, propertyName, oldValue, newValue, isUndoable));
        public void PublishTransformChanged(Item item, Transform oldTransform, Transform transform, bool isUndoable = true)
            => Publish(new TransformChangedEvent(item.Id, oldTransform, transform, isUndoable));
        /// <summary>
        /// List events name their owner by Id and turn the given items into a list of Ids at the
        /// moment of publishing.
        /// </summary>
        public void PublishListCleared(Item listParent, string listName, IEnumerable<Item> items, bool isUndoable = true)
            => Publish(new ListClearedEvent(listParent.Id, listName, items.Select(i => i.Id).ToList(), isUndoable));
        public void PublishListItemAdded(Item listParent, string listName, Item item, bool isUndoable = true)
            => Publish(new ListItemAddedEvent(listParent.Id, listName, item.Id, isUndoable));
        public void PublishListItemRemoved(Item listParent, string listName, Item item, int index, bool isUndoable = true)
            => Publish(new ListItemRemovedEvent(listParent.Id, listName, item.Id, index, isUndoable));
        public void PublishListItemInserted(Item listParent, string listName, Item item, int index, bool isUndoable = true)
            => Publish(new ListItemInsertedEvent(listParent.Id, listName, item.Id, index, isUndoable));
        public void PublishListItemSet(Item listParent, string listName, Item oldItem, Item newItem, int index, bool isUndoable = true)
            => Publish(new ListItemSetEvent(listParent.Id, listName, oldItem.Id, newItem.Id, index, isUndoable));
        public void PublishListItemMoved(Item listParent, string listName, Item item, int oldIndex, int newIndex, bool isUndoable = true)
            => Publish(new ListItemMovedEvent(listParent.Id, listName, item.Id, oldIndex, newIndex, isUndoable));
        public void PublishListRangeAdded(Item listParent, string listName, IEnumerable<Item> items, bool isUndoable = true)
            => Publish(new ListRangeAddedEvent(listParent.Id, listName, items.Select(i => i.Id).ToList(), isUndoable));
        public void PublishListRangeInserted(Item listParent, string listName, IEnumerable<Item> items, int index, bool isUndoable = true)
            => Publish(new ListRangeInsertedEvent(listParent.Id, listName, items.Select(i => i.Id).ToList(), index, isUndoable));
    }
}
