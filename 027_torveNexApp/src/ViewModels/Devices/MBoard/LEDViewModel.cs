/*
 * Motherboard lighting page: it adds the Music effect to the effects users may pick and offers the
 * pin-correction dialog.
 */
using Castle.Core.Logging;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using Stylet;

namespace torveNex.App.ViewModels.Devices.MBoard
{
    /// <summary>
    /// MBoard LED 管理页面
    /// </summary>
    public class LEDViewModel : DeviceLightingBase
    {
        public LEDViewModel(IWindowManager windowManager,
                            ILoggerFactory logFactory,
                            IConfigManagerFactory configManagerFactory,
                            IServiceApi<ILEDAPIService> ledApiService,
                            evreNia_LEDCalc_LightingDeviceInfo deviceInfo) : base(windowManager, logFactory, configManagerFactory, ledApiService, deviceInfo)
        {
            CanUserEffects[evreNia_LEDCalc_LightingEffect.Music] = true;
        }

        /// <summary>
        /// 引脚校正
        /// </summary>
        public void PinCorrect()
        {
            // ShowDialog blocks until the wizard closes. The current effect is then sent again
            // whatever the dialog result, replacing the test colours the wizard lit.
            windowManager.ShowDialog(new LedCorrectViewModel(deviceInfo, windowManager, logFactory, ledServiceApi));
            SetEffectToSevice();
        }
    }
}
