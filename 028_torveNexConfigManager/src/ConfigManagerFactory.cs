/*
 * Hands out configuration managers that share one logger factory, either backed by a JSON file or
 * backed by the registry. Every call builds a new manager that loads its data in its constructor,
 * and nothing is cached.
 */
using Castle.Core.Logging;

namespace torveNex.ConfigManager
{
    public class ConfigManagerFactory : IConfigManagerFactory
    {
        private ILoggerFactory loggerFactory;

        public ConfigManagerFactory(ILoggerFactory loggerFactory)
        {
            this.loggerFactory = loggerFactory;
        }

        public IConfigManager<T> CreateConfigManager<T>(string path) where T : IConfig, new()
        {
            return new ConfigManager<T>(loggerFactory, path);
        }

        public IConfigManager<T> CreateRegConfigManager<T>(string path) where T : IRegConfig, new()
        {
            return new RegConfigManager<T>(loggerFactory, path);
        }
    }
}
