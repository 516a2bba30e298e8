/*
 * A tracker sensor that adds a range and tracker info. Three runtime fields are ignored by JSON,
 * so they reset after deserialization.
 */
using System;
using FennoVan.Core.Data.Sensors.Tracker;
using LanreFen.FennoVan.Core.Data.Sensors.Tracker;
using Newtonsoft.Json;

namespace FennoVan.Core.Data.Sensors.Tracker.Alrinor;

[Serializable]
public class AlrinorAT960Sensor : TrackerSensor
{
    public AT960Range Range { get; set; }
    public TrackerInfo TrackerInfo { get; set; }

    [JsonIgnore] public bool Is6DValid { get; set; }
    [JsonIgnore] public int NumVisibleLeds { get; set; }
    [JsonIgnore] public int ActiveFaceIndex { get; set; }
}
