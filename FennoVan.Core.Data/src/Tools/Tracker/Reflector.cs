/*
 * TrackerTool adds a lock flag that JSON ignores, a device type, a serial number and a list of
 * faces. Reflector adds reflector geometry and two static helpers that turn a reflector type, and
 * optionally a tooling type, into an offset in millimetres. The helpers are pure functions of
 * their arguments and do not read or set the instance's Offset property.
 */
using System;
using System.Collections.Generic;
using FennoVan.Core.Data.Primitives;
using FennoVan.Core.Data.Tools.Tracker.Alrinor;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Core.Data.Tools.Tracker;

[Serializable]
public class TrackerTool : TargetTool
{
    [JsonIgnore] public bool IsLocked { get; set; }

    public DeviceType DeviceType { get; set; }
    public string SerialNumber { get; set; }
    public List<Face> Faces { get; set; } = new();
}

[Serializable]
public class Reflector : TrackerTool
{
    public bool HasTooling { get; set; }
    public double RadialOffset { get; set; }
    public double Offset { get; set; }
    public double AdmOffset { get; set; }
    public ReflectorType Type { get; set; }
    public ToolingType ToolingType { get; set; }

    /// <summary>
    /// Looks up a size per reflector type and returns half of it. For example, RRR_15 gives 38.1
    /// and returns 19.05.
    /// </summary>
    public static double CalculateOffset(ReflectorType reflectorType)
    {
        // Any type not listed keeps 0.0, so it returns 0.
        var offset = 0.0;

        switch (reflectorType)
        {
            case ReflectorType.RRR_15:
                offset = 38.1; // [mm]
                break;
            case ReflectorType.RRR_05:
                offset = 12.7; // [mm]
                break;
            case ReflectorType.RRR_0875:
                offset = 22.225; // [mm]
                break;
            case ReflectorType.BRR_15:
                offset = 38.1; // [mm]
                break;
            case ReflectorType.BRR_05:
                offset = 12.7; // [mm]
                break;
            case ReflectorType.TBR_05:
                offset = 12.7; // [mm]
                break;
            case ReflectorType.RFI:
                offset = 12.7; // [mm]
                break;
            case ReflectorType.SCE:
                offset = 38.1; // [mm]
                break;
        }

        // The halving applies to every case, so RRR_0875 returns 22.225 × 0.5 = 11.1125.
        return offset * 0.5;
    }

    /// <summary>
    /// Adds a tooling offset to the one-argument result. Every listed tooling type, and any other,
    /// adds 0.0, so for example RRR_05 with Pin returns 6.35.
    /// </summary>
    public static double CalculateOffset(ReflectorType reflectorType, ToolingType toolingType)
    {
        var toolingOffset = 0.0;

        switch (toolingType)
        {
            case ToolingType.Flat:
                toolingOffset = 0.0;
                break;
            case ToolingType.Edge:
                toolingOffset = 0.0;
                break;
            case ToolingType.Pin:
                toolingOffset = 0.0;
                break;
        }

        return toolingOffset + CalculateOffset(reflectorType);
    }
}
