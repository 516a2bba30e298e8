/*
 * Signals that an item's dependencies changed, carrying only the item key, and is never undoable.
 */
using System;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class DependencyChanged : DataEvent
    {
        [JsonConstructor]
        public DependencyChanged(BfKey itemId) : base(itemId, isUndoable: true)
        {
            this.IsUndoable = false;
        }

        public override int GetHashCode()
        {
            // The hash depends only on ItemId and runtime type, so two DependencyChanged events
            // for the same item are Equal under DataEvent.Equals.
            return this.ItemId.GetHashCode() * 23 + this.GetType().GetHashCode();
        }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
