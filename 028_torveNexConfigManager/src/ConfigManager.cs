/*
 * Binds one JSON file to a typed configuration: the constructor loads it at once, Config holds the
 * result, and SaveConfig writes Config back to the same path.
 */
using Castle.Core.Logging;
using System;

namespace torveNex.ConfigManager
{
    internal class ConfigManager<T> : BaseConfigManager, IConfigManager<T> where T : IConfig, new()
    {
        private String Path = "";

        public bool IsDefaultConfig { get; protected set; } = true;

        public ConfigManager(ILoggerFactory loggerFactory, String path) : base(loggerFactory.Create(typeof(ConfigManager<>)))
        {
            this.Path = path;
            LoadConfig();
        }

        public T Config { get; private set; }

        public void LoadConfig()
        {
            var config = new T();
            // Only a successful load clears IsDefaultConfig; a later failed reload does not set it
            // back to true.
            if (LoadConfig(Path, ref config))
            {
                IsDefaultConfig = false;
            }
            Config = config;
        }

        public void SaveConfig()
        {
            SaveConfig(Path, Config);
        }
    }
}
