/*
 * Configuration service whose configuration loads nothing and returns default values for every
 * setting. RegisterTypes registers this service and its configuration as instances, so resolves of
 * either interface return these same objects.
 */
using LanreFen.FennoVan.Core.InversionOfControl;
using LanreFen.FennoVan.Core.Interfaces;

namespace LanreFen.FennoVan.Core.Stubs
{
  public class ConfigurationServiceStub : IConfigurationService
  {
    public ConfigurationServiceStub()
    {
      _configuration = new ConfigurationStub();
    }

    private readonly ConfigurationStub _configuration;
    public IConfiguration Configuration { get { return _configuration; } }

    public void LoadConfiguration(string configurationFilePath)
    {
      _configuration.Load(path: configurationFilePath);
    }

    public void RegisterTypes(IFennoVanContainer container)
    {
      container.RegisterInstance<IConfigurationService>(instance: this);
      container.RegisterInstance<IConfiguration>(instance: Configuration);
    }
  }

  public class ConfigurationStub : IConfiguration
  {
    /// <summary>
    /// Does nothing; the path is ignored.
    /// </summary>
    public void Load(string path)
    {
    }

    /// <summary>
    /// Returns default(T) for any group and setting, for example 0 for int and null for string.
    /// </summary>
    public T GetValue<T>(string groupName, string settingName)
    {
      return default(T);
    }
  }
}
