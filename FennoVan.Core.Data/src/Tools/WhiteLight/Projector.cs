/*
 * White-light tool model: a tool holding a sensor, cameras, a projector, an IP address and
 * settings. The abstract settings base supplies defaults, and each derived settings class sets its
 * own values in its constructor.
 */
using System;
using System.Collections.Generic;
using System.Net;
using FennoVan.Core.Data.Sensors.WhiteLight;

namespace FennoVan.Core.Data.Tools.WhiteLight;

[Serializable]
public class Camera : VisualItem
{
}

[Serializable]
public class Projector : VisualItem
{
}

[Serializable]
public abstract class WhiteLightSettings
{
    public const double PointTolerance = 0.001;
    /// <summary>
    /// A compile-time constant of π × 0.25 ≈ 0.785, shared by all settings objects.
    /// </summary>
    public const double MaxAngleOfIncidence = Math.PI * 0.25; // rad

    /// <summary>
    /// The setters are protected, so only derived constructors can change these values. The
    /// defaults are 200 and 400, with TcpStandOff at 0.
    /// </summary>
    public double MinStandOff { get; protected set; } = 200;
    public double MaxStandOff { get; protected set; } = 400;
    public double FieldOfView { get; protected set; } = MaxAngleOfIncidence;
    public double TcpStandOff { get; protected set; }

    /// <summary>
    /// Resolution defaults to 100000, and the simulation mode defaults to Random.
    /// </summary>
    public int Resolution { get; set; } = 100000;
    public double Uncertainty { get; set; }

    public ProjectorType ProjectorType { get; set; }
    public WhiteLightSimulationMode Mode { get; set; } = WhiteLightSimulationMode.Random;
}

[Serializable]
public class WhiteLightTool : TargetTool
{
    public WhiteLightSensor Sensor { get; set; }
    public List<Camera> Cameras { get; set; } = new();
    public Projector Projector { get; set; }

    public WhiteLightSettings Settings { get; set; }

    public IPAddress IpAddress { get; set; }
}
