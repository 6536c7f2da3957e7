/*
 * Global lighting page. Holds the saved lighting effect settings; ReLoad reads them again after the
 * devices are rescanned.
 */
using Stylet;
using torveNex.ConfigManager;

namespace dravoLia.Lite.ViewModels.Hardware.LED
{
    public class GlobalLEDViewModel : Screen
    {
        private readonly IConfigManager<LiteRGBEffectConfig> configManager;

        public GlobalLEDViewModel(IConfigManager<LiteRGBEffectConfig> configManager)
        {
            this.configManager = configManager;
            ReLoad();
        }

        public LiteRGBEffectConfig Config { get; private set; }

        public void ReLoad()
        {
            Config = configManager.Config;
            NotifyOfPropertyChange(nameof(Config));
        }
    }
}
