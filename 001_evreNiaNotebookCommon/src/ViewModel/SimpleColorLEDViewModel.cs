/*
 * Drives one LED module, keyboard or ambient logo, through a notebook API object that may offer
 * white-only LED control, simple colour control, or both. Initialize subscribes to LED config
 * events and builds the visible aura options, colour list and auto-off child view model from the
 * capabilities. It then seeds aura, brightness and colour from the saved state by writing backing
 * fields, so nothing is sent to hardware at that point. Later user changes go out immediately for
 * aura and colour and after a 200 ms debounce for brightness. Colour-capable modules resend the
 * whole setting; white-only modules just set key brightness.
 */
using evreNia.Notebook.Common.ViewModel;
using evreNia.Notebook.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace evreNia.Notebook.Common.ViewModel
{
    public class SimpleColorLEDViewModel : NotebookViewModelBase, IDisposable
    {
        /// <summary>
        /// Both controls are casts of the same API object, so either or both may be null;
        /// Initialize treats a missing white control as unsupported even when the colour control
        /// exists.
        /// </summary>
        private readonly IWhiteLEDControl? _whiteLedControl;
        private readonly ISimpleColorLEDControl? _colorLedControl;
        private readonly EnumLEDModule _module;
        private readonly INotebookAPI _notebookAPI;
        /// <summary>
        /// One-shot timer that is replaced on every brightness change, so only the last value
        /// within the delay window reaches the hardware.
        /// </summary>
        private System.Threading.Timer? _debounceTimer;
        /// <summary>
        /// Debounce delay in milliseconds, used as the timer's due time.
        /// </summary>
        private const int DebounceDelay = 200;
        /// <summary>
        /// -1 means no colour in SupportedColors is selected, the same value Array.IndexOf returns
        /// when nothing matches.
        /// </summary>
        private int _curColorIdx = -1;

        public LEDAutoOffViewModel? AutoOffViewModel
        {
            get => _autoOffViewModel;
            set => SetProperty(ref _autoOffViewModel, value);
        }

        public bool IsAutoOffEnabled
        {
            // When there is no auto-off view model, null is compared with Never and the getter
            // reports true.
            get => AutoOffViewModel?.SelectedMode != EnumLEDAutoOff.Never;
            set
            {
                if (AutoOffViewModel != null)
                {
                    // Turning auto-off on always picks Default rather than any earlier non-Never
                    // mode.
                    AutoOffViewModel.SelectedMode = value ? EnumLEDAutoOff.Default : EnumLEDAutoOff.Never;
                }
                OnPropertyChanged(nameof(IsAutoOffEnabled));
            }
        }
        private LEDAutoOffViewModel? _autoOffViewModel;
        private bool _isSupported;
        private bool _isColorSupported;
        private uint _brightness;
        private uint _maxBrightness;
        private EnumAura _selectedAura;
        private bool _isOffVisible;
        private bool _isAlwaysVisible;
        private bool _isBreathVisible;
        private bool _isGradualChangeVisible;
        private List<AuraOption> _supportedAuraOptions;
        private ColorInfo[]? _supportedColors;
        private ColorInfo? _selectedColor;

        public SimpleColorLEDViewModel(INotebookAPI notebookAPI, EnumLEDModule module)
        {
            _notebookAPI = notebookAPI;
            _whiteLedControl = notebookAPI as IWhiteLEDControl;
            _colorLedControl = notebookAPI as ISimpleColorLEDControl;
            _module = module;
        }

        public bool IsSupported
        {
            get => _isSupported;
            set => SetProperty(ref _isSupported, value);
        }

        public bool IsColorSupported
        {
            get => _isColorSupported;
            set
            {
                if (SetProperty(ref _isColorSupported, value))
                {
                    OnPropertyChanged(nameof(IsColorPickerVisible));
                }
            }
        }

        public uint Brightness
        {
            get => _brightness;
            set
            {
                if (SetProperty(ref _brightness, value))
                {
                    // Only a real change starts a debounced hardware write; Initialize writes
                    // _brightness directly to avoid this path.
                    DebounceSetBrightness(value);
                }
            }
        }

        public uint MaxBrightness
        {
            get => _maxBrightness;
            set => SetProperty(ref _maxBrightness, value);
        }

        public List<AuraOption> SupportedAuraOptions
        {
            get => _supportedAuraOptions;
            set => SetProperty(ref _supportedAuraOptions, value);
        }

        public int CurAuraIdx
        {
            // Yields -1 when the option list is null or the selected aura is not among the
            // options.
            get => SupportedAuraOptions?.FindIndex(a => a.Aura == SelectedAura) ?? -1;
            set
            {
                // Out-of-range indices, such as -1 from a cleared selection, are ignored and leave
                // the aura unchanged.
                if (value >= 0 && SupportedAuraOptions != null && value < SupportedAuraOptions.Count)
                {
                    SelectedAura = SupportedAuraOptions[value].Aura;
                }
            }
        }

        public string CurAuraText
        {
            get => SupportedAuraOptions?.Find(a => a.Aura == SelectedAura)?.Text ?? "";
        }

        public EnumAura SelectedAura
        {
            get => _selectedAura;
            set
            {
                if (SetProperty(ref _selectedAura, value))
                {
                    OnPropertyChanged(nameof(CurAuraIdx));
                    OnPropertyChanged(nameof(IsColorPickerVisible));
                    OnPropertyChanged(nameof(IsBriVisbile));
                    // The colour path resends aura, brightness and colour together. The white path
                    // only sets brightness: Off sends 0, any other aura restores lastBri. For
                    // example, after brightness 3 then Off, it sends 0, and switching to Always
                    // sends 3 again. The Brightness property itself is not changed.
                    if (IsColorSupported)
                    {
                        ApplyColorSettings();
                    }
                    else
                    {
                        _whiteLedControl?.SetKeyBri(_selectedAura == EnumAura.Off ? 0 : lastBri);
                    }
                }
            }
        }

        public bool IsOffVisible
        {
            get => _isOffVisible;
            set => SetProperty(ref _isOffVisible, value);
        }

        public bool IsAlwaysVisible
        {
            get => _isAlwaysVisible;
            set => SetProperty(ref _isAlwaysVisible, value);
        }

        public bool IsBreathVisible
        {
            get => _isBreathVisible;
            set => SetProperty(ref _isBreathVisible, value);
        }

        public bool IsGradualChangeVisible
        {
            get => _isGradualChangeVisible;
            set => SetProperty(ref _isGradualChangeVisible, value);
        }

        /// <summary>
        /// The colour picker is shown only for the steady and breathing auras, and only on
        /// colour-capable modules.
        /// </summary>
        public bool IsColorPickerVisible => IsColorSupported && (SelectedAura is EnumAura.Always or EnumAura.Breath);
        public bool IsBriVisbile => SelectedAura is not EnumAura.Off;

        public int CurColorIdx
        {
            get => _curColorIdx;
            set
            {
                if (SetProperty(ref _curColorIdx, value))
                {
                    // The index is stored even when out of range, but SelectedColor then keeps its
                    // previous value.
                    if (value >= 0 && SupportedColors != null && value < SupportedColors.Length)
                    {
                        SelectedColor = SupportedColors[value];
                    }
                }
            }
        }

        public ColorInfo[]? SupportedColors
        {
            get => _supportedColors;
            set => SetProperty(ref _supportedColors, value);
        }

        public ColorInfo? SelectedColor
        {
            get => _selectedColor;
            set
            {
                if (SetProperty(ref _selectedColor, value))
                {
                    // White-only modules store the colour without sending it anywhere.
                    if (IsColorSupported)
                    {
                        ApplyColorSettings();
                    }
                }
            }
        }

        /// <summary>
        /// Any module other than Keyboard gets the ambient LED title.
        /// </summary>
        public string TitleText => _module == EnumLEDModule.Keyboard ? NotebookResources.KeyboardLED : NotebookResources.AmbientLED;
        public string BrightnessText => NotebookResources.Brightness;
        public string OffText => NotebookResources.SwitchOff;
        public string AlwaysText => NotebookResources.SwitchOn;
        public string BreathText => NotebookResources.LEDBreath;
        public string GradualChangeText => NotebookResources.LEDGradual;
        public string AuraText => NotebookResources.AuraSelection;
        public string ColorText => NotebookResources.ColorSelection;

        /// <summary>
        /// The text properties read the resources on every get, so raising change notifications
        /// makes bindings pick up the new language; each aura option re-raises its own Text.
        /// </summary>
        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
            OnPropertyChanged(nameof(AuraText));
            OnPropertyChanged(nameof(BrightnessText));
            OnPropertyChanged(nameof(ColorText));
            OnPropertyChanged(nameof(CurAuraText));
            if (SupportedAuraOptions != null)
            {
                foreach (var option in SupportedAuraOptions)
                {
                    option.Refresh();
                }
            }
        }

        public void Initialize(NotebookCapabilities capabilities, NotebookState notebookState)
        {
            if (_whiteLedControl == null)
            {
                IsSupported = false;
                return;
            }

            _whiteLedControl.OnLEDConfigChanged += OnLEDConfigChanged;

            // Support also requires the capability flags to include this module.
            IsSupported = capabilities.SupportedLEDModule.HasFlag(_module);
            IsColorSupported = _colorLedControl != null;

            // The keyboard maximum is used as the brightness range for either module.
            MaxBrightness = capabilities.MaxKeyboardBrightness;

            EnumAura supportedAura = _module == EnumLEDModule.Keyboard
                ? capabilities.SupportedKeyboardAura
                : capabilities.SupportedLogoAura;

            IsOffVisible = supportedAura.HasFlag(EnumAura.Off);
            IsAlwaysVisible = supportedAura.HasFlag(EnumAura.Always);
            IsBreathVisible = supportedAura.HasFlag(EnumAura.Breath);
            IsGradualChangeVisible = supportedAura.HasFlag(EnumAura.GradualChange);

            // 初始化颜色列表
            if (IsColorSupported)
            {
                SupportedColors = _module == EnumLEDModule.Keyboard
                    ? capabilities.SupportedKeyboardColors
                    : capabilities.SupportedLogoColors;
            }

            // Options are added in a fixed order, Off, Always, Breath, GradualChange, and
            // CurAuraIdx indexes into this list.
            var options = new List<AuraOption>();
            if (IsOffVisible)
            {
                options.Add(new AuraOption { Aura = EnumAura.Off, NameFunc = () => NotebookResources.SwitchOff });
            }
            if (IsAlwaysVisible)
            {
                options.Add(new AuraOption { Aura = EnumAura.Always, NameFunc = () => NotebookResources.SwitchOn });
            }
            if (IsBreathVisible)
            {
                options.Add(new AuraOption { Aura = EnumAura.Breath, NameFunc = () => NotebookResources.LEDBreath });
            }
            if (IsGradualChangeVisible)
            {
                options.Add(new AuraOption { Aura = EnumAura.GradualChange, NameFunc = () => NotebookResources.LEDGradual });
            }
            SupportedAuraOptions = options;

            // Init Auto Off ViewModel
            EnumLEDAutoOff? supportedAutoOff = _module == EnumLEDModule.Keyboard
                ? capabilities.SupportedKeyboardLEDAutoOff
                : capabilities.SupportedLogoLEDAutoOff;

            // The child is created and initialised with the same capabilities and state. It exists
            // before the state check below, so it is in place even if that check throws.
            AutoOffViewModel = new LEDAutoOffViewModel(_notebookAPI, _module);
            AutoOffViewModel.Initialize(capabilities, notebookState);

            // 初始化状态
            if (notebookState?.NotebookLEDConfig is NotebookLEDConfig config)
            {
                // Backing fields are set directly so the aura and brightness setters do not push
                // the saved values back to the hardware; missing values default to Off and 0.
                if (_module == EnumLEDModule.Keyboard)
                {
                    _selectedAura = config.KeyboardAuraMode ?? EnumAura.Off;
                    _brightness = config.KeyboardBrightness ?? 0;
                }
                else
                {
                    _selectedAura = config.LogoAuraMode ?? EnumAura.Off;
                    _brightness = config.LogoBrightness ?? 0;
                }

                if (IsColorSupported)
                {
                    var color = _module == EnumLEDModule.Keyboard
                        ? config.KeyboardLEDColor
                        : config.LogoLEDColor;
                    if (color != null)
                    {
                        // Matching by Text swaps in the instance from SupportedColors so that
                        // IndexOf below can find it. If no entry matches, the config's own object
                        // is kept and the index ends up -1.
                        _selectedColor = SupportedColors?.FirstOrDefault(c => c.Text == color.Text) ?? color;
                    }
                    else if (SupportedColors?.Length > 0)
                    {
                        // With no saved colour, the first supported colour is the default; an
                        // empty or null list leaves the selection null.
                        _selectedColor = SupportedColors[0];
                    }
                    _curColorIdx = SupportedColors != null ? Array.IndexOf(SupportedColors, _selectedColor) : -1;
                }
            }
            else
            {
                // Reached when the state or its LED config is null, after the event subscription
                // and auto-off child were already set up.
                throw new Exception("InCorrect notebookState");
            }

            // Notifications are raised by hand because the values above bypassed the setters.
            OnPropertyChanged(nameof(SelectedAura));
            OnPropertyChanged(nameof(Brightness));
            OnPropertyChanged(nameof(SelectedColor));
            OnPropertyChanged(nameof(CurColorIdx));
        }

        /// <summary>
        /// Only keyboard fields are read, and they are applied only when this instance is the
        /// Keyboard module, so a logo instance ignores these events. Fields are written directly so
        /// an incoming change is not sent back to the hardware.
        /// </summary>
        private void OnLEDConfigChanged(object? sender, INotebookLEDConfig e)
        {
            if (e is NotebookLEDConfig config)
            {
                if (config.KeyboardAuraMode.HasValue && _selectedAura != config.KeyboardAuraMode.Value)
                {
                    if (_module == EnumLEDModule.Keyboard)
                    {
                        _selectedAura = config.KeyboardAuraMode.Value;
                        OnPropertyChanged(nameof(CurAuraIdx));
                        OnPropertyChanged(nameof(SelectedAura));
                        OnPropertyChanged(nameof(IsColorPickerVisible));
                        OnPropertyChanged(nameof(IsBriVisbile));
                    }
                }

                if (config.KeyboardBrightness.HasValue && _brightness != config.KeyboardBrightness.Value)
                {
                    if (_module == EnumLEDModule.Keyboard)
                    {
                        _brightness = config.KeyboardBrightness.Value;
                        OnPropertyChanged(nameof(Brightness));
                    }
                }
            }
        }

        /// <summary>
        /// Last non-zero brightness sent on the white-only path, starting at 2; it is restored when
        /// the aura leaves Off.
        /// </summary>
        private uint lastBri = 2;
        private void DebounceSetBrightness(uint bri)
        {
            // Disposing the pending timer cancels its write. For example, slider values 1, 2 and 3
            // within 150 ms send only 3, 200 ms after the last move.
            _debounceTimer?.Dispose();
            // The callback runs on a thread-pool thread. The colour path reads the current
            // properties, while the white path uses the brightness captured as the timer state.
            _debounceTimer = new System.Threading.Timer(state =>
            {
                if (IsColorSupported)
                {
                    ApplyColorSettings();
                }
                else
                {
                    var brightness = (uint)state!;
                    if (brightness > 0)
                    {
                        // Zero is not remembered, so turning the aura back on restores a visible
                        // level.
                        lastBri = brightness;
                    }
                    _whiteLedControl!.SetKeyBri(brightness);
                }
            }, bri, DebounceDelay, System.Threading.Timeout.Infinite);
        }

        private void ApplyColorSettings()
        {
            if (_colorLedControl == null)
            {
                return;
            }

            // Every colour-path update sends module, aura, brightness and colour together,
            // whichever one changed.
            _colorLedControl!.SetSimpleColorLED(
                 _module,
                SelectedAura,
                Brightness,
                SelectedColor!);
        }

        /// <summary>
        /// Hides the base Dispose. It removes the event handler, drops any pending brightness write
        /// and disposes the auto-off child.
        /// </summary>
        new public void Dispose()
        {
            if (_whiteLedControl != null)
            {
                _whiteLedControl.OnLEDConfigChanged -= OnLEDConfigChanged;
            }
            _debounceTimer?.Dispose();
            _autoOffViewModel?.Dispose();
        }
    }

    /// <summary>
    /// Pairs an aura value with a function returning its localised name; Text calls the function on
    /// every read and falls back to the enum name when no function is set.
    /// </summary>
    public class AuraOption : NotebookViewModelBase
    {
        public EnumAura Aura { get; set; }
        public Func<string>? NameFunc { get; set; }
        public string Text => NameFunc?.Invoke() ?? Aura.ToString();

        /// <summary>
        /// Called from RefreshLanguage so bound labels re-read Text after a language switch.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged(nameof(Text));
        }
    }
}
