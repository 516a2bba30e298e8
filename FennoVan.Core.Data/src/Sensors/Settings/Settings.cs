/*
 * DeviceSettings is an empty base for device settings. MeasurementSettings is an abstract base
 * that holds only a Name.
 */
using System;
using LanreFen.FennoVan.Core.Data.Measurements;

namespace FennoVan.Core.Data.Sensors.Settings;

[Serializable]
public class DeviceSettings
{
}

[Serializable]
public abstract class MeasurementSettings : IMeasurementSettings
{
    public string Name { get; set; }

    protected MeasurementSettings()
    {
    }
}
