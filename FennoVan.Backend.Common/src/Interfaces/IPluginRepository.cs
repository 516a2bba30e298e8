/*
 * Loads plugins from a path, lists the plugin ids of robot and turntable controllers, and returns
 * plugins by type or by id.
 */
using LanreFen.FennoVan.Core.Data;
using System.Collections.Generic;

namespace FennoVan.Backend.Common.Interfaces
{
    public interface IPluginRepository
    {
        List<PluginId> RobotControllerPlugins { get; }
        List<PluginId> TurntableControllerPlugins { get; }

        void Load(string path);
        T GetPlugin<T>() where T : class;
        T GetPlugin<T>(string id) where T : class;
    }
}
