/*
 * Reports whether an item carries a debug pointer, and the event is always non-undoable.
 */
using System;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class DebugStateChangedEvent : DataEvent
    {
        [JsonConstructor]
        public DebugStateChangedEvent(BfKey itemId, bool hasDebugPointer) : base(itemId, isUndoable: true)
        {
            this.HasDebugPointer = hasDebugPointer;
            // Overrides the true passed to the base constructor, so every instance ends with
            // IsUndoable false.
            this.IsUndoable = false;
        }

        [JsonProperty]
        public bool HasDebugPointer { get; }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
