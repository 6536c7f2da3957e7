/*
 * Holds the lighting panel's state (effect, speed, direction, brightness, color, memory module and
 * AD page choice) and forwards each edit to the lighting model that should receive it. The effect,
 * color, speed, brightness and direction handlers first return while
 * HardwareControlViewModel.IsLoad is set. Otherwise they send the value to GlobalLightingViewModel
 * when HardwareControlViewModel.IsGlobalLighting is true, and to the LightingBase of
 * SelectedDevice when it is false, switching global lighting on or off to match. The device target
 * depends on DeviceType: a graphics card's main LED model or its AD model, a motherboard's LED
 * model, or the memory module at SelectedDramIndex. In the other direction, LoadEffect and
 * SelectedPageChanged copy a model's current values into these bound properties, and
 * SelectEffectChanged reads the target's state back after an effect change.
 */
using evreNia.Contracts.LED;
using torveNex.App.BindingModels;
using torveNex.App.Controls;
using torveNex.App.EventMessages;
using torveNex.App.ViewModels.HardwareControl.DRAM;
using torveNex.App.ViewModels.HardwareControl.GCard;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl
{
    /// <summary>
    /// Stylet Screen whose public handlers read the current value of their bound property and push
    /// it on, so a property such as Speed must already hold the new value when its handler is
    /// called.
    /// </summary>
    public class LEDViewModel : Screen
    {
        /// <summary>
        /// Device whose lighting the handlers edit; when it is null, every device branch below does
        /// nothing.
        /// </summary>
        private BaseDevice selectedDevice;

        public BaseDevice SelectedDevice
        {
            get => selectedDevice;
            set
            {
                // Skips the change notification when the value is unchanged; the setters below
                // follow the same pattern, so repeated assignments do not refresh bindings.
                if (Equals(selectedDevice, value))
                {
                    return;
                }
                selectedDevice = value;
                OnPropertyChanged(nameof(SelectedDevice));
            }
        }

        private BaseDevice selectDevice;

        public BaseDevice SelectDevice
        {
            get => selectDevice;
            set
            {
                if (Equals(selectDevice, value))
                {
                    return;
                }
                selectDevice = value;
                OnPropertyChanged(nameof(SelectDevice));
            }
        }

        /// <summary>
        /// Read by DRAMSyncing for the installed module count.
        /// </summary>
        private DeviceViewModel deviceViewModel;

        private DeviceViewModel DeviceViewModel
        {
            get => deviceViewModel;
            set
            {
                if (Equals(deviceViewModel, value))
                {
                    return;
                }

                deviceViewModel = value;
                OnPropertyChanged(nameof(DeviceViewModel));
            }
        }

        /// <summary>
        /// Shared lighting model that takes every edit in global mode; the handlers flip its
        /// IsEnableGlobalLighting flag and call EnableGlobalLightingChanged only when the flag
        /// actually changes.
        /// </summary>
        private GlobalLightingViewModel GlobalLightingViewModel;
        /// <summary>
        /// Owner of the IsLoad and IsGlobalLighting flags that the edit handlers check first, and
        /// of SaveConfig and the LoadEffect handler used for memory modules.
        /// </summary>
        private HardwareControlViewModel HardwareControlViewModel;
        private IEventAggregator eventAggregator;
        /// <summary>
        /// True while a graphics card's AD page is open; ColorChanged, SpeedChanged and DirChanged
        /// then send values to LED3ADViewModel instead of the card's main LED model.
        /// SelectedPageChanged sets it here.
        /// </summary>
        private bool isSelectAD = false;

        /// <summary>
        /// 是否选择AD灯
        /// </summary>
        public bool IsSelectAD
        {
            get => isSelectAD;
            set
            {
                if (isSelectAD == value)
                {
                    return;
                }

                isSelectAD = value;
                OnPropertyChanged(nameof(IsSelectAD));
            }
        }

        private bool enabledSpeed = true;
        private bool enabledDir = true;
        private bool enabledBri = true;

        /// <summary>
        /// 效果可使用状态
        /// </summary>
        private Dictionary<nordeTiaEasyCalc_LEDType, bool> canUserEffects;

        /// <summary>
        /// Dictionary equality is by reference, so assigning the same instance with changed
        /// contents raises no notification; a new dictionary has to be assigned to refresh
        /// bindings.
        /// </summary>
        public Dictionary<nordeTiaEasyCalc_LEDType, bool> CanUserEffects
        {
            get => canUserEffects;
            set
            {
                if (Equals(canUserEffects, value))
                {
                    return;
                }

                canUserEffects = value;
                OnPropertyChanged(nameof(CanUserEffects));
            }
        }

        /// <summary>
        /// 各个效果的渐变颜色集合
        /// </summary>
        private Dictionary<nordeTiaEasyCalc_LEDType, ColorButtonModel> effectColors;

        public Dictionary<nordeTiaEasyCalc_LEDType, ColorButtonModel> EffectColors
        {
            get => effectColors;
            set
            {
                if (Equals(effectColors, value))
                {
                    return;
                }
                effectColors = value;
                OnPropertyChanged(nameof(EffectColors));
            }
        }

        /// <summary>
        /// 选择效果索引
        /// </summary>
        private int selectEffectIndex;

        /// <summary>
        /// SetColorState compares this index against the EffectColors count, and in global mode
        /// SelectEffectChanged treats index 10 specially.
        /// </summary>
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
                OnPropertyChanged(nameof(SelectEffectIndex));
            }
        }

        /// <summary>
        /// 效果速度
        /// </summary>
        private int speed;

        public int Speed
        {
            get => speed;
            set
            {
                if (speed == value)
                {
                    return;
                }

                speed = value;
                OnPropertyChanged(nameof(Speed));
            }
        }

        /// <summary>
        /// 效果方向
        /// </summary>
        private int dir;

        public int Dir
        {
            get => dir;
            set
            {
                if (dir == value)
                {
                    return;
                }

                dir = value;
                OnPropertyChanged(nameof(Dir));
            }
        }

        /// <summary>
        /// 亮度
        /// </summary>
        private int bri;

        public int Bri
        {
            get => bri;
            set
            {
                if (bri == value)
                {
                    return;
                }

                bri = value;
                OnPropertyChanged(nameof(Bri));
            }
        }

        /// <summary>
        /// 速度使用状态
        /// </summary>
        public bool EnabledSpeed
        {
            get => enabledSpeed;
            set
            {
                if (enabledSpeed == value)
                {
                    return;
                }

                enabledSpeed = value;
                OnPropertyChanged(nameof(EnabledSpeed));
            }
        }

        /// <summary>
        /// 方向使用状态
        /// </summary>
        public bool EnabledDir
        {
            get => enabledDir;
            set
            {
                if (enabledDir == value)
                {
                    return;
                }

                enabledDir = value;
                OnPropertyChanged(nameof(EnabledDir));
            }
        }

        /// <summary>
        /// 亮度使用状态
        /// </summary>
        public bool EnabledBri
        {
            get => enabledBri;
            set
            {
                if (enabledBri == value)
                {
                    return;
                }

                enabledBri = value;
                OnPropertyChanged(nameof(EnabledBri));
            }
        }

        /// <summary>
        /// 内存条索引
        /// </summary>
        private int selectedDramIndex;

        /// <summary>
        /// The edit handlers use this directly as an index into the DRAM container's LEDViewModels,
        /// so it has to be in range whenever a DRAM device is selected; SelectionDramChanged checks
        /// the range before loading.
        /// </summary>
        public int SelectedDramIndex
        {
            get => selectedDramIndex;
            set
            {
                if (selectedDramIndex == value)
                {
                    return;
                }

                selectedDramIndex = value;
                OnPropertyChanged(nameof(SelectedDramIndex));
            }
        }

        /// <summary>
        /// 选中颜色
        /// </summary>
        private Color selectedColor;

        public Color SelectedColor
        {
            get => selectedColor;
            set
            {
                // The static Color.Equals compares the color channel values, so assigning an equal
                // color raises no notification.
                if (Color.Equals(selectedColor, value))
                {
                    return;
                }
                selectedColor = value;
                OnPropertyChanged(nameof(SelectedColor));
            }
        }

        /// <summary>
        /// 颜色选值是否启用
        /// </summary>
        private bool isCheckedColor;

        public bool IsCheckedColor
        {
            get => isCheckedColor;
            set
            {
                if (isCheckedColor == value)
                {
                    return;
                }
                isCheckedColor = value;
                OnPropertyChanged(nameof(IsCheckedColor));
            }
        }

        /// <summary>
        /// 内存条灯光同步
        /// </summary>
        private bool dRAMSync = false;

        /// <summary>
        /// Every global-mode handler sets this false; DRAMSyncing pushes its current value to the
        /// selected module.
        /// </summary>
        public bool DRAMSync
        {
            get => dRAMSync;
            set
            {
                if (dRAMSync == value)
                {
                    return;
                }
                dRAMSync = value;
                OnPropertyChanged(nameof(DRAMSync));
            }
        }

        /// <summary>
        /// Ⅲ代IA一体化显卡AD灯的颜色
        /// </summary>
        private Color aDColor = Colors.Red;

        /// <summary>
        /// Starts as red, is set by ColorChanged on the AD page, and is copied from
        /// LED3ADViewModel.CurColor when that page opens.
        /// </summary>
        public Color ADColor
        {
            get => aDColor;
            set
            {
                if (Color.Equals(aDColor, value))
                {
                    return;
                }

                aDColor = value;
                OnPropertyChanged(nameof(ADColor));
            }
        }

        private BitmapImage deviceImage;

        public BitmapImage DeviceImage
        {
            get => deviceImage;
            set
            {
                if (Equals(deviceImage, value))
                {
                    return;
                }
                deviceImage = value;
                OnPropertyChanged(nameof(DeviceImage));
            }
        }

        private string deviceName;

        public string DeviceName
        {
            get => deviceName;
            set
            {
                // Uses ordinal comparison, so two nulls count as equal and a change only in letter
                // case still notifies.
                if (string.Equals(deviceName, value, StringComparison.Ordinal))
                {
                    return;
                }
                deviceName = value;
                OnPropertyChanged(nameof(DeviceName));
            }
        }

        /// <summary>
        /// True for a card with AD lights; it gates SelectedPageChanged, FanBladeChanged and the
        /// early return in BrightnessChanged.
        /// </summary>
        private bool isAD = false;

        /// <summary>
        /// 是否一体化显卡
        /// </summary>
        public bool IsAD
        {
            get => isAD;
            set
            {
                if (isAD == value)
                {
                    return;
                }

                isAD = value;
                OnPropertyChanged(nameof(IsAD));
            }
        }

        private bool isEnabled = true;

        /// <summary>
        /// 是否使用
        /// </summary>
        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }

                isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
                // Only turning the flag on raises EffectParameterChanged, with null event
                // arguments; turning it off only notifies the binding.
                if (isEnabled)
                {
                    EffectParameterChanged?.Invoke(this, null);//通知切换方法
                }
            }
        }

        private int fanBladeCount;

        public int FanBladeCount
        {
            get => fanBladeCount;
            set
            {
                if (fanBladeCount == value)
                {
                    return;
                }

                fanBladeCount = value;
                OnPropertyChanged(nameof(FanBladeCount));
            }
        }

        private bool isMainboard = false;

        /// <summary>
        /// 是否主板
        /// </summary>
        public bool IsMainboard
        {
            get => isMainboard;
            set
            {
                if (isMainboard == value)
                {
                    return;
                }

                isMainboard = value;
                OnPropertyChanged(nameof(IsMainboard));
            }
        }

        /// <summary>
        /// Raised from the IsEnabled setter with this view model as the sender and null arguments.
        /// </summary>
        public event RoutedEventHandler EffectParameterChanged;

        /// <summary>
        /// 加载效果
        /// </summary>
        /// <param name="LightingBase"></param>
        public void LoadEffect(LightingBase LightingBase)
        {
            // Copies a lighting model's state into the bound properties and forwards nothing. The
            // effect index has to be set before SetColorState, because that method compares this
            // view model's SelectEffectIndex, not the source's.
            CanUserEffects = LightingBase.CanUserEffects;
            EffectColors = LightingBase.EffectColors;
            SelectEffectIndex = LightingBase.SelectEffectIndex;
            SetColorState(LightingBase);
            SetParameter(LightingBase);
            SetBtnState(LightingBase);
        }

        /// <summary>
        /// Mirrors which of the speed, direction and brightness controls the source model allows.
        /// </summary>
        private void SetBtnState(LightingBase LightingBase)
        {
            EnabledSpeed = LightingBase.EnabledSpeed;
            EnabledDir = LightingBase.EnabledDir;
            EnabledBri = LightingBase.EnabledBri;
        }

        /// <summary>
        /// Copies values only; the model's SpeedChanged, DirChanged and BrightnessChanged are not
        /// called.
        /// </summary>
        private void SetParameter(LightingBase LightingBase)
        {
            Speed = LightingBase.Speed;
            Dir = LightingBase.Dir;
            Bri = LightingBase.Bri;
        }

        private void SetColorState(LightingBase LightingBase)
        {
            // A color can be picked only when the current index is below the source's EffectColors
            // count. With 5 entries, index 4 gives true and index 5 gives false; a negative index
            // also gives true.
            if (SelectEffectIndex < LightingBase.EffectColors.Count)
            {
                IsCheckedColor = true;//可选颜色
            }
            else
            {
                IsCheckedColor = false;//不可选颜色
            }
        }

        /// <summary>
        /// 效果改变
        /// </summary>
        public void SelectEffectChanged()
        {
            // Ignored while IsLoad is set, so assignments made during SelectionDramChanged's
            // reload do not feed back into the models.
            if (HardwareControlViewModel.IsLoad)
            {
                return;
            }

            if (HardwareControlViewModel.IsGlobalLighting)
            {
                // In global mode, effect index 10 also starts an executable from an evreNia folder
                // under the current working directory, but only if that file exists. The working
                // directory, not the application folder, decides where it is looked up.
                if (SelectEffectIndex == 10)
                {
                    string IMPath = Directory.GetCurrentDirectory() + "//evreNia//evreNia.LED.Immersive.exe";
                    if (File.Exists(IMPath))
                    {
                        Process.Start(IMPath);
                    }
                }

                // Global mode turns off memory sync and makes sure global lighting is on before
                // anything is forwarded.
                DRAMSync = false;
                if (!GlobalLightingViewModel.IsEnableGlobalLighting)
                {
                    GlobalLightingViewModel.IsEnableGlobalLighting = true;
                    GlobalLightingViewModel.EnableGlobalLightingChanged();
                }

                // The global model applies the effect first. Its resulting state is then read
                // back, so the speed, direction, brightness and color controls match the new
                // effect.
                GlobalLightingViewModel.SelectEffectIndex = SelectEffectIndex;
                GlobalLightingViewModel.SelectEffectChanged();
                SetColorState(GlobalLightingViewModel);
                SetParameter(GlobalLightingViewModel);
                SetBtnState(GlobalLightingViewModel);
                Color Scolor = GlobalLightingViewModel.GetSelectColor();
                // When GetSelectColor returns Transparent, the previous SelectedColor stays in
                // place.
                if (Scolor != Colors.Transparent)
                {
                    SelectedColor = Scolor;
                }
            }
            else
            {
                if (SelectedDevice != null)
                {
                    LightingBase LightingBase = null;
                    // Editing a single device switches global lighting off first, again only when
                    // it was on.
                    if (GlobalLightingViewModel.IsEnableGlobalLighting)
                    {
                        GlobalLightingViewModel.IsEnableGlobalLighting = false;
                        GlobalLightingViewModel.EnableGlobalLightingChanged();
                    }

                    // The target depends on DeviceType, and each cast assumes DeviceType matches
                    // the concrete view model class. Device types not listed leave LightingBase
                    // null, so nothing is forwarded.
                    switch (SelectedDevice.DeviceType)
                    {
                        case DeviceType.GraphicsCard:
                            NVCardViewModel nVCardViewModel = SelectedDevice as NVCardViewModel;
                            LightingBase = nVCardViewModel.LEDContainerViewModel.LEDViewModel;
                            break;
                        case DeviceType.MotherBoard:
                            torveNex.App.ViewModels.HardwareControl.MBoard.MBoardViewModel mBoardViewModel = SelectedDevice as torveNex.App.ViewModels.HardwareControl.MBoard.MBoardViewModel;
                            LightingBase = mBoardViewModel.LEDViewModel;
                            break;
                        case DeviceType.DRAM:
                            DRAMViewModel dRAMViewModel = SelectedDevice as DRAMViewModel;
                            // Only the module at SelectedDramIndex receives the effect.
                            LightingBase = dRAMViewModel.LEDContainerViewModel.LEDViewModels[SelectedDramIndex];
                            break;
                        default:
                            break;
                    }

                    if (LightingBase != null)
                    {
                        // The same apply-then-read-back order as the global branch keeps the panel
                        // in step with the device model.
                        LightingBase.SelectEffectIndex = SelectEffectIndex;
                        LightingBase.SelectEffectChanged();
                        SetColorState(LightingBase);
                        SetParameter(LightingBase);
                        SetBtnState(LightingBase);
                        Color Scolor = LightingBase.GetSelectColor();
                        if (Scolor != Colors.Transparent)
                        {
                            SelectedColor = Scolor;
                        }
                    }
                }
            }
            // Both messages are published for every effect change that passes the IsLoad check,
            // including when no device is selected or no target was found. The space-light message
            // always carries IsOpen set to false.
            eventAggregator.Publish(new SpaceLight.SpaceLightControlEventMessage() { IsOpen = false });
            eventAggregator.Publish(new SetEffectEventMessage());
        }

        /// <summary>
        /// 颜色改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public void ColorChanged(object sender, ColorEventArgs eventArgs)
        {
            // Routes like SelectEffectChanged, but forwards the color event arguments unchanged
            // and reads nothing back into the panel.
            if (HardwareControlViewModel.IsLoad)
            {
                return;
            }

            if (HardwareControlViewModel.IsGlobalLighting)
            {
                DRAMSync = false;
                if (!GlobalLightingViewModel.IsEnableGlobalLighting)
                {
                    GlobalLightingViewModel.IsEnableGlobalLighting = true;
                    GlobalLightingViewModel.EnableGlobalLightingChanged();
                }
                GlobalLightingViewModel.ColorChanged(sender, eventArgs);
            }
            else
            {
                if (SelectedDevice != null)
                {
                    if (GlobalLightingViewModel.IsEnableGlobalLighting)
                    {
                        GlobalLightingViewModel.IsEnableGlobalLighting = false;
                        GlobalLightingViewModel.EnableGlobalLightingChanged();
                    }

                    LightingBase LightingBase = null;
                    switch (SelectedDevice.DeviceType)
                    {
                        case DeviceType.GraphicsCard:
                            NVCardViewModel nVCardViewModel = SelectedDevice as NVCardViewModel;
                            // On the AD page the color goes to ADColor and LED3ADViewModel.
                            // LightingBase stays null, so the forward at the end is skipped.
                            if (IsSelectAD)
                            {
                                ADColor = eventArgs.Color;
                                nVCardViewModel.LEDContainerViewModel.LED3ADViewModel.ColorChanged(sender, eventArgs);
                            }
                            else
                            {
                                LightingBase = nVCardViewModel.LEDContainerViewModel.LEDViewModel;
                            }
                            break;
                        case DeviceType.MotherBoard:
                            torveNex.App.ViewModels.HardwareControl.MBoard.MBoardViewModel mBoardViewModel = SelectedDevice as torveNex.App.ViewModels.HardwareControl.MBoard.MBoardViewModel;
                            LightingBase = mBoardViewModel.LEDViewModel;
                            break;
                        case DeviceType.DRAM:
                            DRAMViewModel dRAMViewModel = SelectedDevice as DRAMViewModel;
                            LightingBase = dRAMViewModel.LEDContainerViewModel.LEDViewModels[SelectedDramIndex];
                            break;
                        default:
                            break;
                    }

                    // Null when the AD page took the color or the device type had no case.
                    if (LightingBase != null)
                    {
                        LightingBase.ColorChanged(sender, eventArgs);
                    }
                }
            }
        }

        /// <summary>
        /// 速度改变
        /// </summary>
        public void SpeedChanged()
        {
            // Writes Speed into the target model before calling its SpeedChanged, so the target's
            // own handler sees the new value.
            if (HardwareControlViewModel.IsLoad)
            {
                return;
            }

            if (HardwareControlViewModel.IsGlobalLighting)
            {
                DRAMSync = false;
                if (!GlobalLightingViewModel.IsEnableGlobalLighting)
                {
                    GlobalLightingViewModel.IsEnableGlobalLighting = true;
                    GlobalLightingViewModel.EnableGlobalLightingChanged();
                }
                GlobalLightingViewModel.Speed = Speed;
                GlobalLightingViewModel.SpeedChanged();
            }
            else
            {
                if (SelectedDevice != null)
                {
                    if (GlobalLightingViewModel.IsEnableGlobalLighting)
                    {
                        GlobalLightingViewModel.IsEnableGlobalLighting = false;
                        GlobalLightingViewModel.EnableGlobalLightingChanged();
                    }

                    LightingBase LightingBase = null;
                    switch (SelectedDevice.DeviceType)
                    {
                        case DeviceType.GraphicsCard:
                            NVCardViewModel nVCardViewModel = SelectedDevice as NVCardViewModel;
                            // On the AD page speed goes to LED3ADViewModel only, and the main LED
                            // model is left unchanged.
                            if (IsSelectAD)
                            {
                                nVCardViewModel.LEDContainerViewModel.LED3ADViewModel.Speed = Speed;
                                nVCardViewModel.LEDContainerViewModel.LED3ADViewModel.SpeedChanged();
                            }
                            else
                            {
                                LightingBase = nVCardViewModel.LEDContainerViewModel.LEDViewModel;
                            }
                            break;
                        case DeviceType.MotherBoard:
                            torveNex.App.ViewModels.HardwareControl.MBoard.MBoardViewModel mBoardViewModel = SelectedDevice as torveNex.App.ViewModels.HardwareControl.MBoard.MBoardViewModel;
                            LightingBase = mBoardViewModel.LEDViewModel;
                            break;
                        case DeviceType.DRAM:
                            DRAMViewModel dRAMViewModel = SelectedDevice as DRAMViewModel;
                            LightingBase = dRAMViewModel.LEDContainerViewModel.LEDViewModels[SelectedDramIndex];
                            break;
                        default:
                            break;
                    }

                    if (LightingBase != null)
                    {
                        LightingBase.Speed = Speed;
                        LightingBase.SpeedChanged();
                    }
                }
            }
        }

        /// <summary>
        /// 亮度改变
        /// </summary>
        public void BrightnessChanged()
        {
            // Same pattern as SpeedChanged: Bri is copied into the target, then the target's
            // BrightnessChanged applies it.
            if (HardwareControlViewModel.IsLoad)
            {
                return;
            }

            if (HardwareControlViewModel.IsGlobalLighting)
            {
                DRAMSync = false;
                if (!GlobalLightingViewModel.IsEnableGlobalLighting)
                {
                    GlobalLightingViewModel.IsEnableGlobalLighting = true;
                    GlobalLightingViewModel.EnableGlobalLightingChanged();
                }
                GlobalLightingViewModel.Bri = Bri;
                GlobalLightingViewModel.BrightnessChanged();
            }
            else
            {
                if (SelectedDevice != null)
                {
                    if (GlobalLightingViewModel.IsEnableGlobalLighting)
                    {
                        GlobalLightingViewModel.IsEnableGlobalLighting = false;
                        GlobalLightingViewModel.EnableGlobalLightingChanged();
                    }

                    LightingBase LightingBase = null;
                    switch (SelectedDevice.DeviceType)
                    {
                        case DeviceType.GraphicsCard:
                            NVCardViewModel nVCardViewModel = SelectedDevice as NVCardViewModel;
                            LightingBase = nVCardViewModel.LEDContainerViewModel.LEDViewModel;
                            // On a card with AD lights whose AD page (SelectedADIndex 1) is open,
                            // the method returns here before forwarding, so the brightness value
                            // reaches neither model.
                            if (nVCardViewModel.LEDContainerViewModel != null && IsAD && SelectedADIndex == 1)
                            {
                                return;
                            }
                            break;
                        case DeviceType.MotherBoard:
                            torveNex.App.ViewModels.HardwareControl.MBoard.MBoardViewModel mBoardViewModel = SelectedDevice as torveNex.App.ViewModels.HardwareControl.MBoard.MBoardViewModel;
                            LightingBase = mBoardViewModel.LEDViewModel;
                            break;
                        case DeviceType.DRAM:
                            DRAMViewModel dRAMViewModel = SelectedDevice as DRAMViewModel;
                            LightingBase = dRAMViewModel.LEDContainerViewModel.LEDViewModels[SelectedDramIndex];
                            break;
                        default:
                            break;
                    }

                    if (LightingBase != null)
                    {
                        LightingBase.Bri = Bri;
                        LightingBase.BrightnessChanged();
                    }
                }
            }
        }

        /// <summary>
        /// 方向改变
        /// </summary>
        public void DirChanged()
        {
            // Copies Dir into the target before calling its DirChanged, in the same order as
            // SpeedChanged.
            if (HardwareControlViewModel.IsLoad)
            {
                return;
            }

            if (HardwareControlViewModel.IsGlobalLighting)
            {
                DRAMSync = false;
                if (!GlobalLightingViewModel.IsEnableGlobalLighting)
                {
                    GlobalLightingViewModel.IsEnableGlobalLighting = true;
                    GlobalLightingViewModel.EnableGlobalLightingChanged();
                }
                GlobalLightingViewModel.Dir = Dir;
                GlobalLightingViewModel.DirChanged();
            }
            else
            {
                if (SelectedDevice != null)
                {
                    if (GlobalLightingViewModel.IsEnableGlobalLighting)
                    {
                        GlobalLightingViewModel.IsEnableGlobalLighting = false;
                        GlobalLightingViewModel.EnableGlobalLightingChanged();
                    }

                    LightingBase LightingBase = null;
                    switch (SelectedDevice.DeviceType)
                    {
                        case DeviceType.GraphicsCard:
                            NVCardViewModel nVCardViewModel = SelectedDevice as NVCardViewModel;
                            // As in SpeedChanged, the AD page sends direction to LED3ADViewModel
                            // and skips the main LED model.
                            if (IsSelectAD)
                            {
                                nVCardViewModel.LEDContainerViewModel.LED3ADViewModel.Dir = Dir;
                                nVCardViewModel.LEDContainerViewModel.LED3ADViewModel.DirChanged();
                            }
                            else
                            {
                                LightingBase = nVCardViewModel.LEDContainerViewModel.LEDViewModel;
                            }
                            break;
                        case DeviceType.MotherBoard:
                            torveNex.App.ViewModels.HardwareControl.MBoard.MBoardViewModel mBoardViewModel = SelectedDevice as torveNex.App.ViewModels.HardwareControl.MBoard.MBoardViewModel;
                            LightingBase = mBoardViewModel.LEDViewModel;
                            break;
                        case DeviceType.DRAM:
                            DRAMViewModel dRAMViewModel = SelectedDevice as DRAMViewModel;
                            LightingBase = dRAMViewModel.LEDContainerViewModel.LEDViewModels[SelectedDramIndex];
                            break;
                        default:
                            break;
                    }

                    if (LightingBase != null)
                    {
                        LightingBase.Dir = Dir;
                        LightingBase.DirChanged();
                    }
                }
            }
        }

        /// <summary>
        /// 内存条改变
        /// </summary>
        public void SelectionDramChanged()
        {
            // IsLoad stays set for the whole reload, so the edit handlers ignore the property
            // changes LoadEffect makes; it is cleared at the end whether or not a module was
            // loaded.
            HardwareControlViewModel.IsLoad = true;
            if (SelectedDevice != null && SelectedDevice.DeviceType == DeviceType.DRAM)
            {
                DRAMViewModel dRAMViewModel = SelectedDevice as DRAMViewModel;
                // Both ends of the range are checked. For example, index 2 with two modules fails
                // the check and leaves the panel values unchanged.
                if (SelectedDramIndex >= 0 && dRAMViewModel.LEDContainerViewModel.LEDViewModels.Count > SelectedDramIndex)
                {
                    // The module runs its own Loaded step before its state is hooked up and copied
                    // into the panel.
                    dRAMViewModel.LEDContainerViewModel.LEDViewModels[SelectedDramIndex].Loaded();
                    // Removing the handler before adding it keeps one LoadEffect subscription from
                    // the hardware control model, however often the same module is selected.
                    // Removing a handler that is not attached has no effect.
                    dRAMViewModel.LEDContainerViewModel.LEDViewModels[SelectedDramIndex].LoadEffect -= HardwareControlViewModel.LoadEffect;
                    dRAMViewModel.LEDContainerViewModel.LEDViewModels[SelectedDramIndex].LoadEffect += HardwareControlViewModel.LoadEffect;
                    LoadEffect(dRAMViewModel.LEDContainerViewModel.LEDViewModels[SelectedDramIndex]);
                }
            }
            HardwareControlViewModel.IsLoad = false;
        }

        /// <summary>
        /// 内存灯光同步
        /// </summary>
        public void DRAMSyncing()
        {
            // With zero or one module there is nothing to sync, and the method returns before
            // saving the configuration.
            if (DeviceViewModel.DramCount <= 1)
            {
                return;
            }

            // Requires the hardware view to be in DRAM mode and a DRAM device to be selected. The
            // sync flag is applied through the module at SelectedDramIndex, which then runs its
            // light synchronization.
            if (HardwareControlViewModel.IsDRAM && SelectedDevice != null && SelectedDevice.DeviceType == DeviceType.DRAM)
            {
                DRAMViewModel dRAMViewModel = SelectedDevice as DRAMViewModel;
                if (dRAMViewModel.LEDContainerViewModel.LEDViewModels.Count > SelectedDramIndex)
                {
                    dRAMViewModel.LEDContainerViewModel.LEDViewModels[SelectedDramIndex].SetDRAMSync(DRAMSync);
                    dRAMViewModel.LEDContainerViewModel.LEDViewModels[SelectedDramIndex].LightSynchronization();
                }
            }
            // The configuration is saved whenever two or more modules exist, even if the DRAM
            // branch above was skipped.
            HardwareControlViewModel.SaveConfig();
        }

        /// <summary>
        /// As SelectedPageChanged reads it, 0 is the card's main LED page and any other value is
        /// the AD page. BrightnessChanged tests for the value 1.
        /// </summary>
        private int selectedADIndex;

        public int SelectedADIndex
        {
            get => selectedADIndex;
            set
            {
                if (selectedADIndex == value)
                {
                    return;
                }
                selectedADIndex = value;
                OnPropertyChanged(nameof(SelectedADIndex));
            }
        }

        /// <summary>
        /// 显卡Tab页改变
        /// </summary>
        public void SelectedPageChanged()
        {
            // Does nothing unless the selected graphics card has an LED container and IsAD is set.
            if (HardwareControlViewModel.IsLoad)
            {
                return;
            }

            if (SelectedDevice != null && SelectedDevice.DeviceType == DeviceType.GraphicsCard)
            {
                NVCardViewModel nVCardViewModel = SelectedDevice as NVCardViewModel;
                if (nVCardViewModel.LEDContainerViewModel != null && IsAD)
                {
                    // Main LED page: values are loaded from the card's main model, then that
                    // model's own effect index is written back and SelectEffectChanged reapplies
                    // it, so the card shows the main effect again.
                    if (SelectedADIndex == 0)
                    {
                        IsSelectAD = false;
                        LoadEffect(nVCardViewModel.LEDContainerViewModel.LEDViewModel);
                        nVCardViewModel.LEDContainerViewModel.LEDViewModel.SelectEffectIndex = SelectEffectIndex;
                        nVCardViewModel.LEDContainerViewModel.LEDViewModel.SelectEffectChanged();
                    }
                    else
                    {
                        // AD page: speed, direction and brightness controls are disabled and color
                        // picking is enabled. The values are mirrored from LED3ADViewModel, and
                        // FanBladeChanged reapplies its stored fan blade count.
                        IsSelectAD = true;
                        EnabledSpeed = false;
                        EnabledDir = false;
                        EnabledBri = false;
                        IsCheckedColor = true;
                        Speed = nVCardViewModel.LEDContainerViewModel.LED3ADViewModel.Speed;
                        Dir = nVCardViewModel.LEDContainerViewModel.LED3ADViewModel.Dir;
                        Bri = nVCardViewModel.LEDContainerViewModel.LED3ADViewModel.Bri;
                        ADColor = nVCardViewModel.LEDContainerViewModel.LED3ADViewModel.CurColor;
                        FanBladeCount = nVCardViewModel.LEDContainerViewModel.LED3ADViewModel.FanBladeCount;
                        nVCardViewModel.LEDContainerViewModel.LED3ADViewModel.FanBladeChanged();
                    }
                }
            }
        }

        /// <summary>
        /// 扇叶数量改变
        /// </summary>
        public void FanBladeChanged()
        {
            // Copies FanBladeCount into LED3ADViewModel and has it apply the count. Skipped unless
            // a card with AD lights and a non-null AD model is selected.
            if (HardwareControlViewModel.IsLoad)
            {
                return;
            }

            if (SelectedDevice != null && SelectedDevice.DeviceType == DeviceType.GraphicsCard)
            {
                NVCardViewModel nVCardViewModel = SelectedDevice as NVCardViewModel;
                if (nVCardViewModel.LEDContainerViewModel != null && IsAD)
                {
                    if (nVCardViewModel.LEDContainerViewModel.LED3ADViewModel != null)
                    {
                        nVCardViewModel.LEDContainerViewModel.LED3ADViewModel.FanBladeCount = FanBladeCount;
                        nVCardViewModel.LEDContainerViewModel.LED3ADViewModel.FanBladeChanged();
                    }
                }
            }
        }

        /// <summary>
        /// 内存条灯光调校
        /// </summary>
        public void PinCorrect()
        {
            // Forwards pin correction to the motherboard's LED model; other device types and a
            // null LED model are ignored.
            if (SelectedDevice != null && SelectedDevice.DeviceType == DeviceType.MotherBoard)
            {
                torveNex.App.ViewModels.HardwareControl.MBoard.MBoardViewModel motherBoardViewModel = SelectedDevice as torveNex.App.ViewModels.HardwareControl.MBoard.MBoardViewModel;

                if (motherBoardViewModel.LEDViewModel != null)
                {
                    motherBoardViewModel.LEDViewModel.PinCorrect();
                }
            }
        }

        /// <summary>
        /// Chooses what SetStatusDisplayEffects shows: 0 sets the global model's IsCheckedCPU, and
        /// any other value clears it.
        /// </summary>
        private int typeIndex;

        public int TypeIndex
        {
            get => typeIndex;
            set
            {
                if (typeIndex == value)
                {
                    return;
                }

                typeIndex = value;
                OnPropertyChanged(nameof(TypeIndex));
            }
        }

        /// <summary>
        /// The range starts at 45 to 70; SetTemp replaces it and SetStatusDisplayEffects copies it
        /// to the global model.
        /// </summary>
        private int minTemp = 45;

        public int MinTemp
        {
            get => minTemp;
            set
            {
                if (minTemp == value)
                {
                    return;
                }

                minTemp = value;
                OnPropertyChanged(nameof(MinTemp));
            }
        }

        private int maxTemp = 70;

        public int MaxTemp
        {
            get => maxTemp;
            set
            {
                if (maxTemp == value)
                {
                    return;
                }

                maxTemp = value;
                OnPropertyChanged(nameof(MaxTemp));
            }
        }

        /// <summary>
        /// Dependencies are only stored here. The bound values keep their field defaults until
        /// LoadEffect or SelectionDramChanged copies a model's state in.
        /// </summary>
        public LEDViewModel(DeviceViewModel deviceViewModel, GlobalLightingViewModel globalLightingViewModel, HardwareControlViewModel hardwareControlViewModel, IEventAggregator eventAggregator)
        {
            DeviceViewModel = deviceViewModel;
            GlobalLightingViewModel = globalLightingViewModel;
            HardwareControlViewModel = hardwareControlViewModel;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Sets both bounds without checking their order and without forwarding them;
        /// SetStatusDisplayEffects sends them on.
        /// </summary>
        public void SetTemp(int MinTemp, int MaxTemp)
        {
            this.MinTemp = MinTemp;
            this.MaxTemp = MaxTemp;
        }

        /// <summary>
        /// 设置状态显示灯效
        /// </summary>
        public void SetStatusDisplayEffects()
        {
            if (HardwareControlViewModel.IsLoad)
            {
                return;
            }
            // Status display goes through the global model whatever device is selected. The range
            // and CPU flag are copied first, then SetStatusDisplayEffects applies them.
            GlobalLightingViewModel.MinTemp = MinTemp;
            GlobalLightingViewModel.MaxTemp = MaxTemp;
            GlobalLightingViewModel.IsCheckedCPU = (TypeIndex == 0);
            GlobalLightingViewModel.SetStatusDisplayEffects();
        }
    }
}
