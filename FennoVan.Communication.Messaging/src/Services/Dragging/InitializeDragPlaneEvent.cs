/*
 * Message giving the selected point, the eye position and the look-at target, the three points
 * used to set up a drag plane; its constructor is also the one Json.NET uses.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Dragging
{
    [System.Serializable]
    public class InitializeDragPlaneEvent : ServiceEvent
    {
        [JsonConstructor]
        public InitializeDragPlaneEvent(Point selectionPoint, Point eyePosition, Point lookAtTarget)
        {
            SelectionPoint = selectionPoint;
            EyePosition = eyePosition;
            LookAtTarget = lookAtTarget;
        }

        public Point SelectionPoint { get; set; }

        public Point EyePosition { get; set; }

        public Point LookAtTarget { get; set; }
    }
}
