/*
 * Contract shared by the file-backed and registry-backed configuration managers.
 */
namespace torveNex.ConfigManager
{
    public interface IConfigManager<T> where T : IBaseConfig
    {
        bool IsDefaultConfig { get; }

        T Config { get; }

        void LoadConfig();

        void SaveConfig();
    }
}
