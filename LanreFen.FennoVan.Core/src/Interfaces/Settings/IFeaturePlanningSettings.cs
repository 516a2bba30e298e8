/*
 * Feature planning settings: path connection, feature grouping, debug help, minimum scan patch
 * overlap and scan margin.
 */
namespace LanreFen.FennoVan.Core.Interfaces.Settings
{
    public interface IFeaturePlanningSettings : IBaseSettings
    {
        bool ConnectPaths { get; set; }
        bool GroupFeatures { get; set; }
        bool DebugHelp { get; set; }
        double MinScanPatchOverlap { get; set; }
        double ScanMargin { get; set; }
    }
}
