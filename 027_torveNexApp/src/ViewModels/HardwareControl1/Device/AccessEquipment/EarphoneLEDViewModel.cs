/*
 * Drives the earphone LED effect page. A fixed table maps each EarphoneLEDType to a
 * ColorButtonModel that holds its color, checked state, visibility and whether a color picker
 * applies. On the first view load it creates a one-shot timer, loads the saved speed, effect index
 * and colors into that table, and adjusts labels and visible effects by USB VID/PID. Color, speed
 * and effect changes record the checked effect, raise Loading and restart the timer for 500 ms, so
 * a burst of changes ends in a single SendMSG call. The timer callback sends the effect on the UI
 * thread, clears Loading and writes the table back through the config manager.
 */
using torveNex.App.Controls;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.LED;
using Microsoft.CSharp.RuntimeBinder;
using Stylet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace torveNex.App.ViewModels.HardwareControl1.Device.AccessEquipment
{
    /// <summary>
    /// 指示灯
    /// </summary>
    public class EarphoneLEDViewModel : Screen, Stylet.IHandle<LanguageHandover>
    {
        #region 当前选中LED的名称
        /// <summary>
        /// Internal key of the current effect name. It is set to "Flicker" or "Rainbow" together
        /// with LEDNameTitle, based on the device's PID.
        /// </summary>
        string _ledName = "Flicker";

        public string LEDName
        {
            get => _ledName;
            set
            {
                if (string.Equals(_ledName, value, StringComparison.Ordinal))
                    return;
                _ledName = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion

        #region 当前选中LED的名称  Title
        /// <summary>
        /// Localized title that goes with LEDName; it is refreshed when a LanguageHandover message
        /// arrives.
        /// </summary>
        string _ledNameTitle = "Flicker";

        public string LEDNameTitle
        {
            get => _ledNameTitle;
            set
            {
                if (string.Equals(_ledNameTitle, value, StringComparison.Ordinal))
                    return;
                _ledNameTitle = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion

        #region 颜色
        /// <summary>
        /// One entry per effect type. Every default color has R 255 and alpha 254, while colors
        /// loaded from the config get alpha 255. IsCheckedColor marks the effects whose color can
        /// be edited, and here it starts true only for the four Step types.
        /// </summary>
        private Dictionary<EarphoneLEDType, ColorButtonModel> _effectColors = new Dictionary<EarphoneLEDType, ColorButtonModel>()
        {

            [EarphoneLEDType.Flicker] = new ColorButtonModel()
            {
                Color = new System.Windows.Media.Color()
                {
                    R = 255,
                    A = 254
                },
                IsCheckedColor = false
            },
            [EarphoneLEDType.Breath] = new ColorButtonModel()
            {
                Color = new System.Windows.Media.Color()
                {
                    R = 255,
                    A = 254
                },
                IsCheckedColor = false
            },
            [EarphoneLEDType.Marquee] = new ColorButtonModel()
            {
                Color = new System.Windows.Media.Color()
                {
                    R = 255,

                    A = 254
                },
                IsCheckedColor = false
            },
            [EarphoneLEDType.StepRed] = new ColorButtonModel()
            {
                Color = new System.Windows.Media.Color()
                {
                    R = 255,
                    A = 254
                },
                IsCheckedColor = true
            },
            [EarphoneLEDType.StepGreen] = new ColorButtonModel()
            {
                Color = new System.Windows.Media.Color()
                {
                    R = 255,
                    A = 254
                },
                IsCheckedColor = true
            },
            [EarphoneLEDType.StepBlue] = new ColorButtonModel()
            {
                Color = new System.Windows.Media.Color()
                {
                    R = 255,
                    A = 254
                },
                IsCheckedColor = true
            },
            [EarphoneLEDType.StepYGradient] = new ColorButtonModel()
            {
                Color = new System.Windows.Media.Color()
                {
                    R = 255,
                    A = 254
                },
                IsCheckedColor = true
            },
            [EarphoneLEDType.ColorLoop] = new ColorButtonModel()
            {
                Color = new System.Windows.Media.Color()
                {
                    R = 255,
                    A = 254
                },
                IsCheckedColor = false
            }
        };
        /// <summary>
        /// Null when no HID device is supplied. In that case no effect is ever sent, and the
        /// PID-based labels and visibility changes are skipped.
        /// </summary>
        USBHIDDevice USBHIDDevice;
        IConfigManager<EarphoneConfig> configManager;
        /// <summary>
        /// Subscribing to the aggregator is what routes LanguageHandover messages to Handle.
        /// </summary>
        public EarphoneLEDViewModel(IConfigManager<EarphoneConfig> configManager,
            IEventAggregator eventAggregator,
            USBHIDDevice USBHIDDevice = null)
        {
            eventAggregator.Subscribe(this);
            this.USBHIDDevice = USBHIDDevice;
            this.configManager = configManager;
        }
        /// <summary>
        /// Raised with the new Loading value each time Loading actually changes.
        /// </summary>
        public event LoadEffect LoadEffect;

        public Dictionary<EarphoneLEDType, ColorButtonModel> EffectColors
        {
            get => _effectColors;
            set => SetAndNotify(ref _effectColors, value);
        }

        string _deviceImage;
        public string DeviceImage
        {
            get => _deviceImage;
            set
            {
                if (string.Equals(_deviceImage, value, StringComparison.Ordinal))
                    return;
                _deviceImage = value;
                NotifyOfPropertyChange();
            }
        }
        bool loading;
        public bool Loading
        {
            get => loading;
            set
            {
                if (loading == value)
                    return;
                loading = value;
                NotifyOfPropertyChange();
                // Because of the early return above, this fires only on a real change; two handler
                // calls in a row within the delay raise it once with true.
                LoadEffect?.Invoke(loading);
            }
        }
        /// <summary>
        /// Set at the end of the first OnViewLoaded. Every change handler returns early until then,
        /// which also ensures Timer exists before they call Change.
        /// </summary>
        bool IsInited;
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!IsInited)
            {
                // Created without a due time, so it does not fire until a handler calls Change.
                Timer = new Timer(PageChangedTimerCallback);
                InitConfig();
                if (USBHIDDevice != null)
                {
                    // For PID 512, the StepBlue, ColorLoop and StepYGradient buttons are hidden
                    // and Marquee gets a color picker. PID 513 only changes the labels, and any
                    // other device keeps the defaults.
                    if (USBHIDDevice.VID == 13635 && USBHIDDevice.PID == 512)
                    {
                        LEDName = "Flicker";
                        LEDNameTitle = torveNex.App.Language.Earphone_BS0011;
                        foreach (var item in EffectColors)
                        {
                            if (item.Key == EarphoneLEDType.StepBlue || item.Key == EarphoneLEDType.ColorLoop || item.Key == EarphoneLEDType.StepYGradient)
                            {
                                item.Value.IsVisible = false;
                            }
                        }
                        if (EffectColors.Keys.Contains(EarphoneLEDType.Marquee))
                        {
                            EffectColors[EarphoneLEDType.Marquee].IsCheckedColor = true;
                        }
                    }
                    else if (USBHIDDevice.VID == 13635 && USBHIDDevice.PID == 513)
                    {
                        LEDName = "Rainbow";
                        LEDNameTitle = torveNex.App.Language.Earphone_BS0025;
                    }
                }
                IsInited = true;
            }
        }
        /// <summary>
        /// 2021/10/18 改变语言
        /// </summary>
        public void Handle(LanguageHandover message)
        {
            // Unlike OnViewLoaded, any device other than PID 512 falls into the Rainbow branch
            // here.
            if (USBHIDDevice != null)
            {
                if (USBHIDDevice.VID == 13635 && USBHIDDevice.PID == 512)
                {
                    LEDName = "Flicker";
                    LEDNameTitle = torveNex.App.Language.Earphone_BS0011;
                }
                else
                {
                    LEDName = "Rainbow";
                    LEDNameTitle = torveNex.App.Language.Earphone_BS0025;
                }
            }
        }
        /// <summary>
        /// 加载配置信息
        /// </summary>
        public void InitConfig()
        {
            try
            {
                // Any exception while loading is swallowed, so whatever was not yet assigned keeps
                // its default value.
                SelectEffectIndex = configManager.Config.LEDSelectedIndex;
                Speed = configManager.Config.Speed;
                if (configManager.Config.EffectColors != null)
                {
                    foreach (var item in configManager.Config.EffectColors)
                    {
                        // Saved entries for effect types that are not in the table are ignored,
                        // and alpha is forced to 255 on the loaded colors.
                        if (EffectColors.ContainsKey(item.Key))
                        {
                            EffectColors[item.Key].Color = new System.Windows.Media.Color()
                            {
                                A = 255,
                                R = item.Value.R,
                                G = item.Value.G,
                                B = item.Value.B
                            };
                        }
                    }
                }
                // The whole table is scanned, so if several entries are checked, the last one in
                // enumeration order becomes SelectedModel.
                foreach (var item in EffectColors)
                {
                    if (item.Value.IsChecked)
                    {
                        SelectedModel = item.Value;
                        this.EarphoneLEDType = item.Key;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 保存配置信息
        /// </summary>
        public void SaveConfig()
        {
            try
            {
                //加载配置信息
                configManager.Config.LEDSelectedIndex = SelectEffectIndex;
                configManager.Config.Speed = Speed;
                // The saved color map is rebuilt from scratch on each save and keeps only R, G and
                // B, so alpha is not persisted. Any failure, including one from SaveConfig, is
                // swallowed.
                configManager.Config.EffectColors = new Dictionary<EarphoneLEDType, ColorRGB>();
                foreach (var item in EffectColors)
                {
                    configManager.Config.EffectColors.Add(item.Key, new ColorRGB()
                    {
                        R = item.Value.Color.R,
                        G = item.Value.Color.G,
                        B = item.Value.Color.B
                    });
                }
                //保存配置文件
                configManager.SaveConfig();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Fires on a thread-pool thread once the 500 ms delay ends; on the UI thread it sends the
        /// effect, then clears Loading and saves.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            // Marshals to the UI thread, so SelectedModel, Speed and the bound Loading flag are
            // read and written there.
            Execute.OnUIThread(() =>
            {
                // Speed is multiplied by three before sending, so Speed 2 goes out as 6. Without a
                // device or a selected model nothing is sent, but Loading is still cleared and the
                // config is still saved.
                if (USBHIDDevice != null && SelectedModel != null)
                    USBHIDDevice.SendMSG(this.EarphoneLEDType, this.Speed * 3, SelectedModel.Color.R,
                        SelectedModel.Color.G, SelectedModel.Color.B);
                Loading = false;
                SaveConfig();
            });
        }

        #endregion





        #region 颜色
        ColorButtonModel _selectedModel;

        public ColorButtonModel SelectedModel
        {
            get => _selectedModel;
            set
            {
                if (Equals(_selectedModel, value))
                    return;
                _selectedModel = value;
                NotifyOfPropertyChange();
            }
        }


        /// <summary>
        /// Per-effect button state bound by the view: IsVisible controls the button itself and
        /// IsCheckedColor controls the color picker.
        /// </summary>
        public class ColorButtonModel : PropertyChangedBase
        {
            bool isChecked;
            public bool IsChecked
            {
                get => isChecked;
                set
                {
                    if (isChecked == value)
                        return;
                    isChecked = value;
                    NotifyOfPropertyChange();
                }
            }
            Color color;

            public Color Color
            {
                get => color;
                set
                {
                    // Compares all four channels through the Color struct's static Equals, so
                    // assigning the same color raises no notification.
                    if (Color.Equals(color, value))
                        return;
                    color = value;
                    NotifyOfPropertyChange();
                }
            }

            bool _isVisible = true;

            public bool IsVisible
            {
                get => _isVisible;
                set
                {
                    if (_isVisible == value)
                        return;
                    _isVisible = value;
                    NotifyOfPropertyChange();
                }
            }


            /// <summary>
            /// 是否显示取色器
            /// </summary>
            bool _isCheckedColor;
            public bool IsCheckedColor
            {
                get => _isCheckedColor;
                set
                {
                    if (_isCheckedColor == value)
                        return;
                    _isCheckedColor = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// 设置颜色
        /// </summary>
        public void ColorChanged(object sender, ColorEventArgs eventArgs)
        {
            // Only an effect that is both checked and allows a color picker takes the new color.
            // Otherwise the event is ignored and no send is scheduled.
            if (!IsInited)
                return;
            foreach (var item in EffectColors)
            {
                if (item.Value.IsChecked && item.Value.IsCheckedColor)
                {
                    item.Value.Color = eventArgs.Color;
                    SelectedModel = item.Value;
                    this.EarphoneLEDType = item.Key;
                    Loading = true;
                    // Restarts the single-shot countdown; each further change within 500 ms pushes
                    // the send back by another 500 ms.
                    Timer.Change(500, System.Threading.Timeout.Infinite);
                }
            }
        }
        #endregion

        #region 及时颜色

        bool _enabledBri;

        public bool EnabledBri
        {
            get => _enabledBri;
            set
            {
                if (_enabledBri == value)
                    return;
                _enabledBri = value;
                NotifyOfPropertyChange();
            }
        }

        int _bri = 0;

        public int Bri
        {
            get => _bri;
            set
            {
                if (_bri == value)
                    return;
                _bri = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion

        #region 模式

        /// <summary>
        /// Defaults to 1, and the value sent to the device is three times this.
        /// </summary>
        int _speed = 1;
        public int Speed
        {
            get => _speed;
            set
            {
                if (_speed == value)
                    return;
                _speed = value;
                NotifyOfPropertyChange();
            }
        }


        /// <summary>
        /// Schedules a send for the checked effect but keeps the current SelectedModel, whose color
        /// is what the timer callback sends.
        /// </summary>
        public void SpeedChanged()
        {
            if (!IsInited)
                return;
            foreach (var item in EffectColors)
            {
                if (item.Value.IsChecked)
                {
                    Loading = true;
                    this.EarphoneLEDType = item.Key;
                    Timer.Change(500, System.Threading.Timeout.Infinite);
                }
            }
        }
        /// <summary>
        /// One-shot debounce timer shared by the color, speed and effect handlers.
        /// </summary>
        Timer Timer;
        public void BrightnessChanged()
        {
        }

        /// <summary>
        /// 选择的LED模式
        /// </summary>
        int _selectEffectIndex = 2;
        /// <summary>
        /// The default of 2 applies until InitConfig reads the saved index.
        /// </summary>
        public int SelectEffectIndex
        {
            get => _selectEffectIndex;
            set
            {
                if (_selectEffectIndex == value)
                    return;
                _selectEffectIndex = value;
                NotifyOfPropertyChange();
            }
        }
        /// <summary>
        /// Makes the checked effect current and schedules a send. SelectEffectIndex itself reaches
        /// the config only through SaveConfig.
        /// </summary>
        public void SelectEffectChanged()
        {
            if (!IsInited)
                return;

            foreach (var item in EffectColors)
            {
                if (item.Value.IsChecked)
                {
                    SelectedModel = item.Value;
                    this.EarphoneLEDType = item.Key;
                    Loading = true;
                    Timer.Change(500, System.Threading.Timeout.Infinite);
                }
            }
        }
        /// <summary>
        /// Effect type read by the timer callback. It is written by InitConfig and by each change
        /// handler before the timer is restarted.
        /// </summary>
        EarphoneLEDType EarphoneLEDType;
        #endregion  
    }
}
