/*
 * Sets up the standard lighting page for one card by changing which effects the base class offers,
 * depending on the device's lighting version.
 */
namespace torveNex.App.ViewModels.Devices.GCard {
    using Castle.Core.Logging;

    using torveNex.ConfigManager;
    using torveNex.Contracts;

    using Stylet;
    using torveNex.Contracts.LED;

    public class LEDViewModel : DeviceLightingBase {
        public LEDViewModel(IWindowManager windowManager, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, IServiceApi<ILEDAPIService> ledApiService, evreNia_LEDCalc_LightingDeviceInfo deviceInfo)
            :base(windowManager, logFactory, configManagerFactory, ledApiService, deviceInfo) {
            // Both customizable lighting versions switch off these four effects. Every other
            // version keeps whatever the base class set for them.
            if (deviceInfo.LightingVersion == ZAWALUDUO_ITEM.EXTENDED2_CUSTOMIZE || deviceInfo.LightingVersion == ZAWALUDUO_ITEM.CUSTOMIZE) {
                this.CanUserEffects[evreNia_LEDCalc_LightingEffect.LEDCALC_EFFECT_AMPLITUDE] = false; // 变色
                this.CanUserEffects[evreNia_LEDCalc_LightingEffect.LEDCALC_EFFECT_START_END] = false; // 静态
                this.CanUserEffects[evreNia_LEDCalc_LightingEffect.LEDCALC_EFFECT_GLARY] = false; // 状态指示
                this.CanUserEffects[evreNia_LEDCalc_LightingEffect.LEDCALC_EFFECT_POWER] = false; // 电源管理
            }
            // Sound visualization is enabled for every lighting version, after the
            // version-specific changes.
            this.CanUserEffects[evreNia_LEDCalc_LightingEffect.LEDCALC_EFFECT_SOUND_VISUALIZED] = true;
        }
    }
}
