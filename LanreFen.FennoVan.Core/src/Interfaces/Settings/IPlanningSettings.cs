/*
 * Planning settings with a safe-path switch, plus the precision levels Rough, Medium and Precise.
 */
namespace LanreFen.FennoVan.Core.Interfaces.Settings
{
    public interface IPlanningSettings : IBaseSettings
    {
        bool EnableSafePaths { get; set; }
    }

    public enum PlanningPrecision
    {
        Rough,
        Medium,
        Precise
    }
}
