/*
 * Reports a new shadow transform for an item. The only constructor stores the same value as both
 * old and new and marks the event non-undoable.
 */
using System;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Communication.Messaging.Data
{
    [Serializable]
    public class ShadowTransformChangedEvent : DataEvent
    {
        public ShadowTransformChangedEvent(BfKey itemId, Transform transform) : base(itemId, isUndoable: true)
        {
            this.OldTransform = transform;
            this.Transform = transform;
            this.IsUndoable = false;
        }

        public Transform OldTransform { get; set; }

        public Transform Transform { get; set; }

        public override int GetHashCode()
        {
            // The hash uses only ItemId and type, so two shadow updates of one item count as Equal
            // regardless of their transforms.
            return this.ItemId.GetHashCode() * 23 + this.GetType().GetHashCode();
        }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
