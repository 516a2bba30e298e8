/*
 * Base types for white light: settings that add nothing to MeasurementSettings, and a sensor that
 * names its tool by BfKey and keeps runtime state outside JSON.
 */
using System;
using FennoVan.Core.Data.Sensors.Settings;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Measurements;
using Newtonsoft.Json;

namespace FennoVan.Core.Data.Sensors.WhiteLight;

[Serializable]
public class WhiteLightMeasurementSettings : MeasurementSettings, IWhiteLightMeasurementSettings
{
}

[Serializable]
public class WhiteLightSensor : Sensor
{
    //this the reference for the white light tool
    public BfKey Tool { get; set; }
    [JsonIgnore] public WhiteLightState State { get; set; }
}
