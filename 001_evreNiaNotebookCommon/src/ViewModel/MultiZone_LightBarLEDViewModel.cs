/*
 * Backs a keyboard LED panel with four colour zones (A to D) and a light bar. It keeps one colour
 * per zone plus a shared aura mode, brightness, speed and sync flag, and sends them to the device
 * as one MultiZone_LightBarConfig. Initialize must run first: it subscribes to device changes,
 * builds the tab and aura lists, and loads the starting config. User edits go through property
 * setters into DebounceApply, which restarts a 200 ms one-shot timer; ApplyLedSettings then runs
 * on a timer thread and sends a snapshot. Device-side changes arrive in OnLEDConfigChanged, which
 * holds _configLock and sets _suppressApply so that loading them schedules no send back.
 */
using evreNia.Notebook.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace evreNia.Notebook.Common.ViewModel
{
    /// <summary>
    /// 四分区 + 灯条 LED 面板
    /// </summary>
    public class MultiZone_LightBarLEDViewModel : NotebookViewModelBase, IDisposable
    {
        /// <summary>
        /// Quiet period in milliseconds between the last change and the send to the device.
        /// </summary>
        private const int DebounceDelay = 200;

        /// <summary>
        /// Null when the API passed to the constructor does not implement the multi-zone interface;
        /// Initialize then reports the panel as unsupported and does nothing else.
        /// </summary>
        private readonly IMultiZone_LightBarLEDControl _control;
        private readonly INotebookAPI _notebookAPI;
        /// <summary>
        /// One-shot timer that is replaced on each change, so only the latest change inside the
        /// window fires a send.
        /// </summary>
        private Timer? _debounceTimer;
        /// <summary>
        /// True while a state is being loaded from Initialize or from a device event. DebounceApply
        /// and ApplyLedSettings check it so a load is not echoed back to the device.
        /// </summary>
        private bool _suppressApply;
        /// <summary>
        /// Guards the device-event update against the snapshot taken in ApplyLedSettings, so a send
        /// never mixes old and new fields.
        /// </summary>
        private readonly object _configLock = new object();
        /// <summary>
        /// Flag set of modules the device reports. It decides which tabs exist and whether the sync
        /// switch is shown.
        /// </summary>
        private EnumLEDModule _supportedModule;

        /// <summary>
        /// Last non-zero brightness and speed. Brightness is restored from here when the aura
        /// returns to AlwaysOn, and speed falls back to it when Speed is 0.
        /// </summary>
        private uint _lastBri = 4, _lastSpeed = 3;
        /// <summary>
        /// Colour slot the picker edits, either one of the four zones or LightBar. The KeyboardLED
        /// tab maps to ZoneA here.
        /// </summary>
        private EnumLEDModule _selectedZone = EnumLEDModule.MultiZone_LightBar_ZoneA;

        /// <summary>
        /// 当前选择的分区模块
        /// </summary>
        public EnumLEDModule SelectedZone
        {
            get => _selectedZone;
            set
            {
                // Changing the zone reloads the picker from that zone's stored colour.
                if (SetProperty(ref _selectedZone, value))
                    RefreshColorFromSelectedZone();
            }
        }

        /// <summary>
        /// In sync mode one colour is applied to all five slots.
        /// </summary>
        private bool _isSync = true;
        /// <summary>
        /// Colours for zones A to D and the light bar, read and written only through GetZoneColor
        /// and SetZoneColor.
        /// </summary>
        private ColorInfo _colorA, _colorB, _colorC, _colorD, _colorLightBar;
        private LEDAutoOffViewModel? _autoOffViewModel;

        /// <summary>
        /// 自动熄灭ViewModel
        /// </summary>
        public LEDAutoOffViewModel? AutoOffViewModel
        {
            get => _autoOffViewModel;
            set => SetProperty(ref _autoOffViewModel, value);
        }

        /// <summary>
        /// 自动熄灭开关
        /// </summary>
        public bool IsAutoOffEnabled
        {
            // With no AutoOffViewModel the comparison is null != AlwaysOff, so the getter reports
            // true.
            get => AutoOffViewModel?.SelectedMode != EnumLEDAutoOff.AlwaysOff;
            set
            {
                // With no AutoOffViewModel the setter only raises the change notification.
                if (AutoOffViewModel != null)
                {
                    AutoOffViewModel.SelectedMode = value ? EnumLEDAutoOff.AutoOff : EnumLEDAutoOff.AlwaysOff;
                }
                OnPropertyChanged(nameof(IsAutoOffEnabled));
            }
        }

        /// <summary>
        /// 是否支持分区 LED
        /// </summary>
        private bool _isSupported;
        public bool IsSupported { get => _isSupported; set => SetProperty(ref _isSupported, value); }

        /// <summary>
        /// 是否支持颜色
        /// </summary>
        private bool _isColorSupported;
        public bool IsColorSupported
        {
            get => _isColorSupported;
            // Picker visibility depends on colour support, so its binding is refreshed as well.
            set { if (SetProperty(ref _isColorSupported, value)) OnPropertyChanged(nameof(IsColorPickerVisible)); }
        }

        /// <summary>
        /// 模块标签是否可见（常亮且有多个模块）
        /// </summary>
        public bool IsModuleTabVisible => SelectedAura == EnumAura.AlwaysOn && SubLEDModels?.Count > 1;

        /// <summary>
        /// 模块标签是否可用（常亮且非同步）
        /// </summary>
        public bool IsModuleTabEnabled => SelectedAura == EnumAura.AlwaysOn && !IsSync;

        /// <summary>
        /// 可选模块列表
        /// </summary>
        private List<QuantaLedModuleTab>? _subLEDModels;
        /// <summary>
        /// Rebuilt by BuildModuleTabs. Its order is the tab order in the UI.
        /// </summary>
        public List<QuantaLedModuleTab>? SubLEDModels { get => _subLEDModels; set => SetProperty(ref _subLEDModels, value); }

        /// <summary>
        /// 当前选中模块
        /// </summary>
        private QuantaLedModuleTab? _selectedLED;
        public QuantaLedModuleTab? SelectedLED
        {
            get => _selectedLED;
            set
            {
                // Null or an unchanged value does nothing, so re-selecting the same tab does not
                // schedule a send.
                if (!SetProperty(ref _selectedLED, value) || value == null)
                    return;

                NotifyMultiZoneRelated();

                // A zone or light-bar tab moves the editing slot to that module. The KeyboardLED
                // tab leaves _selectedZone as it was.
                if (IsZoneModule(value.Module))
                {
                    _selectedZone = value.Module;
                    RefreshColorFromSelectedZone();
                }
                else if (value.Module == EnumLEDModule.LightBar)
                {
                    _selectedZone = EnumLEDModule.LightBar;
                    RefreshColorFromSelectedZone();
                }

                // Selecting a tab triggers a send because the chosen slot decides the colour sent
                // in sync mode.
                DebounceApply();
            }
        }

        /// <summary>
        /// 是否处于多分区模式（非 Sync）
        /// </summary>
        public bool IsMultiZoneMode => IsZoneModule(SelectedLED?.Module);

        /// <summary>
        /// 同步开关
        /// </summary>
        public bool IsSync
        {
            get => _isSync;
            set
            {
                if (!SetProperty(ref _isSync, value))
                    return;

                // The current slot's colour is copied to all five slots before SelectTabByModule
                // resets _selectedZone to ZoneA for the keyboard tab. For example, if zone C is
                // red, every slot becomes red and only then does the picker move to zone A.
                if (value)
                {
                    SyncZoneColors();
                    SelectTabByModule(EnumLEDModule.KeyboardLED);
                }
                else
                {
                    // Leaving sync keeps the light bar or zone that was being edited, and
                    // otherwise falls back to ZoneA. If that tab does not exist, SelectTabByModule
                    // leaves the selection unchanged.
                    var target = _selectedZone == EnumLEDModule.LightBar ? EnumLEDModule.LightBar
                        : IsZoneModule(_selectedZone) ? _selectedZone
                        : EnumLEDModule.MultiZone_LightBar_ZoneA;
                    SelectTabByModule(target);
                }

                // The picker is reloaded and a send is scheduled after the tab change, so both use
                // the final _selectedZone.
                OnPropertyChanged(nameof(IsModuleTabEnabled));
                RefreshColorFromSelectedZone();
                DebounceApply();
            }
        }

        /// <summary>
        /// 是否可见同步开关（设备支持颜色 且 支持分区模块）
        /// </summary>
        public bool IsSyncVisible => IsColorSupported && HasMultiZoneSupport();

        /// <summary>
        /// Sync 控件的标签文字
        /// </summary>
        public string SyncColorLabel => NotebookResources.AuraSync;

        #region Aura / Brightness / Speed / Color

        private uint _brightness;
        public uint Brightness
        {
            get => _brightness;
            set
            {
                // Values written while loading skip both the remembered value and the send.
                if (!SetProperty(ref _brightness, value) || _suppressApply) return;
                // Only a non-zero brightness under a lit aura is remembered, so turning the LED
                // off does not lose the level to restore later.
                if (SelectedAura != EnumAura.AlwaysOff && value > 0) _lastBri = value;
                DebounceApply();
            }
        }

        private uint _speed;
        public uint Speed
        {
            get => _speed;
            set
            {
                // Like Brightness: during a load the value is stored but neither remembered nor
                // sent.
                if (!SetProperty(ref _speed, value) || _suppressApply) return;
                // Speed 0 is never remembered, so ApplyLedSettings always has a non-zero fallback.
                if (value > 0) _lastSpeed = value;
                DebounceApply();
            }
        }

        private uint _maxBrightness;
        public uint MaxBrightness { get => _maxBrightness; set => SetProperty(ref _maxBrightness, value); }

        private uint _maxSpeed;
        public uint MaxSpeed { get => _maxSpeed; set => SetProperty(ref _maxSpeed, value); }

        private EnumAura _selectedAura;
        public EnumAura SelectedAura
        {
            get => _selectedAura;
            set
            {
                if (SetProperty(ref _selectedAura, value))
                {
                    // Switching to AlwaysOn with brightness 0 writes the remembered level straight
                    // into the field. The Brightness setter is not used, so only the one
                    // DebounceApply at the end schedules a send. For example, brightness 0 with
                    // _lastBri 3 becomes 3.
                    if (value == EnumAura.AlwaysOn && _brightness == 0)
                    {
                        _brightness = _lastBri;
                        OnPropertyChanged(nameof(Brightness));
                    }
                    // These derived properties all depend on SelectedAura, so their bindings are
                    // refreshed together.
                    OnPropertyChanged(nameof(CurAuraIdx));
                    OnPropertyChanged(nameof(IsColorPickerVisible));
                    OnPropertyChanged(nameof(IsBriVisbile));
                    OnPropertyChanged(nameof(IsSpeedVisible));
                    OnPropertyChanged(nameof(IsModuleTabVisible));
                    OnPropertyChanged(nameof(IsModuleTabEnabled));
                    DebounceApply();
                }
            }
        }

        /// <summary>
        /// The colour picker is shown only for AlwaysOn and Breath, and only when the device
        /// reports a palette.
        /// </summary>
        public bool IsColorPickerVisible =>
            IsColorSupported && (SelectedAura == EnumAura.AlwaysOn || SelectedAura == EnumAura.Breath);
        public bool IsBriVisbile => SelectedAura != EnumAura.AlwaysOff;
        public bool IsSpeedVisible => SelectedAura != EnumAura.AlwaysOff && SelectedAura != EnumAura.AlwaysOn;

        private List<AuraOption>? _supportedAuraOptions;
        public List<AuraOption>? SupportedAuraOptions
        {
            get => _supportedAuraOptions;
            set => SetProperty(ref _supportedAuraOptions, value);
        }

        public int CurAuraIdx
        {
            // Gives -1 when there is no option list or the current aura is not in it.
            get => SupportedAuraOptions?.FindIndex(a => a.Aura == SelectedAura) ?? -1;
            // Indices outside the option list are ignored, so a binding that clears the selection
            // with -1 leaves the aura unchanged.
            set { if (value >= 0 && SupportedAuraOptions != null && value < SupportedAuraOptions.Count) SelectedAura = SupportedAuraOptions[value].Aura; }
        }

        private ColorInfo[]? _supportedColors;
        public ColorInfo[]? SupportedColors { get => _supportedColors; set => SetProperty(ref _supportedColors, value); }

        private ColorInfo? _selectedColor;
        public ColorInfo? SelectedColor
        {
            get => _selectedColor;
            set
            {
                // The new colour goes into the slot being edited. In sync mode it is then copied
                // to all five slots, the palette index is realigned, and a send is scheduled.
                if (SetProperty(ref _selectedColor, value))
                {
                    SetZoneColor(_selectedZone, value);
                    if (IsSync)
                        SyncZoneColors();
                    UpdateCurColorIdx();
                    DebounceApply();
                }
            }
        }

        private int _curColorIdx = -1;
        public int CurColorIdx
        {
            get => _curColorIdx;
            set
            {
                // The index is stored even when it is -1 or out of range, but only a valid index
                // changes SelectedColor.
                if (SetProperty(ref _curColorIdx, value) && value >= 0 && SupportedColors != null && value < SupportedColors.Length)
                    SelectedColor = SupportedColors[value];
            }
        }

        public string TitleText => NotebookResources.KeyboardLED;

        #endregion

        public MultiZone_LightBarLEDViewModel(INotebookAPI notebookAPI)
        {
            _notebookAPI = notebookAPI;
            // A pattern-matching cast, so an API without multi-zone support gives null instead of
            // throwing.
            _control = notebookAPI as IMultiZone_LightBarLEDControl;
        }

        public void Initialize(NotebookCapabilities capabilities, NotebookState notebookState)
        {
            // Without the control interface nothing is subscribed or built, and every list stays
            // null.
            if (_control == null)
            {
                IsSupported = false;
                return;
            }

            // Subscribed before any state is loaded. Dispose removes this handler.
            _control.OnLEDConfigChanged += OnLEDConfigChanged;

            var cap = capabilities.LEDExCapabilities as MultiZone_LightBarLEDCapabilities;

            // When the capabilities are not multi-zone, the panel is marked unsupported but is
            // still built from the generic capability fields and the default limits of 4 and 3.
            IsSupported = cap != null;
            IsColorSupported = cap?.SupportedColors != null;
            // The multi-zone capability's module set wins; otherwise the generic
            // SupportedLEDModule flags are used.
            _supportedModule = cap?.SupportedModule ??  capabilities.SupportedLEDModule;
            MaxBrightness = cap?.MaxBrightness ?? 4;
            MaxSpeed = cap?.MaxSpeed ?? 3;
            SupportedColors = cap?.SupportedColors;

            // Tabs depend on _supportedModule, so they are built only after it is set above.
            BuildAuraOptions(cap?.SupportedKeyboardAura ?? capabilities.SupportedKeyboardAura);
            BuildModuleTabs();

            var config = notebookState?.NotebookLEDConfig as MultiZone_LightBarConfig;
            // A state that is not a MultiZone_LightBarConfig is rejected, even on an unsupported
            // device.
            if (config == null)
                throw new Exception("InCorrect notebookState");

            // Fields are written directly and the flag is set, so none of these assignments
            // schedules a send. The finally block clears the flag even if a step throws.
            _suppressApply = true;
            try
            {
                // Missing values default to AlwaysOn, brightness 0 and full speed.
                _selectedAura = config.KeyboardAuraMode ?? EnumAura.AlwaysOn;
                _brightness = config.KeyboardBrightness ?? 0;
                _speed = config.KeyboardLEDSpeed ?? MaxSpeed;
                if (_brightness > 0) _lastBri = _brightness;
                if (_speed > 0) _lastSpeed = _speed;

                // A null IsSync counts as sync on, since only an explicit false turns it off.
                _isSync = config.IsSync != false;

                // Stored colours are swapped for the matching palette entry, so index lookups and
                // picker selection see the palette's own object.
                _colorA = MatchColor(config.KeyboardAZoneLEDColor);
                _colorB = MatchColor(config.KeyboardBZoneLEDColor);
                _colorC = MatchColor(config.KeyboardCZoneLEDColor);
                _colorD = MatchColor(config.KeyboardDZoneLEDColor);
                _colorLightBar = MatchColor(config.LightBarLEDColor);

                // Zone A falls back to the first palette colour, and the other four slots fall
                // back to zone A. With no palette and no zone A colour, all five stay null.
                if (_colorA == null && SupportedColors is { Length: > 0 })
                    _colorA = SupportedColors[0];
                // Only null slots are filled, so colours loaded from the config are kept.
                _colorB ??= _colorA;
                _colorC ??= _colorA;
                _colorD ??= _colorA;
                _colorLightBar ??= _colorA;

                // The starting tab is chosen while sends are still suppressed, so it does not
                // trigger a device write.
                SelectInitialTab(_isSync);
            }
            finally
            {
                _suppressApply = false;
            }

            // The fields above were set without their setters, so every dependent binding is
            // refreshed here once loading is done.
            OnPropertyChanged(nameof(SelectedAura));
            OnPropertyChanged(nameof(Brightness));
            OnPropertyChanged(nameof(Speed));
            OnPropertyChanged(nameof(IsSync));
            OnPropertyChanged(nameof(IsColorPickerVisible));
            OnPropertyChanged(nameof(IsBriVisbile));
            OnPropertyChanged(nameof(IsSpeedVisible));
            OnPropertyChanged(nameof(CurAuraIdx));
            OnPropertyChanged(nameof(IsModuleTabVisible));
            OnPropertyChanged(nameof(IsModuleTabEnabled));
            UpdateCurColorIdx();
            NotifyMultiZoneRelated();

            // The auto-off view model is created last, for the keyboard module, and gets the same
            // capabilities and state.
            AutoOffViewModel = new LEDAutoOffViewModel(_notebookAPI, EnumLEDModule.KeyboardLED);
            AutoOffViewModel.Initialize(capabilities, notebookState);
        }

        /// <summary>
        /// 语言切换时刷新文字与标签（BuildModuleTabs 会按新语言重建标签名）
        /// </summary>
        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
            OnPropertyChanged(nameof(SyncColorLabel));

            // Remembered before the rebuild because the rebuild replaces every tab object.
            var currentModule = SelectedLED?.Module ?? EnumLEDModule.KeyboardLED;

            // BuildModuleTabs makes new tab instances whose NameFunc is read again.
            BuildModuleTabs();

            // The same module is reselected if it still exists; otherwise the first tab is used.
            var tab = SubLEDModels?.FirstOrDefault(t => t.Module == currentModule)
                      ?? SubLEDModels?.FirstOrDefault();
            if (tab != null)
            {
                // Written to the field, not through SelectedLED, so a language change schedules no
                // device write.
                _selectedLED = tab;
                OnPropertyChanged(nameof(SelectedLED));
            }

            // Aura options are kept and only told to re-read their names.
            if (SupportedAuraOptions != null)
                foreach (var opt in SupportedAuraOptions)
                    opt.Refresh();
        }

        #region Helpers

        private void BuildModuleTabs()
        {
            // Tabs follow a fixed order: keyboard, zones A to D, then light bar. Each is added
            // only if its flag is in _supportedModule.
            var models = new List<QuantaLedModuleTab>();

            if (_supportedModule.HasFlag(EnumLEDModule.KeyboardLED))
                models.Add(new QuantaLedModuleTab
                {
                    Module = EnumLEDModule.KeyboardLED,
                    NameFunc = () => NotebookResources.KeyboardLED
                });
            if (_supportedModule.HasFlag(EnumLEDModule.MultiZone_LightBar_ZoneA))
                models.Add(new QuantaLedModuleTab
                {
                    Module = EnumLEDModule.MultiZone_LightBar_ZoneA,
                    NameFunc = () => NotebookResources.KeyboardAZone
                });
            if (_supportedModule.HasFlag(EnumLEDModule.MultiZone_LightBar_ZoneB))
                models.Add(new QuantaLedModuleTab
                {
                    Module = EnumLEDModule.MultiZone_LightBar_ZoneB,
                    NameFunc = () => NotebookResources.KeyboardBZone
                });
            if (_supportedModule.HasFlag(EnumLEDModule.MultiZone_LightBar_ZoneC))
                models.Add(new QuantaLedModuleTab
                {
                    Module = EnumLEDModule.MultiZone_LightBar_ZoneC,
                    NameFunc = () => NotebookResources.KeyboardCZone
                });
            if (_supportedModule.HasFlag(EnumLEDModule.MultiZone_LightBar_ZoneD))
                models.Add(new QuantaLedModuleTab
                {
                    Module = EnumLEDModule.MultiZone_LightBar_ZoneD,
                    NameFunc = () => NotebookResources.KeyboardDZone
                });
            if (_supportedModule.HasFlag(EnumLEDModule.LightBar))
                models.Add(new QuantaLedModuleTab
                {
                    Module = EnumLEDModule.LightBar,
                    NameFunc = () => NotebookResources.LightBarLED
                });

            // The visibility and enabled flags depend on the tab count, so they are refreshed with
            // the new list.
            SubLEDModels = models;
            OnPropertyChanged(nameof(IsModuleTabVisible));
            OnPropertyChanged(nameof(IsModuleTabEnabled));
            NotifyMultiZoneRelated();
        }

        private void BuildAuraOptions(EnumAura supportedAuras)
        {
            // Options follow a fixed order, and each is added only if its flag is in the supported
            // set. CurAuraIdx indexes into this list.
            var options = new List<AuraOption>();
            if (supportedAuras.HasFlag(EnumAura.AlwaysOff))
                options.Add(new AuraOption { Aura = EnumAura.AlwaysOff, NameFunc = () => NotebookResources.SwitchOff });
            if (supportedAuras.HasFlag(EnumAura.AlwaysOn))
                options.Add(new AuraOption { Aura = EnumAura.AlwaysOn, NameFunc = () => NotebookResources.SwitchOn });
            if (supportedAuras.HasFlag(EnumAura.Random))
                options.Add(new AuraOption { Aura = EnumAura.Random, NameFunc = () => NotebookResources.Random });
            if (supportedAuras.HasFlag(EnumAura.Breath))
                options.Add(new AuraOption { Aura = EnumAura.Breath, NameFunc = () => NotebookResources.LEDBreath });
            if (supportedAuras.HasFlag(EnumAura.Loop))
                options.Add(new AuraOption { Aura = EnumAura.Loop, NameFunc = () => NotebookResources.Loop });
            if (supportedAuras.HasFlag(EnumAura.Wave))
                options.Add(new AuraOption { Aura = EnumAura.Wave, NameFunc = () => NotebookResources.Wave });
            if (supportedAuras.HasFlag(EnumAura.Dance))
                options.Add(new AuraOption { Aura = EnumAura.Dance, NameFunc = () => NotebookResources.Dance });
            if (supportedAuras.HasFlag(EnumAura.Tempo))
                options.Add(new AuraOption { Aura = EnumAura.Tempo, NameFunc = () => NotebookResources.Tempo });
            if (supportedAuras.HasFlag(EnumAura.Blink))
                options.Add(new AuraOption { Aura = EnumAura.Blink, NameFunc = () => NotebookResources.Blink });

            // The list replaces the old one, so CurAuraIdx must be read again after this call.
            SupportedAuraOptions = options;
        }

        private bool HasMultiZoneSupport()
        {
            // True if the device reports at least one of the four keyboard zones. The light bar
            // alone does not count.
            return _supportedModule.HasFlag(EnumLEDModule.MultiZone_LightBar_ZoneA) ||
                   _supportedModule.HasFlag(EnumLEDModule.MultiZone_LightBar_ZoneB) ||
                   _supportedModule.HasFlag(EnumLEDModule.MultiZone_LightBar_ZoneC) ||
                   _supportedModule.HasFlag(EnumLEDModule.MultiZone_LightBar_ZoneD);
        }

        private static bool IsZoneModule(EnumLEDModule? module)
        {
            // Null and non-zone modules, including KeyboardLED and LightBar, give false.
            return module == EnumLEDModule.MultiZone_LightBar_ZoneA
                || module == EnumLEDModule.MultiZone_LightBar_ZoneB
                || module == EnumLEDModule.MultiZone_LightBar_ZoneC
                || module == EnumLEDModule.MultiZone_LightBar_ZoneD;
        }

        private void SelectInitialTab(bool sync)
        {
            // Preference order: the ZoneA tab, then any zone tab, then the first tab. With no tabs
            // nothing changes.
            var target = SubLEDModels?.FirstOrDefault(t => t.Module == EnumLEDModule.MultiZone_LightBar_ZoneA)
                ?? SubLEDModels?.FirstOrDefault(t => IsZoneModule(t.Module))
                ?? SubLEDModels?.FirstOrDefault();
            if (target != null)
            {
                _selectedLED = target;
                // A keyboard-only tab still edits the ZoneA colour slot.
                _selectedZone = IsZoneModule(target.Module) || target.Module == EnumLEDModule.LightBar
                    ? target.Module
                    : EnumLEDModule.MultiZone_LightBar_ZoneA;
                OnPropertyChanged(nameof(SelectedLED));
                RefreshColorFromSelectedZone();
                NotifyMultiZoneRelated();
            }
        }

        private void SelectTabByModule(EnumLEDModule module)
        {
            // If no tab exists for the module, the method returns without changing the selection
            // or the zone.
            var tab = SubLEDModels?.FirstOrDefault(t => t.Module == module);
            if (tab == null)
                return;

            _selectedLED = tab;
            OnPropertyChanged(nameof(SelectedLED));
            NotifyMultiZoneRelated();

            // The tab is set through the field, so no send is scheduled here. Callers such as
            // IsSync schedule one afterwards.
            if (tab.Module == EnumLEDModule.KeyboardLED)
                _selectedZone = EnumLEDModule.MultiZone_LightBar_ZoneA;
            else if (IsZoneModule(tab.Module))
                _selectedZone = tab.Module;
            else if (tab.Module == EnumLEDModule.LightBar)
                _selectedZone = EnumLEDModule.LightBar;
        }

        private void NotifyMultiZoneRelated()
        {
            OnPropertyChanged(nameof(IsMultiZoneMode));
            OnPropertyChanged(nameof(IsSyncVisible));
        }

        private void SyncZoneColors()
        {
            // All five slots take the colour of the slot being edited, which may be null.
            var c = GetZoneColor(_selectedZone);
            _colorA = _colorB = _colorC = _colorD = _colorLightBar = c;
        }

        private void RefreshColorFromSelectedZone()
        {
            var color = GetZoneColor(_selectedZone);
            // The field is written directly, bypassing the SelectedColor setter. Showing a zone's
            // colour therefore does not write it back into a slot or schedule a send.
            _selectedColor = color;
            OnPropertyChanged(nameof(SelectedColor));
            UpdateCurColorIdx();
            // Region previews are told to redraw because the picker now shows a different slot.
            RegionPreviewColorsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateCurColorIdx()
        {
            // With no colour or no palette the index is -1, which clears the picker selection.
            if (_selectedColor == null || SupportedColors == null)
            {
                _curColorIdx = -1;
            }
            else
            {
                // Entries are matched by Text, not by reference, so a colour from the device still
                // finds its palette entry.
                int idx = Array.FindIndex(SupportedColors, c => c?.Text == _selectedColor.Text);
                _curColorIdx = idx >= 0 ? idx : -1;
            }

            OnPropertyChanged(nameof(CurColorIdx));
        }

        /// <summary>
        /// 获取指定分区的预览颜色（供区域选择插件使用）
        /// </summary>
        public Color? GetRegionPreviewColor(EnumLEDModule module)
        {
            // Modules with no tab on this device give no preview colour.
            if (SubLEDModels == null || !SubLEDModels.Any(t => t.Module == module))
                return null;

            var colorInfo = GetZoneColor(module);
            // An unset colour, or one with alpha 0, gives null so the preview can treat the region
            // as having no colour.
            if (colorInfo == null || colorInfo.Color.A == 0)
                return null;

            // The four ARGB components are copied into a WPF colour.
            return System.Windows.Media.Color.FromArgb(colorInfo.Color.A, colorInfo.Color.R, colorInfo.Color.G, colorInfo.Color.B);
        }
        /// <summary>
        /// 当分区预览颜色发生变化时触发（选中颜色 / 同步切换 / 外部下发）
        /// </summary>
        public event EventHandler? RegionPreviewColorsChanged;

        /// <summary>
        /// Maps a module to its colour slot. KeyboardLED and any other module read zone A, or the
        /// first palette colour when zone A is null.
        /// </summary>
        private ColorInfo? GetZoneColor(EnumLEDModule zone) => zone switch
        {
            EnumLEDModule.MultiZone_LightBar_ZoneA => _colorA,
            EnumLEDModule.MultiZone_LightBar_ZoneB => _colorB,
            EnumLEDModule.MultiZone_LightBar_ZoneC => _colorC,
            EnumLEDModule.MultiZone_LightBar_ZoneD => _colorD,
            EnumLEDModule.LightBar => _colorLightBar,
            _ => _colorA ?? SupportedColors?.FirstOrDefault()
        };

        private void SetZoneColor(EnumLEDModule zone, ColorInfo? color)
        {
            switch (zone)
            {
                case EnumLEDModule.MultiZone_LightBar_ZoneA: _colorA = color; break;
                case EnumLEDModule.MultiZone_LightBar_ZoneB: _colorB = color; break;
                case EnumLEDModule.MultiZone_LightBar_ZoneC: _colorC = color; break;
                case EnumLEDModule.MultiZone_LightBar_ZoneD: _colorD = color; break;
                case EnumLEDModule.LightBar: _colorLightBar = color; break;
                // As in GetZoneColor, any module that is not a zone or the light bar writes zone
                // A.
                default: _colorA = color; break;
            }
        }

        private ColorInfo? MatchColor(ColorInfo? color)
        {
            // With no input colour or no palette, the input is returned unchanged.
            if (color == null || SupportedColors == null)
                return color;

            // The palette entry with the same Text is returned; a colour not in the palette is
            // kept as given.
            return SupportedColors.FirstOrDefault(c => c?.Text == color.Text) ?? color;
        }

        private void DebounceApply()
        {
            // The preview event fires even during a load, so region previews follow device-side
            // changes as well.
            RegionPreviewColorsChanged?.Invoke(this, EventArgs.Empty);

            if (_suppressApply)
                return;

            // Disposing the pending timer cancels its send. For example, three brightness changes
            // within 100 ms give one send 200 ms after the last change.
            _debounceTimer?.Dispose();
            // A one-shot timer: period Infinite means ApplyLedSettings runs once, on a thread-pool
            // thread, not on the UI thread.
            _debounceTimer = new Timer(_ => ApplyLedSettings(), null, DebounceDelay, Timeout.Infinite);
        }

        private void ApplyLedSettings()
        {
            MultiZone_LightBarConfig config;
            lock (_configLock)
            {
                // The flag is checked again under the lock, so a timer that fires during a load
                // sends nothing.
                if (_control == null || _suppressApply)
                    return;

                // AlwaysOff always sends brightness 0, whatever the slider shows.
                uint bri = SelectedAura == EnumAura.AlwaysOff ? 0 : Brightness;
                if (bri > 0) _lastBri = bri;

                // Speed 0 is replaced by the last non-zero speed. For example, Speed 0 with
                // _lastSpeed 3 sends 3.
                uint speed = Speed > 0 ? Speed : _lastSpeed;
                if (speed > 0) _lastSpeed = speed;

                var zoneA = _colorA;
                var zoneB = _colorB;
                var zoneC = _colorC;
                var zoneD = _colorD;
                var barColor = _colorLightBar;

                // In sync mode all five slots are sent the colour of the slot being edited, even
                // if the stored fields differ.
                if (IsSync)
                {
                    var c = GetZoneColor(_selectedZone);
                    zoneA = c;
                    zoneB = c;
                    zoneC = c;
                    zoneD = c;
                    barColor = c;
                }

                config = new MultiZone_LightBarConfig
                {
                    KeyboardAuraMode = SelectedAura,
                    KeyboardBrightness = bri,
                    KeyboardLEDSpeed = speed,
                    IsSync = IsSync,
                    KeyboardAZoneLEDColor = zoneA,
                    KeyboardBZoneLEDColor = zoneB,
                    KeyboardCZoneLEDColor = zoneC,
                    KeyboardDZoneLEDColor = zoneD,
                    LightBarLEDColor = barColor,
                };
            }

            // The device call is made after the lock is released, so it does not block an incoming
            // device update.
            _control.SetMultiZone_LightBarLEDInfo(config);
        }

        private void OnLEDConfigChanged(object? sender, INotebookLEDConfig e)
        {
            // Configurations of other LED types are ignored.
            if (e is not MultiZone_LightBarConfig config)
                return;

            // The lock is held for the whole update, so ApplyLedSettings cannot snapshot a
            // half-applied state.
            Monitor.Enter(_configLock);
            // Fields are written directly, and the flag stops any DebounceApply reached from here
            // from sending the device's own state back.
            _suppressApply = true;
            try
            {
                if (config.KeyboardAuraMode.HasValue && _selectedAura != config.KeyboardAuraMode.Value)
                {
                    _selectedAura = config.KeyboardAuraMode.Value;
                    OnPropertyChanged(nameof(SelectedAura));
                    OnPropertyChanged(nameof(CurAuraIdx));
                    OnPropertyChanged(nameof(IsColorPickerVisible));
                    OnPropertyChanged(nameof(IsBriVisbile));
                    OnPropertyChanged(nameof(IsSpeedVisible));
                    OnPropertyChanged(nameof(IsModuleTabVisible));
                    OnPropertyChanged(nameof(IsModuleTabEnabled));
                }

                // A null field in the incoming config leaves the current value unchanged. Non-zero
                // values also refresh the remembered fallback.
                if (config.KeyboardBrightness.HasValue && _brightness != config.KeyboardBrightness.Value)
                {
                    _brightness = config.KeyboardBrightness.Value;
                    if (_brightness > 0) _lastBri = _brightness;
                    OnPropertyChanged(nameof(Brightness));
                }

                if (config.KeyboardLEDSpeed.HasValue && _speed != config.KeyboardLEDSpeed.Value)
                {
                    _speed = config.KeyboardLEDSpeed.Value;
                    if (_speed > 0) _lastSpeed = _speed;
                    OnPropertyChanged(nameof(Speed));
                }

                // When the device changes sync, the starting tab is chosen again so the tabs match
                // the new mode.
                if (config.IsSync.HasValue && _isSync != config.IsSync.Value)
                {
                    _isSync = config.IsSync.Value;
                    OnPropertyChanged(nameof(IsSync));
                    OnPropertyChanged(nameof(IsModuleTabEnabled));
                    // SelectInitialTab also reloads the picker. RefreshColorFromSelectedZone below
                    // reloads it again after the colours are applied.
                    SelectInitialTab(_isSync);
                }

                // Only colours present in the config replace the stored ones, and each is matched
                // to its palette entry.
                if (config.KeyboardAZoneLEDColor != null) _colorA = MatchColor(config.KeyboardAZoneLEDColor);
                if (config.KeyboardBZoneLEDColor != null) _colorB = MatchColor(config.KeyboardBZoneLEDColor);
                if (config.KeyboardCZoneLEDColor != null) _colorC = MatchColor(config.KeyboardCZoneLEDColor);
                if (config.KeyboardDZoneLEDColor != null) _colorD = MatchColor(config.KeyboardDZoneLEDColor);
                if (config.LightBarLEDColor != null) _colorLightBar = MatchColor(config.LightBarLEDColor);

                // The picker, the palette index and the region previews are refreshed from the
                // possibly new colour of the slot being edited.
                RefreshColorFromSelectedZone();
            }
            finally
            {
                // The flag is cleared before the lock is released, so a timer waiting on the lock
                // sees it false and can send later changes.
                _suppressApply = false;
                Monitor.Exit(_configLock);
            }
        }

        public void Dispose()
        {
            // The handler is detached only when a control exists, which matches where Initialize
            // attached it.
            if (_control != null)
                _control.OnLEDConfigChanged -= OnLEDConfigChanged;

            // Disposing the timer cancels a pending send. The auto-off view model created in
            // Initialize is disposed with this object.
            _debounceTimer?.Dispose();
            AutoOffViewModel?.Dispose();
        }

        #endregion
    }
}
