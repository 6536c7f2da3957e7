/*
 * Gives a device its lighting-effect view model: it loads saved effect settings from a per-device
 * config file, sends the chosen effect to the LED service and writes the settings back. Config is
 * read once, on the first of OnViewLoaded or Loaded, into the properties inherited from
 * LightingBase. SetEffectToSevice builds an LED parameter from those properties on a worker
 * thread, sends it under a lock on the service object, then calls PageChanged to save the same
 * values, so the file follows whatever was last sent. Loading is true for the whole send and
 * raises LoadEffect on each change.
 */
using Castle.Core.Logging;
using evreNia.Contracts.LED;
using torveNex.App.Common;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using Stylet;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using LightingConfig = torveNex.ConfigManager.Configs.DeviceLightingConfig;

namespace torveNex.App.ViewModels.HardwareControl1.Base
{
    /// <summary>
    /// 灯效基类
    /// </summary>
    public class DeviceLightingBase : LightingBase
    {

        #region Fields
        private string ID;
        private string deviceImage;
        private bool loading = false;
        /// <summary>
        /// Bound to the config file for deviceInfo.ID, so each device keeps its own saved settings.
        /// </summary>
        private IConfigManager<LightingConfig> configManager;
        protected IWindowManager windowManager;
        private ILogger logger;
        protected ILoggerFactory logFactory;
        protected evreNia_LEDCalc_LightingDeviceInfo deviceInfo;
        #endregion

        #region Events
        /// <summary>
        /// 灯效启用/禁用通知
        /// </summary>
        public event LoadEffect LoadEffect;

        #endregion

        #region Constructors
        public DeviceLightingBase(IWindowManager windowManager, ILoggerFactory logFactory,
            IConfigManagerFactory configManagerFactory, IServiceApi<ILEDAPIService> ledServiceApi,
            evreNia_LEDCalc_LightingDeviceInfo deviceInfo) : base(ledServiceApi)
        {
            this.logFactory = logFactory;
            // The logger is created for the runtime type, so entries are labelled with the derived
            // class rather than this base.
            this.logger = this.logFactory.Create(this.GetType());
            this.deviceInfo = deviceInfo;
            this.windowManager = windowManager;
            this.ledServiceApi = ledServiceApi;
            // deviceInfo must not be null here, since its ID picks both the config path and the
            // target of later service calls.
            this.configManager = configManagerFactory.CreateConfigManager<LightingConfig>(SpecialPath.GetConfigPath<LightingConfig>(deviceInfo.ID));
            this.ID = deviceInfo.ID;
        }

        #endregion

        #region Properties
        public string DeviceImage
        {
            get { return deviceImage; }
            set
            {
                if (string.Equals(deviceImage, value))
                {
                    return;
                }
                deviceImage = value;
                NotifyOfPropertyChange(() => DeviceImage);
            }
        }

        /// <summary>
        /// 是否正在下发控制命令
        /// </summary>
        public bool Loading
        {
            get { return loading; }
            set
            {
                if (loading == value)
                {
                    return;
                }

                loading = value;
                NotifyOfPropertyChange(() => this.Loading);
                // Subscribers receive the new value after the property notification; assigning the
                // same value raises nothing.
                if (this.LoadEffect != null)
                {
                    this.LoadEffect(this.loading);
                }
            }
        }

        /// <summary>
        /// Each instance gets its own map of which LED types this base marks as usable (true) or
        /// not (false). It is exposed through the CanUserEffects override, so a derived class
        /// changes it by overriding that property.
        /// </summary>
        private Dictionary<nordeTiaEasyCalc_LEDType, bool> canUserEffects = new Dictionary<nordeTiaEasyCalc_LEDType, bool>
        {
            {nordeTiaEasyCalc_LEDType.RGB_PowerOn,true }, //默认
            {nordeTiaEasyCalc_LEDType.RGB_Mix,true },//霓虹
            {nordeTiaEasyCalc_LEDType.RGB_Close,true },//关
            {nordeTiaEasyCalc_LEDType.RGB_Breath_Fast,true },//呼吸
            {nordeTiaEasyCalc_LEDType.RGB_Music,true },//动感
            {nordeTiaEasyCalc_LEDType.RGB_Music_Bright,false },//明亮跳动
            {nordeTiaEasyCalc_LEDType.RGB_Music_Ambient,false },//环境灯

            {nordeTiaEasyCalc_LEDType.RGB_Monochrome,true },//单色模式
            {nordeTiaEasyCalc_LEDType.RGB_Contention,true }, //竞争模式
            {nordeTiaEasyCalc_LEDType.RGB_Light,true }, //跑马灯
            {nordeTiaEasyCalc_LEDType.RGB_Wave,true }, //波浪
            {nordeTiaEasyCalc_LEDType.RGB_Custom,false}, //自定义模式
            {nordeTiaEasyCalc_LEDType.RGB_CustomColoreAndMusic,false},//自定义颜色和声息模式
            {nordeTiaEasyCalc_LEDType.RGB_CustomColoreAndTemperature,false},//自定义颜色和温度模式

            {nordeTiaEasyCalc_LEDType.RGB_MonochromeAndCapslock,false },//单色和大写锁定灯
            {nordeTiaEasyCalc_LEDType.RGB_MonochromeAndNumlock,false },//单色和数字键盘灯
            {nordeTiaEasyCalc_LEDType.RGB_MonochromeAndWinlock,false },//单色和Win键锁定
            {nordeTiaEasyCalc_LEDType.RGB_MonochromeAndDisableLight,false },//单色和屏蔽键灯
        };
        public override Dictionary<nordeTiaEasyCalc_LEDType, bool> CanUserEffects => canUserEffects;

        #endregion

        #region Methods
        /// <summary>
        /// Loading is set before the wait and reset in finally, so it clears even if saving throws.
        /// </summary>
        public async override void SetEffectToSevice()
        {
            try
            {
                this.Loading = true;/*正在下发命令*/
                await Task.Run(() =>
                {
                    // Waits 500 ms on the worker thread before reading the properties, so the
                    // values sent are those present after the wait.
                    System.Threading.Thread.Sleep(500);
                    nordeTiaEasyCalc_LEDParameter lp = new nordeTiaEasyCalc_LEDParameter();
                    RGB rgb = new RGB();
                    var selectLight = EffectIndexToLightingEffect(this.SelectEffectIndex);
                    // An effect with no entry in EffectColors is sent with a default RGB.
                    if (EffectColors.ContainsKey(selectLight))
                    {
                        rgb = EffectColors[selectLight].Color.ToColorRGB1();
                    }
                    lp.Color = rgb;
                    lp.LEDType = selectLight;
                    lp.Speed = this.Speed;
                    // Maps the 0-255 brightness to 0-1. For example, Bri 128 gives about 0.502.
                    lp.Brightness = (float)this.Bri / 255.0f;
                    lp.Direction = Convert.ToInt32(this.Dir);
                    // LED count is fixed at 100 for every device.
                    lp.LEDCount = 100;
                    lp.Sensitivity = this.Sensitivity;
                    // Send failures are logged and shown, not rethrown, so the task completes and
                    // PageChanged still saves the settings. A timeout gets its own message.
                    try
                    {
                        if (ledServiceApi != null)
                        {
                            // Locking the service object keeps sends from instances that share the
                            // same service from running at once.
                            lock (ledServiceApi.Service)
                            {
                                PageManager.pgm.IsTriggerAtmosSyncLightingEffect = true;
                                ledServiceApi.Service.SetLightingEffect(this.ID, lp);
                            }
                        }
                    }
                    catch (TimeoutException ex)
                    {
                        logger.Error(ex.ToString());
                        windowManager.ShowMessageBoxEx(Language.Normal_MS0004);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex.ToString());
                        windowManager.ShowMessageBoxEx(Language.Normal_MS0005);
                    }
                });
                // Runs after the send whether or not it succeeded, and also when ledServiceApi is
                // null and nothing was sent.
                this.PageChanged();
            }
            finally
            {
                this.Loading = false;
            }
        }
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // Loaded uses the same IsInited guard, so the config is read only once, whichever
            // entry point runs first.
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

        protected override void OnClose()
        {
            base.OnClose();
        }

        /// <summary>
        /// 配置初始化
        /// </summary>
        void InitConfig()
        {
            try
            {
                // Only saved colors whose effect already exists in EffectColors are applied, with
                // alpha forced to 255. Unknown keys are ignored.
                foreach (var item in configManager.Config.EffectColors)
                {
                    if (this.EffectColors.ContainsKey(item.Key))
                    {
                        this.EffectColors[item.Key].Color = new Color()
                        {
                            A = 255,
                            R = item.Value.R,
                            G = item.Value.G,
                            B = item.Value.B
                        };
                    }
                }
                this.Speed = configManager.Config.Speed;
                this.Dir = configManager.Config.Dir;
                this.Bri = (int)configManager.Config.Bri;
                this.Sensitivity = (int)configManager.Config.Sensitivity;
                // The saved effect is turned into an index and back, and its color entry is marked
                // checked only if that effect exists in EffectColors.
                this.SelectEffectIndex = LightingEffectToEffectIndex(configManager.Config.SelectEffect);
                if (this.EffectColors.ContainsKey(this.EffectIndexToLightingEffect(SelectEffectIndex)))
                {
                    this.EffectColors[this.EffectIndexToLightingEffect(SelectEffectIndex)].IsChecked = true;
                }
                ChangedParamEnabled();
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, and the callers still set IsInited, so a failed
                // read is not retried and the remaining steps are skipped.
                logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Copies the current settings back into the config and persists them, the reverse of
        /// InitConfig. Dir is stored as an int and colors lose their alpha.
        /// </summary>
        public void PageChanged()
        {
            this.configManager.Config.Speed = this.Speed;
            this.configManager.Config.Dir = Convert.ToInt32(this.Dir);
            this.configManager.Config.Bri = this.Bri;
            this.configManager.Config.Sensitivity = this.Sensitivity;
            this.configManager.Config.SelectEffect = this.EffectIndexToLightingEffect(this.SelectEffectIndex);
            // Every color in EffectColors is written, updating existing keys and adding missing
            // ones, so the file gains entries for all effects known here.
            foreach (var item in this.EffectColors)
            {
                if (this.configManager.Config.EffectColors.ContainsKey(item.Key))
                {
                    this.configManager.Config.EffectColors[item.Key] = new RGB
                    {
                        R = item.Value.Color.R,
                        G = item.Value.Color.G,
                        B = item.Value.Color.B
                    };
                }
                else
                {
                    this.configManager.Config.EffectColors.Add(item.Key, new RGB
                    {
                        R = item.Value.Color.R,
                        G = item.Value.Color.G,
                        B = item.Value.Color.B
                    });
                }
            }
            this.configManager.SaveConfig();
        }
        #endregion
    }
}
