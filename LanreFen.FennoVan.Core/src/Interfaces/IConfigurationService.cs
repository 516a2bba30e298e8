/*
 * Service exposing a loaded configuration and loading one from a path.
 */
namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface IConfigurationService
    {
        IConfiguration Configuration { get; }
        void LoadConfiguration(string configurationFilePath);
    }
}
