/*
 * Presents a keyboard backlight view model that reads the device's LED capabilities and saved
 * state, shows them as aura mode, brightness, zone tabs and a palette colour, and sends user edits
 * back to the device. Initialize must run first: it subscribes to device change events, builds the
 * aura options and zone tabs, and loads the saved config with sending switched off. Each
 * user-facing setter updates the fields and calls DebounceApply, which resets a 200 ms one-shot
 * timer; only the last edit in a burst reaches ApplyLedSettings. Device-side changes come in
 * through OnLEDConfigChanged and are mirrored into the fields with sending suppressed. Three zone
 * colour fields are shared by the tabs, the palette and the preview, and sync mode copies one
 * colour into all three.
 */
using evreNia.Notebook.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Media;

namespace evreNia.Notebook.Common.ViewModel
{
    public class Quanta_26LEDViewModel : NotebookViewModelBase, System.IDisposable
    {
        /// <summary>
        /// Due time in milliseconds for the one-shot debounce timer. For example, three brightness
        /// changes 50 ms apart restart the timer each time, so only one send happens, 200 ms after
        /// the last change.
        /// </summary>
        private const int DebounceDelay = 200;
        /// <summary>
        /// Null when the API passed in does not implement this control interface; Initialize then
        /// reports the feature as unsupported.
        /// </summary>
        private readonly IQuanta_26LEDControl _control;

        private System.Threading.Timer _debounceTimer;
        /// <summary>
        /// While true, DebounceApply and ApplyLedSettings send nothing. It is set around Initialize
        /// and around mirroring device events, so values written there are not echoed back to the
        /// device.
        /// </summary>
        private bool _suppressApply;
        /// <summary>
        /// Last non-zero brightness that was sent or received. If a keyboard without colour support
        /// is switched On while brightness is 0, this value is restored; before any non-zero value
        /// is seen it is 2.
        /// </summary>
        private uint _lastBri = 2;
        /// <summary>
        /// Set while RefreshColorFromSelectedZone pushes a stored colour to the palette, so a
        /// write-back of PaletteColor during that notification is not treated as a user pick.
        /// </summary>
        private bool _suppressPaletteSync;
        /// <summary>
        /// Flags of the modules the device reports. They decide which tabs BuildModuleTabs creates
        /// and whether the sync toggle is shown.
        /// </summary>
        private EnumLEDModule _supportedModule;
        /// <summary>
        /// Zone whose colour the palette currently edits. The sync tab maps to zone A, so this
        /// field only ever holds A, B or C.
        /// </summary>
        private EnumLEDModule _selectedZone = EnumLEDModule.KeyBacklightA;

        /// <summary>
        /// Per-zone colours. In sync mode SyncZoneColors makes all three refer to the same
        /// ColorInfo instance.
        /// </summary>
        private ColorInfo _colorA;
        private ColorInfo _colorB;
        private ColorInfo _colorC;

        public Quanta_26LEDViewModel(INotebookAPI notebookAPI)
        {
            // The `as` cast gives null instead of throwing when the API lacks this interface.
            _control = notebookAPI as IQuanta_26LEDControl;
        }

        #region 支持状态

        private bool _isSupported;
        public bool IsSupported
        {
            get => _isSupported;
            set => SetProperty(ref _isSupported, value);
        }

        private bool _isColorSupported;
        public bool IsColorSupported
        {
            get => _isColorSupported;
            set => SetProperty(ref _isColorSupported, value);
        }

        #endregion

        #region Module Tab (KeyboardAZone / B / C)

        /// <summary>
        /// Zone tabs are only worth showing when there is more than one of them and the aura is On;
        /// in other modes a single colour or no colour applies.
        /// </summary>
        public bool IsModuleTabVisible => SubLEDModels?.Count > 1 &&
                                          SelectedAura == EnumAura.On;

        /// <summary>
        /// Tabs stay disabled in sync mode, where all zones share one colour.
        /// </summary>
        public bool IsModuleTabEnable => SelectedAura == EnumAura.On && !IsSync;

        private List<QuantaLedModuleTab> _subLEDModels;
        public List<QuantaLedModuleTab> SubLEDModels
        {
            get => _subLEDModels;
            set => SetProperty(ref _subLEDModels, value);
        }

        private QuantaLedModuleTab _selectedLED;
        public QuantaLedModuleTab SelectedLED
        {
            get => _selectedLED;
            set
            {
                // Only a real change with a non-null tab reacts. Re-assigning the same tab does
                // nothing and triggers no send.
                if (SetProperty(ref _selectedLED, value) && value != null)
                {
                    NotifyMultiZoneRelated();
                    if (value.Module == EnumLEDModule.AuraSyncKeyboard)
                    {
                        // _isSync is written directly rather than through IsSync. The IsSync
                        // setter would call SelectTabByModule and SyncZoneColors, re-enter tab
                        // selection and overwrite the zone colours.
                        if (!_isSync)
                        {
                            _isSync = true;
                            OnPropertyChanged(nameof(IsSync));
                            OnPropertyChanged(nameof(IsModuleTabEnable));
                        }

                        // The sync tab edits the colour of zone A, because GetZoneColor treats
                        // anything that is not B or C as A.
                        _selectedZone = EnumLEDModule.KeyBacklightA;
                        RefreshColorFromSelectedZone();
                    }
                    else if (IsZoneModule(value.Module))
                    {
                        _selectedZone = value.Module;
                        RefreshColorFromSelectedZone();
                    }
                    DebounceApply();
                }
            }
        }

        public bool IsMultiZoneMode => IsZoneModule(SelectedLED?.Module);
        
        private bool _isSync = true;
        public bool IsSync
        {
            get => _isSync;
            set
            {
                if (SetProperty(ref _isSync, value))
                {
                    if (value)
                    {
                        // Colours are copied from the zone that was active before the tab switch.
                        // SelectTabByModule then resets _selectedZone to A. For example, with zone
                        // B red, turning sync on makes A, B and C red.
                        SyncZoneColors();
                        SelectTabByModule(EnumLEDModule.AuraSyncKeyboard);
                    }
                    else
                    {
                        // After sync, _selectedZone is A, so turning sync off lands on the zone A
                        // tab. If that tab does not exist, SelectTabByModule leaves the selection
                        // unchanged.
                        EnumLEDModule targetZone = IsZoneModule(_selectedZone) ? _selectedZone : EnumLEDModule.KeyBacklightA;
                        SelectTabByModule(targetZone);
                    }

                    OnPropertyChanged(nameof(IsModuleTabEnable));

                    // SelectTabByModule does not update the colour itself, so the palette and
                    // preview are refreshed here after the zone has moved.
                    RefreshColorFromSelectedZone();
                    DebounceApply();
                }
            }
        }

        public bool IsSyncVisible => IsColorSupported && HasMultiZoneSupport();
        public string SyncColorLabel => NotebookResources.AuraSync;
        public EnumLEDModule SelectedZone
        {
            get => _selectedZone; 
            set
            {
                // Changing the zone only reloads the palette from that zone's stored colour.
                // Nothing is sent to the device.
                if (SetProperty(ref _selectedZone, value))
                {
                    RefreshColorFromSelectedZone();
                }
            }
        }

        #endregion

        #region 亮度

        private uint _brightness;
        public uint Brightness
        {
            get => _brightness;
            set
            {
                if (SetProperty(ref _brightness, value))
                    DebounceApply();
            }
        }

        private uint _maxBrightness;
        public uint MaxBrightness
        {
            get => _maxBrightness;
            set => SetProperty(ref _maxBrightness, value);
        }

        #endregion

        #region 光效模式

        private EnumAura _selectedAura;
        public EnumAura SelectedAura
        {
            get => _selectedAura;
            set
            {
                if (SetProperty(ref _selectedAura, value))
                {
                    // Only the non-colour path restores the remembered brightness. Switching to On
                    // with 0 brightness would otherwise leave the backlight dark.
                    if (!IsColorSupported && value == EnumAura.On && _brightness == 0)
                    {
                        _brightness = _lastBri;
                        OnPropertyChanged(nameof(Brightness));
                    }
                    
                    OnPropertyChanged(nameof(CurAuraIdx));
                    OnPropertyChanged(nameof(IsColorEnabled));
                    OnPropertyChanged(nameof(IsBriVisbile));
                    OnPropertyChanged(nameof(IsModuleTabVisible));
                    OnPropertyChanged(nameof(IsModuleTabEnable));
                    DebounceApply();
                }
            }
        }

        public bool IsColorEnabled => IsColorSupported &&
                                      (SelectedAura == EnumAura.On || SelectedAura == EnumAura.Breath);

        public bool IsBriVisbile => SelectedAura != EnumAura.Off;

        private List<AuraOption> _supportedAuraOptions;
        public List<AuraOption> SupportedAuraOptions
        {
            get => _supportedAuraOptions;
            set => SetProperty(ref _supportedAuraOptions, value);
        }

        public int CurAuraIdx
        {
            // The index is the position in SupportedAuraOptions, which follows the order of
            // BuildAuraOptions. For example, with Off|On|Breath supported and Breath selected, the
            // index is 2; an aura not in the list gives -1.
            get => SupportedAuraOptions?.FindIndex(a => a.Aura == SelectedAura) ?? -1;
            set
            {
                // Out-of-range indices such as -1 are ignored, so a cleared selection in the view
                // does not change the aura.
                if (value >= 0 && SupportedAuraOptions != null &&
                    value < SupportedAuraOptions.Count)
                    SelectedAura = SupportedAuraOptions[value].Aura;
            }
        }

        #endregion

        #region 调色板

        private Color _paletteColor;
        public Color PaletteColor
        {
            get => _paletteColor;
            set
            {
                // The equality check stops the notification raised below from looping when the
                // view writes the same colour back.
                if (_paletteColor == value) return;
                _paletteColor = value;
                OnPropertyChanged(nameof(PaletteColor));
                // The field and the notification are updated even when suppressed; only the
                // conversion into a zone colour and the send are skipped.
                if (_suppressPaletteSync || _suppressApply) return;
                ApplyPaletteColor(value);
            }
        }

        private ColorInfo[] _supportedColors;
        public ColorInfo[] SupportedColors
        {
            get => _supportedColors;
            set => SetProperty(ref _supportedColors, value);
        }

        #endregion

        #region 颜色选择 (内部使用，UI 通过调色板间接设置)

        private ColorInfo _selectedColor;
        public ColorInfo SelectedColor
        {
            get => _selectedColor;
            set
            {
                // The chosen colour is stored into the active zone before syncing. SyncZoneColors
                // copies from that same zone, so sync mode spreads the new colour to all three.
                if (SetProperty(ref _selectedColor, value))
                {
                    SetZoneColor(_selectedZone, value);
                    if (IsSync)
                        SyncZoneColors();
                    DebounceApply();
                }
            }
        }

        #endregion

        public string TitleText => NotebookResources.KeyboardLED;

        #region 初始化

        public void Initialize(
            NotebookCapabilities capabilities,
            NotebookState notebookState)
        {
            // Without the control interface the view only reports unsupported. No event is
            // subscribed and no state is loaded.
            if (_control == null)
            {
                IsSupported = false;
                return;
            }

            IsSupported = true;
            _control.OnLEDConfigChanged += OnLEDConfigChanged;

            var subLED = capabilities.LEDExCapabilities as Quanta_26LEDCapabilities;

            // Colour support depends only on the extended capabilities supplying a colour list.
            // Mode, brightness limit and module set fall back to the generic capability fields
            // when that object is absent.
            IsColorSupported = subLED?.SupportedKeyboardColors != null;
            _supportedModule = subLED?.SupportedModule ?? capabilities.SupportedLEDModule;
            MaxBrightness = subLED?.MaxBrightness ?? capabilities.MaxKeyboardBrightness;

            if (IsColorSupported)
            {
                // SupportedColors has to be set before the MatchColor calls below, which look up
                // saved colours in this list.
                SupportedColors = subLED.SupportedKeyboardColors;
            }

            BuildAuraOptions(subLED?.SupportedKeyboardAura ?? capabilities.SupportedKeyboardAura);
            // Tabs must exist before SelectInitialTab runs further down.
            BuildModuleTabs();

            var quantaConfig = notebookState?.NotebookLEDConfig as Quanta_26LEDConfig;
            if (quantaConfig == null)
                throw new Exception("InCorrect notebookState");

            // Fields are written directly inside this block, so none of the setters' DebounceApply
            // or tab logic runs during loading.
            _suppressApply = true;
            try
            {
                _selectedAura = quantaConfig.KeyboardAuraMode ?? EnumAura.Off;
                _brightness = quantaConfig.KeyboardBrightness ?? 0;
                if (_brightness > 0)
                {
                    _lastBri = _brightness;
                }
                // A missing IsSync value counts as sync on; only an explicit false starts in
                // per-zone mode.
                _isSync = quantaConfig.IsSync != false;
                _colorA = MatchColor(quantaConfig.KeyboardAZoneLEDColor);
                _colorB = MatchColor(quantaConfig.KeyboardBZoneLEDColor);
                _colorC = MatchColor(quantaConfig.KeyboardCZoneLEDColor);
                // 恢复保存的颜色，否则用第一个支持的颜色
                if (_colorA == null && SupportedColors != null && SupportedColors.Length > 0)
                    _colorA = SupportedColors[0];
                // Missing B or C colours copy zone A, so every zone has a colour whenever A does.
                if (_colorB == null) _colorB = _colorA;
                if (_colorC == null) _colorC = _colorA;

                SelectInitialTab(_isSync);
            }
            finally
            {
                _suppressApply = false;
            }

            // Notifications are raised only after all fields are consistent and suppression has
            // been lifted.
            OnPropertyChanged(nameof(SelectedAura));
            OnPropertyChanged(nameof(Brightness));
            OnPropertyChanged(nameof(IsSync));
            OnPropertyChanged(nameof(IsColorEnabled));
            OnPropertyChanged(nameof(IsBriVisbile));
            OnPropertyChanged(nameof(CurAuraIdx));
            OnPropertyChanged(nameof(IsModuleTabVisible));
            NotifyMultiZoneRelated();
        }

        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
            OnPropertyChanged(nameof(SyncColorLabel));
            // Remember which module was selected before the tab list is rebuilt with new instances
            // and new names.
            var currentModule = SelectedLED?.Module ?? EnumLEDModule.AuraSyncKeyboard;
            BuildModuleTabs();
            var match = SubLEDModels?.FirstOrDefault(t => t.Module == currentModule)
                        ?? SubLEDModels?.FirstOrDefault();
            if (match != null)
            {
                // The backing field is set directly so that reselecting the tab does not run the
                // SelectedLED setter, which would move zones and schedule a send. If the old
                // module is missing, the first tab is used.
                _selectedLED = match;
                OnPropertyChanged(nameof(SelectedLED));
            }

            if (SupportedAuraOptions != null)
            {
                foreach (var opt in SupportedAuraOptions)
                {
                    opt.Refresh();
                }
            }
        }

        private void BuildModuleTabs()
        {
            var modules = new List<QuantaLedModuleTab>();

            // Tab order is fixed as sync, A, B, C. A device with several zone flags therefore gets
            // a tab per zone plus an optional sync tab.
            if (_supportedModule.HasFlag(EnumLEDModule.AuraSyncKeyboard))
            {
                modules.Add(new QuantaLedModuleTab
                {
                    Module = EnumLEDModule.AuraSyncKeyboard,
                    NameFunc = () => NotebookResources.KeyboardLED
                });
            }

            if (_supportedModule.HasFlag(EnumLEDModule.KeyBacklightA))
            {
                modules.Add(new QuantaLedModuleTab
                {
                    Module = EnumLEDModule.KeyBacklightA,
                    NameFunc = () => NotebookResources.KeyboardAZone
                });
            }

            if (_supportedModule.HasFlag(EnumLEDModule.KeyBacklightB))
            {
                modules.Add(new QuantaLedModuleTab
                {
                    Module = EnumLEDModule.KeyBacklightB,
                    NameFunc = () => NotebookResources.KeyboardBZone
                });
            }

            if (_supportedModule.HasFlag(EnumLEDModule.KeyBacklightC))
            {
                modules.Add(new QuantaLedModuleTab
                {
                    Module = EnumLEDModule.KeyBacklightC,
                    NameFunc = () => NotebookResources.KeyboardCZone
                });
            }

            SubLEDModels = modules;
            OnPropertyChanged(nameof(IsModuleTabVisible));
            NotifyMultiZoneRelated();
        }

        private void BuildAuraOptions(EnumAura supportedAuras)
        {
            // Options are added in a fixed order. This order sets the indices that CurAuraIdx
            // reads and writes.
            var options = new List<AuraOption>();

            if (supportedAuras.HasFlag(EnumAura.Off))
            {
                options.Add(new AuraOption
                {
                    Aura = EnumAura.Off,
                    NameFunc = () => NotebookResources.SwitchOff
                });
            }

            if (supportedAuras.HasFlag(EnumAura.On))
            {
                options.Add(new AuraOption
                {
                    Aura = EnumAura.On,
                    NameFunc = () => NotebookResources.SwitchOn
                });
            }

            if (supportedAuras.HasFlag(EnumAura.Breath))
            {
                options.Add(new AuraOption
                {
                    Aura = EnumAura.Breath,
                    NameFunc = () => NotebookResources.LEDBreath
                });
            }

            if (supportedAuras.HasFlag(EnumAura.Scroll))
            {
                options.Add(new AuraOption
                {
                    Aura = EnumAura.Scroll,
                    NameFunc = () => NotebookResources.Loop
                });
            }

            if (supportedAuras.HasFlag(EnumAura.Flashing))
            {
                options.Add(new AuraOption
                {
                    Aura = EnumAura.Flashing,
                    NameFunc = () => NotebookResources.Flash
                });
            }

            if (supportedAuras.HasFlag(EnumAura.Statis))
            {
                options.Add(new AuraOption
                {
                    Aura = EnumAura.Statis,
                    NameFunc = () => NotebookResources.LEDGradual
                });
            }

            SupportedAuraOptions = options;
        }

        /// <summary>
        /// True when the device has at least one addressable zone; the sync toggle is only visible
        /// then.
        /// </summary>
        private bool HasMultiZoneSupport()
        {
            return _supportedModule.HasFlag(EnumLEDModule.KeyBacklightA) ||
                   _supportedModule.HasFlag(EnumLEDModule.KeyBacklightB) ||
                   _supportedModule.HasFlag(EnumLEDModule.KeyBacklightC);
        }

        /// <summary>
        /// Takes a nullable value so a missing SelectedLED counts as not a zone.
        /// </summary>
        private static bool IsZoneModule(EnumLEDModule? module)
        {
            return module == EnumLEDModule.KeyBacklightA ||
                   module == EnumLEDModule.KeyBacklightB ||
                   module == EnumLEDModule.KeyBacklightC;
        }

        private void SelectInitialTab(bool sync)
        {
            // Fallback chain: the requested tab, then any zone tab, then the first tab. For
            // example, when sync is requested but the device has no sync tab, the first zone tab
            // is chosen and _isSync becomes false below.
            var targetModule = sync ? EnumLEDModule.AuraSyncKeyboard : EnumLEDModule.KeyBacklightA;
            var match = SubLEDModels?.FirstOrDefault(t => t.Module == targetModule)
                        ?? SubLEDModels?.FirstOrDefault(t => IsZoneModule(t.Module))
                        ?? SubLEDModels?.FirstOrDefault();
            if (match == null)
            {
                // With no tabs at all the selection, sync flag and colour stay as they were.
                return;
            }

            _selectedLED = match;
            OnPropertyChanged(nameof(SelectedLED));
            if (match.Module == EnumLEDModule.AuraSyncKeyboard)
            {
                _isSync = true;
                _selectedZone = EnumLEDModule.KeyBacklightA;
            }
            else if (IsZoneModule(match.Module))
            {
                _isSync = false;
                _selectedZone = match.Module;
            }

            // Loads the colour of the resolved zone into the palette and preview.
            RefreshColorFromSelectedZone();
            NotifyMultiZoneRelated();
        }

        private void SelectTabByModule(EnumLEDModule module)
        {
            // Selects silently and does not refresh the colour; callers such as the IsSync setter
            // call RefreshColorFromSelectedZone afterwards.
            var match = SubLEDModels?.FirstOrDefault(t => t.Module == module);
            if (match == null)
            {
                return;
            }

            _selectedLED = match;
            OnPropertyChanged(nameof(SelectedLED));
            NotifyMultiZoneRelated();
            if (match.Module == EnumLEDModule.AuraSyncKeyboard)
            {
                _selectedZone = EnumLEDModule.KeyBacklightA;
            }
            else if (IsZoneModule(match.Module))
            {
                _selectedZone = match.Module;
            }
        }

        private void NotifyMultiZoneRelated()
        {
            OnPropertyChanged(nameof(IsMultiZoneMode));
            OnPropertyChanged(nameof(IsSyncVisible));
        }

        private void SyncZoneColors()
        {
            // The source is the active zone's colour. After this call all three fields hold the
            // same instance, or null when that zone has none.
            var sourceColor = GetZoneColor(_selectedZone);
            _colorA = sourceColor;
            _colorB = sourceColor;
            _colorC = sourceColor;
        }

        private void RefreshColorFromSelectedZone()
        {
            var color = GetZoneColor(_selectedZone);
            // The backing field is written instead of the SelectedColor setter, which would store
            // the colour into a zone again and schedule a send.
            _selectedColor = color;
            _suppressPaletteSync = true;
            try
            {
                UpdatePaletteColorFromColorInfo(color);
            }
            finally
            {
                _suppressPaletteSync = false;
            }
            OnPropertyChanged(nameof(SelectedColor));
            // Raised here as well as in DebounceApply, because changing zones alters the preview
            // without any send.
            RegionPreviewColorsChanged?.Invoke(this, System.EventArgs.Empty);
        }

        #endregion

        #region 调色板同步 + 区域预览色

        public void OnPaletteColorChanged(Color color)
        {
            PaletteColor = color;
        }

        private void UpdatePaletteColorFromColorInfo(ColorInfo color)
        {
            // A null zone colour leaves the palette showing its previous value.
            if (color == null) return;
            // The device colour is used when its alpha is non-zero, otherwise the display colour.
            // FromRgb drops alpha, so the palette is always opaque.
            var sdkColor = color.SDKColor.A != 0 ? color.SDKColor : color.Color;
            _paletteColor = Color.FromRgb(sdkColor.R, sdkColor.G, sdkColor.B);
            OnPropertyChanged(nameof(PaletteColor));
        }

        private void ApplyPaletteColor(Color color)
        {
            // The colour stored for the zone comes from the palette RGB rather than a ColorInfo,
            // so it has to be mapped back to a supported colour where possible.
            var matched = MatchColorFromRgb(color.R, color.G, color.B);
            _selectedColor = matched;
            SetZoneColor(_selectedZone, matched);
            if (IsSync)
                SyncZoneColors();
            OnPropertyChanged(nameof(SelectedColor));
            DebounceApply();
        }

        private ColorInfo MatchColorFromRgb(byte r, byte g, byte b)
        {
            if (SupportedColors != null)
            {
                foreach (var c in SupportedColors)
                {
                    var sc = c.SDKColor;
                    // Matching compares device colour channels, the same values the palette
                    // prefers to show. A preset shown in the palette therefore maps back to its
                    // own instance; alpha is ignored.
                    if (sc.R == r && sc.G == g && sc.B == b)
                        return c;
                }
            }
            var custom = System.Drawing.Color.FromArgb(r, g, b);
            // Any RGB not in the list becomes a new ColorInfo with empty text, using the picked
            // colour for both display and device values.
            return new ColorInfo("", custom, custom);
        }

        public Color? GetRegionPreviewColor(EnumLEDModule module)
        {
            // Modules without a tab have no preview, so the view can hide those regions.
            if (SubLEDModels == null || !SubLEDModels.Any(t => t.Module == module))
            {
                return null;
            }

            // The sync module falls through to zone A in GetZoneColor.
            ColorInfo color = GetZoneColor(module);
            // A fully transparent display colour is treated as no preview, just like a missing
            // colour.
            if (color == null || color.Color.A == 0)
            {
                return null;
            }

            return Color.FromArgb(color.Color.A, color.Color.R, color.Color.G, color.Color.B);
        }

        public event System.EventHandler RegionPreviewColorsChanged;

        private ColorInfo GetZoneColor(EnumLEDModule zone)
        {
            switch (zone)
            {
                // Any module other than B or C, including the sync module, reads zone A.
                case EnumLEDModule.KeyBacklightB:
                    return _colorB;
                case EnumLEDModule.KeyBacklightC:
                    return _colorC;
                default:
                    return _colorA;
            }
        }

        private void SetZoneColor(EnumLEDModule zone, ColorInfo color)
        {
            switch (zone)
            {
                case EnumLEDModule.KeyBacklightB:
                    _colorB = color;
                    break;
                case EnumLEDModule.KeyBacklightC:
                    _colorC = color;
                    break;
                default:
                    _colorA = color;
                    break;
            }
        }

        private ColorInfo MatchColor(ColorInfo color)
        {
            if (color == null || SupportedColors == null)
                return color;
            // Saved colours are matched to supported entries by Text, so the stored value refers
            // to the same instance as the list. If no entry matches, the incoming object is kept
            // unchanged.
            return SupportedColors.FirstOrDefault(c => c?.Text == color.Text) ?? color;
        }
        #endregion

        #region 防抖下发

        private void DebounceApply()
        {
            // The preview is raised before the suppression check, so it updates during loading and
            // device mirroring even though nothing is sent.
            RegionPreviewColorsChanged?.Invoke(this, System.EventArgs.Empty);
            if (_suppressApply) return;
            // Disposing the pending timer is what restarts the delay on each call.
            _debounceTimer?.Dispose();
            // The caller's context is captured now because the timer callback runs on a pool
            // thread. Posting back lets ApplyLedSettings and the property reads it makes run on
            // the thread that scheduled them; with no context they run on the pool thread.
            var context = SynchronizationContext.Current;
            _debounceTimer = new System.Threading.Timer(_ =>
            {
                if (context != null)
                    context.Post(__ => ApplyLedSettings(), null);
                else
                    ApplyLedSettings();
            }, null,DebounceDelay, System.Threading.Timeout.Infinite);

        }
        
        /// <summary>
        /// Runs on the scheduling thread's context once the pause ends. It rereads the current fields rather than
        /// capturing values, so whatever the view holds at that moment is what gets sent. It
        /// returns without sending while a hardware update is being mirrored into the view.
        /// </summary>
        private void ApplyLedSettings()
        {
            if (_control == null || _suppressApply) return;

            if (IsColorSupported)
            {
                // Off is sent as brightness 0, but the Brightness property keeps its value, so the
                // slider position survives the Off state.
                uint br = this.SelectedAura == EnumAura.Off ? 0u : this.Brightness;
                if (br > 0) _lastBri = br;
                var zoneColor = _colorA;
                if (_isSync && this.SelectedZone != EnumLEDModule.KeyBacklightA)
                {
                    // In sync mode SyncZoneColors has already made the zones equal. The active
                    // zone's colour is sent for all three zones.
                    zoneColor = this.SelectedZone == EnumLEDModule.KeyBacklightB ? _colorB : _colorC;
                }
                _control.SetLEDInfo(new Quanta_26LEDConfig
                {
                    KeyboardAuraMode = this.SelectedAura,
                    KeyboardBrightness = br,
                    IsSync = _isSync,
                    KeyboardAZoneLEDColor = zoneColor,
                    KeyboardBZoneLEDColor = _isSync ? zoneColor : _colorB,
                    KeyboardCZoneLEDColor = _isSync ? zoneColor : _colorC
                });
            }
            else
            {
                uint br = this.SelectedAura == EnumAura.Off ? 0u : this.Brightness;
                if (br > 0) _lastBri = br;
                // Keyboards without colour support only get brightness. Mode is expressed as 0 for
                // Off.
                _control.SetKeyBri(br);
            }
        }
        private void OnLEDConfigChanged(object sender, INotebookLEDConfig e)
        {
            // Config types other than this model's are ignored.
            if (!(e is Quanta_26LEDConfig ledConfig))
                return;

            // Everything written below is device state. Suppression keeps any DebounceApply
            // reached from here, for example through SelectInitialTab, from sending it back.
            _suppressApply = true;
            try
            {
                // A null field means the device did not report it and the current value is kept. A
                // notification is only raised when the value actually changed.
                if (ledConfig.KeyboardAuraMode != null && _selectedAura != ledConfig.KeyboardAuraMode.Value)
                {
                    _selectedAura = ledConfig.KeyboardAuraMode.Value;
                    OnPropertyChanged(nameof(SelectedAura));
                    OnPropertyChanged(nameof(CurAuraIdx));
                    OnPropertyChanged(nameof(IsColorEnabled));
                    OnPropertyChanged(nameof(IsBriVisbile));
                    OnPropertyChanged(nameof(IsModuleTabVisible));
                    OnPropertyChanged(nameof(IsModuleTabEnable));
                }

                var brightness = ledConfig.KeyboardBrightness;
                if (brightness != null && _brightness != brightness.Value)
                {
                    _brightness = brightness.Value;
                    if (_brightness > 0)
                    {
                        _lastBri = _brightness;
                    }
                    OnPropertyChanged(nameof(Brightness));
                }

                if (ledConfig.IsSync != null && _isSync != ledConfig.IsSync.Value)
                {
                    _isSync = ledConfig.IsSync.Value;
                    OnPropertyChanged(nameof(IsSync));
                    OnPropertyChanged(nameof(IsModuleTabEnable));
                    // Moves to the sync tab or a zone tab so the view matches the new sync flag,
                    // with the same fallbacks as during loading.
                    SelectInitialTab(_isSync);
                }

                // Colours are ignored on keyboards without colour support. Each reported colour is
                // mapped to a supported entry before the palette is reloaded from the active zone.
                if (IsColorSupported)
                {
                    if (ledConfig.KeyboardAZoneLEDColor != null)
                    {
                        _colorA = MatchColor(ledConfig.KeyboardAZoneLEDColor);
                    }
                    if (ledConfig.KeyboardBZoneLEDColor != null)
                    {
                        _colorB = MatchColor(ledConfig.KeyboardBZoneLEDColor);
                    }
                    if (ledConfig.KeyboardCZoneLEDColor != null)
                    {
                        _colorC = MatchColor(ledConfig.KeyboardCZoneLEDColor);
                    }
                    RefreshColorFromSelectedZone();
                }
            }
            finally
            {
                _suppressApply = false;
            }
        }
        public void Dispose()
        {
            // Unsubscribing stops device events from reaching a disposed view model. Disposing the
            // timer cancels a send that has not fired yet.
            if (_control != null)
                _control.OnLEDConfigChanged -= OnLEDConfigChanged;
            _debounceTimer?.Dispose();
        }

        #endregion
    }

    public class QuantaLedModuleTab : NotebookViewModelBase
    {
        public EnumLEDModule Module { get; set; }
        public Func<string> NameFunc { get; set; }

        /// <summary>
        /// The name is evaluated on every read, so the current language is used. The enum name is
        /// used when no name function is set.
        /// </summary>
        public string Text => NameFunc?.Invoke() ?? Module.ToString();

        /// <summary>
        /// Raises a change for Text so the view rereads the name after a language switch.
        /// </summary>
        public void Refresh() => OnPropertyChanged(nameof(Text));
    }
}
