/*
 * Holds the scanning measurement parameters with defaults. ToString prints six numeric fields, and
 * leaves out Name and Material.
 */
using System;
using FennoVan.Core.Data.Sensors.Settings;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Measurements;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Sensors.Tracker;

[Serializable]
public class ScanningMeasurementSettings : MeasurementSettings, IScanningMeasurementSettings
{
    public double MinStepScanToScan { get; set; } = 0.8d;

    public double PointToPoint { get; set; } = 0.75d;

    /// <summary>
    /// The default comes from BfMath.D2R(65). ScanLineWidth defaults to 1.0, while ExposureTime and
    /// CloseGaps default to 0.
    /// </summary>
    public double MaxAngleOfIncidence { get; set; } = BfMath.D2R(65);
    public double ScanLineWidth { get; set; } = 1.0;
    public Material Material { get; set; }
    public double ExposureTime { get; set; }
    public double CloseGaps { get; set; }

    /// <summary>
    /// The concatenated pieces begin with a space, so the output contains double spaces between
    /// some field groups.
    /// </summary>
    public override string ToString() =>
        $"ScanningMeasurementSettings: MinStepScanToScan: {MinStepScanToScan}, PointToPoint: {PointToPoint}, " + $" MaxAngleOfIncidence: {MaxAngleOfIncidence}, ExposureTime: {ExposureTime}, " + $" CloseGaps:{CloseGaps}, ScanLineWidth:{ScanLineWidth} ";
}
