/*
 * Serializable collision settings in which detection is enabled unless set to false.
 */
using LanreFen.FennoVan.Core.Interfaces.Settings;

namespace LanreFen.FennoVan.Core.Settings
{
    [System.Serializable]
    public class DefaultCollisionSettings : ICollisionSettings
    {
        public bool EnableCollisionDetection { get; set; } = true;
    }
}
