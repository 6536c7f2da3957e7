/*
 * Holds one card's settings for the alternate lighting page: colour, speed, direction, brightness
 * and fan blade count. It loads them from the per-card config the first time the view loads, then
 * sends them to the LED service and saves them back to disk as the user edits. Most change
 * handlers restart a one-shot timer, so a burst of edits ends in a single callback that pushes and
 * saves; direction changes skip the timer. Every push and save is refused until IsInited is true,
 * and OnViewLoaded sets that only after InitConfig has copied the stored values in.
 */
namespace torveNex.App.ViewModels.Devices.GCard {
    using System.Threading;

    using System.Windows.Media;

    using Castle.Core.Logging;
    using torveNex.App.Controls;
    using torveNex.ConfigManager;
    using torveNex.Utils;
    using torveNex.Contracts;
    using Stylet;
    using System.Threading.Tasks;
    using System.Windows;
    using torveNex.Contracts.LED;

    public class LED3ADViewModel : Screen {
        private bool active;
        private string deviceImage;

        /// <summary>
        /// Red and a brightness of 10 are only the values before InitConfig runs; once the view
        /// loads, the stored config replaces them.
        /// </summary>
        private Color curColor = System.Windows.Media.Colors.Red;
        private int speed;
        private int dir;
        private int bri = 10;
        private int fanBladeCount;
        private bool isInited;
        private bool loading;

        /// <summary>
        /// One-shot debounce timer: handlers call Change(delay, -1), which replaces any pending due
        /// time. So three colour picks within 300 ms produce one PageChangedTimerCallback, 300 ms
        /// after the last pick, and it runs on a thread-pool thread.
        /// </summary>
        private System.Threading.Timer Timer;
        private IWindowManager windowManager;

        /// <summary>
        /// Stored with the other settings and read by the container to choose the starting lighting
        /// page; setting it here sends nothing to the service.
        /// </summary>
        public bool Active {
            get {
                return this.active;
            }
            set {
                if (this.active == value)
                    return;

                this.active = value;
                OnPropertyChanged(nameof(this.Active));
            }
        }

        public string DeviceImage
        {
            get
            {
                return this.deviceImage;
            }
            set
            {
                if (string.Equals(this.deviceImage, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.deviceImage = value;
                OnPropertyChanged(nameof(this.DeviceImage));
            }
        }
        public Color CurColor {
            get {
                return this.curColor;
            }
            set {
                if (Color.Equals(this.curColor, value))
                    return;

                this.curColor = value;
                OnPropertyChanged(nameof(this.CurColor));
            }
        }

        public int Speed {
            get {
                return this.speed;
            }
            set {
                if (this.speed == value)
                    return;

                this.speed = value;
                OnPropertyChanged(nameof(this.Speed));
            }
        }

        public int Dir {
            get {
                return this.dir;
            }
            set {
                if (this.dir == value)
                    return;

                this.dir = value;
                OnPropertyChanged(nameof(this.Dir));
            }
        }

        public int Bri {
            get {
                return this.bri;
            }
            set {
                if (this.bri == value)
                    return;

                this.bri = value;
                OnPropertyChanged(nameof(this.Bri));
            }
        }

        public int FanBladeCount {
            get {
                return this.fanBladeCount;
            }
            set {
                if (this.fanBladeCount == value)
                    return;

                this.fanBladeCount = value;
                OnPropertyChanged(nameof(this.FanBladeCount));
            }
        }

        public bool IsInited {
            get {
                return this.isInited;
            }
            protected set {
                if (this.isInited == value)
                    return;

                this.isInited = value;
                OnPropertyChanged(nameof(this.IsInited));
            }
        }
        public bool Loading {
            get {
                return this.loading;
            }
            set {
                if (this.loading == value)
                    return;

                this.loading = value;
                OnPropertyChanged(nameof(this.Loading));
            }
        }

        private ILogger logger;

        private string ID;

        private IConfigManager<ZaWaLuDuoConfig> configManager;

        private IServiceApi<ILEDAPIService> ledServiceApi;

        /// <summary>
        /// Only Active is read from the config here, so the container can use it before any view
        /// exists; the other settings wait for InitConfig.
        /// </summary>
        public LED3ADViewModel(IWindowManager windowManager, ILoggerFactory logFactory,
            IConfigManagerFactory configManagerFactory, IServiceApi<ILEDAPIService> ledServiceApi, evreNia_LEDCalc_LightingDeviceInfo deviceInfo)
        {
            this.ledServiceApi = ledServiceApi;
            logger = logFactory.Create(GetType());
            this.windowManager = windowManager;
            this.ID = deviceInfo.ID;
            this.Timer = new Timer(this.PageChangedTimerCallback);
            configManager = configManagerFactory.CreateConfigManager<ZaWaLuDuoConfig>(SpecialPath.GetConfigPath<ZaWaLuDuoConfig>(this.ID));

            Active = configManager.Config.IsActive;
        }

        /// <summary>
        /// InitConfig runs before IsInited is set, so any handler call made while the stored values
        /// are copied in is ignored by the IsInited guards.
        /// </summary>
        protected override void OnViewLoaded() {
            base.OnViewLoaded();
            if (!IsInited)
            {
                this.InitConfig();
                IsInited = true;
            }
        }

        /// <summary>
        /// Runs when the debounce delay expires and pushes the current property values, so it sends
        /// the latest edit rather than the one that started the timer.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            this.SetEffectToSevice();
            this.SaveConfig();
        }

        /// <summary>
        /// Returns at the first await while the service call runs on a worker thread. Loading is
        /// true around that call and is reset in finally even if the call throws. The call is
        /// wrapped in ExceptionTool.ServiceFuncExcute, which is given the window manager and
        /// logger. Locking the service object serialises it with other code that locks the same
        /// instance. The colour is sent without alpha, and brightness, blade count and speed are
        /// cast to uint.
        /// </summary>
        public virtual async void SetEffectToSevice()
        {
            if (!IsInited)
                return;
            await Task.Run(() =>
            {
                try
                {
                    Loading = true;
                    ExceptionTool.ServiceFuncExcute(this.windowManager, this.logger, () =>
                    {
                        if (this.ledServiceApi != null)
                        {
                            var ledServiceCache = this.ledServiceApi.Service;
                            lock (ledServiceCache)
                            {
                                ledServiceCache.SetZaWaLuDuoSetting(this.ID, new ColorRGB
                                {
                                    R = this.CurColor.R,
                                    G = this.CurColor.G,
                                    B = this.CurColor.B,
                                }, (uint)this.Bri, (uint)this.FanBladeCount, this.Dir, (uint)this.Speed);
                            }
                        }
                    });
                }
                finally {
                    this.Loading = false;
                }
            });
        }

        #region Event

        /// <summary>
        /// Speed waits 500 ms after the last change, longer than the 300 ms used for colour and fan
        /// blades.
        /// </summary>
        public void SpeedChanged() {
            if (!IsInited)
                return;
            this.Timer.Change(500, -1);
        }

        /// <summary>
        /// The new colour comes from the event arguments, so CurColor must be set here before the
        /// timer is armed; the callback reads it from the property.
        /// </summary>
        public void ColorChanged(object sender, ColorEventArgs eventArgs) {
            if (!IsInited)
                return;
            CurColor = eventArgs.Color;
            this.Timer.Change(300, -1);
        }

        /// <summary>
        /// Direction is applied at once, without the timer. SetEffectToSevice returns before the
        /// service call finishes, so SaveConfig can write while the push is still running.
        /// </summary>
        public void DirChanged()
        {
            if (!IsInited)
                return;
            SetEffectToSevice();
            SaveConfig();
        }

        public void FanBladeChanged() {
            if (!IsInited)
                return;
            this.Timer.Change(300, -1);
        }

        #endregion

        #region Save & Init Config

        /// <summary>
        /// Copies the stored values into the bindable properties; OnViewLoaded calls it once. Alpha
        /// is forced to 255 because the stored colour keeps only R, G and B.
        /// </summary>
        public void InitConfig() {
            this.Bri = configManager.Config.Bri;
            this.Speed = configManager.Config.Speed;
            this.Dir = configManager.Config.Dir;
            this.FanBladeCount = configManager.Config.FanBladeCount;
            CurColor = new Color {
                R = configManager.Config.Color.R,
                G = configManager.Config.Color.G,
                B = configManager.Config.Color.B,
                A = 255,
            };
        }

        /// <summary>
        /// Writes every setting, Active included, into the config object and persists it. Before
        /// the view has loaded it does nothing, so the constructor defaults are never saved over
        /// the stored values.
        /// </summary>
        public void SaveConfig() {
            if (!IsInited)
                return;
            configManager.Config.IsActive = Active;
            configManager.Config.Bri = this.Bri;
            configManager.Config.Speed = this.Speed;
            configManager.Config.Dir = this.Dir;
            configManager.Config.FanBladeCount = this.FanBladeCount;
            configManager.Config.Color = new ColorRGB
            {
                R = CurColor.R,
                G = CurColor.G,
                B = CurColor.B,
            };
            configManager.SaveConfig();
        }
        #endregion

    }
}
