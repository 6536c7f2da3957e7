/*
 * Its constraints send IConfig types to file storage and IRegConfig types to the registry.
 */
namespace torveNex.ConfigManager
{
    public interface IConfigManagerFactory
    {
        IConfigManager<T> CreateConfigManager<T>(string path) where T : IConfig, new();

        IConfigManager<T> CreateRegConfigManager<T>(string path) where T : IRegConfig, new();
    }
}
