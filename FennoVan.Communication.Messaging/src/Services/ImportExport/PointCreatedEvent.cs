using LanreFen.FennoVan.Core.Math;
using System;

namespace FennoVan.Communication.Messaging.Services.ImportExport
{
    /// <summary>
    /// Event for created point.
    /// </summary>
    [Serializable]
    public class PointCreatedEvent : ServiceEvent
    {
        /// <summary>
        /// The point created.
        /// </summary>
        public Point Point { get; set; }

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="point">Point crated.</param>
        public PointCreatedEvent(Point point)
        {
            // Point stays settable after construction.
            Point = point;
        }
    }
}
