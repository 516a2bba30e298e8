/*
 * Tracker defaults: an RMS warning at 0.07, below the 0.1 error threshold, with powerlock enabled.
 */
using System;
using FennoVan.Core.Data.Sensors.Settings;

namespace FennoVan.Core.Data.Sensors.Tracker;

[Serializable]
public class TrackerSettings : DeviceSettings
{
    public double MeasurementRmsWarningTolerance { get; set; } = 0.07;
    public double MeasurementRmsErrorTolerance { get; set; } = 0.1;
    public bool IsPowerlockEnabled { get; set; } = true;
}
