/*
 * Reports a change to an item's transform, carrying either both the old and new transforms or only
 * the new one.
 */
using System;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Communication.Messaging.Data
{
    using Newtonsoft.Json;

    [Serializable]
    public class TransformChangedEvent : DataEvent
    {
        [JsonConstructor]
        public TransformChangedEvent(BfKey itemId, Transform oldTransform,Transform transform, bool isUndoable = true) : base(itemId, isUndoable: true)
        {
            this.OldTransform = oldTransform;
            this.Transform = transform;
            // The caller's flag replaces the true sent to the base.
            this.IsUndoable = isUndoable;
        }

        /// <summary>
        /// New-only form: OldTransform is set to the same value as Transform, and the event is
        /// non-undoable.
        /// </summary>
        public TransformChangedEvent(BfKey itemId, Transform transform) : base(itemId, isUndoable: true)
        {
            this.OldTransform = transform;
            this.Transform = transform;
            this.IsUndoable = false;
        }

        public Transform OldTransform { get; set; }

        public Transform Transform { get; set; }

        public override int GetHashCode()
        {
            // Equality through DataEvent.Equals ignores the transforms, so any two
            // TransformChangedEvents for the same item match.
            return this.ItemId.GetHashCode() * 23 + this.GetType().GetHashCode();
        }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
