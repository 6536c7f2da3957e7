/*
 * Lighting view model for a single USB LED device, built on DeviceLightingBase, which supplies the
 * effect, speed, brightness and color state. LightSynchronization sets Loading, waits half a
 * second on a background thread, builds an LED parameter from the selected effect, then calls
 * PageChanged. The finally block clears Loading.
 */
using evreNia.Contracts;
using evreNia.Contracts.LED;
using torveNex.App.Utils;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using Castle.Core.Logging;
using Stylet;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace torveNex.App.ViewModels.HardwareControl1.Device.USBLED
{
    public class LEDViewModel : DeviceLightingBase
    {
        private ILogger logger;

        #region Data

        private bool _DRAMSync;
        /// <summary>
        /// Private and only set through SetDRAMSync.
        /// </summary>
        private bool DRAMSync
        {
            get { return _DRAMSync; }
            set
            {
                if (_DRAMSync == value)
                    return;
                _DRAMSync = value;
                this.OnPropertyChanged(nameof(DRAMSync));
            }
        }
        #endregion

        public LEDViewModel(IWindowManager windowManager,
               ILoggerFactory logFactory,
               IConfigManagerFactory configManagerFactory,
                IServiceApi<ILEDAPIService> ledApiService,
               evreNia_LEDCalc_LightingDeviceInfo deviceInfo) : base(windowManager, logFactory, configManagerFactory, ledApiService, deviceInfo)
        {
            logger = logFactory.Create(GetType());
        }

        /// <summary>
        /// Because the method is async void, an exception outside the inner try is not seen by the
        /// caller. The finally block still resets Loading.
        /// </summary>
        public async void LightSynchronization()
        {
            try
            {
                Loading = true;
                await Task.Run(() =>
                    {
                        Thread.Sleep(500);
                        nordeTiaEasyCalc_LEDParameter parameter = new nordeTiaEasyCalc_LEDParameter();
                        // Red is used when the selected effect has no entry in EffectColors.
                        RGB color = new RGB() { R = 255 };
                        var ledType = EffectIndexToLightingEffect(SelectEffectIndex);
                        if (EffectColors.ContainsKey(ledType))
                            color = EffectColors[ledType].Color.ToColorRGB1();
                        parameter.Color = color;
                        parameter.LEDType = ledType;
                        parameter.Speed = Speed;
                        parameter.Brightness = Bri;
                        // The LED count is fixed at 100 regardless of the device.
                        parameter.LEDCount = 100;
                        try
                        {
                            if (ledServiceApi != null)
                            {
                                // Locks on the shared Service object. USBLEDViewModel locks the
                                // same object, so access to the service is serialized across view
                                // models.
                                lock (ledServiceApi.Service)
                                {
                                }
                            }
                        }
                        catch (TimeoutException timeEx)
                        {
                            logger.Error(timeEx.ToString());
                            // A timeout shows its own message, and any other error shows a general
                            // one. Both are raised from the background thread.
                            WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Normal_MS0004, "", width: 430d);
                        }
                        catch (Exception ex)
                        {
                            logger.Error(ex.ToString());
                            WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Normal_MS0005, "", width: 430d);
                        }
                    });
                // Runs after the background work finishes, back on the awaiting context.
                PageChanged();
            }
            finally
            {
                Loading = false;
            }
        }

        public void SetDRAMSync(bool DRAMSync)
        {
            this.DRAMSync = DRAMSync;
        }
    }
}
