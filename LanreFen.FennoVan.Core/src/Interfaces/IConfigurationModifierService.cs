/*
 * Configuration service that can also save to a file path.
 */
namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface IConfigurationModifierService : IConfigurationService
    {
        bool SaveConfiguration(string configurationFilePath);
    }
}
