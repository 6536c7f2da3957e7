/*
 * Base view model for a device's lighting page, built on LightingBase's effect, colour, speed,
 * direction and brightness properties. Each device has its own config file, chosen by device ID.
 * On the first view load, the stored values are copied into those properties. SetEffectToSevice
 * sends the selected effect with one colour to the LED service on a worker thread and shows
 * Loading while it runs. Afterwards PageChanged writes the page state back to the config and saves
 * it.
 */
using Castle.Core.Logging;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using Stylet;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace torveNex.App.ViewModels.Devices
{
    /// <summary>
    /// LED 效果页面
    /// 包含多种效果选项
    /// </summary>
    public class DeviceLightingBase : LightingBase
    {
        /// <summary>
        /// Same value as deviceInfo.ID. It is the key for the LED service call and, through
        /// SpecialPath, selects this device's config file.
        /// </summary>
        private string ID;
        private string deviceImage;
        private bool loading;
        private IConfigManager<LightingConfig> configManager;
        protected IWindowManager windowManager;
        private ILogger logger;
        protected ILoggerFactory logFactory;
        /// <summary>
        /// Protected so derived pages can pass it on to other dialogs, as LEDViewModel does with
        /// the correction wizard.
        /// </summary>
        protected evreNia_LEDCalc_LightingDeviceInfo deviceInfo;

        public string DeviceImage
        {
            get { return deviceImage; }
            set
            {
                if (string.Equals(deviceImage, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                deviceImage = value;
                OnPropertyChanged("DeviceImage");
            }
        }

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
                OnPropertyChanged("Loading");
            }
        }



        /// <summary>
        /// 应用灯光
        /// </summary>
        public override async void SetEffectToSevice()
        {
            // Callers are not held up: the method returns to them at the first await. The finally
            // clears Loading even if PageChanged throws.
            try
            {
                Loading = true;
                await Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(500);
                    evreNia_LEDCalc_LightingParam LightParam = new evreNia_LEDCalc_LightingParam();

                    // The fallback colour is pure red (255,0,0), used when the selected effect has
                    // no entry in EffectColors.
                    ColorRGB Color = new ColorRGB { R = 255 };
                    evreNia_LEDCalc_LightingEffect Effect = EffectIndexToLightingEffect(SelectEffectIndex);

                    if (EffectColors.ContainsKey(Effect))
                    {
                        Color = EffectColors[Effect].Color.ToColorRGB();
                    }

                    // The lighting calculator numbers effects as evreNia_LEDCalc_LightingEffect, as its
                    // synchronised call does; the field's type is the newer enum, so the number is kept.
                    LightParam.LightingEffect = (evreNia.Contracts.LED.nordeTiaEasyCalc_LEDType)Effect;
                    //参数固定会1个颜色
                    LightParam.ColorCount = 1;
                    // Only the first of the 512 slots is filled, matching ColorCount = 1. The
                    // other slots are left unset.
                    LightParam.Colors = new ColorRGB[512];
                    LightParam.Colors[0] = Color;
                    LightParam.Speed = (byte)Speed;
                    LightParam.Bri = Bri;
                    // Dir goes through Convert.ToInt32, the same conversion PageChanged uses to
                    // store it, and is then narrowed to a byte.
                    LightParam.Dir = (byte)System.Convert.ToInt32(Dir);
                    try
                    {
                        if (ledServiceApi != null)
                        {
                            // Locking the shared Service object serialises this call with other
                            // view models that lock it, such as the LED correction dialog.
                            lock (ledServiceApi.Service)
                            {
                                ledServiceApi.Service.SetLightingEffect(ID, LightParam);
                            }
                        }
                    }
                    catch (System.TimeoutException ex)
                    {
                        logger.Error(ex.ToString());
                        WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Normal_MS0004);
                    }
                    catch (System.Exception ex)
                    {
                        logger.Error(ex.ToString());
                        WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Normal_MS0005);
                    }
                });
                // Runs once the worker finishes, back on the calling context, whether or not the
                // service call succeeded.
                PageChanged();
            }
            finally
            {
                Loading = false;
            }
        }

        public DeviceLightingBase(IWindowManager windowManager,
        ILoggerFactory logFactory,
        IConfigManagerFactory configManagerFactory,
        IServiceApi<ILEDAPIService> ledServiceApi,
        evreNia_LEDCalc_LightingDeviceInfo deviceInfo) : base(ledServiceApi)
        {
            this.logFactory = logFactory;
            // The logger is created for GetType(), so a derived page logs under its own type name.
            this.logger = logFactory.Create(GetType());
            this.deviceInfo = deviceInfo;
            this.windowManager = windowManager;
            this.ledServiceApi = ledServiceApi;
            configManager = configManagerFactory.CreateConfigManager<LightingConfig>(SpecialPath.GetConfigPath<LightingConfig>(deviceInfo.ID));
            ID = deviceInfo.ID;
        }



        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // IsInited limits InitConfig to the first load. Later reloads of the view keep the
            // user's unsaved edits instead of restoring the stored config.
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

        private void InitConfig()
        {
            try
            {
                // Only effects already present in EffectColors are updated, and stored colours for
                // any other effect are ignored. Alpha is forced to 255 because the config keeps
                // only R, G and B.
                foreach (var dic in configManager.Config.EffectColors)
                {
                    if (EffectColors.ContainsKey(dic.Key))
                    {
                        EffectColors[dic.Key].Color = new Color { A = 255, R = dic.Value.R, G = dic.Value.G, B = dic.Value.B };
                    }
                }
                Speed = configManager.Config.Speed;
                Dir = configManager.Config.Dir;
                Bri = configManager.Config.Bri;
                SelectEffectIndex = LightingEffectToEffectIndex(configManager.Config.SelectEffect);
            }
            catch (System.Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Copies Speed, Dir, Bri, the selected effect and every effect colour into the config,
        /// then saves it. Effects missing from the config are added, so after one save it holds an
        /// entry for each EffectColors key.
        /// </summary>
        public void PageChanged()
        {
            configManager.Config.Speed = Speed;
            configManager.Config.Dir = System.Convert.ToInt32(Dir);
            configManager.Config.Bri = Bri;
            configManager.Config.SelectEffect = EffectIndexToLightingEffect(SelectEffectIndex);
            foreach (var dic in EffectColors)
            {

                if (configManager.Config.EffectColors.ContainsKey(dic.Key))
                {
                    configManager.Config.EffectColors[dic.Key] = new ColorRGB
                    {
                        R = dic.Value.Color.R,
                        G = dic.Value.Color.G,
                        B = dic.Value.Color.B,
                    };
                }
                else
                {
                    configManager.Config.EffectColors.Add(dic.Key, new ColorRGB
                    {
                        R = dic.Value.Color.R,
                        G = dic.Value.Color.G,
                        B = dic.Value.Color.B,
                    });
                }
            }
            configManager.SaveConfig();
        }
    }
}
