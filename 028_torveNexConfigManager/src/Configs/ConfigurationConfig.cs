/*
 * Holds one configuration identifier string, defaulting to "100101".
 */
namespace torveNex.ConfigManager.Configs
{
    public class ConfigurationConfig : IConfig
    {
        public string ConfigId { get; set; } = "100101";
    }
}
