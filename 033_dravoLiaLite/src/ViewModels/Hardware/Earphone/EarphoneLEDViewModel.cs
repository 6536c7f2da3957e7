/*
 * Headset lighting: the effect (EarphoneLEDType, kept by its number in EarphoneConfig.LEDSelectedIndex),
 * its speed and, for the effects that take one, its colour, each effect keeping its own colour in
 * EarphoneConfig.EffectColors. A change is sent to the USB HID device half a second after the last
 * one, then saved. Each of the two models has its own effect, named by the Earphone_BS texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Stylet;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using Color = System.Windows.Media.Color;

namespace dravoLia.Lite.ViewModels.Hardware.Earphone
{
    public class EarphoneLEDViewModel : Screen, IHandle<LanguageChangedEventMessage>
    {
        /// <summary>
        /// The effects that take a colour.
        /// </summary>
        private static readonly EarphoneLEDType[] ColorEffects = { EarphoneLEDType.Breath, EarphoneLEDType.Static, EarphoneLEDType.Flicker };

        private readonly USBHIDDevice USBHIDDevice;
        private readonly IConfigManager<EarphoneConfig> configManager;
        private readonly Dictionary<EarphoneLEDType, Color> effectColors = Enum.GetValues(typeof(EarphoneLEDType)).Cast<EarphoneLEDType>().Distinct().ToDictionary(x => x, x => Color.FromRgb(255, 0, 0));
        private Timer Timer;
        private bool IsInited;

        public EarphoneLEDViewModel(IConfigManager<EarphoneConfig> configManager, IEventAggregator eventAggregator, USBHIDDevice USBHIDDevice = null)
        {
            eventAggregator.Subscribe(this);
            this.USBHIDDevice = USBHIDDevice;
            this.configManager = configManager;
        }

        /// <summary>
        /// Each effect once, by its first-declared name (027's names for the same values follow), so the
        /// list index is the effect's value.
        /// </summary>
        public string[] Effects { get; } = typeof(EarphoneLEDType).GetFields(BindingFlags.Public | BindingFlags.Static).GroupBy(f => f.GetValue(null)).Select(g => g.First().Name).ToArray();

        private int _selectEffectIndex = 2;
        /// <summary>
        /// 选择的LED模式
        /// </summary>
        public int SelectEffectIndex
        {
            get => _selectEffectIndex;
            set
            {
                if (_selectEffectIndex == value) return;
                _selectEffectIndex = value;
                NotifyOfPropertyChange();
            }
        }

        private int _speed = 2;
        public int Speed
        {
            get => _speed;
            set
            {
                if (_speed == value) return;
                _speed = value;
                NotifyOfPropertyChange();
            }
        }

        private Color selectedColor;
        /// <summary>
        /// The selected effect's colour.
        /// </summary>
        public Color SelectedColor
        {
            get => selectedColor;
            set
            {
                if (Color.Equals(selectedColor, value)) return;
                selectedColor = value;
                NotifyOfPropertyChange();
            }
        }

        private bool isCheckedColor;
        /// <summary>
        /// Whether the selected effect takes a colour (shows the colour buttons).
        /// </summary>
        public bool IsCheckedColor
        {
            get => isCheckedColor;
            set
            {
                if (isCheckedColor == value) return;
                isCheckedColor = value;
                NotifyOfPropertyChange();
            }
        }

        private EarphoneLEDType? modelEffect;
        /// <summary>
        /// 当前选中LED的名称: the model's own effect, Flicker or Rainbow
        /// </summary>
        public EarphoneLEDType? ModelEffect
        {
            get => modelEffect;
            private set
            {
                if (modelEffect == value) return;
                modelEffect = value;
                NotifyOfPropertyChange();
            }
        }

        private string _ledNameTitle;
        public string LEDNameTitle
        {
            get => _ledNameTitle;
            set
            {
                if (string.Equals(_ledNameTitle, value, StringComparison.Ordinal)) return;
                _ledNameTitle = value;
                NotifyOfPropertyChange();
            }
        }

        private bool loading;
        /// <summary>
        /// While a change waits to be sent.
        /// </summary>
        public bool Loading
        {
            get => loading;
            set
            {
                if (loading == value) return;
                loading = value;
                NotifyOfPropertyChange();
            }
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!IsInited)
            {
                Timer = new Timer(PageChangedTimerCallback);
                InitConfig();
                SetModelEffect();
                IsInited = true;
            }
        }

        private void SetModelEffect()
        {
            if (USBHIDDevice != null && USBHIDDevice.VID == 13635 && USBHIDDevice.PID == 512)
            {
                ModelEffect = EarphoneLEDType.Flicker;
                LEDNameTitle = Language.Earphone_BS0011;
            }
            else if (USBHIDDevice != null && USBHIDDevice.VID == 13635 && USBHIDDevice.PID == 513)
            {
                ModelEffect = EarphoneLEDType.Rainbow;
                LEDNameTitle = Language.Earphone_BS0025;
            }
        }

        /// <summary>
        /// 2021/10/18 改变语言
        /// </summary>
        public void Handle(LanguageChangedEventMessage message)
        {
            SetModelEffect();
        }

        /// <summary>
        /// 加载配置信息
        /// </summary>
        public void InitConfig()
        {
            SelectEffectIndex = configManager.Config.LEDSelectedIndex;
            Speed = configManager.Config.Speed;
            if (configManager.Config.EffectColors != null)
            {
                foreach (var item in configManager.Config.EffectColors)
                {
                    effectColors[item.Key] = Color.FromRgb(item.Value.R, item.Value.G, item.Value.B);
                }
            }
            ShowEffectColor();
        }

        /// <summary>
        /// 保存配置信息
        /// </summary>
        public void SaveConfig()
        {
            configManager.Config.LEDSelectedIndex = SelectEffectIndex;
            configManager.Config.Speed = Speed;
            configManager.Config.EffectColors = effectColors.ToDictionary(x => x.Key, x => new ColorRGB { R = x.Value.R, G = x.Value.G, B = x.Value.B });
            configManager.SaveConfig();
        }

        private void ShowEffectColor()
        {
            var effect = (EarphoneLEDType)SelectEffectIndex;
            IsCheckedColor = ColorEffects.Contains(effect);
            SelectedColor = effectColors.TryGetValue(effect, out var color) ? color : Color.FromRgb(255, 0, 0);
        }

        public void SelectEffectChanged()
        {
            if (!IsInited) return;
            ShowEffectColor();
            Later();
        }

        /// <summary>
        /// Selects the model's own effect.
        /// </summary>
        public void SelectModelEffect()
        {
            if (ModelEffect != null)
            {
                SelectEffectIndex = (int)ModelEffect.Value;
                SelectEffectChanged();
            }
        }

        /// <summary>
        /// 设置颜色 of the selected effect
        /// </summary>
        public void ColorChanged(Color color)
        {
            if (!IsInited || !IsCheckedColor) return;
            effectColors[(EarphoneLEDType)SelectEffectIndex] = color;
            SelectedColor = color;
            Later();
        }

        public void SpeedChanged()
        {
            if (!IsInited) return;
            Later();
        }

        /// <summary>
        /// A change within 500 ms restarts the wait, so only the last state is sent.
        /// </summary>
        private void Later()
        {
            Loading = true;
            Timer.Change(500, Timeout.Infinite);
        }

        public void PageChangedTimerCallback(object state)
        {
            Execute.OnUIThread(() =>
            {
                USBHIDDevice?.SendMSG((EarphoneLEDType)SelectEffectIndex, Speed * 3, SelectedColor.R, SelectedColor.G, SelectedColor.B);
                Loading = false;
                SaveConfig();
            });
        }
    }
}
