/*
 * Mirrors one device's lighting state into bindable properties and sends the user's edits back to
 * that device. Load(BaseDevice) records the device and sets the capability flags from its
 * DeviceType: a graphics card with an LED3AD model, a motherboard LED model, or a control box LED
 * model. LoadEffect(LightingBase) then copies the effect list, colors, selected index, parameters
 * and enabled flags from one lighting object. The change handlers do nothing until the view has
 * loaded once (IsInited) and while IsLoad is false. The effect, color, speed, brightness,
 * sensitivity and direction handlers first switch global lighting off, then write into
 * LightingBase or, on the LED3AD page, into the card's LED3AD model. Those handlers use BaseDevice
 * without a null check, so Load must have been given a device before the view raises them.
 */
using evreNia.Contracts.LED;
using torveNex.App.BindingModels;
using torveNex.App.Controls;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.App.ViewModels.HardwareControl1.Device.Controller;
using torveNex.App.ViewModels.HardwareControl1.Device.DRAM;
using torveNex.App.ViewModels.HardwareControl1.Device.GCard;
using torveNex.App.ViewModels.HardwareControl1.Device.GlobalLighting.SpaceLight;
using torveNex.App.ViewModels.HardwareControl1.Device.MBoard;
using Stylet;
using System.Windows;
using System.Windows.Media;

namespace torveNex.App.ViewModels.HardwareControl1.Device.DeviceBase
{
    // the newer pages' lighting base, not the older torveNex.App.ViewModels.LightingBase
    using LightingBase = torveNex.App.ViewModels.HardwareControl1.Base.LightingBase;

    public class DeviceLEDViewModel : Screen
    {
        /// <summary>
        /// Lighting object currently being edited. LoadEffect sets it, and SelectedPageChanged sets
        /// it to null for the LED3AD page. The handlers that check it for null then skip writing to
        /// it.
        /// </summary>
        LightingBase LightingBase;
        private IEventAggregator eventAggregator;
        /// <summary>
        /// Handlers clear IsEnableGlobalLighting and then call EnableGlobalLightingChanged. The
        /// flag must be false before that call so the global view model acts on the new value.
        /// </summary>
        GlobalLightingViewModel GlobalLightingViewModel;

        /// <summary>
        /// Stores the aggregator and the global lighting view model only. No device or lighting
        /// object exists until Load and LoadEffect are called.
        /// </summary>
        public DeviceLEDViewModel(
            IEventAggregator eventAggregator,
            IViewModelFactory viewModelFactory,
            GlobalLightingViewModel GlobalLightingViewModel)
        {
            this.eventAggregator = eventAggregator;
            this.GlobalLightingViewModel = GlobalLightingViewModel;
        }

        /// <summary>
        /// Device passed to Load. Its DeviceType decides which concrete view model it is cast to,
        /// and a type that does not match the cast throws InvalidCastException.
        /// </summary>
        BaseDevice BaseDevice;
        /// <summary>
        /// False until the view first loads. Every change handler returns at once while it is
        /// false. SetMBoardWin11Mode, SetMBoardWin11Mode1 and SetCMD do not check it.
        /// </summary>
        private bool IsInited = false;

        protected override void OnViewLoaded()
        {
            // Only the first view load sets the flag; later loads leave it unchanged.
            if (!IsInited)
            {
                IsInited = true;
            }
        }

        /// <summary>
        /// Cleared while values are copied in and set again afterwards. Any handler the view raises
        /// in response to those property changes returns early instead of writing them back to the
        /// device.
        /// </summary>
        private bool _IsLoad = false;
        public bool IsLoad
        {
            get
            {
                return this._IsLoad;
            }
            set
            {
                if (this._IsLoad == value)
                {
                    return;
                }

                this._IsLoad = value;
                this.OnPropertyChanged(nameof(IsLoad));
            }
        }

        /// <summary>
        /// Resets every capability flag and the LED3AD page index before looking at the device. A
        /// null device, or one without the matching LED model, leaves all of them off. IsLoad stays
        /// false here; LoadEffect or SelectedPageChanged sets it true again.
        /// </summary>
        public void Load(BaseDevice BaseDevice)
        {
            IsLoad = false;
            IsDRAMSync = false;
            IsAD = false;
            this.BaseDevice = BaseDevice;
            SelectedADIndex = 0;
            IsSelectAD = false;
            IsMainboard = false;

            IsExternalSupport = false;

            if (BaseDevice != null)
            {
                if (BaseDevice.DeviceType == DeviceType.GraphicsCard)
                {
                    NVCardViewModel nordeTiaCard = (NVCardViewModel)BaseDevice;
                    if (nordeTiaCard.LEDContainerViewModel.LED3ADViewModel != null)
                    {
                        IsAD = true;
                        nordeTiaCard.LEDContainerViewModel.LED3ADViewModel.Loaded();

                        // An active LED3AD model opens on page 1 with IsSelectAD set. The next
                        // LoadEffect call then replaces the generic values with the LED3AD model's
                        // values.
                        if (nordeTiaCard.LEDContainerViewModel.LED3ADViewModel.Active)
                        {
                            SelectedADIndex = 1;
                            IsSelectAD = true;
                        }
                    }
                }
                else if (BaseDevice.DeviceType == DeviceType.MotherBoard)
                {
                    MBoardViewModel nordeTiaMainboard = (MBoardViewModel)BaseDevice;

                    if (nordeTiaMainboard.LEDViewModel != null)
                    {
                        IsMainboard = true;
                        nordeTiaMainboard.LEDViewModel.Load();

                        // Both values are read only after LEDViewModel.Load() has run on the
                        // mainboard model.
                        IsWin11Support = nordeTiaMainboard.LEDViewModel.GetMBoardWin11Support();

                        IsOpenMicrosoftEffect = nordeTiaMainboard.LEDViewModel.GetMBoardWin11Mode();
                    }
                }
                else if (BaseDevice.DeviceType == DeviceType.ControlBox)
                {
                    ControlBoxViewModel ControlBox = (ControlBoxViewModel)BaseDevice;

                    if (ControlBox.LEDViewModel != null)
                    {
                        IsExternalSupport = true;
                        // Reads the control box's current external state so SetCMD starts from
                        // what the device reports.
                        this.IsOpenExternal = ControlBox.LEDViewModel.IsOpenExternal();
                    }
                }
            }
        }

        /// <summary>
        /// Holds the same dictionary instance as the loaded LightingBase. Dictionary does not
        /// override Equals, so this check compares references, and assigning the same instance
        /// again raises no change notification.
        /// </summary>
        private System.Collections.Generic.Dictionary<nordeTiaEasyCalc_LEDType, bool> _CanUserEffects;
        /// <summary>
        /// 效果是否可以滑动
        /// </summary>
        public System.Collections.Generic.Dictionary<nordeTiaEasyCalc_LEDType, bool> CanUserEffects
        {
            get { return this._CanUserEffects; }
            set
            {
                if (Equals(this._CanUserEffects, value))
                {
                    return;
                }
                this._CanUserEffects = value;
                this.OnPropertyChanged(nameof(CanUserEffects));
            }
        }

        /// <summary>
        /// Shared with LightingBase in the same way. SetColorState compares the selected effect
        /// index against the count of the lighting object's color dictionary to decide whether the
        /// effect shows a color.
        /// </summary>
        private System.Collections.Generic.Dictionary<nordeTiaEasyCalc_LEDType, ColorButtonModel> _EffectColors;
        /// <summary>
        /// 特效颜色
        /// </summary>
        public System.Collections.Generic.Dictionary<nordeTiaEasyCalc_LEDType, ColorButtonModel> EffectColors
        {
            get { return this._EffectColors; }
            set
            {
                if (Equals(this._EffectColors, value))
                {
                    return;
                }
                this._EffectColors = value;
                this.OnPropertyChanged(nameof(EffectColors));
            }
        }

        /// <summary>
        /// Selected effect position. SelectEffectChanged copies it into LightingBase, and
        /// SelectedPageChanged writes it to the card's LEDViewModel.
        /// </summary>
        private int _SelectEffectIndex;
        public int SelectEffectIndex
        {
            get
            {
                return this._SelectEffectIndex;
            }
            set
            {
                if (this._SelectEffectIndex == value)
                {
                    return;
                }

                this._SelectEffectIndex = value;
                this.OnPropertyChanged(nameof(SelectEffectIndex));
            }
        }

        /// <summary>
        /// Speed, Dir, Bri and Sensitivity only store and notify. The write to the device happens
        /// in the matching handler the view calls, and only when IsLoad is true.
        /// </summary>
        private int _Speed;
        public int Speed
        {
            get
            {
                return this._Speed;
            }
            set
            {
                if (this._Speed == value)
                {
                    return;
                }

                this._Speed = value;
                this.OnPropertyChanged(nameof(Speed));
            }
        }

        private int _Dir;
        public int Dir
        {
            get
            {
                return this._Dir;
            }
            set
            {
                if (this._Dir == value)
                {
                    return;
                }

                this._Dir = value;
                this.OnPropertyChanged(nameof(Dir));
            }
        }

        private int _Bri;
        public int Bri
        {
            get
            {
                return this._Bri;
            }
            set
            {
                if (this._Bri == value)
                {
                    return;
                }

                this._Bri = value;
                this.OnPropertyChanged(nameof(Bri));
            }
        }

        private int _Sensitivity;
        public int Sensitivity
        {
            get
            {
                return this._Sensitivity;
            }
            set
            {
                if (this._Sensitivity == value)
                {
                    return;
                }

                this._Sensitivity = value;
                this.OnPropertyChanged(nameof(Sensitivity));
            }
        }

        /// <summary>
        /// The Enabled flags default to true. SetBtnState copies them from LightingBase, while the
        /// LED3AD page turns off every control except brightness.
        /// </summary>
        private bool _EnabledSpeed = true;
        public bool EnabledSpeed
        {
            get
            {
                return this._EnabledSpeed;
            }
            set
            {
                if (this._EnabledSpeed == value)
                {
                    return;
                }

                this._EnabledSpeed = value;
                this.OnPropertyChanged(nameof(EnabledSpeed));
            }
        }

        private bool _EnabledDir = true;
        public bool EnabledDir
        {
            get { return this._EnabledDir; }
            set
            {
                if (this._EnabledDir == value)
                {
                    return;
                }

                this._EnabledDir = value;
                this.OnPropertyChanged(nameof(EnabledDir));
            }
        }

        private bool _EnabledBri = true;
        public bool EnabledBri
        {
            get
            {
                return this._EnabledBri;
            }
            set
            {
                if (this._EnabledBri == value)
                {
                    return;
                }

                this._EnabledBri = value;
                this.OnPropertyChanged(nameof(EnabledBri));
            }
        }

        private bool _EnabledSensitivity = true;
        public bool EnabledSensitivity
        {
            get
            {
                return this._EnabledSensitivity;
            }
            set
            {
                if (this._EnabledSensitivity == value)
                {
                    return;
                }

                this._EnabledSensitivity = value;
                this.OnPropertyChanged(nameof(EnabledSensitivity));
            }
        }

        /// <summary>
        /// Index into the DRAM container's LEDViewModels. SelectionDramChanged ignores negative or
        /// too-large values.
        /// </summary>
        private int _SelectedDramIndex = 0;
        public int SelectedDramIndex
        {
            get { return this._SelectedDramIndex; }
            set
            {
                if (this._SelectedDramIndex == value)
                {
                    return;
                }

                this._SelectedDramIndex = value;
                this.OnPropertyChanged(nameof(SelectedDramIndex));
            }
        }

        /// <summary>
        /// Color is a struct, so Color.Equals compares channel values; setting an identical color
        /// raises no notification.
        /// </summary>
        private Color _SelectedColor;
        public Color SelectedColor
        {
            get
            {
                return this._SelectedColor;
            }
            set
            {
                if (Color.Equals(this._SelectedColor, value))
                {
                    return;
                }

                this._SelectedColor = value;
                this.OnPropertyChanged(nameof(SelectedColor));
            }
        }

        private bool _IsCheckedColor = false;
        public bool IsCheckedColor
        {
            get
            {
                return this._IsCheckedColor;
            }
            set
            {
                if (this._IsCheckedColor == value)
                {
                    return;
                }

                this._IsCheckedColor = value;
                this.OnPropertyChanged(nameof(IsCheckedColor));
            }
        }

        private bool _DRAMSync = false;
        public bool DRAMSync
        {
            get { return this._DRAMSync; }
            set
            {
                if (this._DRAMSync == value)
                {
                    return;
                }

                this._DRAMSync = value;
                this.OnPropertyChanged(nameof(DRAMSync));
            }
        }

        /// <summary>
        /// Starts as red and then holds the LED3AD model's current color. It is assigned together
        /// with SelectedColor and updated from ColorChanged on the LED3AD page.
        /// </summary>
        private Color _ADColor = Colors.Red;
        public Color ADColor
        {
            get
            {
                return this._ADColor;
            }
            set
            {
                if (Color.Equals(this._ADColor, value))
                {
                    return;
                }

                this._ADColor = value;
                this.OnPropertyChanged(nameof(ADColor));
            }
        }

        /// <summary>
        /// True only when Load found a graphics card whose container has an LED3AD model.
        /// FanBladeChanged and the LED3AD routing in the handlers depend on it.
        /// </summary>
        private bool _IsAD = false;
        public bool IsAD
        {
            get { return this._IsAD; }
            set
            {
                if (this._IsAD == value)
                {
                    return;
                }

                this._IsAD = value;
                this.OnPropertyChanged(nameof(IsAD));
            }
        }

        /// <summary>
        /// Copied from the LED3AD model when that page is shown, and written back to it by
        /// FanBladeChanged.
        /// </summary>
        private int _FanBladeCount;
        public int FanBladeCount
        {
            get { return this._FanBladeCount; }
            set
            {
                if (this._FanBladeCount == value)
                {
                    return;
                }

                this._FanBladeCount = value;
                this.OnPropertyChanged(nameof(FanBladeCount));
            }
        }

        private bool _IsDRAMSync;
        public bool IsDRAMSync
        {
            get { return _IsDRAMSync; }
            set
            {
                if (_IsDRAMSync == value)
                {
                    return;
                }

                _IsDRAMSync = value;
                OnPropertyChanged(nameof(IsDRAMSync));
            }
        }

        private bool _IsMainboard;
        public bool IsMainboard
        {
            get { return _IsMainboard; }
            set
            {
                if (_IsMainboard == value)
                {
                    return;
                }

                _IsMainboard = value;
                OnPropertyChanged(nameof(IsMainboard));
            }
        }

        private System.Collections.Generic.Dictionary<int, string> _Drams;
        public System.Collections.Generic.Dictionary<int, string> Drams
        {
            get { return _Drams; }
            set
            {
                if (Equals(_Drams, value))
                {
                    return;
                }
                _Drams = value;
                OnPropertyChanged(nameof(Drams));
            }
        }

        /// <summary>
        /// True while the LED3AD page is selected. Together with IsAD, it sends color and
        /// brightness edits to the LED3AD model instead of LightingBase.
        /// </summary>
        private bool _IsSelectAD = false;
        public bool IsSelectAD
        {
            get { return _IsSelectAD; }
            set
            {
                if (_IsSelectAD == value)
                {
                    return;
                }
                _IsSelectAD = value;
                OnPropertyChanged(nameof(IsSelectAD));
            }
        }

        /// <summary>
        /// Loaded from the mainboard in Load. SetMBoardWin11Mode pushes it to the board, and
        /// SetMBoardWin11Mode1 forces it false on any other lighting edit.
        /// </summary>
        private bool _IsOpenMicrosoftEffect = false;
        public bool IsOpenMicrosoftEffect
        {
            get { return _IsOpenMicrosoftEffect; }
            set
            {
                if (_IsOpenMicrosoftEffect == value)
                {
                    return;
                }
                _IsOpenMicrosoftEffect = value;
                OnPropertyChanged(nameof(IsOpenMicrosoftEffect));
            }
        }

        private bool _IsWin11Support = false;
        public bool IsWin11Support
        {
            get { return _IsWin11Support; }
            set
            {
                if (_IsWin11Support == value)
                {
                    return;
                }
                _IsWin11Support = value;
                OnPropertyChanged(nameof(IsWin11Support));
            }
        }

        /// <summary>
        /// Set only when Load sees a control box with an LED model. Load resets it to false on
        /// every call.
        /// </summary>
        private bool _IsExternalSupport = false;
        public bool IsExternalSupport
        {
            get { return _IsExternalSupport; }
            set
            {
                if (_IsExternalSupport == value)
                {
                    return;
                }
                _IsExternalSupport = value;
                OnPropertyChanged(nameof(IsExternalSupport));
            }
        }

        /// <summary>
        /// Read from the control box in Load. Most lighting edits clear it, and SetCMD chooses its
        /// branch from it.
        /// </summary>
        private bool _IsOpenExternal = false;
        public bool IsOpenExternal
        {
            get { return _IsOpenExternal; }
            set
            {
                if (_IsOpenExternal == value)
                {
                    return;
                }
                _IsOpenExternal = value;
                OnPropertyChanged(nameof(IsOpenExternal));
            }
        }

        private bool _Loading = false;
        public bool Loading
        {
            get
            {
                return this._Loading;
            }
            set
            {
                if (this._Loading == value)
                {
                    return;
                }

                this._Loading = value;
                this.OnPropertyChanged(nameof(Loading));
            }
        }

        /// <summary>
        /// Clears IsLoad first so that the property writes below do not trigger handlers.
        /// SelectEffectIndex must be assigned before SetColorState, because that method compares it
        /// against the color count.
        /// </summary>
        public void LoadEffect(LightingBase LightingBase)
        {
            IsLoad = false;
            this.LightingBase = LightingBase;

            this.CanUserEffects = LightingBase.CanUserEffects;

            this.EffectColors = LightingBase.EffectColors;

            SelectEffectIndex = LightingBase.SelectEffectIndex;

            SetColorState(LightingBase);
            SetParameter(LightingBase);
            SetBtnState(LightingBase);


            // On the LED3AD page of a graphics card, the generic values just copied are replaced
            // by the LED3AD model's values. Only brightness and color stay usable there.
            if (IsSelectAD && BaseDevice != null)
            {
                if (BaseDevice.DeviceType == DeviceType.GraphicsCard)
                {
                    NVCardViewModel gcu = (NVCardViewModel)BaseDevice;

                    if (gcu.LEDContainerViewModel.LED3ADViewModel != null)
                    {
                        EnabledSpeed = false;
                        EnabledDir = false;
                        EnabledBri = true;
                        EnabledSensitivity = false;
                        IsCheckedColor = true;

                        Speed = gcu.LEDContainerViewModel.LED3ADViewModel.Speed;
                        Dir = gcu.LEDContainerViewModel.LED3ADViewModel.Dir;
                        Bri = gcu.LEDContainerViewModel.LED3ADViewModel.Bri;
                        // The chained assignment stores the same CurColor in ADColor and then in
                        // SelectedColor.
                        SelectedColor = ADColor = gcu.LEDContainerViewModel.LED3ADViewModel.CurColor;
                        FanBladeCount = gcu.LEDContainerViewModel.LED3ADViewModel.FanBladeCount;
                    }
                }
            }

            // Set only after every property has been copied, which reopens the handlers.
            IsLoad = true;
        }

        /// <summary>
        /// Copies the enabled flags. The source property for sensitivity is named EnableSensitivity
        /// on LightingBase.
        /// </summary>
        private void SetBtnState(LightingBase LightingBase)
        {
            EnabledSpeed = LightingBase.EnabledSpeed;
            EnabledDir = LightingBase.EnabledDir;
            EnabledBri = LightingBase.EnabledBri;
            EnabledSensitivity = LightingBase.EnableSensitivity;
        }

        private void SetParameter(LightingBase LightingBase)
        {
            Speed = LightingBase.Speed;
            Dir = LightingBase.Dir;
            Bri = LightingBase.Bri;
            Sensitivity = LightingBase.Sensitivity;
        }

        /// <summary>
        /// An effect has a color only if its index is below the color count. Example: with 4
        /// entries, index 3 shows GetSelectColor() and checks the color box; index 4 unchecks the
        /// box and keeps the old SelectedColor.
        /// </summary>
        private void SetColorState(LightingBase LightingBase)
        {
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

        /// <summary>
        /// Pushes the new index into LightingBase and lets it apply the effect before reading
        /// anything back. The view then shows the parameters, color and enabled state the lighting
        /// object holds for that effect.
        /// </summary>
        public void SelectEffectChanged()
        {
            if (!IsInited)
            {
                return;
            }

            if (!IsLoad)
            {
                return;
            }

            if (this.GlobalLightingViewModel.IsEnableGlobalLighting)
            {
                this.GlobalLightingViewModel.IsEnableGlobalLighting = false;
                this.GlobalLightingViewModel.EnableGlobalLightingChanged();
            }

            if (LightingBase != null)
            {
                this.LightingBase.SelectEffectIndex = SelectEffectIndex;

                this.LightingBase.SelectEffectChanged();

                SetColorState(LightingBase);
                SetParameter(LightingBase);
                SetBtnState(LightingBase);

                // Transparent is treated as having no color, so the previous SelectedColor stays.
                Color color = this.LightingBase.GetSelectColor();
                if (color != Colors.Transparent)
                {
                    SelectedColor = color;
                }
            }

            // After any effect change, device-level global lighting, the external mode and the
            // mainboard Microsoft effect are all switched off. Two messages are then published:
            // one closing space light and one DailyTaskEventMessage.
            BaseDevice.IsGlobalLighting = false;
            IsOpenExternal = false;
            SetMBoardWin11Mode1(false);
            eventAggregator.Publish(new SpaceLightControlEventMessage { IsOpen = false });
            eventAggregator.Publish(new DailyTaskEventMessage());
        }

        /// <summary>
        /// Routes the picked color to the LED3AD model on a graphics card when that page is active;
        /// otherwise it goes to LightingBase. The sender and event args are passed through
        /// unchanged.
        /// </summary>
        public void ColorChanged(object sender, ColorEventArgs eventArgs)
        {
            if (!IsInited)
            {
                return;
            }

            if (!IsLoad)
            {
                return;
            }

            if (this.GlobalLightingViewModel.IsEnableGlobalLighting)
            {
                this.GlobalLightingViewModel.IsEnableGlobalLighting = false;
                this.GlobalLightingViewModel.EnableGlobalLightingChanged();
            }

            LightingBase ledViewModel = this.LightingBase;

            if (BaseDevice.DeviceType == DeviceType.GraphicsCard)
            {
                NVCardViewModel nVCardViewModel = (NVCardViewModel)BaseDevice;
                if (nVCardViewModel.LEDContainerViewModel != null && IsAD && IsSelectAD)//如果启用AD那么控制A面效果
                {
                    ADColor = eventArgs.Color;
                    nVCardViewModel.LEDContainerViewModel.LED3ADViewModel.ColorChanged(sender, eventArgs);

                    // This return skips clearing IsGlobalLighting, IsOpenExternal and the
                    // mainboard mode below.
                    return;
                }
            }

            if (ledViewModel != null)
            {
                ledViewModel.ColorChanged(sender, eventArgs);
            }

            BaseDevice.IsGlobalLighting = false;
            IsOpenExternal = false;
            SetMBoardWin11Mode1(false);
        }

        /// <summary>
        /// Writes Speed into LightingBase before calling its SpeedChanged, so the call applies the
        /// new value.
        /// </summary>
        public void SpeedChanged()
        {
            if (!IsInited)
            {
                return;
            }

            if (!IsLoad)
            {
                return;
            }

            if (this.GlobalLightingViewModel.IsEnableGlobalLighting)
            {
                this.GlobalLightingViewModel.IsEnableGlobalLighting = false;
                this.GlobalLightingViewModel.EnableGlobalLightingChanged();
            }

            if (LightingBase != null)
            {
                LightingBase.Speed = Speed;
                LightingBase.SpeedChanged();
            }

            BaseDevice.IsGlobalLighting = false;
            IsOpenExternal = false;
            SetMBoardWin11Mode1(false);
        }

        /// <summary>
        /// On a graphics card, the target is the container's LEDViewModel rather than
        /// this.LightingBase, so it still works while LightingBase is null on the LED3AD page. On
        /// that page, Bri goes to the LED3AD model and is applied through its SpeedChanged. SetCMD
        /// also calls this method.
        /// </summary>
        public void BrightnessChanged()
        {
            if (!IsInited)
            {
                return;
            }

            if (!IsLoad)
            {
                return;
            }

            if (this.GlobalLightingViewModel.IsEnableGlobalLighting)
            {
                this.GlobalLightingViewModel.IsEnableGlobalLighting = false;
                this.GlobalLightingViewModel.EnableGlobalLightingChanged();
            }

            LightingBase ledViewModel = this.LightingBase;

            if (BaseDevice.DeviceType == DeviceType.GraphicsCard)
            {
                NVCardViewModel nVCardViewModel = (NVCardViewModel)BaseDevice;

                ledViewModel = nVCardViewModel.LEDContainerViewModel.LEDViewModel;

                if (nVCardViewModel.LEDContainerViewModel != null && IsAD && IsSelectAD)
                {
                    nVCardViewModel.LEDContainerViewModel.LED3ADViewModel.Bri = Bri;

                    nVCardViewModel.LEDContainerViewModel.LED3ADViewModel.SpeedChanged();

                    return;
                }
            }

            if (ledViewModel != null)
            {
                ledViewModel.Bri = Bri;

                ledViewModel.BrightnessChanged();
            }

            BaseDevice.IsGlobalLighting = false;
            IsOpenExternal = false;
            SetMBoardWin11Mode1(false);
        }

        /// <summary>
        /// Same order as SpeedChanged. This handler clears IsOpenExternal and device global
        /// lighting but does not touch the mainboard Microsoft effect.
        /// </summary>
        public void SensitivityChanged()
        {
            if (!IsInited)
            {
                return;
            }

            if (!IsLoad)
            {
                return;
            }

            if (this.GlobalLightingViewModel.IsEnableGlobalLighting)
            {
                this.GlobalLightingViewModel.IsEnableGlobalLighting = false;
                this.GlobalLightingViewModel.EnableGlobalLightingChanged();
            }

            if (LightingBase != null)
            {
                LightingBase.Sensitivity = Sensitivity;
                LightingBase.SensitivityChanged();
            }

            IsOpenExternal = false;
            
            BaseDevice.IsGlobalLighting = false;
        }

        /// <summary>
        /// Writes Dir into LightingBase and applies it, then clears the external and device global
        /// lighting flags. Like SensitivityChanged, it leaves the mainboard mode alone.
        /// </summary>
        public void DirChanged()
        {
            if (!IsInited)
            {
                return;
            }

            if (!IsLoad)
            {
                return;
            }

            if (this.GlobalLightingViewModel.IsEnableGlobalLighting)
            {
                this.GlobalLightingViewModel.IsEnableGlobalLighting = false;
                this.GlobalLightingViewModel.EnableGlobalLightingChanged();
            }

            if (LightingBase != null)
            {
                LightingBase.Dir = Dir;
                LightingBase.DirChanged();
            }

            IsOpenExternal = false;

            BaseDevice.IsGlobalLighting = false;
        }

        /// <summary>
        /// Page 0 is the normal LED page. Any other value is treated as the LED3AD page by
        /// SelectedPageChanged.
        /// </summary>
        private int _SelectedADIndex = 0;
        public int SelectedADIndex
        {
            get { return this._SelectedADIndex; }
            set
            {
                if (this._SelectedADIndex == value)
                {
                    return;
                }

                this._SelectedADIndex = value;
                this.OnPropertyChanged(nameof(SelectedADIndex));
            }
        }

        /// <summary>
        /// Switches a graphics card between its normal LED page and the LED3AD page. It does
        /// nothing unless Load found an LED3AD model (IsAD).
        /// </summary>
        public void SelectedPageChanged()
        {
            if (!IsInited)
            {
                return;
            }

            if (!IsLoad)
            {
                return;
            }

            if (BaseDevice != null)
            {
                if (BaseDevice.DeviceType == DeviceType.GraphicsCard)
                {
                    NVCardViewModel nordeTiaCard = (NVCardViewModel)BaseDevice;
                    if (nordeTiaCard.LEDContainerViewModel != null && IsAD)
                    {
                        if (SelectedADIndex == 0)
                        {
                            // IsSelectAD must be false before LoadEffect runs; otherwise
                            // LoadEffect would overlay the LED3AD values again. The LED3AD model
                            // is then deactivated and its config saved.
                            IsSelectAD = false;
                            LoadEffect(nordeTiaCard.LEDContainerViewModel.LEDViewModel);

                            // SelectEffectIndex now holds the value LoadEffect just copied from
                            // this same LEDViewModel. Writing it back and calling
                            // SelectEffectChanged re-applies the card's current effect.
                            nordeTiaCard.LEDContainerViewModel.LEDViewModel.SelectEffectIndex = SelectEffectIndex;

                            nordeTiaCard.LEDContainerViewModel.LEDViewModel.SelectEffectChanged();

                            if (nordeTiaCard.LEDContainerViewModel.LED3ADViewModel != null)
                            {
                                nordeTiaCard.LEDContainerViewModel.LED3ADViewModel.Active = false;
                                nordeTiaCard.LEDContainerViewModel.LED3ADViewModel.SaveConfig();
                            }
                        }
                        else
                        {
                            IsSelectAD = true;

                            EnabledSpeed = false;
                            EnabledDir = false;
                            EnabledBri = true;
                            EnabledSensitivity = false;
                            IsCheckedColor = true;

                            // With LightingBase null, the effect, speed, sensitivity and direction
                            // handlers skip writing to the generic LED model while this page is
                            // shown.
                            this.LightingBase = null;

                            // IsLoad is false while the LED3AD values are copied, so the resulting
                            // change notifications are not sent back; it becomes true again after
                            // FanBladeChanged.
                            IsLoad = false;

                            Speed = nordeTiaCard.LEDContainerViewModel.LED3ADViewModel.Speed;
                            Dir = nordeTiaCard.LEDContainerViewModel.LED3ADViewModel.Dir;
                            Bri = nordeTiaCard.LEDContainerViewModel.LED3ADViewModel.Bri;
                            SelectedColor = ADColor = nordeTiaCard.LEDContainerViewModel.LED3ADViewModel.CurColor;
                            FanBladeCount = nordeTiaCard.LEDContainerViewModel.LED3ADViewModel.FanBladeCount;

                            // The LED3AD model's FanBladeChanged is called after the copy, with
                            // the blade count it already holds.
                            nordeTiaCard.LEDContainerViewModel.LED3ADViewModel.FanBladeChanged();

                            IsLoad = true;
                        }
                    }

                    // Runs for every graphics card that reaches this point, whether or not it has
                    // an LED3AD model.
                    BaseDevice.IsGlobalLighting = false;
                }
            }
        }

        /// <summary>
        /// Forwards the blade count to the LED3AD model. The check is IsAD, not IsSelectAD.
        /// </summary>
        public void FanBladeChanged()
        {
            if (!IsInited)
            {
                return;
            }

            if (!IsLoad)
            {
                return;
            }

            if (BaseDevice != null)
            {
                if (BaseDevice.DeviceType == DeviceType.GraphicsCard)
                {
                    NVCardViewModel gcu = (NVCardViewModel)BaseDevice;
                    if (gcu.LEDContainerViewModel != null && IsAD)
                    {
                        if (gcu.LEDContainerViewModel.LED3ADViewModel != null)
                        {
                            gcu.LEDContainerViewModel.LED3ADViewModel.FanBladeCount = FanBladeCount;
                            gcu.LEDContainerViewModel.LED3ADViewModel.FanBladeChanged();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the chosen memory module's LED model and shows its effect. Example: with 2
        /// modules, index 1 loads the second module and index 2 is ignored.
        /// </summary>
        public void SelectionDramChanged()
        {
            if (!IsInited)
            {
                return;
            }

            if (!IsLoad)
            {
                return;
            }

            if (BaseDevice != null)
            {
                if (BaseDevice.DeviceType == DeviceType.DRAM)
                {
                    DRAMViewModel dramucControl = (DRAMViewModel)BaseDevice;
                    if (SelectedDramIndex >= 0 && dramucControl.LEDContainerViewModel.LEDViewModels.Count > SelectedDramIndex)
                    {
                        // Loaded() runs on the module's LED model before LoadEffect copies its
                        // values.
                        dramucControl.LEDContainerViewModel.LEDViewModels[SelectedDramIndex].Loaded();
                        LoadEffect(dramucControl.LEDContainerViewModel.LEDViewModels[SelectedDramIndex]);
                    }
                }
            }
        }

        /// <summary>
        /// Sends IsOpenMicrosoftEffect to the mainboard LED model through both setters. It does
        /// nothing for other device types or when the board has no LED model.
        /// </summary>
        public void SetMBoardWin11Mode()
        {
            if (BaseDevice != null)
            {
                if (BaseDevice.DeviceType == DeviceType.MotherBoard)
                {
                    MBoardViewModel nordeTiaMainboard = (MBoardViewModel)BaseDevice;

                    nordeTiaMainboard.LEDViewModel?.SetOpenMicrosoftEffect(IsOpenMicrosoftEffect);
                    nordeTiaMainboard.LEDViewModel?.SetMBoardWin11Mode(IsOpenMicrosoftEffect);
                }
            }
        }

        /// <summary>
        /// Always sets IsOpenMicrosoftEffect to false and passes that value to
        /// SetOpenMicrosoftEffect. Unlike SetMBoardWin11Mode, it does not call SetMBoardWin11Mode
        /// on the board.
        /// </summary>
        public void SetMBoardWin11Mode1(bool MBoardWin11Mode = false)
        {
            IsOpenMicrosoftEffect = false;

            if (BaseDevice != null)
            {
                if (BaseDevice.DeviceType == DeviceType.MotherBoard)
                {
                    MBoardViewModel nordeTiaMainboard = (MBoardViewModel)BaseDevice;
                    nordeTiaMainboard.LEDViewModel?.SetOpenMicrosoftEffect(IsOpenMicrosoftEffect);
                }
            }
        }

        /// <summary>
        /// When external mode is on, the control box's Set_CMD is called. When it is off, the
        /// control box is told the external mode is off, and brightness is then re-applied through
        /// BrightnessChanged. That call is still subject to the IsInited and IsLoad guards.
        /// </summary>
        public void SetCMD()
        {
            if (IsOpenExternal)
            {
                if (BaseDevice != null)
                {
                    if (BaseDevice.DeviceType == DeviceType.ControlBox)
                    {
                        ControlBoxViewModel ControlBox = (ControlBoxViewModel)BaseDevice;
                        if (ControlBox.LEDViewModel != null)
                        {
                            ControlBox.LEDViewModel.Set_CMD();
                        }
                    }
                }
            }
            else
            {
                if (BaseDevice != null)
                {
                    if (BaseDevice.DeviceType == DeviceType.ControlBox)
                    {
                        ControlBoxViewModel ControlBox = (ControlBoxViewModel)BaseDevice;
                        if (ControlBox.LEDViewModel != null)
                        {
                            ControlBox.LEDViewModel.SetIsOpenExternal(false);
                        }
                    }
                }

                BrightnessChanged();
            }
        }
    }
}
