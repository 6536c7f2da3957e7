/*
 * Holds the switch interval and enable flag for one LCD device identified by an id string. It
 * loads them from a per-id config file once the view loads and pushes changes to the device
 * through a pipe service proxy. The two change handlers do nothing until InitConfig has run; after
 * that they call the device and, if that call returns, save both values back to the config.
 */
using Castle.Core.Logging;
using EasyPipes;
using torveNex.Contracts.LCD;
using torveNex.ConfigManager;
using Stylet;
using System;
using System.Threading;

namespace torveNex.App.ViewModels.HardwareControl1.Device.LCD
{
    public class LCD1ViewModel : Screen
    {
        /// <summary>
        /// Static, so each new instance replaces the client for every instance; the pipe name is
        /// the prefix plus the id, e.g. id "0" gives "torveNex.LCDService.0".
        /// </summary>
        private static Client ClientLCDDevice;
        private ILCD1APIService LCD1APIService;
        private Timer Timer;
        private string ID;
        private bool IsInited;
        private IWindowManager windowManager;
        private ILogger logger;
        private IConfigManager<LCD1Config> configManager;
        private Action LaterAction;
        private int switchTime = 10;
        private bool isEnableLCD = true;

        public int SwitchTime
        {
            get => switchTime;
            set
            {
                // An equal value returns early, so assigning the current value raises no change
                // notification; IsEnableLCD follows the same rule.
                if (switchTime == value) return;
                switchTime = value;
                NotifyOfPropertyChange(nameof(SwitchTime));
            }
        }

        public bool IsEnableLCD
        {
            get => isEnableLCD;
            set
            {
                if (isEnableLCD == value) return;
                isEnableLCD = value;
                NotifyOfPropertyChange(nameof(IsEnableLCD));
            }
        }

        public LCD1ViewModel(IWindowManager windowManager, ILoggerFactory logFactory,
          IConfigManagerFactory configManagerFactory, string id)
        {
            this.configManager = configManagerFactory.CreateConfigManager<LCD1Config>(
                SpecialPath.GetConfigPath<LCD1Config>(id));
            this.windowManager = windowManager;
            this.logger = logFactory.Create(this.GetType());
            this.Timer = new Timer(this.PageChangedTimerCallback);
            this.ID = id;
            ClientLCDDevice = new Client("torveNex.LCDService." + id);
            LCD1APIService = ClientLCDDevice.GetServiceProxy<ILCD1APIService>();
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // OnViewLoaded and Loaded share the IsInited flag, so whichever runs first loads the
            // config and the other returns.
            if (IsInited)
                return;

            InitConfig();
            IsInited = true;
        }

        public void Loaded()
        {
            if (IsInited)
                return;

            InitConfig();
            IsInited = true;
        }

        public void PageChangedTimerCallback(object state)
        {
            // A timer tick does something only when LaterAction has been set.
            if (LaterAction != null)
            {
                LaterAction();
            }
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
                // If reading IsEnableLCD throws, both properties keep their previous values (10
                // and true on a fresh instance); if only SwitchTime throws, the new enable flag is
                // kept.
                logger.Error(ex.ToString());
            }
        }

        public void LCDSwitchTimeChanged()
        {
            // Device calls that arrive before the stored values are loaded are dropped here.
            if (!IsInited)
                return;

            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                // The first argument is always true; only the interval comes from the bound
                // property.
                LCD1APIService.SetSwitchSetting(true, SwitchTime);
                PageChanged();
            });
        }

        public void LCDEnableChanged()
        {
            if (!IsInited)
                return;

            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD1APIService.Enable(IsEnableLCD);
                PageChanged();
            });
        }

        /// <summary>
        /// Copies both values into the config and saves it after each successful service call;
        /// values are stored only once the device call has not thrown.
        /// </summary>
        private void PageChanged()
        {
            configManager.Config.SwitchTime = this.SwitchTime;
            configManager.Config.IsEnableLCD = this.IsEnableLCD;
            configManager.SaveConfig();
        }
    }
}
