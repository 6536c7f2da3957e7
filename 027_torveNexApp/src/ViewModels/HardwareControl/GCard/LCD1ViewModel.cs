/*
 * Binds an LCD on/off flag and a switch interval to a view, loads their starting values from a
 * config file chosen by id, and sends later changes to an LCD service over a named pipe whose name
 * contains the id. OnViewLoaded and Loaded share one IsInited guard, so the config is read only
 * once, by whichever runs first. The change handlers return early until that load is done. Each
 * change calls the service first and then saves both values through PageChanged.
 */
using Castle.Core.Logging;
using EasyPipes;
using torveNex.Common;
using torveNex.ConfigManager;
using torveNex.Contracts.LCD;
using Stylet;
using System.Threading;

namespace torveNex.App.ViewModels.HardwareControl.GCard
{
    public class LCD1ViewModel : Screen
    {
        /// <summary>
        /// Default interval, kept until InitConfig reads the saved value, and passed unchanged to
        /// SetSwitchSetting.
        /// </summary>
        private int switchTime = 10;
        private bool isEnableLCD = true;

        /// <summary>
        /// Static, so it holds the client built by the most recently constructed instance.
        /// </summary>
        private static EasyPipes.Client ClientLCDDevice;
        private ILCD1APIService LCD1APIService;

        /// <summary>
        /// Built with the callback-only System.Threading.Timer constructor, so it stays idle until
        /// Change is called on it.
        /// </summary>
        private Timer Timer;
        private string ID;
        /// <summary>
        /// Set after the first InitConfig; both load paths and both change handlers check it.
        /// </summary>
        private bool IsInited;

        private IWindowManager windowManager;
        private ILogger logger;
        private IConfigManager<LCD1Config> configManager;

        private System.Action LaterAction;

        public int SwitchTime
        {
            get
            {
                return switchTime;
            }
            set
            {
                // Equal values return here, so no change notification is raised.
                if (switchTime == value)
                    return;
                switchTime = value;
                NotifyOfPropertyChange("SwitchTime");
            }
        }

        public bool IsEnableLCD
        {
            get
            {
                return isEnableLCD;
            }
            set
            {
                if (isEnableLCD == value)
                    return;
                isEnableLCD = value;
                NotifyOfPropertyChange("IsEnableLCD");
            }
        }

        /// <summary>
        /// The id picks both the config path and the pipe name; for example, id "0" connects to
        /// pipe "torveNex.LCDService.0".
        /// </summary>
        public LCD1ViewModel(IWindowManager windowManager, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, string id)
        {
            configManager = configManagerFactory.CreateConfigManager<LCD1Config>(SpecialPath.GetConfigPath<LCD1Config>(id));
            this.windowManager = windowManager;
            logger = logFactory.Create(GetType());
            Timer = new Timer(PageChangedTimerCallback);
            ID = id;
            ClientLCDDevice = new EasyPipes.Client($"torveNex.LCDService.{id}");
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

        public void Loaded()
        {
            if (!IsInited)
            {
                InitConfig();
                IsInited = true;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; it does nothing while LaterAction is null.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            if (LaterAction != null)
            {
                LaterAction.Invoke();
            }
        }

        public void LCDSwitchTimeChanged()
        {
            // Until the config has loaded, changes are neither sent to the service nor saved.
            if (!IsInited) return;

            // The save in PageChanged runs only if the service call before it returns without
            // throwing.
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                // The first argument is always true; only the interval varies.
                LCD1APIService.SetSwitchSetting(true, SwitchTime);
                PageChanged();
            });
        }

        public void LCDEnableChanged()
        {
            if (!IsInited) return;
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD1APIService.Enable(IsEnableLCD);
                PageChanged();
            });
        }

        private void InitConfig()
        {
            // If reading the config throws, the error is logged and any value not yet assigned
            // keeps its default (10 or true).
            try
            {
                IsEnableLCD = configManager.Config.IsEnableLCD;
                SwitchTime = configManager.Config.SwitchTime;
            }
            catch (System.Exception e)
            {
                logger.Error(e.ToString());
            }
        }

        /// <summary>
        /// Writes both current values, not just the one that changed, before saving.
        /// </summary>
        private void PageChanged()
        {
            configManager.Config.SwitchTime = SwitchTime;
            configManager.Config.IsEnableLCD = IsEnableLCD;
            configManager.SaveConfig();
        }
    }
}
