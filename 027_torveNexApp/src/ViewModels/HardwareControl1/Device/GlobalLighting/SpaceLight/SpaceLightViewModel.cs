/*
 * Drives the spatial lighting page: the user picks one of a fixed list of effects, adjusts colour,
 * speed, brightness and sensitivity, and the view model sends that effect to the LED service while
 * drawing a live preview on a canvas. Every control handler restarts a one-shot 500 ms timer, so a
 * burst of changes ends in a single PageChangedTimerCallback. That callback starts the local
 * space-calc server and the 30 ms preview timer if needed, sends the effect through
 * SetEffectToService, and saves the settings. The preview timer samples the server's colour buffer
 * into CanvasBackground. A SpaceLightControlEventMessage with IsOpen false stops the server, the
 * preview and the service effect. Settings are restored from two config managers once, when the
 * view first loads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Castle.Core.Logging;
using evreNia.Contracts.LED;
using torveNex.App.BindingModels;
using torveNex.App.Common;
using torveNex.App.Controls;
using torveNex.App.EventMessages;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using Stylet;
using Color = System.Windows.Media.Color;
using Execute = Stylet.Execute;
using GlobalLightingConfig = torveNex.ConfigManager.GlobalLightingConfig;
using nordeTiaSpaceCalc_LEDParameter = evreNia.Contracts.LED.nordeTiaSpaceCalc_LEDParameter;
using RGB = evreNia.Contracts.LED.RGB;
using ColorMine.ColorSpaces;
using torveNex.ConfigManager.Configs;

namespace torveNex.App.ViewModels.HardwareControl1.Device.GlobalLighting.SpaceLight
{
    // ReSharper disable once InconsistentNaming
    public class SpaceLightViewModel : Screen, IHandle<LanguageHandover>, IHandle<SpaceLightControlEventMessage>
    {
        /// <summary>
        /// Used inside ServiceFuncExcute lambdas; each call to the service is skipped when this is
        /// null.
        /// </summary>
        private readonly IServiceApi<ILEDAPIService> _ledServiceApi;
        private readonly IWindowManager _windowManager;
        private readonly ILogger _logger;
        /// <summary>
        /// Holds the effect settings: brightness, speed, sensitivity, selected effect, selected
        /// colour and one colour per effect. The layout view model is given this same manager
        /// instance.
        /// </summary>
        private readonly IConfigManager<SpaceLightConfig> SpaceLightConfig;
        /// <summary>
        /// Holds the global lighting state; this page writes Enable and LightingModel = 2, and
        /// reads LightingModel back on load to decide whether to resume.
        /// </summary>
        private readonly IConfigManager<ConfigManager.GlobalLightingConfig> configManager;
        private readonly ILanguageManager languageManager;
        private readonly IEventAggregator eventAggregator;
        
        /// <summary>
        /// Raised with true after each apply in PageChangedTimerCallback.
        /// </summary>
        public event LoadEffect LoadEffect;

        /// <summary>
        /// Child view model for the device layout editor; it supplies the bounding rectangle and
        /// LED data that SetEffectToService sends.
        /// </summary>
        private SpatialLightLayoutViewModel _spatialLightLayoutViewModel;
        public SpatialLightLayoutViewModel SpatialLightLayoutViewModel
        {
            get => _spatialLightLayoutViewModel;
            set
            {
                if (Equals(_spatialLightLayoutViewModel, value))
                {
                    return;
                }
                _spatialLightLayoutViewModel = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// The timer
        /// </summary>
        private System.Threading.Timer Timer;

        /// <summary>
        /// Recomputed on every apply in SetEffectToService; its Width and Height, after clamping,
        /// become the X_length and Y_length sent to the service.
        /// </summary>
        private MinRect MinRect;

        public SpaceLightViewModel(IEventAggregator eventAggregator,
            IServiceApi<ILEDAPIService> ledServiceApi,
            IWindowManager windowManager, ILoggerFactory logFactory,
            IConfigManagerFactory configManagerFactory, ILanguageManager languageManager,
            IConfigManager<ConfigManager.GlobalLightingConfig> configManager)
        {
            // These 13 entries set the order of the effect list. Handle(LanguageHandover) rebuilds
            // the same list to pick up new localized names, so both lists must be changed
            // together.
            LightingEffectModels = new BindableCollection<LightingEffectModel>
            {
                new LightingEffectModel
                {
                    Lighting = "SpatialColor", LightingName = Language.SpaceLight_BS0028, LightingEffect = nordeTiaSpaceCalc_LEDType.SpatialColor,
                },
                new LightingEffectModel
                {
                    Lighting = "Breath", LightingName =  Language.SpaceLight_BS0029, LightingEffect = nordeTiaSpaceCalc_LEDType.Breath,
                },
                new LightingEffectModel
                {
                    Lighting = "ColorCycle", LightingName = Language.SpaceLight_BS0030, LightingEffect = nordeTiaSpaceCalc_LEDType.ColorCycle,
                },
                new LightingEffectModel
                {
                    Lighting = "Rainbow", LightingName = Language.SpaceLight_BS0031, LightingEffect = nordeTiaSpaceCalc_LEDType.Rainbow,
                },
                new LightingEffectModel
                {
                    Lighting = "Music", LightingName = Language.SpaceLight_BS0032, LightingEffect = nordeTiaSpaceCalc_LEDType.Music,
                },
                new LightingEffectModel
                {
                    Lighting = "Music2", LightingName = Language.SpaceLight_BS0033, LightingEffect = nordeTiaSpaceCalc_LEDType.Music2,
                },
                new LightingEffectModel
                {
                    Lighting = "Music3", LightingName = Language.SpaceLight_BS0057, LightingEffect = nordeTiaSpaceCalc_LEDType.Music3,
                },
                new LightingEffectModel
                {
                    Lighting = "Music4", LightingName = Language.SpaceLight_BS0058, LightingEffect = nordeTiaSpaceCalc_LEDType.Music4,
                },
                new LightingEffectModel
                {
                    Lighting = "Ocean", LightingName = Language.SpaceLight_BS0050, LightingEffect = nordeTiaSpaceCalc_LEDType.Ocean,
                },
                new LightingEffectModel
                {
                    Lighting = "Aurora", LightingName = Language.SpaceLight_BS0059, LightingEffect = nordeTiaSpaceCalc_LEDType.Aurora,
                },
                new LightingEffectModel
                {
                    Lighting = "Meteor", LightingName = Language.SpaceLight_BS0060, LightingEffect = nordeTiaSpaceCalc_LEDType.Meteor,
                },
                new LightingEffectModel
                {
                    Lighting = "Energy", LightingName = Language.SpaceLight_BS0061, LightingEffect = nordeTiaSpaceCalc_LEDType.Energy,
                },
                new LightingEffectModel
                {
                    Lighting = "Flame", LightingName = Language.SpaceLight_BS0062, LightingEffect = nordeTiaSpaceCalc_LEDType.Flame,
                },
            };
            // Subscribes this instance to the aggregator, which is how the two Handle overloads
            // below receive LanguageHandover and SpaceLightControlEventMessage.
            eventAggregator.Subscribe(this);
            this._logger = logFactory.Create(GetType());
            _ledServiceApi = ledServiceApi;
            _windowManager = windowManager;
            this.languageManager = languageManager;

            // Each view model opens its own SpaceLightConfig manager from the path that
            // SpecialPath computes for that config type.
            SpaceLightConfig = configManagerFactory.CreateConfigManager<ConfigManager.Configs.SpaceLightConfig>(
                SpecialPath.GetConfigPath<ConfigManager.Configs.SpaceLightConfig>());
            SpatialLightLayoutViewModel = new SpatialLightLayoutViewModel(eventAggregator,languageManager, _ledServiceApi, _windowManager, logFactory, configManagerFactory, SpaceLightConfig);
            // When the layout editor closes, the effect is sent again only while it is running,
            // because the device rectangle may have changed. While stopped, nothing is sent.
            SpatialLightLayoutViewModel.ExitEdit = () =>
            {
                if (IsStartUp)
                {
                    SelectEffectChanged();
                }
            };
            this.configManager = configManager;
            this.eventAggregator = eventAggregator;
            // The single-argument constructor creates the timer with infinite due time and period,
            // so it never fires until a handler calls Change(500, -1). Each such call restarts the
            // 500 ms wait, which debounces bursts of slider or colour changes.
            Timer = new System.Threading.Timer(PageChangedTimerCallback);
        }

        private int selectEffectIndex;
        public int SelectEffectIndex
        {
            get => selectEffectIndex;
            set
            {
                if (selectEffectIndex == value)
                {
                    return;
                }
                selectEffectIndex = value;
                NotifyOfPropertyChange();
            }
        }

        private BindableCollection<LightingEffectModel> _lightingEffectModels;
        public BindableCollection<LightingEffectModel> LightingEffectModels
        {
            get => _lightingEffectModels;
            set
            {
                if (Equals(_lightingEffectModels, value))
                {
                    return;
                }
                _lightingEffectModels = value;
                NotifyOfPropertyChange();
            }
        }
        
        /// <summary>
        /// Set once OnViewLoaded has built BackTimer and the server. The change handlers return
        /// early until then, because the timer callback would otherwise dereference those null
        /// fields.
        /// </summary>
        private bool Init;
        /// <summary>
        /// Preview refresh timer, created in OnViewLoaded with a 30 ms interval. Its Elapsed
        /// handler runs on a thread-pool thread.
        /// </summary>
        private System.Timers.Timer BackTimer;

        /// <summary>
        /// Obtained in OnViewLoaded from GetiGameLEDSpaceCalc_Server. The preview reads Buffer from
        /// it, and start and stop go through StartServer and SetStop.
        /// </summary>
        private nordeTiaLEDSpaceCalc_Server nordeTiaLEDSpaceCalc_Server;

        protected override void OnViewLoaded()
        {
            // Runs only on the first load of this instance. Later loads of the same view keep the
            // existing timer and server instead of building new ones.
            if (!Init)
            {
                SpatialLightLayoutViewModel?.Loaded();
                CanvasBackground = new List<PointRGBInfo>();
                // BackTimer and the server must exist before InitConfig, because InitConfig may
                // start both when the saved mode is 2.
                BackTimer = new System.Timers.Timer();
                BackTimer.Elapsed += TimerElapsedEventHandler;
                BackTimer.Interval = 30d;
                nordeTiaLEDSpaceCalc_Server = nordeTiaLEDSpaceCalc_Server.GetiGameLEDSpaceCalc_Server();
                InitConfig();
                Init = true;
            }
        }

        /// <summary>
        /// Copies saved settings into the bound properties and per-effect colours, updates which
        /// controls are enabled, and resumes the effect when the global config says mode 2 was last
        /// active.
        /// </summary>
        private void InitConfig()
        {
            // With no saved layout models nothing is restored, and the effect is not resumed even
            // when LightingModel is 2.
            if (SpaceLightConfig.Config.SpaceLightModels == null || SpaceLightConfig.Config.SpaceLightModels.Count == 0)
            {
                return;
            }

            Bri = SpaceLightConfig.Config.Bri;
            Speed = SpaceLightConfig.Config.Speed;
            Sensitivity = SpaceLightConfig.Config.Sensitivity;
            // If the saved effect is not in the list this yields null, and SetUIState and
            // SelectEffectChanged then do nothing.
            SelectedLightingEffectModel = LightingEffectModels.Where(L =>
                    L.LightingEffect == SpaceLightConfig.Config.SelectEffect)
                .FirstOrDefault();
            
            // Alpha is forced to 255 because the saved colour holds only R, G and B.
            SelectedColor = Color.FromArgb(255,
                SpaceLightConfig.Config.Color.R,
                SpaceLightConfig.Config.Color.G,
                SpaceLightConfig.Config.Color.B);

            if (SpaceLightConfig.Config.SpaceCalcEffect != null)
            {
                // Effects without a saved entry keep the model's default red.
                foreach (var K in LightingEffectModels)
                {
                    if (SpaceLightConfig.Config.SpaceCalcEffect.Keys.Contains(K.LightingEffect))
                    {
                        K.Color = Color.FromArgb(255,
                            SpaceLightConfig.Config.SpaceCalcEffect[K.LightingEffect].R,
                            SpaceLightConfig.Config.SpaceCalcEffect[K.LightingEffect].G,
                            SpaceLightConfig.Config.SpaceCalcEffect[K.LightingEffect].B);
                    }
                }
            }
            SetUIState();
            // LightingModel 2 is the value SaveConfig writes, so a page that applied an effect
            // before resumes it on the next load. The effect itself is not sent again here; only
            // the server and preview restart.
            if (configManager.Config.LightingModel == 2)
            {
                BackTimer.Start();
                nordeTiaLEDSpaceCalc_Server.StartServer();
                nordeTiaLEDSpaceCalc_Server.SetStop(false);
                IsStartUp = true;
            }
        }

        /// <summary>
        /// Called from inside the service lambda in SetEffectToService, right after SetSpaceCalc.
        /// If that call throws, the lambda stops and nothing is saved.
        /// </summary>
        private void SaveConfig()
        {
            // Enable and LightingModel are saved first through the global manager; InitConfig
            // reads LightingModel to decide whether to resume.
            configManager.Config.Enable = true;
            configManager.Config.LightingModel = 2;
            configManager.SaveConfig();
            SpaceLightConfig.Config.Bri = Bri;
            SpaceLightConfig.Config.Speed = Speed;
            SpaceLightConfig.Config.Sensitivity = Sensitivity;
            if (SelectedLightingEffectModel != null)
            {
                SpaceLightConfig.Config.SelectEffect = SelectedLightingEffectModel.LightingEffect;
                // The saved top-level colour is the selected effect's own colour, not
                // SelectedColor.
                SpaceLightConfig.Config.Color = new evreNia.Contracts.LCD.Color()
                {
                    R = SelectedLightingEffectModel.Color.R,
                    G = SelectedLightingEffectModel.Color.G,
                    B = SelectedLightingEffectModel.Color.B
                };
            }

            // Rebuilt from scratch each save. Add cannot hit a duplicate key because every entry
            // in LightingEffectModels has a different effect.
            SpaceLightConfig.Config.SpaceCalcEffect.Clear();
            foreach (var K in LightingEffectModels)
            {
                SpaceLightConfig.Config.SpaceCalcEffect.Add(K.LightingEffect,new evreNia.Contracts.LCD.Color()
                {
                    R = K.Color.R,
                    G = K.Color.G,
                    B = K.Color.B
                });
            }

            SpaceLightConfig.SaveConfig();
        }

        /// <summary>
        /// Colour shown by the picker. SelectEffectChanged copies the selected effect's colour into
        /// it; ColorChanged writes to the effect model instead.
        /// </summary>
        private Color _selectedColor = Colors.Red;
        public Color SelectedColor
        {
            get => _selectedColor;
            set
            {
                if (Color.Equals(_selectedColor, value))
                {
                    return;
                }
                _selectedColor = value;
                NotifyOfPropertyChange();
            }
        }
        /// <summary>
        /// Stores the picked colour on the selected effect model, so each effect keeps its own
        /// colour, then schedules an apply. It does nothing before the first load or when no effect
        /// is selected.
        /// </summary>
        public void ColorChanged(object sender, ColorEventArgs eventArgs)
        {
            if (!Init) return;
            if (SelectedLightingEffectModel != null)
            {
                SelectedLightingEffectModel.Color = eventArgs.Color;
                Timer.Change(500, -1);
            }
        }

        private bool _isCheckedColor = true;
        /// <summary>
        /// 是否允许调节颜色
        /// </summary>
        public bool IsCheckedColor
        {
            get => _isCheckedColor;
            set
            {
                if (_isCheckedColor == value)
                {
                    return;
                }
                _isCheckedColor = value;
                NotifyOfPropertyChange();
            }
        }

        private LightingEffectModel _selectedLightingEffectModel;
        public LightingEffectModel SelectedLightingEffectModel
        {
            get => _selectedLightingEffectModel;
            set
            {
                if (Equals(_selectedLightingEffectModel, value))
                {
                    return;
                }
                _selectedLightingEffectModel = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Handles a change of effect selection: updates which controls are enabled, shows that
        /// effect's stored colour in the picker, and schedules an apply 500 ms later.
        /// </summary>
        public void SelectEffectChanged()
        {
            if (!Init) return;
            if (SelectedLightingEffectModel == null) return;
            SetUIState();
            SelectedColor = SelectedLightingEffectModel.Color;
            Timer.Change(500, -1);
        }

        /// <summary>
        /// Four separate switches set EnabledSpeed, EnabledBri, SensitivityEnabled and
        /// IsCheckedColor from the selected effect. An effect missing from a switch leaves that
        /// flag at its previous value. For example, Music turns speed off, brightness on,
        /// sensitivity on and colour off; Breath turns speed, brightness and colour on and
        /// sensitivity off.
        /// </summary>
        private void SetUIState()
        {
            if (SelectedLightingEffectModel != null)
            {
                // Speed is disabled for the four Music effects and Ocean, and enabled for the
                // others listed.
                switch (SelectedLightingEffectModel.LightingEffect)
                {
                    // ReSharper disable once RedundantCaseLabel
                    case nordeTiaSpaceCalc_LEDType.None:
                    case nordeTiaSpaceCalc_LEDType.SpatialColor:
                    case nordeTiaSpaceCalc_LEDType.Breath:
                    case nordeTiaSpaceCalc_LEDType.ColorCycle:
                    case nordeTiaSpaceCalc_LEDType.Rainbow:
                    case nordeTiaSpaceCalc_LEDType.Aurora:
                    case nordeTiaSpaceCalc_LEDType.Meteor:
                    case nordeTiaSpaceCalc_LEDType.Energy:
                    case nordeTiaSpaceCalc_LEDType.Flame:
                    case nordeTiaSpaceCalc_LEDType.Electric:
                    case nordeTiaSpaceCalc_LEDType.EnergyCycle:
                        EnabledSpeed = true;
                        break;
                    case nordeTiaSpaceCalc_LEDType.Music:
                    case nordeTiaSpaceCalc_LEDType.Music2:
                    case nordeTiaSpaceCalc_LEDType.Ocean:
                    case nordeTiaSpaceCalc_LEDType.Music3:
                    case nordeTiaSpaceCalc_LEDType.Music4:
                        EnabledSpeed = false;
                        break;
                }
                switch (SelectedLightingEffectModel.LightingEffect)
                {
                    // ReSharper disable once RedundantCaseLabel
                    case nordeTiaSpaceCalc_LEDType.None:
                    case nordeTiaSpaceCalc_LEDType.SpatialColor:
                    case nordeTiaSpaceCalc_LEDType.Breath:
                    case nordeTiaSpaceCalc_LEDType.ColorCycle:
                    case nordeTiaSpaceCalc_LEDType.Rainbow:
                    case nordeTiaSpaceCalc_LEDType.Music:
                    case nordeTiaSpaceCalc_LEDType.Music2:
                    case nordeTiaSpaceCalc_LEDType.Ocean:
                    case nordeTiaSpaceCalc_LEDType.Music3:
                    case nordeTiaSpaceCalc_LEDType.Music4:
                    case nordeTiaSpaceCalc_LEDType.Aurora:
                    case nordeTiaSpaceCalc_LEDType.Meteor:
                    case nordeTiaSpaceCalc_LEDType.Energy:
                    case nordeTiaSpaceCalc_LEDType.Flame:
                    case nordeTiaSpaceCalc_LEDType.Electric:
                    case nordeTiaSpaceCalc_LEDType.EnergyCycle:
                        EnabledBri = true;
                        break;
                }

                // Sensitivity is enabled only for Music, Music2, Music3 and Music4.
                switch (SelectedLightingEffectModel.LightingEffect)
                {
                    case nordeTiaSpaceCalc_LEDType.None:
                    case nordeTiaSpaceCalc_LEDType.SpatialColor:
                    case nordeTiaSpaceCalc_LEDType.Breath:
                    case nordeTiaSpaceCalc_LEDType.ColorCycle:
                    case nordeTiaSpaceCalc_LEDType.Rainbow:
                    case nordeTiaSpaceCalc_LEDType.Ocean:
                    case nordeTiaSpaceCalc_LEDType.Aurora:
                    case nordeTiaSpaceCalc_LEDType.Meteor:
                    case nordeTiaSpaceCalc_LEDType.Energy:
                    case nordeTiaSpaceCalc_LEDType.Flame:
                    case nordeTiaSpaceCalc_LEDType.Electric:
                    case nordeTiaSpaceCalc_LEDType.EnergyCycle:
                        SensitivityEnabled = false;
                        break;
                    case nordeTiaSpaceCalc_LEDType.Music:
                    case nordeTiaSpaceCalc_LEDType.Music2:
                    case nordeTiaSpaceCalc_LEDType.Music3:
                    case nordeTiaSpaceCalc_LEDType.Music4:
                        SensitivityEnabled = true;
                        break;
                }

                // The colour picker is enabled only for Breath and Energy.
                switch (SelectedLightingEffectModel.LightingEffect)
                {
                    case nordeTiaSpaceCalc_LEDType.SpatialColor:
                    case nordeTiaSpaceCalc_LEDType.ColorCycle:
                    case nordeTiaSpaceCalc_LEDType.Rainbow:
                    case nordeTiaSpaceCalc_LEDType.Music:
                    case nordeTiaSpaceCalc_LEDType.Music2:
                    case nordeTiaSpaceCalc_LEDType.Music3:
                    case nordeTiaSpaceCalc_LEDType.Music4:
                    case nordeTiaSpaceCalc_LEDType.Ocean:
                    case nordeTiaSpaceCalc_LEDType.Aurora:
                    case nordeTiaSpaceCalc_LEDType.Meteor:
                    case nordeTiaSpaceCalc_LEDType.Flame:
                    case nordeTiaSpaceCalc_LEDType.Electric:
                    case nordeTiaSpaceCalc_LEDType.EnergyCycle:
                        IsCheckedColor = false;
                        break;
                    case nordeTiaSpaceCalc_LEDType.Breath:
                    case nordeTiaSpaceCalc_LEDType.Energy:
                        IsCheckedColor = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Sent as Speed in the parameters and saved to SpaceLightConfig.
        /// </summary>
        private int _speed = 4;
        public int Speed
        {
            get => _speed;
            set
            {
                if (_speed == value)
                {
                    return;
                }
                _speed = value;
                NotifyOfPropertyChange();
            }
        }

        private bool _enabledSpeed = true;
        /// <summary>
        /// 是否允许调节速度
        /// </summary>
        public bool EnabledSpeed
        {
            get => _enabledSpeed;
            set
            {
                if (_enabledSpeed == value)
                {
                    return;
                }

                _enabledSpeed = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// 速度改变
        /// </summary>
        public void SpeedChanged()
        {
            if (!Init) return;
            Timer.Change(500, -1);
        }

        /// <summary>
        /// Sent as Bri / 255, so the default 255 gives full brightness 1.0 and 128 gives about
        /// 0.502.
        /// </summary>
        private int _bri = 255;
        public int Bri
        {
            get => _bri;
            set
            {
                if (_bri == value)
                {
                    return;
                }
                _bri = value;
                NotifyOfPropertyChange();
            }
        }

        private bool _enabledBri = true;
        /// <summary>
        /// 是否允许调节亮度
        /// </summary>
        public bool EnabledBri
        {
            get => _enabledBri;
            set
            {
                if (_enabledBri == value)
                {
                    return;
                }

                _enabledBri = value;
                NotifyOfPropertyChange();
            }
        }
        /// <summary>
        /// 亮度改变
        /// </summary>
        public void BrightnessChanged()
        {
            if (!Init) return;
            Timer.Change(500, -1);
        }
       
        private bool _sensitivityEnabled;
        /// <summary>
        /// 是否允许调节灵敏度
        /// </summary>
        public bool SensitivityEnabled
        {
            get => _sensitivityEnabled;
            set
            {
                if (_sensitivityEnabled == value)
                {
                    return;
                }

                _sensitivityEnabled = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Sent as-is in the parameters and saved to SpaceLightConfig.
        /// </summary>
        private int _sensitivity = 20;
        public int Sensitivity
        {
            get => _sensitivity;
            set
            {
                if (_sensitivity == value)
                {
                    return;
                }
                _sensitivity = value;
                NotifyOfPropertyChange();
            }
        }

        public void SensitivityChanged()
        {
            if (!Init) return;
            Timer.Change(500, -1);
        }

        /// <summary>
        /// Opens the layout editor. When editing ends, the ExitEdit callback set in the constructor
        /// sends the effect again.
        /// </summary>
        public void Adjustment()
        {
            SpatialLightLayoutViewModel.IsShow = true;
        }

        #region Method

        /// <summary>
        /// True between a start in InitConfig or PageChangedTimerCallback and a stop in
        /// Handle(SpaceLightControlEventMessage). It decides whether the next apply must start the
        /// server and the preview first.
        /// </summary>
        private bool _isStartUp;
        /// <summary>
        /// 是否已经启动
        /// </summary>
        public bool IsStartUp
        {
            get => _isStartUp;
            set
            {
                if (_isStartUp == value)
                {
                    return;
                }
                _isStartUp = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Set for the length of one apply plus 500 ms. PageChangedTimerCallback reads it to defer
        /// overlapping calls.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// 是否正在处理
        /// </summary>
        public bool Loading
        {
            get => _loading;
            set
            {
                if (_loading == value)
                {
                    return;
                }
                _loading = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when the one-shot Timer fires, 500 ms after the last
        /// settings change. While Loading is set, further calls reschedule the timer and return at
        /// once, so overlapping applies are deferred rather than run together.
        /// </summary>
        public async void PageChangedTimerCallback(object state)
        {
            if (Loading)
            {
                Timer.Change(500, -1);
                return;
            }
            try
            {
                Loading = true;
                // The first apply after a stop, or after loading with another mode saved, restarts
                // the preview timer and the server before the effect is sent.
                if (!IsStartUp)
                {
                    BackTimer.Start();
                    nordeTiaLEDSpaceCalc_Server.StartServer();
                    nordeTiaLEDSpaceCalc_Server.SetStop(false);
                    IsStartUp = true;
                }
               
                SetEffectToService();
                LoadEffect?.Invoke(true);
                // A DailyTaskEventMessage is published after each apply.
                eventAggregator.Publish(new DailyTaskEventMessage());
                // Loading stays set for a further 500 ms after the effect is sent, so a callback
                // arriving in that window is deferred. The finally block clears Loading even when
                // an exception skips this line.
                await Task.Delay(500);
                Loading = false;
            }
            catch (Exception e)
            {
                _logger.Error($"PageChangedTimerCallback execution error", e);
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Builds the effect parameters from the selected effect and the layout bounds, then sends
        /// them together with the layout's LED data to the service and saves the settings. It
        /// returns without sending when no effect or layout exists, or when devices exist but
        /// GetMinRect yields null.
        /// </summary>
        public void SetEffectToService()
        {
            if (SelectedLightingEffectModel == null) return;
            if (SpatialLightLayoutViewModel == null) return;
            // A layout with devices sends its bounding rectangle. An empty layout sends a default
            // MinRect, which the clamps below raise to at least 20 by 11.
            if (SpatialLightLayoutViewModel.GridEquipmentLighModels.Count > 0)
            {
                MinRect = SpatialLightLayoutViewModel.GetMinRect();
                if (MinRect == null)
                {
                    return;
                }
            }
            else
            {
                MinRect = new MinRect();
            }

            // Clears the preview right away, so the canvas stays blank until the next timer tick
            // after the new effect is sent.
            CanvasBackground = null;
            var LEDDataParameters = SpatialLightLayoutViewModel.GetLEDDataParameters();
            if (MinRect == null) return;
            // Bounds are raised to a minimum of 20 by 11. For example, a 12 by 30 rectangle is
            // sent as 20 by 30.
            if(MinRect.Width<20)
            {
                MinRect.Width = 20;
            }
            if (MinRect.Height < 11)
            {
                MinRect.Height = 11;
            }
            // Brightness goes from the 0-255 slider scale to a fraction, for example Bri 255 gives
            // 1.0. FPS is fixed at 40.
            nordeTiaSpaceCalc_LEDParameter SpaceCalcParam = new nordeTiaSpaceCalc_LEDParameter
            {
                X_length = MinRect.Width,
                Y_length = MinRect.Height,
                LEDType = SelectedLightingEffectModel.LightingEffect,
                Color = new evreNia.Contracts.LED.RGB()
                {
                    R = SelectedLightingEffectModel.Color.R,
                    G = SelectedLightingEffectModel.Color.G,
                    B = SelectedLightingEffectModel.Color.B
                },
                Brightness = Bri / 255f,
                Speed = Speed,
                Sensitivity = Sensitivity,
                FPS = 40,
            };

            ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () =>
            {
                if (_ledServiceApi != null)
                {
                    // The flag on the shared page manager is set before SetSpaceCalc is called.
                    PageManager.pgm.IsTriggerSpaceCalcEffect = true;
                    _ledServiceApi.Service.SetSpaceCalc(LEDDataParameters, SpaceCalcParam);
                    SaveConfig();
                }
            });
        }

        #endregion

        /// <summary>
        /// Replaced with a new list on every preview tick. The setter compares references, so each
        /// new list raises a change; null clears the canvas.
        /// </summary>
        private List<PointRGBInfo> _canvasBackground;
        public List<PointRGBInfo> CanvasBackground
        {
            get => _canvasBackground;
            set
            {
                if (Equals(_canvasBackground, value))
                {
                    return;
                }
                _canvasBackground = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Column spacing, derived so MaxX columns fill 400 units: 400 / 20 = 20 normally, and 400
        /// / 50 = 8 for Aurora.
        /// </summary>
        private double spacingX;
        public double SpacingX
        {
            get => spacingX;
            set
            {
                if (spacingX == value) return;
                spacingX = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Row spacing, derived so MaxY rows fill 220 units: 220 / 10 = 22 normally, and 220 / 25 =
        /// 8.8 for Aurora.
        /// </summary>
        private double spacingY;
        public double SpacingY
        {
            get => spacingY;
            set
            {
                if (spacingY == value) return;
                spacingY = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Runs every 30 ms on a thread-pool thread. It samples the server's colour buffer into a
        /// grid of PointRGBInfo for the preview canvas.
        /// </summary>
        private void TimerElapsedEventHandler(object sender, ElapsedEventArgs e)
        {
            if (SelectedLightingEffectModel == null) return;
            if (SpatialLightLayoutViewModel == null) return;
            // No preview work is done while the view is hidden.
            if (!View.IsVisible) return;
            bool IsRun = true;
            // The main window's state is read synchronously on the UI thread because WPF windows
            // belong to the dispatcher thread. The tick is skipped while the window is minimized.
            Execute.OnUIThreadSync(() =>
            {
                if (System.Windows.Application.Current.MainWindow != null)
                {
                    if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        IsRun = false;
                    }
                }
            });
            if (!IsRun) return;


            // Default preview grid is 20 by 10 cells.
            int MaxX = 20;
            int MaxY = 10;

            // Aurora uses a denser grid: 20 * 2.5 = 50 columns and 10 * 2.5 = 25 rows.
            if (SelectedLightingEffectModel.LightingEffect == nordeTiaSpaceCalc_LEDType.Aurora)
            {
                int x = (int)(MaxX * 2.5);
                MaxX = x;
                int y = (int) (MaxY * 2.5);
                MaxY = y;
            }
            List<PointRGBInfo> PointRGBs = new List<PointRGBInfo>();
            // No points are built until the server's buffer has at least one column.
            if (nordeTiaLEDSpaceCalc_Server == null || nordeTiaLEDSpaceCalc_Server.Buffer.axis_X.Length==0)
            {
                return;
            }
            SpacingX = Math.Round(400.0 / MaxX,2);
            SpacingY = Math.Round(220.0 / MaxY,2);

            int SX = 0; int SY = 0;
            // Aurora, Energy and Flame sample every 2nd column and every 5th row, starting at row
            // 5. SX and SY count the sampled cells so the preview stays packed. For example, a
            // column of 60 entries yields rows 5, 10 up to 55, which is 11 samples; with MaxY 10
            // only the first 10 are kept.
            if (SelectedLightingEffectModel.LightingEffect == nordeTiaSpaceCalc_LEDType.Aurora ||
                SelectedLightingEffectModel.LightingEffect == nordeTiaSpaceCalc_LEDType.Energy||
                SelectedLightingEffectModel.LightingEffect == nordeTiaSpaceCalc_LEDType.Flame)
            {
                for (int XX = 0; XX < nordeTiaLEDSpaceCalc_Server.Buffer.axis_X.Length; XX+=2)
                {
                    var Arraysss = nordeTiaLEDSpaceCalc_Server.Buffer.axis_X[XX];
                    for (int YY = 5; YY < Arraysss.axis_Y.Length; YY+=5)
                    {
                        var YY_RGB001 = nordeTiaLEDSpaceCalc_Server.Buffer.axis_X[XX].axis_Y[YY];
                        // Leaving the inner loop ends only this column. Once SX reaches MaxX,
                        // every later column breaks at once and adds nothing.
                        if (MaxX <= SX || MaxY <= SY)
                        {
                            break;
                        }
                        
                        // Y is flipped as MaxY - SY, so the first sample of a column sits at Y =
                        // MaxY and later ones are placed lower in value.
                        PointRGBs.Add(new PointRGBInfo()
                        {
                            X = SX,
                            Y = MaxY - SY,
                            Color = System.Windows.Media.Color.FromRgb(YY_RGB001.R,YY_RGB001.G,YY_RGB001.B),
                        });
                        SY+=1;
                    }
                    SX+=1;
                    // Row counter restarts for each new sampled column.
                    SY = 0;
                }
            }
            else if (SelectedLightingEffectModel.LightingEffect == nordeTiaSpaceCalc_LEDType.Meteor)
            {
                // Meteor maps one buffer cell to one preview cell, reading each column 75 entries
                // further in.
                for (int XX = 0; XX < nordeTiaLEDSpaceCalc_Server.Buffer.axis_X.Length; XX++)
                {
                    var Arraysss = nordeTiaLEDSpaceCalc_Server.Buffer.axis_X[XX];
                    for (int YY = 0; YY < Arraysss.axis_Y.Length; YY++)
                    {
                        var YY_RGB001 = nordeTiaLEDSpaceCalc_Server.Buffer.axis_X[XX].axis_Y[YY+75];
                        if (MaxX <= XX || MaxY <= YY)
                        {
                            break;
                        }

                        PointRGBs.Add(new PointRGBInfo()
                        {
                            X = XX,
                            Y = MaxY - YY,
                            Color = System.Windows.Media.Color.FromRgb(YY_RGB001.R, YY_RGB001.G, YY_RGB001.B),
                        });
                    }
                }
            }
            else
            {
                // All other effects map buffer cell (XX, YY) straight to preview cell (XX, MaxY -
                // YY), keeping only XX < MaxX and YY < MaxY. That gives at most 20 × 10 = 200
                // points.
                for (int XX = 0; XX < nordeTiaLEDSpaceCalc_Server.Buffer.axis_X.Length; XX++)
                {
                    var Arraysss = nordeTiaLEDSpaceCalc_Server.Buffer.axis_X[XX];
                    for (int YY = 0; YY < Arraysss.axis_Y.Length; YY++)
                    {
                        var YY_RGB001 = nordeTiaLEDSpaceCalc_Server.Buffer.axis_X[XX].axis_Y[YY];
                        if (MaxX <= XX || MaxY <= YY)
                        {
                            break;
                        }

                        PointRGBs.Add(new PointRGBInfo()
                        {
                            X = XX,
                            Y = MaxY - YY,
                            Color = System.Windows.Media.Color.FromRgb(YY_RGB001.R, YY_RGB001.G, YY_RGB001.B),
                        });
                    }
                }
            }
            // Assigned from this thread-pool thread. The new list reference always raises a change
            // notification.
            CanvasBackground = PointRGBs;
        }

        /// <summary>
        /// Rebuilds the effect list so LightingName picks up the new language's strings. Each
        /// effect keeps its colour, and the previous effect is selected again when there was one.
        /// </summary>
        public void Handle(LanguageHandover message)
        {
            var EffectLED = nordeTiaSpaceCalc_LEDType.None;
            if (SelectedLightingEffectModel != null)
            {
                EffectLED = SelectedLightingEffectModel.LightingEffect;
            }
            // Colours are taken by effect before the list is replaced. ToDictionary works here
            // because each effect appears once.
            var oldColors = LightingEffectModels.ToDictionary(l => l.LightingEffect, l => l.Color);
            LightingEffectModels.Clear();
            LightingEffectModels = new BindableCollection<LightingEffectModel>()
            {
                new LightingEffectModel
                {
                    Lighting = "SpatialColor", LightingName = Language.SpaceLight_BS0028, LightingEffect = nordeTiaSpaceCalc_LEDType.SpatialColor,
                },
                new LightingEffectModel
                {
                    Lighting = "Breath", LightingName =  Language.SpaceLight_BS0029, LightingEffect = nordeTiaSpaceCalc_LEDType.Breath,
                },
                new LightingEffectModel
                {
                    Lighting = "ColorCycle", LightingName = Language.SpaceLight_BS0030, LightingEffect = nordeTiaSpaceCalc_LEDType.ColorCycle,
                },
                new LightingEffectModel
                {
                    Lighting = "Rainbow", LightingName = Language.SpaceLight_BS0031, LightingEffect = nordeTiaSpaceCalc_LEDType.Rainbow,
                },
                new LightingEffectModel
                {
                    Lighting = "Music", LightingName = Language.SpaceLight_BS0032, LightingEffect = nordeTiaSpaceCalc_LEDType.Music,
                },
                new LightingEffectModel
                {
                    Lighting = "Music2", LightingName = Language.SpaceLight_BS0033, LightingEffect = nordeTiaSpaceCalc_LEDType.Music2,
                },
                new LightingEffectModel
                {
                    Lighting = "Music3", LightingName = Language.SpaceLight_BS0057, LightingEffect = nordeTiaSpaceCalc_LEDType.Music3,
                },
                new LightingEffectModel
                {
                    Lighting = "Music4", LightingName = Language.SpaceLight_BS0058, LightingEffect = nordeTiaSpaceCalc_LEDType.Music4,
                },
                new LightingEffectModel
                {
                    Lighting = "Ocean", LightingName = Language.SpaceLight_BS0050, LightingEffect = nordeTiaSpaceCalc_LEDType.Ocean,
                },
                new LightingEffectModel
                {
                    Lighting = "Aurora", LightingName = Language.SpaceLight_BS0059, LightingEffect = nordeTiaSpaceCalc_LEDType.Aurora,
                },
                new LightingEffectModel
                {
                    Lighting = "Meteor", LightingName = Language.SpaceLight_BS0060, LightingEffect = nordeTiaSpaceCalc_LEDType.Meteor,
                },
                new LightingEffectModel
                {
                    Lighting = "Energy", LightingName = Language.SpaceLight_BS0061, LightingEffect = nordeTiaSpaceCalc_LEDType.Energy,
                },
                new LightingEffectModel
                {
                    Lighting = "Flame", LightingName = Language.SpaceLight_BS0062, LightingEffect = nordeTiaSpaceCalc_LEDType.Flame,
                },
            };
            // Copies back the saved colours; new models otherwise start at red.
            foreach (var K in LightingEffectModels)
            {
                if (oldColors.TryGetValue(K.LightingEffect, out Color oldColor))
                {
                    K.Color = oldColor;
                }
            }
            // With no previous selection the selection is left as it was; otherwise the new model
            // for the same effect is selected.
            if (EffectLED!= nordeTiaSpaceCalc_LEDType.None)
            {
                SelectedLightingEffectModel =
                    LightingEffectModels.Where(l => l.LightingEffect == EffectLED).ToList().FirstOrDefault();
            }
        }
        /// <summary>
        /// A message with IsOpen false stops a running effect: the preview timer, the local server
        /// and the service-side calculation, and clears the preview. A null message, an open
        /// message or a stopped state do nothing.
        /// </summary>
        public void Handle(SpaceLightControlEventMessage message)
        {
            if (message != null && !message.IsOpen)
            {
                if (IsStartUp)
                {
                    BackTimer.Stop();
                    // IsStartUp is cleared here, so the next apply starts the server and the
                    // preview again.
                    nordeTiaLEDSpaceCalc_Server.SetStop(true);
                    IsStartUp = false;
                    CanvasBackground = null;
                    ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () =>
                    {
                        if (_ledServiceApi != null)
                        {
                            _ledServiceApi.Service.StopSpaceCalc();
                        }
                    });
                }
            }
        }
        /// <summary>
        /// One entry of the effect list. Lighting is a fixed key, LightingName the localized label,
        /// LightingEffect the value sent to the service, and Color this effect's own colour, saved
        /// per effect in SpaceCalcEffect.
        /// </summary>
        public class LightingEffectModel : PropertyChangedBase
        {
            private string _lighting;
            public string Lighting
            {
                get => _lighting;
                set
                {
                    if (string.Equals(_lighting, value, StringComparison.Ordinal)) return;
                    _lighting = value;
                    NotifyOfPropertyChange(nameof(Lighting));
                }
            }
            private string _lightingName;
            public string LightingName
            {
                get => _lightingName;
                set
                {
                    if (string.Equals(_lightingName, value, StringComparison.Ordinal)) return;
                    _lightingName = value;
                    NotifyOfPropertyChange(nameof(LightingName));
                }
            }
            private nordeTiaSpaceCalc_LEDType _lightingEffect;
            public nordeTiaSpaceCalc_LEDType LightingEffect
            {
                get => _lightingEffect;
                set
                {
                    if (_lightingEffect == value) return;
                    _lightingEffect = value;
                    NotifyOfPropertyChange();
                }
            }
            /// <summary>
            /// Default red, also used for effects with no saved colour.
            /// </summary>
            private Color _color = Colors.Red;
            /// <summary>
            /// 静态颜色
            /// </summary>
            public Color Color
            {
                get => _color;
                set
                {
                    if (Color.Equals(_color, value))
                    {
                        return;
                    }
                    _color = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Sends the selected effect again through SelectEffectChanged, only while the effect is
        /// running.
        /// </summary>
        private void OnLanguageIndexChanged()
        {
            if (IsStartUp)
            {
                SelectEffectChanged();
            }
        }
    }
}
