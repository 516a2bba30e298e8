/*
 * Collision settings holding one switch that enables collision detection.
 */
namespace LanreFen.FennoVan.Core.Interfaces.Settings
{
    public interface ICollisionSettings : IBaseSettings
    {
        bool EnableCollisionDetection { get; set; }
    }
}
