/*
 * Motherboard lighting view model that takes its state and behaviour from DeviceLightingBase. It
 * adds one action, which opens the LED strip colour-order correction dialog modally and then
 * pushes the current lighting effect back to the service.
 */
using Castle.Core.Logging;
using torveNex.App.BindingModels;
using Stylet;


namespace torveNex.App.ViewModels.HardwareControl.MBoard
{
    /// <summary>
    /// 主板界面的LED灯光
    /// </summary>
    public class LEDViewModel : DeviceLightingBase
    {
       
        #region 构造方法

        public LEDViewModel(IWindowManager windowManager,
            ILoggerFactory logFactory,
            torveNex.ConfigManager.IConfigManagerFactory configManagerFactory,
            IServiceApi<torveNex.Contracts.LED.ILEDAPIService> ledApiService,
            torveNex.Contracts.LED.evreNia_LEDCalc_LightingDeviceInfo deviceInfo) :
            base(windowManager, logFactory, configManagerFactory, ledApiService, deviceInfo)
        {

        }
        #endregion

        public void PinCorrect()
        {
            windowManager.ShowDialog(new LedCorrectViewModel(deviceInfo, windowManager, logFactory, ledServiceApi));

            // ShowDialog returns only after the dialog closes, so the effect is re-sent after any
            // new colour order was written, and also when the user cancels.
            SetEffectToSevice();
        }

    }
}
