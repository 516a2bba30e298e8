/*
 * A tracker sensor adds serialized settings, origins and a laser beam tool. It also has runtime
 * state, a locked tool key and weather, which JSON ignores.
 */
using System;
using FennoVan.Core.Data.Tools;
using FennoVan.Core.Data.Tools.Special;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Measurements;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Core.Data.Sensors.Tracker;

[Serializable]
public class TrackerSensor : Sensor
{
    /// <summary>
    /// Created by default so Settings is never null on a new object, and it keeps TrackerSettings
    /// defaults unless they are replaced.
    /// </summary>
    public TrackerSettings Settings { get; set; } = new();

    public Transform CameraOrigin { get; set; }
    public Transform BeamOrigin { get; set; }
    public LaserBeamTool LaserBeamTool { get; set; }

    [JsonIgnore] public TrackerState State { get; set; }

    [JsonIgnore] public BfKey LockedTool { get; set; }
    
    [JsonIgnore] public IWeatherInfo Weather { get; set; }
}
