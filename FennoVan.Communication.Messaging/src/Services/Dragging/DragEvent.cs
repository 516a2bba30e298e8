/*
 * Message carrying the point a drag has reached together with the restrictions in force, set
 * through its constructor, which Json.NET also uses when reading the message back.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Dragging
{
    [System.Serializable]
    public class DragEvent : ServiceEvent
    {
        [JsonConstructor]
        public DragEvent(Point dragPoint, DragRestrictions restrictions)
        {
            DragPoint = dragPoint;
            Restrictions = restrictions;
        }

        public Point DragPoint { get; set; }

        public DragRestrictions Restrictions { get; set; }
    }
}
