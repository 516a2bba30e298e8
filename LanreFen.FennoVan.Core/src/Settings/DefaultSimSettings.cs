/*
 * Serializable ISimSettings implementation that adds no members of its own.
 */
using LanreFen.FennoVan.Core.Interfaces.Settings;

namespace LanreFen.FennoVan.Core.Settings
{
    [System.Serializable]
    public class DefaultSimSettings : ISimSettings
    {
    }
}
