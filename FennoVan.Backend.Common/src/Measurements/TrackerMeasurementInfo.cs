using System;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Measurements;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Backend.Common.Measurements
{
    /// <summary>
    /// Extends MeasurementInfo with tracker-specific results. Every constructor forwards unchanged
    /// to the matching base overload.
    /// </summary>
    [Serializable]
    public class TrackerMeasurementInfo : MeasurementInfo, ITrackerMeasurementInfo
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        [JsonConstructor]
        public TrackerMeasurementInfo() : base()
        {
        }

        /// <summary>
        /// Creates a new isntance of the <see cref="TrackerMeasurementInfo"/> class.
        /// </summary>
        public TrackerMeasurementInfo(BfKey sensor, BfKey tool, BfKey measuredObject,
            MeasurementType type, bool simulated = false)
            : base(sensor, tool, measuredObject, type, simulated)
        {
        }

        /// <summary>
        /// Creates a new isntance of the <see cref="TrackerMeasurementInfo"/> class.
        /// </summary>
        public TrackerMeasurementInfo(BfKey sensor, BfKey tool, DateTime time,
            MeasurementType type, bool simulated = false) : base(sensor, tool, time, type, simulated)
        {
        }

        /// <summary>
        /// Creates a new isntance of the <see cref="TrackerMeasurementInfo"/> class.
        /// </summary>
        public TrackerMeasurementInfo(BfKey sensor, BfKey tool, MeasurementType type,
            bool simulated = false)
            : base(sensor, tool, type, simulated)
        {
        }


        /// <summary>
        /// Inline measurement of the sphere offset.
        /// </summary>
        public double Offset { get; set; }

        /// <summary>
        /// Inline measurement of the sphere center's radial offset (X & Y axis only).
        /// </summary>
        public double RadialOffset { get; set; }

        /// <summary>
        /// No constructor sets this transform, so it stays null until assigned.
        /// </summary>
        public Transform ToCellTransform { get; set; }
    }
}
