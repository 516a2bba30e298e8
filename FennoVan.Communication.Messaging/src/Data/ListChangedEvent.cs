/*
 * Base for changes to a named list owned by the item in ItemId. The isUndoable argument replaces
 * the true that the constructor passes to DataEvent.
 */
using System;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    using LanreFen.FennoVan.Core.Data;

    [Serializable]
    public abstract class ListChangedEvent : DataEvent
    {
        [JsonConstructor]
        protected ListChangedEvent(BfKey itemId, string listName, bool isUndoable = true) : base(itemId, isUndoable: true)
        {
            this.ListName = listName;
            this.IsUndoable = isUndoable;
        }

        [JsonProperty]
        public string ListName { get; }

        public override string ToString()
        {
            // Prints the item key as OwnerId, because here it names the list owner, not a list
            // element.
            return $"[DATAEVENT]:\t\"{this.GetType().Name}\"\t ListName: \"{this.ListName}\" OwnerId: \"{this.ItemId}\"";
        }
    }
}
