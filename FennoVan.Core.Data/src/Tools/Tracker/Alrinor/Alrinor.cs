/*
 * Alrinor tracker tools: a tip tool and its subclasses, a three-reflector tool, and a scanner with
 * settings. The settings class mixes fixed geometry constants with adjustable properties and has a
 * copy constructor.
 */
using System;
using System.Net;
using FennoVan.Core.Data.Sensors.Settings;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Tools.Tracker.Alrinor;

[Serializable]
public class AlrinorTipTool : TrackerTool
{
    public Tip Tip { get; set; }
}

[Serializable]
public class AlrinorThreeReflector : TrackerTool
{
}

[Serializable]
public class AlrinorTProbe : AlrinorTipTool
{
}

[Serializable]
public class AlrinorTScanSettings : DeviceSettings
{
    /// <summary>
    /// Equals MaxStandOff divided by Standoff, 174 / 144 = 1.208333.
    /// </summary>
    public const double StretchFactor = 1.2083333333333333;

    public const double Standoff = 144; // [mm]
    public const double MaxStandOff = 174; // [mm]
    public const double MaxPossibleStandOff = 194; // [mm]
    /// <summary>
    /// Equals half of LineWidth times StretchFactor: 50 × 1.208333 = 60.416667.
    /// </summary>
    public const double HalfLineWidthAtMaxStandOff = 60.416666666666664; // [mm]

    public const double MinStandOff = 94; // [mm]
    public const double LineWidth = 100; // [mm]

    /// <summary>
    /// Defaults come from BfMath.D2R(65), with 1.0 for both exposure time and line width.
    /// </summary>
    public double MaxAngleOfIncidence { get; set; } = BfMath.D2R(65);
    public double ExposureTime { get; set; } = 1.0;
    public double ScanLineWidth { get; set; } = 1.0;

    public AlrinorTScanSettings()
    {
    }

    /// <summary>
    /// Copies the five instance properties. The constants need no copying. A null argument throws a
    /// NullReferenceException.
    /// </summary>
    public AlrinorTScanSettings(AlrinorTScanSettings settings)
    {
        MaxAngleOfIncidence = settings.MaxAngleOfIncidence;
        ExposureTime = settings.ExposureTime;
        CloseGaps = settings.CloseGaps;
        ScanLineWidth = settings.ScanLineWidth;
        Uncertainty = settings.Uncertainty;
    }

    public double CloseGaps { get; set; }
    public double Uncertainty { get; set; }
}

[Serializable]
public class AlrinorTMac : AlrinorTipTool
{
}

[Serializable]
public class AlrinorTScan : TrackerTool
{
    /// <summary>
    /// Created by default, so a new scanner starts with the default settings above.
    /// </summary>
    public AlrinorTScanSettings Settings { get; set; } = new AlrinorTScanSettings();
    public IPAddress IpAddress { get; set; }
}
