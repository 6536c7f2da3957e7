/*
 * Adds control-box commands on top of the shared lighting base. The config is stored under a path
 * derived from the lighting device's ID, and the external-mode flag is either queried from or sent
 * through the LED service. Every service call swallows exceptions, and IsOpenExternal returns
 * false when the service is missing or the call fails. Set_CMD and SetIsOpenExternal update the
 * local flag and persist it, but SaveConfig writes nothing until IsInited is set.
 */
using Castle.Core.Logging;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.LED;
using torveNex.Web;
using Stylet;
using System;
using System.Windows.Controls;

namespace torveNex.App.ViewModels.HardwareControl1.Device.Controller
{
    /// <summary>
    /// 灯效
    /// </summary>
    public class LEDViewModel : DeviceLightingBase
    {
        IConfigManager<ControlBoxConfig> configManager;
        public LEDViewModel(IWindowManager windowManager, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, IServiceApi<ILEDAPIService> ledApiService, evreNia_LEDCalc_LightingDeviceInfo deviceInfo) : base(windowManager, logFactory, configManagerFactory, ledApiService, deviceInfo)
        {
            configManager = configManagerFactory.CreateConfigManager<ControlBoxConfig>(SpecialPath.GetConfigPath<ControlBoxConfig>(deviceInfo.ID));
        }
        /// <summary>
        /// Local copy of the external-mode state. The service query reflects the device, while this
        /// field is what gets saved.
        /// </summary>
        bool isOpenExternal;
        public bool IsOpenExternal()
        {
            try
            {
                if (ledServiceApi != null)
                    return this.ledServiceApi.Service.nordeTiaControlBox_IsOpenExternal(deviceInfo.ID);
            }
            catch (Exception)
            {
            }
            return false;
        }

        public void Set_CMD()
        {
            try
            {
                if (ledServiceApi != null)
                {
                    // The flag is set and saved only if the command call returns without throwing.
                    this.ledServiceApi.Service.nordeTiaControlBox_Set_CMD(deviceInfo.ID);
                    isOpenExternal = true;
                    SaveConfig();
                }
            }
            catch (Exception)
            {
            }
        }
        public void SetIsOpenExternal(bool IsOpenExternal)
        {
            this.isOpenExternal = IsOpenExternal;
            SaveConfig();
        }

        /// <summary>
        /// Copies only IsOpenExternal into the per-device config before saving it.
        /// </summary>
        public void SaveConfig()
        {
            if (!IsInited)
                return;
            //加载配置信息
            configManager.Config.IsOpenExternal = isOpenExternal;   
            //保存配置文件
            configManager.SaveConfig();
        }
    }
}
