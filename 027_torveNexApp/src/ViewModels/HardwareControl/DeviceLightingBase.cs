/*
 * Lighting view model for one LED device that loads saved effect settings into the inherited
 * lighting state, sends the chosen effect to the LED service and writes the settings back to that
 * device's config. The constructor binds a config manager to the device ID. Whichever of
 * OnViewLoaded or Loaded runs first fills EffectColors, Speed, Dir, Bri and the selected effect
 * from that config. SetEffectToSevice builds an effect parameter on a worker thread, calls the
 * service under a lock and then calls PageChanged to save. Loading is true for the whole send, and
 * each change is forwarded to LoadEffect subscribers.
 */
using evreNia.Contracts.LED;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using Stylet;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace torveNex.App.ViewModels.HardwareControl
{
    public class DeviceLightingBase : LightingBase
    {
        /// <summary>
        /// Device ID copied from deviceInfo; it is the key passed with every SetLightingEffect
        /// call.
        /// </summary>
        private string ID;

        public event LoadEffect LoadEffect;

        private string deviceImage;

        public string DeviceImage
        {
            get
            {
                return deviceImage;
            }
            set
            {
                if (String.Equals(deviceImage, value, StringComparison.Ordinal))
                {
                    return;
                }

                deviceImage = value;
                this.OnPropertyChanged("DeviceImage");
            }
        }

       

        private bool loading;

        /// <summary>
        /// 是否加载中
        /// </summary>
        public bool Loading
        {
            get
            {
                return loading;
            }

            set
            {
                if (loading == value)
                {
                    return;
                }

                loading = value;
                this.OnPropertyChanged("Loading");

                // Subscribers get the new value on every real change, so one send produces a true
                // and then a false notification.
                if (LoadEffect != null)
                {
                    LoadEffect(loading);
                }
            }
        }

       

        private IConfigManager<LightingConfig> configManager;
        protected IWindowManager windowManager;
        Castle.Core.Logging.ILogger logger =null;
        protected Castle.Core.Logging.ILoggerFactory logFactory;
        protected evreNia_LEDCalc_LightingDeviceInfo deviceInfo=null;
        public DeviceLightingBase(IWindowManager windowManager,Castle.Core.Logging.ILoggerFactory logFactory,IConfigManagerFactory configManagerFactory, IServiceApi<ILEDAPIService> ledServiceApi,evreNia_LEDCalc_LightingDeviceInfo deviceInfo):base(ledServiceApi)
        {
            this.logFactory = logFactory;
            logger = logFactory.Create(this.GetType());
            this.deviceInfo = deviceInfo;
            this.windowManager = windowManager;
            this.ledServiceApi = ledServiceApi;
            // The config path is built from the device ID, so each device keeps its own
            // LightingConfig.
            configManager = configManagerFactory.CreateConfigManager<LightingConfig>(SpecialPath.GetConfigPath<LightingConfig>(deviceInfo.ID));

            this.ID = deviceInfo.ID;

        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            // IsInited makes the config load run once, whichever of OnViewLoaded or Loaded comes
            // first. Later view loads do not overwrite settings changed in the UI.
            if (!IsInited)
            {
                this.InitConfig();
                IsInited = true;
            }
        }

        /// <summary>
        /// Does the same one-time initialization as OnViewLoaded but can be called directly.
        /// </summary>
        public void Loaded()
        {
            if (!IsInited)
            {
                this.InitConfig();
                IsInited = true;
            }
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        /// <summary>
        /// Effect types with an on/off flag for this device class. Fourteen types are listed, and
        /// Auroral, Bubble, ShimmerWave, GraduallyHigh and Rotation are set to false.
        /// </summary>
        public override System.Collections.Generic.Dictionary<nordeTiaEasyCalc_LEDType, bool> CanUserEffects { get; } = new System.Collections.Generic.Dictionary<nordeTiaEasyCalc_LEDType, bool>()
        {
            {nordeTiaEasyCalc_LEDType.NormalColorful,true},
            {nordeTiaEasyCalc_LEDType.BreathingFlash,true},
            {nordeTiaEasyCalc_LEDType.Spectrum,true},
            {nordeTiaEasyCalc_LEDType.RunningWater,true},
            {nordeTiaEasyCalc_LEDType.FiringLight,true},
            {nordeTiaEasyCalc_LEDType.Auroral,false},
            {nordeTiaEasyCalc_LEDType.Bubble,false},
            {nordeTiaEasyCalc_LEDType.Direction,true},
            {nordeTiaEasyCalc_LEDType.Static,true},
            {nordeTiaEasyCalc_LEDType.Music,true},
            {nordeTiaEasyCalc_LEDType.TrackCircle,true},
            {nordeTiaEasyCalc_LEDType.ShimmerWave,false},
            {nordeTiaEasyCalc_LEDType.GraduallyHigh,false},
            {nordeTiaEasyCalc_LEDType.Rotation,false}
        };


        /// <summary>
        /// 赋值到配置文件
        /// </summary>
        private void InitConfig()
        {
            try
            {
                // Only effects already present in EffectColors are updated, so saved colors for
                // other keys are ignored. Alpha is forced to 255 because RGB carries only r, g and
                // b.
                foreach (var item in this.configManager.Config.EffectColors)
                {
                    if (this.EffectColors.ContainsKey(item.Key))
                    {
                        this.EffectColors[item.Key].Color = new System.Windows.Media.Color() { A = 255, R = item.Value.r, G = item.Value.g, B = item.Value.b };
                    }
                }

                this.Speed = this.configManager.Config.Speed;
                this.Dir = this.configManager.Config.Dir;
                this.Bri = this.configManager.Config.Bri;
                // The saved value is an effect type, so it is converted to the index the UI
                // selects by. The matching color entry, if there is one, is then marked checked.
                this.SelectEffectIndex = LightingEffectToEffectIndex(this.configManager.Config.SelectEffect);
                if (EffectColors.ContainsKey(this.EffectIndexToLightingEffect(this.SelectEffectIndex)))
                {
                    EffectColors[this.EffectIndexToLightingEffect(this.SelectEffectIndex)].IsChecked = true;
                }
            }
            catch (Exception e)
            {
                // Any failure is only logged. Values assigned before the exception stay applied,
                // and the rest keep their previous values.
                logger.Error(e.ToString());
            }
        }

        /// <summary>
        /// 切换界面
        /// </summary>
        /// <returns></returns>
        public void PageChanged()
        {
            this.configManager.Config.Speed = this.Speed;
            this.configManager.Config.Dir = Convert.ToInt32(this.Dir);
            this.configManager.Config.Bri = this.Bri;
            this.configManager.Config.SelectEffect = EffectIndexToLightingEffect(this.SelectEffectIndex);

            // Colors are written for every effect in EffectColors, replacing existing keys and
            // adding new ones, so the saved set only grows. Alpha is dropped.
            foreach (var item in this.EffectColors)
            {
                if (this.configManager.Config.EffectColors.ContainsKey(item.Key))
                {
                    this.configManager.Config.EffectColors[item.Key] = new RGB() { r = item.Value.Color.R, g = item.Value.Color.G, b = item.Value.Color.B };
                }
                else
                {
                    this.configManager.Config.EffectColors.Add(item.Key,new RGB() { r = item.Value.Color.R, g = item.Value.Color.G, b = item.Value.Color.B });
                }
            }

            // This is the only place the config is saved, so nothing is saved until PageChanged
            // runs.
            this.configManager.SaveConfig();
        }

        /// <summary>
        /// 设置特效到服务
        /// </summary>
        public override async void SetEffectToSevice()
        {
            try
            {
                // Set before the worker starts and cleared in finally, so Loading goes back to
                // false even if the send or PageChanged throws.
                this.Loading = true;

                await Task.Run(() =>
                {
                    // A fixed half-second delay before each send. It runs on the worker thread,
                    // not the UI thread.
                    Thread.Sleep(500);
                    var data = new nordeTiaEasyCalc_LEDParameter();
                    RGB rgb = new RGB();
                    var type = this.EffectIndexToLightingEffect(this.SelectEffectIndex);
                    // An effect with no entry in EffectColors is sent with a default RGB.
                    if (EffectColors.ContainsKey(type))
                    {
                        rgb = EffectColors[type].Color.ToColorRGB1();
                    }
                    data.Color = rgb;
                    data.LEDType = type;
                    data.Speed = this.Speed;
                    // Bri is divided by 255, so Bri 255 gives 1.0 and Bri 128 gives about 0.502.
                    data.Brightness = (this.Bri / 255.0f);
                    data.Direction = Convert.ToInt32(this.Dir);
                    // The LED count and sensitivity are fixed at 100 and 10 for every send.
                    data.LEDCount = 100;
                    data.Sensitivity = 10;
                    try
                    {
                        if (this.ledServiceApi != null)
                        {
                            // Locking on the service instance stops sends that take this lock from
                            // overlapping on the same service object.
                            lock (this.ledServiceApi.Service)
                            {
                                ledServiceApi.Service.SetLightingEffect(this.ID, data);
                            }
                        }
                    }
                    catch (System.TimeoutException e)
                    {
                        logger.Error(e.ToString());
                        this.windowManager.ShowMessageBoxEx(Language.Normal_MS0004);
                    }
                    catch (Exception e1)
                    {
                        logger.Error(e1.ToString());
                        this.windowManager.ShowMessageBoxEx(Language.Normal_MS0005);
                    }

                });

                // Runs after the worker finishes and saves the current settings whether or not the
                // service call succeeded.
                this.PageChanged();
            }
            finally
            {
                this.Loading = false;
            }

        }
    }
}
