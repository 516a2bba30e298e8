using System;
using FennoVan.Core.Data.Sensors.Settings;
using LanreFen.FennoVan.Core.Data.Measurements;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Sensors.Tracker;

/// <summary>
/// Tracker probing settings; the Stable values define when a point counts as steady.
/// </summary>
[Serializable]
public class ProbingMeasurementSettings : MeasurementSettings, IProbingMeasurementSettings
{
    public bool UseTwoFace { get; set; }
    
    /// <summary>
    /// Time between points in ms during continuous scanning.
    /// </summary>
    public double ContinuousFrequency { get; set; } = 100; //time between points when continuous scanning (ms)
    /// <summary>
    /// Distance in mm from the last point during continuous scanning.
    /// </summary>
    public double ContinuousDistance { get; set; } = 100; //distance from last point when continuous scanning (mm)

    public bool Stable { get; set; }
    /// <summary>
    /// Seconds and millimetres within which the probe must stay for a stable reading.
    /// </summary>
    public double StableTime { get; set; } = 1.0; // (s)
    public double StableSpace { get; set; } = 1.0; // (mm)

    public MeasurementProfile Profile { get; set; }
}
