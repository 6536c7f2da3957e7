/*
 * Mirrors a shared GlobalLightingViewModel into a global lighting page. On the first view load it
 * copies effects, color, speed, direction, brightness, sensitivity, temperature range and the
 * CPU/other choice out of that model. After that, each change handler pushes one value back into
 * it. Every handler turns global lighting on in the shared model if it is off, forwards its value,
 * calls that model's matching change method and marks every LED device from DeviceDetector as
 * under global lighting. Handlers do nothing until OnViewLoaded has finished the first copy. Each
 * property stores its value and raises a change only when the value differs.
 */
using torveNex.App.Utils;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.App.ViewModels.HardwareControl1.Device.GlobalLighting.SpaceLight;
using Stylet;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using evreNia.Contracts.LED;
using torveNex.App.Controls;

namespace torveNex.App.ViewModels.HardwareControl1.Device.GlobalLighting
{
    // the newer pages' lighting base, not the older torveNex.App.ViewModels.LightingBase
    using LightingBase = torveNex.App.ViewModels.HardwareControl1.Base.LightingBase;

    /// <summary>
    /// 全局光效
    /// </summary>
    public class GlobalLEDViewModel : Screen
    {
        /// <summary>
        /// The shared model that holds the actual lighting state; this page reads its values and
        /// writes user changes back into it.
        /// </summary>
        private GlobalLightingViewModel GlobalLightingViewModel;
        private IEventAggregator eventAggregator;
        /// <summary>
        /// Supplies the LEDDevices list whose IsGlobalLighting flags this page keeps in step.
        /// </summary>
        private DeviceDetector DeviceDetector;
        /// <summary>
        /// Stays false until the first OnViewLoaded finishes, and every change handler returns at
        /// once while it is false.
        /// </summary>
        bool IsInited;
        public GlobalLEDViewModel(IViewModelFactory _viewModelFactory, IEventAggregator eventAggregator, GlobalLightingViewModel GlobalLightingViewModel, DeviceDetector DeviceDetector)
        {
            this.GlobalLightingViewModel = GlobalLightingViewModel;
            this.DeviceDetector = DeviceDetector;
            // Attaches whichever LoadEffect overload fits the event's delegate type. The shared
            // model then holds a reference to this page for as long as the handler stays attached.
            GlobalLightingViewModel.LoadEffect += LoadEffect;
            this.eventAggregator = eventAggregator;
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // Only the first load copies state. Later loads of the same view keep the values
            // already on this page.
            if (!IsInited)
            {
                // Runs before the reads below, which take their values from the shared model.
                GlobalLightingViewModel.Loaded();
                foreach (BaseDevice Device in DeviceDetector.LEDDevices)
                {
                    // Each device takes the shared model's current enabled state, whether that is
                    // on or off.
                    Device.IsGlobalLighting = GlobalLightingViewModel.IsEnableGlobalLighting;

                }
                // Maps the CPU choice to an index: IsCheckedCPU true gives 0 and false gives 1.
                // SetStatusDisplayEffects reverses this with TypeIndex == 0.
                TypeIndex = !GlobalLightingViewModel.IsCheckedCPU ? 1 : 0;
                LoadEffect(GlobalLightingViewModel);
                SetTemp(GlobalLightingViewModel.MinTemp, GlobalLightingViewModel.MaxTemp);
                // Set last, so any handler fired by the property changes above still sees false
                // and returns without writing back.
                IsInited = true;
            }
        }

        private bool _Loading;
        public bool Loading
        {
            get
            {
                return _Loading;
            }
            set
            {
                if (_Loading == value)
                {
                    return;
                }

                _Loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }

        /// <summary>
        /// Passes the shared model's busy flag into Loading. The setter raises a change only when
        /// the flag actually flips.
        /// </summary>
        public void LoadEffect(bool Result)
        {
            Loading = Result;
        }






        /// <summary>
        /// Tells, per LED effect type, whether the user may pick that effect. It is copied by
        /// reference from the shared model in LoadEffect.
        /// </summary>
        private System.Collections.Generic.Dictionary<nordeTiaEasyCalc_LEDType, bool> _CanUserEffects;
        public System.Collections.Generic.Dictionary<nordeTiaEasyCalc_LEDType, bool> CanUserEffects
        {
            get
            {
                return _CanUserEffects;
            }
            set
            {
                // Dictionary does not override Equals, so this compares references. Mutating the
                // same dictionary in place and assigning it again raises no change.
                if (Equals(_CanUserEffects, value))
                {
                    return;
                }

                _CanUserEffects = value;
                OnPropertyChanged(nameof(CanUserEffects));
            }
        }


        /// <summary>
        /// Per LED effect type, the color button model shown for that effect, copied by reference
        /// from the source model.
        /// </summary>
        private System.Collections.Generic.Dictionary<nordeTiaEasyCalc_LEDType, ColorButtonModel> _EffectColors;
        public System.Collections.Generic.Dictionary<nordeTiaEasyCalc_LEDType, ColorButtonModel> EffectColors
        {
            get
            {
                return _EffectColors;
            }
            set
            {
                if (Equals(_EffectColors, value))
                {
                    return;
                }

                _EffectColors = value;
                OnPropertyChanged(nameof(EffectColors));
            }
        }

        /// <summary>
        /// Position of the chosen effect. SetColorState compares it with the count of EffectColors
        /// to decide whether that effect has a color.
        /// </summary>
        private int _SelectEffectIndex;
        public int SelectEffectIndex
        {
            get
            {
                return _SelectEffectIndex;
            }
            set
            {
                if (_SelectEffectIndex == value)
                {
                    return;
                }

                _SelectEffectIndex = value;
                OnPropertyChanged(nameof(SelectEffectIndex));
            }
        }

        /// <summary>
        /// Speed, direction, brightness and sensitivity are copied in by SetParameter, and each one
        /// is pushed back by its own change handler.
        /// </summary>
        private int _Speed;
        public int Speed
        {
            get
            {
                return _Speed;
            }
            set
            {
                if (_Speed == value)
                {
                    return;
                }

                _Speed = value;
                OnPropertyChanged(nameof(Speed));
            }
        }

        private int _Dir;
        public int Dir
        {
            get
            {
                return _Dir;
            }
            set
            {
                if (_Dir == value)
                {
                    return;
                }

                _Dir = value;
                OnPropertyChanged(nameof(Dir));
            }
        }

        private int _Bri;
        public int Bri
        {
            get
            {
                return _Bri;
            }
            set
            {
                if (_Bri == value)
                {
                    return;
                }

                _Bri = value;
                OnPropertyChanged(nameof(Bri));
            }
        }

        private int _Sensitivity;
        public int Sensitivity
        {
            get
            {
                return _Sensitivity;
            }
            set
            {
                if (_Sensitivity == value)
                {
                    return;
                }

                _Sensitivity = value;
                OnPropertyChanged(nameof(Sensitivity));
            }
        }




        /// <summary>
        /// All four Enabled flags start true and keep that value until SetBtnState copies the
        /// source model's flags.
        /// </summary>
        private bool _EnabledSpeed = true;
        public bool EnabledSpeed
        {
            get
            {
                return _EnabledSpeed;
            }
            set
            {
                if (_EnabledSpeed == value)
                {
                    return;
                }

                _EnabledSpeed = value;
                OnPropertyChanged(nameof(EnabledSpeed));
            }
        }

        private bool _EnabledDir = true;
        public bool EnabledDir
        {
            get
            {
                return _EnabledDir;
            }
            set
            {
                if (_EnabledDir == value)
                {
                    return;
                }

                _EnabledDir = value;
                OnPropertyChanged(nameof(EnabledDir));
            }
        }

        private bool _EnabledBri = true;
        public bool EnabledBri
        {
            get
            {
                return _EnabledBri;
            }
            set
            {
                if (_EnabledBri == value)
                {
                    return;
                }

                _EnabledBri = value;
                OnPropertyChanged(nameof(EnabledBri));
            }
        }

        private bool _EnabledSensitivity = true;
        public bool EnabledSensitivity
        {
            get
            {
                return _EnabledSensitivity;
            }
            set
            {
                if (_EnabledSensitivity == value)
                {
                    return;
                }

                _EnabledSensitivity = value;
                OnPropertyChanged(nameof(EnabledSensitivity));
            }
        }

        private Color _SelectedColor;
        public Color SelectedColor
        {
            get
            {
                return _SelectedColor;
            }
            set
            {
                // Compares the two colors by their channel values, not by reference.
                if (Color.Equals(_SelectedColor, value))
                {
                    return;
                }

                _SelectedColor = value;
                OnPropertyChanged(nameof(SelectedColor));
            }
        }

        private bool _IsCheckedColor;
        public bool IsCheckedColor
        {
            get
            {
                return _IsCheckedColor;
            }
            set
            {
                if (_IsCheckedColor == value)
                {
                    return;
                }

                _IsCheckedColor = value;
                OnPropertyChanged(nameof(IsCheckedColor));
            }
        }

        private BitmapImage _DeviceImage;
        public BitmapImage DeviceImage
        {
            get
            {
                return _DeviceImage;
            }
            set
            {
                if (Equals(_DeviceImage, value))
                {
                    return;
                }

                _DeviceImage = value;
                OnPropertyChanged(nameof(DeviceImage));
            }
        }

        private string _DeviceName;
        public string DeviceName
        {
            get
            {
                return _DeviceName;
            }
            set
            {
                // An ordinal comparison, so names that differ only in case still count as a
                // change.
                if (string.Equals(_DeviceName, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _DeviceName = value;
                OnPropertyChanged(nameof(DeviceName));
            }
        }



        /// <summary>
        /// Copies a lighting model's full state into this page. SelectEffectIndex must be set
        /// before SetColorState, because that method reads this page's index, not the source's.
        /// </summary>
        public void LoadEffect(LightingBase LightingBase)
        {
            CanUserEffects = LightingBase.CanUserEffects;
            EffectColors = LightingBase.EffectColors;
            SelectEffectIndex = LightingBase.SelectEffectIndex;
            SetColorState(LightingBase);
            SetParameter(LightingBase);
            // The button states come from the same source, so the controls follow the capabilities
            // of the effect that was just loaded.
            SetBtnState(LightingBase);
        }

        private void SetBtnState(LightingBase LightingBase)
        {
            EnabledSpeed = LightingBase.EnabledSpeed;
            EnabledDir = LightingBase.EnabledDir;
            EnabledBri = LightingBase.EnabledBri;
            // The source property is spelled EnableSensitivity, unlike the other three.
            EnabledSensitivity = LightingBase.EnableSensitivity;
        }

        private void SetParameter(LightingBase LightingBase)
        {
            Speed = LightingBase.Speed;
            Dir = LightingBase.Dir;
            Bri = LightingBase.Bri;
            Sensitivity = LightingBase.Sensitivity;
        }

        private void SetColorState(LightingBase LightingBase)
        {
            // Only effects whose index lies inside EffectColors have a color. With 10 entries,
            // index 3 takes the source's selected color and sets IsCheckedColor, while index 12
            // clears IsCheckedColor and leaves SelectedColor as it was.
            if (SelectEffectIndex < LightingBase.EffectColors.Count)
            {
                SelectedColor = LightingBase.GetSelectColor();
                IsCheckedColor = true;
            }
            else
            {
                IsCheckedColor = false;
            }
        }

        public void SelectEffectChanged()
        {
            if (!IsInited)
                return;

            // Index 15 is the one effect that starts the monitor process through Utils. Choosing
            // any other index closes it.
            if (SelectEffectIndex == 15)
            {
                Utils.Utils.OpenMonitorProcess();
            }
            else
            {
                Utils.Utils.CloseMonitorProcess();
            }
            // Picking an effect turns global lighting on first if it is off, so the effect below
            // is applied while global lighting is active.
            if (!GlobalLightingViewModel.IsEnableGlobalLighting)
            {
                GlobalLightingViewModel.IsEnableGlobalLighting = true;
                GlobalLightingViewModel.EnableGlobalLightingChanged();
            }
            // The index has to be in the shared model before its SelectEffectChanged runs, because
            // that method applies whatever index it holds.
            GlobalLightingViewModel.SelectEffectIndex = SelectEffectIndex;
            GlobalLightingViewModel.SelectEffectChanged();
            // Pulls the state back after the shared model has processed the new effect, so color,
            // parameters and enabled buttons match the new effect.
            SetColorState(GlobalLightingViewModel);
            SetParameter(GlobalLightingViewModel);
            SetBtnState(GlobalLightingViewModel);
            Color Color = GlobalLightingViewModel.GetSelectColor();
            // Transparent counts as no color, so it never replaces the color shown on this page.
            if (Color != Colors.Transparent)
            {
                SelectedColor = Color;
            }
            // Tells listeners to close the space light control and sends a daily task notice
            // whenever the effect changes.
            eventAggregator.Publish(new SpaceLightControlEventMessage { IsOpen = false });
            eventAggregator.Publish(new EventMessages.DailyTaskEventMessage());
            if (DeviceDetector != null)
            {
                // Every LED device is switched to global lighting, whatever its previous state.
                foreach (BaseDevice Log in DeviceDetector.LEDDevices)
                {
                    Log.IsGlobalLighting = true;
                }
            }
        }

        /// <summary>
        /// Forwards the color picker's sender and arguments unchanged to the shared model.
        /// Guarding, enabling and device marking follow the same pattern as the other handlers.
        /// </summary>
        public void ColorChanged(object sender, ColorEventArgs eventArgs)
        {
            if (!IsInited)
                return;

            if (!GlobalLightingViewModel.IsEnableGlobalLighting)
            {
                GlobalLightingViewModel.IsEnableGlobalLighting = true;
                GlobalLightingViewModel.EnableGlobalLightingChanged();
            }
            GlobalLightingViewModel.ColorChanged(sender, eventArgs);
            if (DeviceDetector != null)
            {
                foreach (BaseDevice Log in DeviceDetector.LEDDevices)
                {
                    Log.IsGlobalLighting = true;
                }
            }
        }

        /// <summary>
        /// Writes this page's Speed into the shared model before calling its SpeedChanged, which
        /// acts on the value the model holds. BrightnessChanged, SensitivityChanged and DirChanged
        /// follow the same sequence for their own values.
        /// </summary>
        public void SpeedChanged()
        {
            if (!IsInited)
                return;

            if (!GlobalLightingViewModel.IsEnableGlobalLighting)
            {
                GlobalLightingViewModel.IsEnableGlobalLighting = true;
                GlobalLightingViewModel.EnableGlobalLightingChanged();
            }
            GlobalLightingViewModel.Speed = Speed;
            GlobalLightingViewModel.SpeedChanged();
            if (DeviceDetector != null)
            {
                foreach (BaseDevice Log in DeviceDetector.LEDDevices)
                {
                    Log.IsGlobalLighting = true;
                }
            }
        }

        public void BrightnessChanged()
        {
            if (!IsInited)
                return;

            if (!GlobalLightingViewModel.IsEnableGlobalLighting)
            {
                GlobalLightingViewModel.IsEnableGlobalLighting = true;
                GlobalLightingViewModel.EnableGlobalLightingChanged();
            }
            GlobalLightingViewModel.Bri = Bri;
            GlobalLightingViewModel.BrightnessChanged();
            if (DeviceDetector != null)
            {
                foreach (BaseDevice Log in DeviceDetector.LEDDevices)
                {
                    Log.IsGlobalLighting = true;
                }
            }
        }

        public void SensitivityChanged()
        {
            if (!IsInited)
                return;

            if (!GlobalLightingViewModel.IsEnableGlobalLighting)
            {
                GlobalLightingViewModel.IsEnableGlobalLighting = true;
                GlobalLightingViewModel.EnableGlobalLightingChanged();
            }
            GlobalLightingViewModel.Sensitivity = Sensitivity;
            GlobalLightingViewModel.SensitivityChanged();
            if (DeviceDetector != null)
            {
                foreach (BaseDevice Log in DeviceDetector.LEDDevices)
                {
                    Log.IsGlobalLighting = true;
                }
            }
        }

        public void DirChanged()
        {
            if (!IsInited)
                return;

            if (!GlobalLightingViewModel.IsEnableGlobalLighting)
            {
                GlobalLightingViewModel.IsEnableGlobalLighting = true;
                GlobalLightingViewModel.EnableGlobalLightingChanged();
            }
            GlobalLightingViewModel.Dir = Dir;
            GlobalLightingViewModel.DirChanged();
            if (DeviceDetector != null)
            {
                foreach (BaseDevice Log in DeviceDetector.LEDDevices)
                {
                    Log.IsGlobalLighting = true;
                }
            }
        }

        /// <summary>
        /// 0 means the CPU is the status source and 1 means the other source; OnViewLoaded sets it
        /// from IsCheckedCPU.
        /// </summary>
        private int _TypeIndex;
        public int TypeIndex
        {
            get
            {
                return _TypeIndex;
            }
            set
            {
                if (_TypeIndex == value)
                {
                    return;
                }

                _TypeIndex = value;
                OnPropertyChanged(nameof(TypeIndex));
            }
        }

        /// <summary>
        /// The 45 and 70 defaults apply only until OnViewLoaded overwrites them with the shared
        /// model's range.
        /// </summary>
        private int _MinTemp = 45;

        public int MinTemp
        {
            get
            {
                return _MinTemp;
            }
            set
            {
                if (_MinTemp == value)
                {
                    return;
                }

                _MinTemp = value;
                OnPropertyChanged(nameof(MinTemp));
            }
        }

        private int _MaxTemp = 70;

        public int MaxTemp
        {
            get
            {
                return _MaxTemp;
            }
            set
            {
                if (_MaxTemp == value)
                {
                    return;
                }

                _MaxTemp = value;
                OnPropertyChanged(nameof(MaxTemp));
            }
        }

        /// <summary>
        /// Goes through the properties, so each bound field raises a change only if its value
        /// differs.
        /// </summary>
        public void SetTemp(int MinTemp, int MaxTemp)
        {
            this.MinTemp = MinTemp;
            this.MaxTemp = MaxTemp;
        }

        /// <summary>
        /// 设置状态显示特效
        /// </summary>
        public void SetStatusDisplayEffects()
        {
            // Unlike the other handlers this one does not check IsInited. It pushes the range and
            // the CPU choice together, and then the shared model applies them in one call.
            GlobalLightingViewModel.MinTemp = this.MinTemp;
            GlobalLightingViewModel.MaxTemp = this.MaxTemp;
            GlobalLightingViewModel.IsCheckedCPU = TypeIndex == 0;
            GlobalLightingViewModel.SetStatusDisplayEffects();
        }
    }
}
