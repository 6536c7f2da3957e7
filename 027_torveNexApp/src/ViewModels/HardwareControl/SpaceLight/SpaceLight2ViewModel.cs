/*
 * Drives the spatial lighting page. The user picks one of seven effects and sets its colour,
 * brightness, speed and sensitivity, and each change restarts a 500 ms one-shot timer. When that
 * timer fires, the current parameters and the layout's LED data go to the LED service, both config
 * files are saved, and a SetEffectEventMessage is published. A 30 ms System.Timers.Timer reads the
 * local space-calc server's colour buffer into CanvasBackground as a preview grid. Init, IsStartUp
 * and the shared MinRect coordinate the page load, the debounced sends, the preview ticks and the
 * stop message.
 */
using evreNia.Contracts.LED;
using evreNia.Contracts.PAY;
using torveNex.App.BindingModels;
using torveNex.App.Components;
using torveNex.App.Controls;
using torveNex.App.EventMessages;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.LED;
using Stylet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Media;
using evreNia.Contracts.LCD;

namespace torveNex.App.ViewModels.HardwareControl.SpaceLight
{
    /// <summary>
    /// The constructor subscribes this instance to the event aggregator. LanguageHandover rebuilds
    /// the effect list with localized names, and SpaceLightControlEventMessage with IsOpen false
    /// stops a running effect.
    /// </summary>
    public class SpaceLight2ViewModel : Screen, IHandle<LanguageHandover>, IHandle<SpaceLightControlEventMessage>
    {
        #region 变量声明
        private IServiceApi<ILEDAPIService> ledServiceApi;
        private IWindowManager windowManager;
        private Castle.Core.Logging.ILogger logger;
        private IConfigManager<ConfigManager.Configs.SpaceLightConfig> SpaceLightConfig;
        private IConfigManager<GlobalLightingConfig> configManager;
        ILanguageManager languageManager;
        IEventAggregator eventAggregator;
        private SpatialLightLayoutViewModel _spatialLightLayoutViewModel;
        /// <summary>
        /// Constructed with only a callback, so it stays idle until a handler calls Change(500,
        /// Timeout.Infinite). Each such call restarts the 500 ms countdown.
        /// </summary>
        System.Threading.Timer Timer;//切换页面参数防抖动
        private bool isEnabled = true;
        private int _selectEffectIndex;
        private BindableCollection<LightingEffectModel> _lightingEffectModels;
        /// <summary>
        /// Set at the end of OnViewLoaded. Until then, the handlers that check it return at once,
        /// and OnViewLoaded itself runs its setup only once.
        /// </summary>
        bool Init = false;
        /// <summary>
        /// Preview refresh timer. It is created in OnViewLoaded and started either by InitConfig or
        /// by the first debounced send.
        /// </summary>
        System.Timers.Timer BackTimer;
        /// <summary>
        /// Fetched in OnViewLoaded through the type's static getter. It stays null before the view
        /// loads, and the preview handler checks for that.
        /// </summary>
        nordeTiaLEDSpaceCalc_Server nordeTiaLEDSpaceCalc_Server;
        #endregion 变量声明

        #region 属性
        /// <summary>
        /// 空间定位布局属性注入
        /// </summary>
        public SpatialLightLayoutViewModel SpatialLightLayoutViewModel
        {
            get { return _spatialLightLayoutViewModel; }
            set
            {
                if (Equals(_spatialLightLayoutViewModel, value)) return;
                _spatialLightLayoutViewModel = value;
                NotifyOfPropertyChange(() => SpatialLightLayoutViewModel);
            }
        }
        #endregion 属性

        #region 构造函数/事件
        public SpaceLight2ViewModel(IEventAggregator eventAggregator,
                                    IServiceApi<ILEDAPIService> ledServiceApi,
                                    IWindowManager windowManager, 
                                    Castle.Core.Logging.ILoggerFactory logFactory,
                                    IConfigManagerFactory configManagerFactory,
                                    ILanguageManager languageManager,
                                    IConfigManager<GlobalLightingConfig> configManager)
        {
            // Registers this instance for both IHandle interfaces, so language and space-light
            // control messages reach the Handle methods below.
            eventAggregator.Subscribe(this);
            logger = logFactory.Create(GetType());
            this.ledServiceApi = ledServiceApi;
            this.windowManager = windowManager;
            this.languageManager = languageManager;
            // This same config manager instance is passed to the layout view model, so both view
            // models read and write one SpaceLightConfig.
            SpaceLightConfig = configManagerFactory.CreateConfigManager<ConfigManager.Configs.SpaceLightConfig>(SpecialPath.GetConfigPath<SpaceLightConfig>());
            SpatialLightLayoutViewModel = new SpatialLightLayoutViewModel(eventAggregator, languageManager, ledServiceApi, windowManager, logFactory, configManagerFactory, SpaceLightConfig);
            // When the layout editor exits while an effect is running, SelectEffectChanged
            // re-derives the control states and schedules a resend. This picks up any layout
            // change made in the editor.
            SpatialLightLayoutViewModel.ExitEdit = () =>
            {
                if (IsStartUp)
                {
                    this.SelectEffectChanged();
                }
            };
            this.configManager = configManager;
            this.eventAggregator = eventAggregator;
            // Debounce timer whose callback, PageChangedTimerCallback, runs on a thread-pool
            // thread.
            Timer = new System.Threading.Timer(PageChangedTimerCallback);
            // The seven effects offered in the drop-down, one entry per effect type. InitConfig,
            // SaveConfig and the LanguageHandover handler all walk this list by LightingEffect.
            LightingEffectModels = new BindableCollection<LightingEffectModel>()
            {
                new LightingEffectModel(){Lighting="SpatialColor", LightingName=Language.SpaceLight_BS0028, LightingEffect = nordeTiaSpaceCalc_LEDType.SpatialColor},
                new LightingEffectModel(){Lighting="Breath", LightingName=Language.SpaceLight_BS0029, LightingEffect = nordeTiaSpaceCalc_LEDType.Breath},
                new LightingEffectModel(){Lighting="ColorCycle", LightingName=Language.SpaceLight_BS0030, LightingEffect= nordeTiaSpaceCalc_LEDType.ColorCycle},
                new LightingEffectModel(){Lighting="Rainbow", LightingName=Language.SpaceLight_BS0031, LightingEffect= nordeTiaSpaceCalc_LEDType.Rainbow},
                new LightingEffectModel(){Lighting="Music", LightingName=Language.SpaceLight_BS0032, LightingEffect= nordeTiaSpaceCalc_LEDType.Music},
                new LightingEffectModel(){Lighting="Music2", LightingName=Language.SpaceLight_BS0033, LightingEffect= nordeTiaSpaceCalc_LEDType.Music2},
                new LightingEffectModel(){Lighting="Ocean", LightingName=Language.SpaceLight_BS0050, LightingEffect= nordeTiaSpaceCalc_LEDType.Ocean},
                
            };
        }
        /// <summary>
        /// Raised with null event args whenever IsEnabled turns from false to true.
        /// </summary>
        public event System.Windows.RoutedEventHandler EffectParameterChanged;
        #endregion 构造函数/事件


        /// <summary>
        /// 灯光效果下拉列表菜单是否启用
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                NotifyOfPropertyChange(() => IsEnabled);
                // Only the false-to-true transition raises the event. Disabling, or setting the
                // same value again, raises nothing.
                if (isEnabled)
                    this.EffectParameterChanged?.Invoke(this, null);
            }
        }


        /// <summary>
        /// 灯光效果下拉列表选择项Index
        /// </summary>
        public int SelectEffectIndex
        {
            get { return _selectEffectIndex; }
            set
            {
                if (_selectEffectIndex == value) return;
                _selectEffectIndex = value;
                NotifyOfPropertyChange(() => SelectEffectIndex);
            }
        }

        public BindableCollection<LightingEffectModel> LightingEffectModels
        {
            get { return _lightingEffectModels; }
            set
            {
                if (Equals(_lightingEffectModels, value)) return;
                _lightingEffectModels = value;
                NotifyOfPropertyChange(() => LightingEffectModels);
            }
        }
        #region 初始化
        protected override void OnViewLoaded()
        {
            // A repeated load returns here, so no second BackTimer is created and the config is
            // not reapplied over the user's current values.
            if (Init) return;
            if(this.SpatialLightLayoutViewModel != null)
                this.SpatialLightLayoutViewModel.Loaded();
            // Starts as an empty list. SetEffectToSevice and the stop handler later set it to
            // null, and the preview ticks replace it.
            CanvasBackground = new List<PointRGBInfo>();
            BackTimer = new System.Timers.Timer();
            BackTimer.Elapsed += TimerElapsedEventHandler;//到达时间的时候执行事件；
            // A 30 ms interval gives about 33 preview refreshes per second. The service itself is
            // asked for 40 FPS in SetEffectToSevice.
            BackTimer.Interval = 30;
            nordeTiaLEDSpaceCalc_Server = nordeTiaLEDSpaceCalc_Server.GetiGameLEDSpaceCalc_Server();
            // InitConfig runs before Init is set, so values restored from config do not pass
            // through the Init-guarded handlers.
            InitConfig();
            Init = true;
        }

        /// <summary>
        /// One drop-down entry. Color is the colour remembered for that effect alone, so switching
        /// effects and back restores it. SaveConfig persists every entry's colour in
        /// SpaceCalcEffect.
        /// </summary>
        public class LightingEffectModel : PropertyChangedBase
        {
            /// <summary>
            /// 灯光模式
            /// </summary>
            private string _lighting;
            public string Lighting
            {
                get { return _lighting; }
                set
                {
                    // Ordinal comparison: any difference in characters or case counts as a change
                    // and raises a notification.
                    if (string.Equals(_lighting, value, StringComparison.Ordinal)) return;
                    _lighting = value;
                    NotifyOfPropertyChange(() => Lighting);
                }
            }

            /// <summary>
            /// 灯光模式名字
            /// </summary>
            private string _lightingName;
            public string LightingName
            {
                get { return _lightingName; }
                set
                {
                    if (string.Equals(_lightingName, value, StringComparison.Ordinal)) return;
                    _lightingName = value;
                    NotifyOfPropertyChange(() => LightingName);
                }
            }

            /// <summary>
            /// 灯光模式枚举
            /// </summary>
            private nordeTiaSpaceCalc_LEDType _lightingEffect;
            public nordeTiaSpaceCalc_LEDType LightingEffect
            {
                get { return _lightingEffect; }
                set
                {
                    if (_lightingEffect == value) return;
                    _lightingEffect = value;
                    NotifyOfPropertyChange(() => LightingEffect);
                }
            }

            /// <summary>
            /// 颜色
            /// </summary>
            private System.Windows.Media.Color _color = System.Windows.Media.Colors.Red;
            /// <summary>
            /// Defaults to red until InitConfig or a language rebuild supplies a stored colour for
            /// this effect.
            /// </summary>
            public System.Windows.Media.Color Color
            {
                get { return _color; }
                set
                {
                    if (System.Windows.Media.Color.Equals(_color, value)) return;
                    _color = value;
                    NotifyOfPropertyChange(() => Color);
                }
            }

        }
        /// <summary>
        /// 从配置文件初始化设置属性
        /// </summary>
        private void InitConfig()
        {
            // With no SpaceLightModels in config, everything is skipped, including the auto-start.
            // Bri 255, Speed 4 and Sensitivity 20 keep their field defaults and no effect is
            // selected.
            if (SpaceLightConfig.Config.SpaceLightModels == null || SpaceLightConfig.Config.SpaceLightModels.Count == 0) return;
            Bri = SpaceLightConfig.Config.Bri;
            Speed = SpaceLightConfig.Config.Speed;
            Sensitivity = SpaceLightConfig.Config.Sensitivity;
            // If the saved effect is not among the seven entries, this yields null, and the later
            // send and save paths then skip effect-specific work.
            SelectedLightingEffectModel = LightingEffectModels.Where(L => L.LightingEffect == SpaceLightConfig.Config.SelectEffect).FirstOrDefault();
            // The stored colour has no alpha, so 255 is forced to keep the swatch fully opaque.
            SelectedColor = new System.Windows.Media.Color()
            {
                A = 255,
                R = SpaceLightConfig.Config.Color.R,
                G = SpaceLightConfig.Config.Color.G,
                B = SpaceLightConfig.Config.Color.B
            };
            if (SpaceLightConfig.Config.SpaceCalcEffect != null)
            {
                foreach (var item in LightingEffectModels)
                {
                    // Only effects that have a stored entry get a colour. Others keep red or
                    // whatever they already hold.
                    if (SpaceLightConfig.Config.SpaceCalcEffect.Keys.Contains(item.LightingEffect))
                    {
                        item.Color = new System.Windows.Media.Color()
                        {
                            A = 255,
                            R = SpaceLightConfig.Config.SpaceCalcEffect[item.LightingEffect].R,
                            G = SpaceLightConfig.Config.SpaceCalcEffect[item.LightingEffect].G,
                            B = SpaceLightConfig.Config.SpaceCalcEffect[item.LightingEffect].B,
                        };
                    }
                }
            }
            // SaveConfig writes 2 here, so the check resumes the effect at startup if spatial
            // lighting was the last mode saved. IsStartUp is set, so the first debounced send will
            // not start the server a second time.
            if (configManager.Config.LightingModel == 2)
            {
                BackTimer.Start();
                nordeTiaLEDSpaceCalc_Server.StartServer();
                nordeTiaLEDSpaceCalc_Server.SetStop(false);
                IsStartUp = true;
            }
        }
        /// <summary>
        /// 保存配置
        /// </summary>
        private void SaveConfig()
        {
            // Every save also marks global lighting as enabled with model 2. That is the value
            // InitConfig tests when deciding to auto-start.
            configManager.Config.Enable = true;
            configManager.Config.LightingModel = 2;
            configManager.SaveConfig();
            SpaceLightConfig.Config.Bri = Bri;
            SpaceLightConfig.Config.Speed = Speed;
            SpaceLightConfig.Config.Sensitivity = Sensitivity;
            if (SelectedLightingEffectModel != null)
            {
                SpaceLightConfig.Config.SelectEffect = SelectedLightingEffectModel.LightingEffect;
                SpaceLightConfig.Config.Color = new evreNia.Contracts.LCD.Color { R = SelectedLightingEffectModel.Color.R, G = SelectedLightingEffectModel.Color.G, B = SelectedLightingEffectModel.Color.B };
            }
            // The dictionary is emptied and refilled from the current list, so it always ends up
            // with exactly one colour per listed effect.
            SpaceLightConfig.Config.SpaceCalcEffect.Clear();
            foreach (var item in LightingEffectModels)
            {
                SpaceLightConfig.Config.SpaceCalcEffect.Add(item.LightingEffect, new evreNia.Contracts.LCD.Color { R=item.Color.R, G=item.Color.G, B=item.Color.B});
            }
            SpaceLightConfig.SaveConfig();
        }
        #endregion 初始化

        #region 颜色选择组件
        /// <summary>
        /// The colour shown in the picker. SelectEffectChanged copies it from the selected effect,
        /// while ColorChanged writes to the effect model instead.
        /// </summary>
        private System.Windows.Media.Color _selectedColor = System.Windows.Media.Colors.Red;
        /// <summary>
        /// 选择的颜色
        /// </summary>
        public System.Windows.Media.Color SelectedColor
        {
            get { return _selectedColor; }
            set
            {
                if (System.Windows.Media.Color.Equals(_selectedColor, value)) return;
                _selectedColor = value;
                NotifyOfPropertyChange(() => SelectedColor);
            }
        }
        /// <summary>
        /// 颜色改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public void ColorChanged(object sender, ColorEventArgs eventArgs)
        {
            // Colour events before the view has loaded are ignored.
            if (!Init) return;
            if (SelectedLightingEffectModel != null)
            {
                SelectedLightingEffectModel.Color = eventArgs.Color;
                // Restarts the 500 ms countdown. Dragging the picker through ten colours within
                // 500 ms sends only the last one, 500 ms after the final move.
                Timer.Change(500, Timeout.Infinite);
            }
        }
        /// <summary>
        /// Starts true, and SelectEffectChanged then sets it for the chosen effect.
        /// </summary>
        private bool _isCheckedColor = true;
        /// <summary>
        /// 额外颜色选择框Value
        /// </summary>

        public bool IsCheckedColor
        {
            get { return _isCheckedColor; }
            set
            {
                if (_isCheckedColor == value) return;
                _isCheckedColor = value;
                NotifyOfPropertyChange(() => IsCheckedColor);
            }
        }
        #endregion 颜色选择组件

        #region 效果选择下拉列表
        private LightingEffectModel _selectedLightingEffectModel;
        /// <summary>
        /// 选择的灯效果
        /// </summary>
        public LightingEffectModel SelectedLightingEffectModel
        {
            get { return _selectedLightingEffectModel; }
            set
            {
                if (Equals(_selectedLightingEffectModel, value)) return;
                _selectedLightingEffectModel = value;
                NotifyOfPropertyChange(() => SelectedLightingEffectModel);
            }
        }

        /// <summary>
        /// 选择的灯效果改变
        /// </summary>
        public void SelectEffectChanged()
        {
            if (!Init) return;
            if (SelectedLightingEffectModel == null) return;
            // The speed control is disabled for Music, Music2 and Ocean, and enabled for the other
            // effects and any unlisted value.
            switch (SelectedLightingEffectModel.LightingEffect)
            {
                //速度调节
                case nordeTiaSpaceCalc_LEDType.Music:
                case nordeTiaSpaceCalc_LEDType.Music2:
                case nordeTiaSpaceCalc_LEDType.Ocean:
                    EnabledSpeed = false;
                    break;
                case nordeTiaSpaceCalc_LEDType.SpatialColor:
                case nordeTiaSpaceCalc_LEDType.Breath:
                case nordeTiaSpaceCalc_LEDType.ColorCycle:
                case nordeTiaSpaceCalc_LEDType.Rainbow:
                default:
                    EnabledSpeed = true;
                    break;
            }
            // Every case lands on true, so brightness stays adjustable whatever effect is chosen.
            switch (SelectedLightingEffectModel.LightingEffect)
            {
                //亮度调节
                case nordeTiaSpaceCalc_LEDType.SpatialColor:
                case nordeTiaSpaceCalc_LEDType.Breath:
                case nordeTiaSpaceCalc_LEDType.ColorCycle:
                case nordeTiaSpaceCalc_LEDType.Rainbow:
                case nordeTiaSpaceCalc_LEDType.Music:
                case nordeTiaSpaceCalc_LEDType.Music2:
                case nordeTiaSpaceCalc_LEDType.Ocean:
                default:
                    EnabledBri = true;
                    break;

            }
            // Sensitivity is enabled only for Music and Music2. Every other listed effect and the
            // default disable it.
            switch (SelectedLightingEffectModel.LightingEffect)
            {
                //灵敏度调节
                case nordeTiaSpaceCalc_LEDType.SpatialColor:
                case nordeTiaSpaceCalc_LEDType.Breath:
                case nordeTiaSpaceCalc_LEDType.ColorCycle:
                case nordeTiaSpaceCalc_LEDType.Rainbow:
                default:
                    SensitivityEnabled = false;
                    break;
                case nordeTiaSpaceCalc_LEDType.Music:
                case nordeTiaSpaceCalc_LEDType.Music2:
                    SensitivityEnabled = true;
                    break;
                case nordeTiaSpaceCalc_LEDType.Ocean:
                    SensitivityEnabled = false;
                    break;
            }
            // This switch has no default, so an effect outside these seven leaves IsCheckedColor
            // unchanged. Breath is the only effect that sets it true.
            switch (SelectedLightingEffectModel.LightingEffect)
            {
                //颜色选择
                case nordeTiaSpaceCalc_LEDType.Breath:
                    IsCheckedColor = true;
                    break;
                case nordeTiaSpaceCalc_LEDType.SpatialColor:
                    IsCheckedColor = false;
                    break;
                case nordeTiaSpaceCalc_LEDType.ColorCycle:
                case nordeTiaSpaceCalc_LEDType.Rainbow:
                case nordeTiaSpaceCalc_LEDType.Music:
                case nordeTiaSpaceCalc_LEDType.Music2:
                case nordeTiaSpaceCalc_LEDType.Ocean:
                    IsCheckedColor = false;
                    break;
            }
            // Shows the selected effect's own remembered colour in the picker.
            SelectedColor = SelectedLightingEffectModel.Color;
            // Schedules the debounced send, so choosing an effect applies it after 500 ms of
            // quiet.
            Timer.Change(500, Timeout.Infinite);
        }
        /// <summary>
        /// Default speed before any saved value is loaded.
        /// </summary>
        private int _speed = 4;
        /// <summary>
        /// 速度
        /// </summary>
        public int Speed
        {
            get { return _speed; }
            set
            {
                if (_speed == value) return;
                _speed = value;
                NotifyOfPropertyChange(() => Speed);
            }
        }
        private bool _enabledSpeed = true;
        /// <summary>
        /// 速度调整控件可用属性
        /// </summary>
        public bool EnabledSpeed
        {
            get { return _enabledSpeed; }
            set
            {
                if (_enabledSpeed == value) return;
                _enabledSpeed = value;
                NotifyOfPropertyChange(() => EnabledSpeed);
            }
        }
        /// <summary>
        /// 速度改变事件
        /// </summary>
        public void SpeedChanged()
        {
            if (!Init) return;
            Timer.Change(500, Timeout.Infinite);
        }
        /// <summary>
        /// Kept on a 0–255 scale. SetEffectToSevice divides by 255, so 255 becomes 1.0 and 128
        /// becomes about 0.502.
        /// </summary>
        private int _bri = 255;
        /// <summary>
        /// 亮度
        /// </summary>
        public int Bri
        {
            get { return _bri; }
            set
            {
                if (_bri == value) return;
                _bri = value;
                NotifyOfPropertyChange(() => Bri);
            }
        }
        /// <summary>
        /// Backing field for EnabledBri, despite its name.
        /// </summary>
        private bool _enabledTempo = true;
        /// <summary>
        /// 亮度调节可用属性
        /// </summary>
        public bool EnabledBri
        {
            get { return _enabledTempo; }
            set
            {
                if (_enabledTempo == value) return;
                _enabledTempo = value;
                NotifyOfPropertyChange(() => EnabledBri);
            }
        }
        /// <summary>
        /// 亮度改变事件
        /// </summary>
        public void BrightnessChanged()
        {
            if (!Init) return;
            Timer.Change(500, Timeout.Infinite);
        }
        /// <summary>
        /// 灵敏度启用
        /// </summary>
        private bool _sensitivityEnabled;
        /// <summary>
        /// 灵敏度启用
        /// </summary>
        public bool SensitivityEnabled
        {
            get { return _sensitivityEnabled; }
            set
            {
                if (_sensitivityEnabled == value) return;
                _sensitivityEnabled = value;
                NotifyOfPropertyChange(() => SensitivityEnabled);
            }
        }
        /// <summary>
        /// Default sensitivity. It is sent to the service for every effect, even while its control
        /// is disabled.
        /// </summary>
        private int _sensitivity = 20;
        /// <summary>
        /// 灵敏度
        /// </summary>
        public int Sensitivity
        {
            get { return _sensitivity; }
            set
            {
                if (_sensitivity == value) return;
                _sensitivity = value;
                NotifyOfPropertyChange(() => Sensitivity);
            }
        }
        /// <summary>
        /// 灵敏度改变事件
        /// </summary>
        public void SensitivityChanged()
        {
            if (!Init) return;
            Timer.Change(500, Timeout.Infinite);
        }

        /// <summary>
        /// 点击跳转灯光调节布局
        /// </summary>
        public void Adjustment()
        {
            // Opening the layout editor only sets IsShow. The resend happens through the ExitEdit
            // callback when the editor closes.
            this.SpatialLightLayoutViewModel.IsShow = true;
        }
        /// <summary>
        /// 是否已启动
        /// </summary>
        private bool _isStartUp = false;
        /// <summary>
        /// 是否已启动
        /// </summary>
        public bool IsStartUp
        {
            get { return _isStartUp; }
            set
            {
                if (_isStartUp == value) return;
                _isStartUp = value;
                NotifyOfPropertyChange(() => IsStartUp);
            }
        }
        #endregion 效果选择下拉列表


        /// <summary>
        /// 切换页面参数保存回调
        /// </summary>
        /// <param name="state"></param>
        public void PageChangedTimerCallback(Object state)
        {
            // The first debounced change after a stop, or after a start without auto-start,
            // launches the preview timer and the server before the parameters are sent.
            if (IsStartUp == false)
            {
                BackTimer.Start();
                nordeTiaLEDSpaceCalc_Server.StartServer();
                nordeTiaLEDSpaceCalc_Server.SetStop(false);
                IsStartUp = true;
            }
            // The message is published after the service call returns, whether or not that call
            // reached its save step.
            SetEffectToSevice();
            this.eventAggregator.Publish(new SetEffectEventMessage());

        }

        public void SetEffectToSevice()
        {
            // Nothing is sent without a selected effect or a layout.
            if (SelectedLightingEffectModel == null) return;
            if (this.SpatialLightLayoutViewModel == null) return;
            // With devices on the grid, the layout's bounding rectangle is used, and a null
            // rectangle cancels the send. An empty grid falls back to a new MinRect, which the
            // clamps below raise to at least 20 by 11.
            if (this.SpatialLightLayoutViewModel.GridEquipmentLighModels.Count > 0)
            {
                MinRect = this.SpatialLightLayoutViewModel.GetMinRect();
                if (MinRect == null) return;
            }
            else
            {
                MinRect = new MinRect();
            }
            // Clears the preview until the next timer tick rebuilds it from the new buffer.
            CanvasBackground = null;
            var LEDDataParameters = this.SpatialLightLayoutViewModel.GetLEDDataParameters();
            nordeTiaSpaceCalc_LEDParameter SpaceCalcParam = new nordeTiaSpaceCalc_LEDParameter();
            // Clamps are applied in place to the shared MinRect. For example, a layout rectangle
            // of 12 by 30 is sent as X 20, Y 30.
            if(MinRect.Width < 20)
            {
                MinRect.Width = 20;
            }
            if(MinRect.Height < 11)
            {
                MinRect.Height = 11;
            }
            SpaceCalcParam.X_length = MinRect.Width;
            SpaceCalcParam.Y_length = MinRect.Height;
            SpaceCalcParam.LEDType = SelectedLightingEffectModel.LightingEffect;
            SpaceCalcParam.Color = new RGB()
            {
                r = SelectedLightingEffectModel.Color.R,
                g = SelectedLightingEffectModel.Color.G,
                b = SelectedLightingEffectModel.Color.B
            };
            // Converts brightness from 0–255 to a 0–1 fraction.
            SpaceCalcParam.Brightness = Bri / 255f;
            SpaceCalcParam.Speed = Speed;
            SpaceCalcParam.Sensitivity = Sensitivity;
            SpaceCalcParam.FPS = 40;
            // SaveConfig runs inside the same action, after SetSpaceCalc. If that call throws,
            // neither config file is saved.
            Action action = new Action(() =>
            {
                if (ledServiceApi != null)
                {
                    ledServiceApi.Service.SetSpaceCalc(LEDDataParameters, SpaceCalcParam);
                    SaveConfig();
                }
            });
            // The action is run through ExceptionTool.ServiceFuncExcute, which is given the window
            // manager and logger.
            ExceptionTool.ServiceFuncExcute(windowManager, logger, action);
        }

        #region 模拟画布

        /// <summary>
        /// Each refresh replaces the whole list rather than changing it in place, so the setter's
        /// reference check sees a new value and notifies.
        /// </summary>
        private List<PointRGBInfo> _canvasBackground;
        /// <summary>
        /// X轴间距
        /// </summary>
        private double _spacingX;
        /// <summary>
        /// Y轴间距
        /// </summary>
        private double _spacingY;
        /// <summary>
        /// 画布背景
        /// </summary>
        public List<PointRGBInfo> CanvasBackground
        {
            get { return _canvasBackground; }
            set
            {
                if (Equals(_canvasBackground, value)) return;
                _canvasBackground = value;
                NotifyOfPropertyChange(() => CanvasBackground);
            }
        }
        /// <summary>
        /// X轴间距
        /// </summary>
        public double SpacingX
        {
            get { return _spacingX; }
            set
            {
                if (_spacingX == value) return;
                _spacingX = value;
                NotifyOfPropertyChange(nameof(SpacingX));
            }
        }
        /// <summary>
        /// Y轴间距
        /// </summary>
        public double SpacingY
        {
            get { return _spacingY; }
            set
            {
                if (_spacingY == value) return;
                _spacingY = value;
                NotifyOfPropertyChange(nameof(SpacingY));
            }
        }
        /// <summary>
        /// Shared by SetEffectToSevice and the preview handler. Both write its Width and Height,
        /// and the handler overwrites them with 20 and 11 on every tick.
        /// </summary>
        private MinRect MinRect;

        #endregion 模拟画布
        private void TimerElapsedEventHandler(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Preview work is skipped with no selected effect, no layout, or a hidden view.
            if (SelectedLightingEffectModel == null) return;
            if (this.SpatialLightLayoutViewModel == null) return;
            if (!View.IsVisible) return;
            bool IsRun = true;
            // The minimized-state check runs synchronously on the UI thread, and the timer thread
            // waits for the result before going on.
            Execute.OnUIThreadSync(() =>
            {
                if (System.Windows.Application.Current.MainWindow != null && System.Windows.Application.Current.MainWindow.WindowState == System.Windows.WindowState.Minimized)
                {
                    IsRun = false;
                }
            });

            if (!IsRun) return;

            // On the first tick with no rectangle, only the layout's rectangle is fetched. Drawing
            // starts on the next tick, about 30 ms later.
            if(MinRect == null)
            {
                MinRect = this.SpatialLightLayoutViewModel.GetMinRect();
                return;
            }
            MinRect.Width = 20;
            MinRect.Height = 11;

            // With the fixed 20 by 11 grid, both spacings are 20 over a 400 by 220 canvas: 400/20
            // = 20 and 220/11 = 20.
            SpacingX = Math.Round(400d / MinRect.Width, 2);
            SpacingY = Math.Round(220d / MinRect.Height, 2);
            List<PointRGBInfo> pointRGBSources = new List<PointRGBInfo>();
            // No points are produced while the server buffer has no columns, and the previous
            // CanvasBackground stays as it is.
            if (nordeTiaLEDSpaceCalc_Server == null || nordeTiaLEDSpaceCalc_Server.Buffer.axis_X.Length == 0) return;
            SpacingX = Math.Round(400d / MinRect.Width, 2);
            SpacingY = Math.Round(220d / MinRect.Height, 2);
            // Each outer index is a column of the buffer and each inner index a row, so cell (i,
            // j) becomes one point.
            for (int i = 0; i < nordeTiaLEDSpaceCalc_Server.Buffer.axis_X.Length; i++)
            {
                nordeTiaSpaceCalc_Line item = nordeTiaLEDSpaceCalc_Server.Buffer.axis_X[i];
                for (int j = 0; j < item.axis_Y.Length; j++)
                {
                    RGB itemRGB = nordeTiaLEDSpaceCalc_Server.Buffer.axis_X[i].axis_Y[j];
                    // Cells outside the 20 by 11 grid are dropped. Only the inner loop breaks, so
                    // columns at i of 20 or more add nothing.
                    if (MinRect.Width <= i || MinRect.Height <= j)
                    {
                        break;
                    }
                    // Rows are flipped for drawing: row j = 0 becomes Y 11 and row j = 10 becomes
                    // Y 1. Channel values are cast straight to bytes.
                    pointRGBSources.Add(new PointRGBInfo()
                    {
                        X = i,
                        Y = MinRect.Height - j,
                        Color = System.Windows.Media.Color.FromRgb((byte)itemRGB.r, (byte)itemRGB.g, (byte)itemRGB.b)
                    });
                }
            }

            CanvasBackground = pointRGBSources;
        }

        public void Handle(LanguageHandover message)
        {
            // Off stands for "nothing selected", so the selection is restored only when an effect
            // had actually been chosen.
            var lighting = nordeTiaSpaceCalc_LEDType.Off;
            if (SelectedLightingEffectModel != null)
            {
                lighting = SelectedLightingEffectModel.LightingEffect;
            }
            // Per-effect colours are saved before the rebuild, keyed by effect type, which is
            // unique across the seven entries.
            var colors = LightingEffectModels.ToDictionary(l => l.LightingEffect, l => l.Color);
            // The old collection is emptied before the property is replaced with new entries that
            // carry the current language's names.
            LightingEffectModels.Clear();
            LightingEffectModels = new BindableCollection<LightingEffectModel>()
            {
                new LightingEffectModel(){Lighting="SpatialColor", LightingName=Language.SpaceLight_BS0028, LightingEffect = nordeTiaSpaceCalc_LEDType.SpatialColor},
                new LightingEffectModel(){Lighting="Breath", LightingName=Language.SpaceLight_BS0029, LightingEffect = nordeTiaSpaceCalc_LEDType.Breath},
                new LightingEffectModel(){Lighting="ColorCycle", LightingName=Language.SpaceLight_BS0030, LightingEffect= nordeTiaSpaceCalc_LEDType.ColorCycle},
                new LightingEffectModel(){Lighting="Rainbow", LightingName=Language.SpaceLight_BS0031, LightingEffect= nordeTiaSpaceCalc_LEDType.Rainbow},
                new LightingEffectModel(){Lighting="Music", LightingName=Language.SpaceLight_BS0032, LightingEffect= nordeTiaSpaceCalc_LEDType.Music},
                new LightingEffectModel(){Lighting="Music2", LightingName=Language.SpaceLight_BS0033, LightingEffect= nordeTiaSpaceCalc_LEDType.Music2},
                new LightingEffectModel(){Lighting="Ocean", LightingName=Language.SpaceLight_BS0050, LightingEffect= nordeTiaSpaceCalc_LEDType.Ocean},
            };
            // Each new entry gets back the colour its effect had before the language switch.
            foreach (var item in LightingEffectModels)
            {
                System.Windows.Media.Color color;
                if (colors.TryGetValue(item.LightingEffect, out color)) item.Color = color;
            }
            // Reselects by effect type, because the new entries are different objects from the old
            // selection.
            if (lighting != nordeTiaSpaceCalc_LEDType.Off)
            {
                SelectedLightingEffectModel = LightingEffectModels.ToList().Where(l => l.LightingEffect == lighting).FirstOrDefault();
            }
        }

        public void Handle(SpaceLightControlEventMessage message)
        {
            // Only a close message acts, and only while an effect is running. An open message or a
            // repeated close changes nothing here.
            if (message == null) return;
            if (!message.IsOpen && IsStartUp == true)
            {
                // Stops the local preview and the server first, then clears the canvas, then asks
                // the LED service to stop through the same exception wrapper that is used for
                // sends.
                BackTimer.Stop();
                nordeTiaLEDSpaceCalc_Server.SetStop(true);
                IsStartUp = false;
                CanvasBackground = null;
                Action action = new Action(() =>
                {
                    if (ledServiceApi != null)
                    {
                        ledServiceApi.Service.StopSpaceCalc();
                    }
                });
                ExceptionTool.ServiceFuncExcute(windowManager, logger, action);
            }
            
        }

        /// <summary>
        /// Does the same as the ExitEdit callback: it re-derives the control states and schedules a
        /// resend only when an effect is running.
        /// </summary>
        private void ReapplyEffectIfStarted()
        {
            if (IsStartUp)
                SelectEffectChanged();
        }
    }
}
