using System;

namespace LanreFen.FennoVan.Core.Data.Measurements
{
    // The basic parameters common to all measurements
    public interface IMeasurementInfo
    {
        /// <summary>
        /// The trailing notes say what each field holds; Type separates single points, streams,
        /// clouds and tiles.
        /// </summary>
        DateTime Time { get; set; } // Measurement Time
        bool Simulated { get; set; } // Simulated or Actual
        BfKey Sensor { get; set; } // Sensor
        BfKey Tool { get; set; } // Tool
        BfKey MeasuredObject { get; set; } // The Object that was Measured (Machine Part/CAD/Target etc.)
        MeasurementType Type { get; set; }
        /// <summary>
        /// Measurements taken together share a batch key.
        /// </summary>
        BfKey BatchId { get; set; }
    }
}
