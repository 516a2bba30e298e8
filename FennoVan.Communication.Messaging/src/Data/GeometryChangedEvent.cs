/*
 * Signals that an item's geometry changed, as a data event that cannot be undone and that visitors
 * handle through their general DataEvent overload.
 */
using System;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Communication.Messaging.Data
{        
    [Serializable]
    public class GeometryChangedEvent : DataEvent
    {
        public GeometryChangedEvent(BfKey itemId) : base(itemId, true)
        {
           IsUndoable = false;
        }

        public override T Accept<T>(IDataEventVisitor<T> visitor)
        {
            return visitor.Visit((DataEvent)this);
        }
    }
}
