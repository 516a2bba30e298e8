/*
 * Scanning settings that add step and point spacing, a Material, maximum incidence angle, exposure
 * time, gap closing and scan line width to Name.
 */
namespace LanreFen.FennoVan.Core.Data.Measurements
{
    public interface IScanningMeasurementSettings : IMeasurementSettings
    {
        double MinStepScanToScan { get; set; }
        double PointToPoint { get; set; }
        Material Material { get; set; }
        double MaxAngleOfIncidence { get; set; }
        double ExposureTime { get; set; }
        double CloseGaps { get; set; }
        double ScanLineWidth { get; set; }
    }
}
