/*
 * Settings page for a graphics card's LCD, which can be enabled or disabled and given a switch
 * time. It talks to the LCD service through an EasyPipes client on a pipe named after the device
 * id. Both settings are loaded from the per-device config on the first view load. On each change,
 * the value is sent to the service before both values are copied into the config and saved.
 */
using Castle.Core.Logging;
using torveNex.ConfigManager;
using torveNex.Contracts.LCD;
using EasyPipes;
using System;
using Stylet;
using System.Threading;

namespace torveNex.App.ViewModels.Devices.GCard
{
    /// <summary>
    /// LCD1 管理页面
    /// </summary>
    public class LCD1ViewModel : Screen
    {
        /// <summary>
        /// Static, so all instances share one client, and each new page replaces it with a client
        /// for its own id.
        /// </summary>
        private static Client ClientLCDDevice;

        ILCD1APIService LCD1APIService;

        private Timer Timer;
        private string ID;//LCD1服务的 PipeName

        /// <summary>
        /// Set only after InitConfig has run. The change handlers therefore ignore the values
        /// InitConfig itself assigns, and nothing is sent before the config is loaded.
        /// </summary>
        private bool IsInited = false;
        private IWindowManager windowManager;
        private ILogger logger;
        private IConfigManager<LCD1Config> configManager;

        private System.Action LaterAction;

        /// <summary>
        /// Defaults kept when the config cannot be read: a switch time of 10 and the LCD enabled.
        /// </summary>
        private int switchTime = 10;
        public int SwitchTime
        {
            get { return switchTime; }
            set
            {
                if (switchTime == value)
                {
                    return;
                }
                switchTime = value;
                NotifyOfPropertyChange("SwitchTime");
            }
        }

        private bool isEnableLCD = true;
        public bool IsEnableLCD
        {
            get { return isEnableLCD; }
            set
            {
                if (isEnableLCD == value)
                {
                    return;
                }
                isEnableLCD = value;
                NotifyOfPropertyChange("IsEnableLCD");
            }
        }

        public LCD1ViewModel(IWindowManager windowManager, ILoggerFactory logFactory
            , IConfigManagerFactory configManagerFactory, string id)
        {
            configManager = configManagerFactory.CreateConfigManager<LCD1Config>(SpecialPath.GetConfigPath<LCD1Config>(id));
            this.windowManager = windowManager;
            this.logger = logFactory.Create(GetType());
            Timer = new Timer(PageChangedTimerCallback);
            ID = id;
            ClientLCDDevice = new Client($"torveNex.LCDService.{id}");
            LCD1APIService = ClientLCDDevice.GetServiceProxy<ILCD1APIService>();
        }
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!IsInited)
            {
                InitConfig();
                IsInited = true;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and invokes LaterAction when one is set.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            if (null != LaterAction)
            {
                LaterAction();
            }
        }

        public void LCDSwitchTimeChanged()
        {
            if (!IsInited)
            {
                return;
            }

            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
             {
                 // Switching is always turned on here; only the time comes from the page.
                 // PageChanged runs only if this call does not throw.
                 LCD1APIService.SetSwitchSetting(true, SwitchTime);
                 PageChanged();
             });
        }

        public void LCDEnableChanged()
        {
            if (!IsInited)
            {
                return;
            }
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD1APIService.Enable(IsEnableLCD);
                PageChanged();
            });
        }

        private void InitConfig()
        {
            try
            {
                IsEnableLCD = configManager.Config.IsEnableLCD;
                SwitchTime = configManager.Config.SwitchTime;
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Copies both values into configManager.Config and saves it whenever either one is sent to
        /// the service.
        /// </summary>
        private void PageChanged()
        {
            configManager.Config.SwitchTime = SwitchTime;
            configManager.Config.IsEnableLCD = IsEnableLCD;
            configManager.SaveConfig();
        }
    }
}
