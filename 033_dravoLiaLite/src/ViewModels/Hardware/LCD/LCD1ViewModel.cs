/*
 * Keeps one status screen's enable flag and page dwell time in step across the UI, the device
 * service and the per-device config. Saved values are copied into the bound properties once, on
 * whichever of OnViewLoaded or Loaded runs first. After that, each change handler sends the new
 * value to ILCD1APIService and then copies both values back into the config object. Until that
 * first load the handlers return at once, so values assigned during startup are not sent to the
 * device.
 */
using evreNia.Contracts.LCD;
using torveNex;
using torveNex.Contracts.LCD;
using torveNex.ConfigManager;
using Castle.Core.Logging;
using Stylet;
using System;
using System.Threading;
using System.IO;

namespace dravoLia.Lite.ViewModels.Hardware.LCD
{
    public class LCD1ViewModel : Screen
    {
        #region 总览设置
        /// <summary>
        /// 每帧驻留时间
        /// </summary>
        private int switchTime = 10;

        public int SwitchTime
        {
            get
            {
                return switchTime;
            }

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

        /// <summary>
        /// 启用LCD
        /// </summary>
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
        #endregion
        #region WebAPIService
        private ILCD1APIService LCD1APIService;
        #endregion
        #region Field
        private Timer Timer;

        private string ID;

        private bool IsInited;
        private IWindowManager windowManager;

        private ILogger logger;

        private IConfigManager<LCD1Config> configManager;
        #endregion

        public LCD1ViewModel(IWindowManager windowManager, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory,
            string id,
            ILCD1APIService LCD1APIService)
        {
            // The config path is built from the device id, so each device keeps its own
            // LCD1Config.
            configManager = configManagerFactory.CreateConfigManager<LCD1Config>(SpecialPath.GetConfigPath<LCD1Config>(id));
            this.windowManager = windowManager;
            logger = logFactory.Create(GetType());

            // Created without a due time, so the timer stays idle until Change is called on it.
            Timer = new Timer(PageChangedTimerCallback);
            ID = id;
            this.LCD1APIService = LCD1APIService;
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
        /// Uses the same guarded initialisation as OnViewLoaded, so the config is read only once,
        /// whichever of the two is called first.
        /// </summary>
        public void Loaded()
        {
            if (!IsInited)
            {
                InitConfig();
                IsInited = true;
            }
        }
        #region Method
        //计时器回调
        public void PageChangedTimerCallback(object state)
        {
            // Runs on a thread-pool thread, as System.Threading.Timer callbacks do, and invokes
            // whatever action is stored in LaterAction, if any.
            if (LaterAction != null)
            {
                LaterAction.Invoke();
            }
        }

        private System.Action LaterAction;
        public void LCDSwitchTimeChanged()
        {
            if (!IsInited) return;
            dravoLia.Lite.Utils.ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD1APIService.SetSwitchSetting(true, SwitchTime);
                PageChanged();
            });
        }
        public void LCDEnableChanged()
        {
            if (!IsInited) return;
            dravoLia.Lite.Utils.ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD1APIService.Enable(IsEnableLCD);
                PageChanged();
            });
        }
        #endregion

        #region InitConfig
        /// <summary>
        /// If reading the config throws, the exception is logged. The defaults (enabled, 10) stay,
        /// or any value already copied before the failure.
        /// </summary>
        private void InitConfig()
        {
            try
            {
                IsEnableLCD = configManager.Config.IsEnableLCD;

                SwitchTime = configManager.Config.SwitchTime;
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
        }

        /// <summary>
        /// Copies the current values into the config held by configManager and saves it. The
        /// handlers reach it only after the service call inside the same delegate returns without
        /// throwing.
        /// </summary>
        private void PageChanged()
        {
            configManager.Config.SwitchTime = SwitchTime;

            configManager.Config.IsEnableLCD = IsEnableLCD;
            configManager.SaveConfig();
        }
        #endregion

    }
}
