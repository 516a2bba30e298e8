using LanreFen.FennoVan.Core.Math;
using System;
using System.Collections.Generic;

namespace FennoVan.Communication.Messaging.Services.ImportExport
{
    /// <summary>
    /// Point cloud import event.
    /// </summary>
    [Serializable]
    public class PointCloudImportEvent : ServiceEvent
    {
        /// <summary>
        /// List of imported points from point cloud.
        /// </summary>
        public List<Point> Points { get; }

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="points">List of imported points from point cloud.</param>
        public PointCloudImportEvent(List<Point> points)
        {
            // The list is stored as given, so the caller's later changes to it are seen by the
            // receiver.
            Points = points;
        }
    }
}
