/*
 * Drives the 3AD lighting effect of one graphics-card LED device, whose ID comes from the device
 * info given to the constructor, and keeps a per-device ZaWaLuDuoConfig file in step with it. The
 * constructor reads only the stored Active flag; InitConfig copies the other settings into the
 * bound properties the first time the view loads. Speed, colour and fan-blade handlers restart one
 * shared one-shot timer, so a burst of edits produces a single SetEffectToSevice call followed by
 * SaveConfig. Direction changes skip the timer and apply at once. Nothing is sent or saved until
 * IsInited is true.
 */
using Castle.Core.Logging;
using torveNex.App.Controls;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using Stylet;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;

namespace torveNex.App.ViewModels.HardwareControl1.Device.GCard
{
    public class LED3ADViewModel : Screen
    {
        /// <summary>
        /// One-shot debounce timer shared by the speed, colour and fan-blade handlers; it is
        /// created without a due time, so it stays idle until a handler calls Change.
        /// </summary>
        private System.Threading.Timer Timer;
        private IWindowManager windowManager;
        private ILogger logger;
        private string ID;
        /// <summary>
        /// The initial values of curColor, bri and fanBladeCount hold only until InitConfig
        /// replaces them with the stored values.
        /// </summary>
        private Color curColor = Colors.Red;
        private bool active;
        private IConfigManager<ZaWaLuDuoConfig> configManager;
        private IConfigManager<GlobalLightingConfig> globalLightingConfig;
        private IServiceApi<ILEDAPIService> ledServiceApi;
        public bool Active
        {
            get { return active; }
            set
            {
                if (active == value)
                    return;
                active = value;
                OnPropertyChanged();
            }
        }
        private string deviceImage;
        public string DeviceImage
        {
            get { return deviceImage; }
            set
            {
                if (string.Equals(deviceImage, value, StringComparison.Ordinal))
                    return;
                deviceImage = value;
                OnPropertyChanged();
            }
        }

        public Color CurColor
        {
            get { return curColor; }
            set
            {
                if (Color.Equals(curColor, value))
                    return;
                curColor = value;
                OnPropertyChanged();
            }
        }
        private int speed;
        public int Speed
        {
            get { return speed; }
            set
            {
                if (speed == value)
                    return;
                speed = value;
                OnPropertyChanged();
            }
        }
        private int dir;
        public int Dir
        {
            get { return dir; }
            set
            {
                if (dir == value)
                    return;
                dir = value;
                OnPropertyChanged();
            }
        }
        private int bri = 10;
        public int Bri
        {
            get { return bri; }
            set
            {
                if (bri == value)
                    return;
                bri = value;
                OnPropertyChanged();
            }
        }
        private int fanBladeCount = 1;
        public int FanBladeCount
        {
            get { return fanBladeCount; }
            set
            {
                if (fanBladeCount == value)
                    return;
                fanBladeCount = value;
                OnPropertyChanged();
            }
        }
        private bool isInited;
        public bool IsInited
        {
            get { return isInited; }
            protected set
            {
                if (isInited == value)
                    return;
                isInited = value;
                OnPropertyChanged();
            }
        }

        private bool loading;
        public bool Loading
        {
            get { return loading; }
            set
            {
                if (loading == value)
                    return;
                loading = value;
                OnPropertyChanged();
            }
        }

        public LED3ADViewModel(IWindowManager windowManager, ILoggerFactory logFactory,
            IConfigManagerFactory configManagerFactory,
            IServiceApi<ILEDAPIService> ledServiceApi, evreNia_LEDCalc_LightingDeviceInfo deviceInfo, IConfigManager<GlobalLightingConfig> globalLightingConfig)
        {
            this.ledServiceApi = ledServiceApi;
            this.logger = logFactory.Create(GetType());
            this.windowManager = windowManager;
            this.ID = deviceInfo.ID;
            Timer = new System.Threading.Timer(PageChangedTimerCallback);
            configManager =
                configManagerFactory.CreateConfigManager<ZaWaLuDuoConfig>(SpecialPath.GetConfigPath<ZaWaLuDuoConfig>(ID));
            // Active is read here, before any view exists, so LEDContainerViewModel can check it
            // right after construction to pick the starting page.
            Active = configManager.Config.IsActive;
            this.globalLightingConfig = globalLightingConfig;
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // OnViewLoaded and Loaded share this guard, so whichever runs first loads the config
            // and the other does nothing. InitConfig runs while IsInited is still false, so any
            // change handler triggered by the values it sets returns early instead of sending or
            // saving them.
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

        public void SpeedChanged()
        {
            if (!IsInited)
                return;
            // Each call restarts the 500 ms countdown: edits at 0, 200 and 400 ms give one
            // callback at about 900 ms, which sends only the last speed.
            Timer.Change(500, Timeout.Infinite);
        }

        public void ColorChanged(object sender, ColorEventArgs eventArgs)
        {
            if (!IsInited)
                return;
            CurColor = eventArgs.Color;
             // CurColor updates immediately for the view, while the device write waits until 300
             // ms after the last colour event.
             Timer.Change(300, Timeout.Infinite);
        }

        public void DirChanged()
        {
            if (!IsInited)
                return;
            // Unlike the other handlers, a direction change bypasses the timer and is pushed and
            // saved immediately.
            SetEffectToSevice();
            SaveConfig();
        }

        public void FanBladeChanged()
        {
            if (!IsInited)
                return;
            Timer.Change(300, Timeout.Infinite);
        }

        /// <summary>
        /// Runs on a thread-pool thread when the debounce timer fires; it applies and saves all
        /// current settings, not just the one that changed.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            SetEffectToSevice();
            SaveConfig();
        }

        /// <summary>
        /// Sends colour, brightness, fan-blade count, direction and speed to the LED service in one
        /// call. Because it is async void, callers cannot await it, so the SaveConfig that
        /// PageChangedTimerCallback, DirChanged and LEDContainerViewModel call next runs while the
        /// service call may still be in progress. Setting Active here marks the 3AD effect as the
        /// one in use.
        /// </summary>
        public virtual async void SetEffectToSevice()
        {
            if (!IsInited)
                return;
            Active = true;
            await Task.Run(() =>
            {
                try
                {
                    Loading = true;
                    ExceptionTool.ServiceFuncExcute(windowManager, logger,
                        () =>
                        {
                            if (this.ledServiceApi != null)
                            {
                                // Locking on the shared service object serializes this call with
                                // other code that locks the same object, such as the device-info
                                // query in NVCardViewModel.
                                lock (this.ledServiceApi.Service)
                                {
                                    this.ledServiceApi.Service.SetZaWaLuDuoSetting(ID,
                                        new ColorRGB()
                                        {
                                            R = CurColor.R,
                                            G = CurColor.G,
                                            B = CurColor.B,
                                        }, (uint)Bri, (uint)FanBladeCount, Dir, (uint)Speed);
                                }
                            }
                        });
                }
                finally
                {
                    // Loading is cleared in finally, so the busy flag drops even if an exception
                    // escapes the service call.
                    Loading = false;
                }
            });
        }

        public void InitConfig()
        {
            Bri = configManager.Config.Bri;
            Speed = configManager.Config.Speed;
            Dir = configManager.Config.Dir;
            FanBladeCount = configManager.Config.FanBladeCount;
            // Alpha is forced to 255 because the stored colour carries only R, G and B.
            CurColor = new Color()
            {
                R = configManager.Config.Color.R,
                G = configManager.Config.Color.G,
                B = configManager.Config.Color.B,
                A = 255
            };
        }

        public void SaveConfig()
        {
            // Before the first load the properties still hold constructor defaults, so saving is
            // skipped to keep those defaults from overwriting the stored settings.
            if (!IsInited)
                return;
            configManager.Config.IsActive = Active;
            configManager.Config.Bri = Bri;
            configManager.Config.Speed = Speed;
            configManager.Config.Dir = Dir;
            configManager.Config.FanBladeCount = FanBladeCount;
            configManager.Config.Color = new ColorRGB()
            {
                R = CurColor.R,
                G = CurColor.G,
                B = CurColor.B,
            };
            configManager.SaveConfig();
            // Each save also sets global lighting Enable to false and persists it, after the
            // device file has been written.
            globalLightingConfig.Config.Enable = false;
            globalLightingConfig.SaveConfig();
        }
    }
}
