/*
 * Configuration read contract keyed by section and setting, plus a modifier that can save.
 */
namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface IConfiguration
    {
        void Load(string path);
        T GetValue<T>(string sectionName, string settingName);
    }

    public interface IConfigurationModifier : IConfiguration
    {
        bool Save(string path);
    }
}
