using System;
using LanreFen.FennoVan.Core.Data.Measurements;

namespace FennoVan.Core.Data.Sensors.WhiteLight.Valneno;

/// <summary>
/// Exposure values and reconstruction mode for a Valneno measurement.
/// </summary>
[Serializable]
public class ValnenoMeasurementSettings : WhiteLightMeasurementSettings, IValnenoMeasurementSettings
{
    public double SurfaceExposure { get; set; }
    public double FeaturesExposure { get; set; }
    public double RetroExposure { get; set; }
    public bool AutomaticExposure { get; set; }
    public CopReconstructionMode CopReconstructionMode { get; set; }

    /// <summary>
    /// Defines which standard templates are being used for measurements, such as sizes and distances
    /// </summary>
    public TileType TileType { get; set; }
}

[Serializable]
public class ValnenoSensor : WhiteLightSensor
{
}
