using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FennoVan.Communication.Messaging.Services.ImportExport
{
    /// <summary>
    /// An event carrying the data being measured to export.
    /// </summary>
    /// <seealso cref="ServiceEvent" />
    [Serializable]
    public class ExportDataEvent : RequestResponse.RequestResponseEvent
    {
        #region Properties

        /// <summary>
        /// Get-only, so it is set only by the constructor.
        /// </summary>
        public List<Point> Points { get; }

        #endregion Properties

        /// <summary>
        /// Each instance gets a new Guid as its request id.
        /// </summary>
        [JsonConstructor]
        public ExportDataEvent(List<Point> points) : base(Guid.NewGuid())
        {
            Points = points;
        }
    }
}
