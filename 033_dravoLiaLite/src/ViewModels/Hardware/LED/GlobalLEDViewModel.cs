/*
 * Global lighting page. It edits the saved lighting (LiteRGBEffectConfig): lighting on or off, the
 * graphics card's own lighting control, the chosen effect and that effect's brightness, speed,
 * direction, sensitivity and colour, and the temperature range of the status effects. Each change
 * is saved and then applied by the LED service, which lights every device from the saved config;
 * slider changes are applied a moment after the last one. ReLoad reads the config again after the
 * devices are rescanned.
 */
using System;
using System.Linq;
using System.Threading;
using dravoLia.Lite.BindingModels;
using dravoLia.Lite.Service;
using evreNia.Contracts.LED;
using Stylet;
using torveNex.ConfigManager;
using Color = System.Windows.Media.Color;

namespace dravoLia.Lite.ViewModels.Hardware.LED
{
    public class GlobalLEDViewModel : Screen
    {
        private readonly IConfigManager<LiteRGBEffectConfig> configManager;
        private readonly ILiteService liteService;
        private readonly Timer Timer;
        /// <summary>
        /// Set while the page is filled from the config, so that filling it applies nothing.
        /// </summary>
        private bool reading;
        /// <summary>
        /// Set once the view has loaded, after its sliders took their values.
        /// </summary>
        private bool IsInited;

        public GlobalLEDViewModel(IConfigManager<LiteRGBEffectConfig> configManager, ILiteService liteService)
        {
            this.configManager = configManager;
            this.liteService = liteService;
            Timer = new Timer(state => Apply());
            ReLoad();
        }

        public nordeTiaEasyCalc_LEDType[] Effects => configManager.Config.EffectParam.Keys.ToArray();

        public SliderBindingModel Bri { get; } = new SliderBindingModel { Minimum = 0, Maximum = 255, IsSupported = true };
        public SliderBindingModel Speed { get; } = new SliderBindingModel { Minimum = 1, Maximum = 5, IsSupported = true };
        public SliderBindingModel Sensitivity { get; } = new SliderBindingModel { Minimum = 0, Maximum = 100, IsSupported = true };
        public SliderBindingModel StateLow { get; } = new SliderBindingModel { Minimum = 0, Maximum = 100, IsSupported = true };
        public SliderBindingModel StateHigh { get; } = new SliderBindingModel { Minimum = 0, Maximum = 100, IsSupported = true };

        private bool isEnableGlobalLighting;
        /// <summary>
        /// 灯光总开关
        /// </summary>
        public bool IsEnableGlobalLighting
        {
            get => isEnableGlobalLighting;
            set
            {
                if (isEnableGlobalLighting == value) return;
                isEnableGlobalLighting = value;
                OnPropertyChanged(nameof(IsEnableGlobalLighting));
            }
        }

        private bool isGCardControl;
        /// <summary>
        /// 显卡灯光控制
        /// </summary>
        public bool IsGCardControl
        {
            get => isGCardControl;
            set
            {
                if (isGCardControl == value) return;
                isGCardControl = value;
                OnPropertyChanged(nameof(IsGCardControl));
            }
        }

        private nordeTiaEasyCalc_LEDType selectedEffect;
        public nordeTiaEasyCalc_LEDType SelectedEffect
        {
            get => selectedEffect;
            set
            {
                if (selectedEffect == value) return;
                selectedEffect = value;
                OnPropertyChanged(nameof(SelectedEffect));
            }
        }

        private bool isReverse;
        /// <summary>
        /// The effect's direction (Dir 1).
        /// </summary>
        public bool IsReverse
        {
            get => isReverse;
            set
            {
                if (isReverse == value) return;
                isReverse = value;
                OnPropertyChanged(nameof(IsReverse));
            }
        }

        private Color selectedColor;
        public Color SelectedColor
        {
            get => selectedColor;
            set
            {
                if (Color.Equals(selectedColor, value)) return;
                selectedColor = value;
                OnPropertyChanged(nameof(SelectedColor));
            }
        }

        private bool isStateCPU = true;
        /// <summary>
        /// The status effects follow the CPU's temperature, else the graphics card's.
        /// </summary>
        public bool IsStateCPU
        {
            get => isStateCPU;
            set
            {
                if (isStateCPU == value) return;
                isStateCPU = value;
                OnPropertyChanged(nameof(IsStateCPU));
            }
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            IsInited = true;
        }

        /// <summary>
        /// Reads the saved lighting into the page.
        /// </summary>
        public void ReLoad()
        {
            configManager.LoadConfig();
            var config = configManager.Config;
            reading = true;
            IsEnableGlobalLighting = config.RGBSystemSwitch;
            IsGCardControl = config.GCardRGBControlSwitch;
            SelectedEffect = config.EffectParam.ContainsKey(config.CheckedEffect) ? config.CheckedEffect : Effects.First();
            StateLow.Value = config.Effect_State_Low;
            StateHigh.Value = config.Effect_State_High;
            IsStateCPU = config.Effect_State_Base == BaseStateTemp.CPU;
            ShowEffect();
            reading = false;
            OnPropertyChanged(nameof(Effects));
        }

        private void ShowEffect()
        {
            var param = configManager.Config.EffectParam[SelectedEffect];
            Bri.Value = param.Bri;
            Speed.Value = param.Speed;
            Sensitivity.Value = param.Sensitivity;
            IsReverse = param.Dir != 0;
            SelectedColor = Color.FromRgb(param.Color.R, param.Color.G, param.Color.B);
        }

        public void EnableChanged()
        {
            Apply();
        }

        public void SelectEffectChanged()
        {
            if (reading) return;
            reading = true;
            ShowEffect();
            reading = false;
            Apply();
        }

        /// <summary>
        /// 设置颜色 of the chosen effect
        /// </summary>
        public void ColorChanged(Color color)
        {
            SelectedColor = color;
            Apply();
        }

        /// <summary>
        /// A slider moved: applied 300 ms after the last move.
        /// </summary>
        public void ParameterChanged()
        {
            if (IsInited && !reading)
            {
                Timer.Change(300, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Saves the page into the config and has the LED service light the devices from it.
        /// </summary>
        public void Apply()
        {
            if (reading) return;
            lock (configManager)
            {
                var config = configManager.Config;
                config.RGBSystemSwitch = IsEnableGlobalLighting;
                config.GCardRGBControlSwitch = IsGCardControl;
                config.CheckedEffect = SelectedEffect;
                config.Effect_State_Low = StateLow.Value;
                config.Effect_State_High = StateHigh.Value;
                config.Effect_State_Base = IsStateCPU ? BaseStateTemp.CPU : BaseStateTemp.GPU;
                var param = config.EffectParam[SelectedEffect];
                param.Bri = Bri.Value;
                param.Speed = Speed.Value;
                param.Sensitivity = Sensitivity.Value;
                param.Dir = IsReverse ? 1 : 0;
                param.Color = new RGB { R = SelectedColor.R, G = SelectedColor.G, B = SelectedColor.B };
                configManager.SaveConfig();
                liteService.GetLEDAPIService()?.InitLightingEffect();
            }
        }
    }
}
