/*
 * Gives access to the plugin repository.
 */
using FennoVan.Backend.Common.Interfaces;

namespace FennoVan.Backend.Common.Robots
{
  public interface IPluginService
  {
    IPluginRepository PluginRepository { get; }
  }
}
