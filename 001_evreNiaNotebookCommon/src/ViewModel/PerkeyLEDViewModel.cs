/*
 * Exposes the per-key keyboard backlight settings (effect, brightness, speed and per-effect
 * colors) to the view, and pushes the user's edits to the device through IPerkeyLEDControl.
 * Initialize reads the capabilities and the current config into backing fields while writes are
 * suppressed, then raises the change notifications itself. User edits go through the property
 * setters, which call DebounceApply, so ApplyLedSettings later sends one complete PerkeyLEDConfig.
 * Device-side changes come in through OnLEDConfigChanged, which copies them into the same fields
 * under _suppressApply so they are not echoed back. Each effect keeps its own color and custom
 * flag, and the palette shows the color of the selected effect.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using evreNia.Notebook.Contracts;

namespace evreNia.Notebook.Common.ViewModel
{
    public class PerkeyLEDViewModel : NotebookViewModelBase, IDisposable
    {
        /// <summary>
        /// Debounce delay in milliseconds, passed to the Timer as its due time.
        /// </summary>
        private const int DebounceDelay = 200;

        /// <summary>
        /// Null when the notebook API does not implement per-key LED control, in which case
        /// Initialize marks the view model unsupported and ApplyLedSettings does nothing.
        /// </summary>
        private readonly IPerkeyLEDControl _control;
        private readonly INotebookAPI _notebookAPI;
        /// <summary>
        /// Captured at construction, so the object must be created on the UI thread for timer
        /// callbacks and device events to be marshalled there; without a context they run on the
        /// calling thread.
        /// </summary>
        private readonly SynchronizationContext _syncContext;
        private Timer _debounceTimer;
        /// <summary>
        /// Set while the config is loaded or a device event is applied, so that field updates made
        /// then never schedule or send a write back to the device.
        /// </summary>
        private bool _suppressApply;
        /// <summary>
        /// Checked by the PaletteColor setter so that a palette value coming from a stored effect
        /// color is not saved again as a user-chosen custom color.
        /// </summary>
        private bool _suppressPaletteSync;

        /// <summary>
        /// Last nonzero brightness, restored when switching to SwitchOn from brightness 0. It
        /// starts at 2 until a nonzero brightness is loaded or set.
        /// </summary>
        private uint _lastBri = 2;

        /// <summary>
        /// One stored color per color-capable effect, so switching effects restores each effect's
        /// own color. Fn has no custom flag below and is always sent as custom.
        /// </summary>
        private ColorInfo _breathColor;
        private ColorInfo _blinkColor;
        private ColorInfo _rippleColor;
        private ColorInfo _fnColor;
        private ColorInfo _fadeColor;

        /// <summary>
        /// A false custom flag means the effect uses random colors. The flags are only meaningful
        /// for the four effects accepted by SupportsRandomColor.
        /// </summary>
        private bool _isBreathCustom;
        private bool _isBlinkCustom;
        private bool _isRippleCustom;
        private bool _isFadeCustom;

        /// <summary>
        /// The notebook API is kept separately because the auto-off view model is built from it
        /// even when the per-key cast fails.
        /// </summary>
        public PerkeyLEDViewModel(INotebookAPI notebookAPI)
        {
            _notebookAPI = notebookAPI;
            _control = notebookAPI as IPerkeyLEDControl;
            _syncContext = SynchronizationContext.Current;
        }

        private LEDAutoOffViewModel _autoOffViewModel;
        public LEDAutoOffViewModel AutoOffViewModel
        {
            get => _autoOffViewModel;
            set => SetProperty(ref _autoOffViewModel, value);
        }

        /// <summary>
        /// Any auto-off mode other than NoChange counts as enabled. Setting true selects AllOff and
        /// false selects NoChange, and the notification is raised even when no AutoOffViewModel
        /// exists yet.
        /// </summary>
        public bool IsAutoOffEnabled
        {
            get => AutoOffViewModel?.SelectedMode != EnumLEDAutoOff.NoChange;
            set
            {
                if (AutoOffViewModel != null)
                    AutoOffViewModel.SelectedMode = value ? EnumLEDAutoOff.AllOff : EnumLEDAutoOff.NoChange;
                OnPropertyChanged(nameof(IsAutoOffEnabled));
            }
        }

        private bool _isSupported;
        public bool IsSupported
        {
            get => _isSupported;
            set => SetProperty(ref _isSupported, value);
        }

        private uint _brightness;
        public uint Brightness
        {
            get => _brightness;
            set
            {
                // Only a real change schedules a device write, so re-binding the same value sends
                // nothing.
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

        private uint _speed;
        public uint Speed
        {
            get => _speed;
            set
            {
                if (SetProperty(ref _speed, value))
                    DebounceApply();
            }
        }

        private uint _maxSpeed;
        public uint MaxSpeed
        {
            get => _maxSpeed;
            set => SetProperty(ref _maxSpeed, value);
        }

        private EnumAura _selectedAura;
        public EnumAura SelectedAura
        {
            get => _selectedAura;
            set
            {
                // Re-selecting the current effect returns here with no notifications and no write.
                if (!SetProperty(ref _selectedAura, value))
                    return;

                // Writes the backing field to avoid a second DebounceApply from the Brightness
                // setter. For example, with brightness 0 and _lastBri 3, choosing SwitchOn makes
                // the brightness 3 again.
                if (value == EnumAura.SwitchOn && _brightness == 0)
                {
                    _brightness = _lastBri;
                    OnPropertyChanged(nameof(Brightness));
                }

                OnPropertyChanged(nameof(CurAuraIdx));
                // The palette and random flag must follow the new effect before the write is
                // scheduled, so the write carries the colors and flags that belong to that effect.
                NotifyColorRelated();
                RefreshPaletteFromCurrentAura();
                DebounceApply();
            }
        }

        public bool IsSupportColorRandom => SupportsRandomColor(SelectedAura);

        private bool _isColorRandom;
        public bool IsColorRandom
        {
            get => _isColorRandom;
            set
            {
                if (!SetProperty(ref _isColorRandom, value))
                    return;

                // Turning random off marks the current effect as custom and turning it on marks it
                // random. Effects outside the four random-capable ones are left unchanged.
                SetIsCustomForAura(SelectedAura, !value);
                OnPropertyChanged(nameof(IsColorEnabled));
                DebounceApply();
            }
        }

        /// <summary>
        /// True for Fn whenever it is selected, because RefreshPaletteFromCurrentAura always clears
        /// the random flag for effects that cannot be random.
        /// </summary>
        public bool IsColorEnabled => SupportsCustomColor(SelectedAura) && !IsColorRandom;

        public bool IsBriVisbile => SelectedAura != EnumAura.SwitchOff;

        /// <summary>
        /// Speed is hidden for the static SwitchOff and SwitchOn modes, and brightness only for
        /// SwitchOff.
        /// </summary>
        public bool IsSpeedVisible => SelectedAura != EnumAura.SwitchOff && SelectedAura != EnumAura.SwitchOn;

        private List<AuraOption> _supportedAuraOptions;
        public List<AuraOption> SupportedAuraOptions
        {
            get => _supportedAuraOptions;
            set => SetProperty(ref _supportedAuraOptions, value);
        }

        /// <summary>
        /// Maps between the selected effect and its position in SupportedAuraOptions. It gives -1
        /// when the list is missing or does not contain the effect, and out-of-range indexes are
        /// ignored on set.
        /// </summary>
        public int CurAuraIdx
        {
            get => SupportedAuraOptions?.FindIndex(a => a.Aura == SelectedAura) ?? -1;
            set
            {
                if (value >= 0 && SupportedAuraOptions != null && value < SupportedAuraOptions.Count)
                    SelectedAura = SupportedAuraOptions[value].Aura;
            }
        }

        private System.Windows.Media.Color _paletteColor;
        public System.Windows.Media.Color PaletteColor
        {
            get => _paletteColor;
            set
            {
                if (_paletteColor == value)
                    return;

                _paletteColor = value;
                OnPropertyChanged(nameof(PaletteColor));

                // The backing field and notification are updated even when suppressed, so the view
                // always shows the value. Only the store-and-send step is skipped.
                if (_suppressPaletteSync || _suppressApply)
                    return;

                ApplyPaletteColor(value);
            }
        }

        public string TitleText => NotebookResources.KeyboardLED;

        /// <summary>
        /// Call once after construction and before the view binds. MaxSpeed is set before
        /// LoadFromConfig because a config without a speed falls back to MaxSpeed.
        /// </summary>
        public void Initialize(NotebookCapabilities capabilities, NotebookState notebookState)
        {
            if (_control == null)
            {
                IsSupported = false;
                return;
            }

            IsSupported = true;
            _control.OnLEDConfigChanged += OnLEDConfigChanged;

            // When the extended capabilities are not per-key capabilities, brightness and effect
            // lists come from the generic capability fields and MaxSpeed becomes 0.
            var perkeyCaps = capabilities.LEDExCapabilities as PerkeyLEDCapabilities;
            MaxBrightness = perkeyCaps?.MaxBrightness ?? capabilities.MaxKeyboardBrightness;
            MaxSpeed = perkeyCaps?.MaxSpeed ?? 0;
            BuildAuraOptions(perkeyCaps?.SupportedKeyboardAura ?? capabilities.SupportedKeyboardAura);

            // The supplied state is used only when it holds a per-key config. Otherwise the device
            // is queried, and if neither gives a config the method throws.
            var config = notebookState?.NotebookLEDConfig as PerkeyLEDConfig ?? _control.GetPerkeyLEDInfo();
            if (config == null)
                throw new Exception("InCorrect notebookState");

            // LoadFromConfig writes only backing fields, so the notifications are raised by hand
            // after it and no write is sent during start-up.
            _suppressApply = true;
            try
            {
                LoadFromConfig(config);
            }
            finally
            {
                _suppressApply = false;
            }

            OnPropertyChanged(nameof(SelectedAura));
            OnPropertyChanged(nameof(Brightness));
            OnPropertyChanged(nameof(Speed));
            OnPropertyChanged(nameof(IsColorRandom));
            OnPropertyChanged(nameof(CurAuraIdx));
            NotifyColorRelated();
            RefreshPaletteFromCurrentAura();

            // Created last so that a throw above leaves no auto-off view model behind.
            AutoOffViewModel = new LEDAutoOffViewModel(_notebookAPI, EnumLEDModule.Keyboard);
            AutoOffViewModel.Initialize(capabilities, notebookState);
        }

        /// <summary>
        /// Aura option names are kept as NameFunc resource lookups rather than fixed strings, so
        /// they can follow a language change when each option is refreshed.
        /// </summary>
        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
            if (SupportedAuraOptions != null)
            {
                foreach (var option in SupportedAuraOptions)
                    option.Refresh();
            }
        }

        /// <summary>
        /// Saves the current brightness as the restore value unless the LEDs are off or at 0, then
        /// restarts the debounce timer.
        /// </summary>
        public void ApplyBrightness()
        {
            if (_suppressApply)
                return;

            if (SelectedAura != EnumAura.SwitchOff && Brightness > 0)
                _lastBri = Brightness;
            DebounceApply();
        }

        public void ApplySpeed()
        {
            if (_suppressApply)
                return;

            DebounceApply();
        }

        /// <summary>
        /// List order follows the order of these checks, not the flag values, and CurAuraIdx
        /// indexes into this list. Effects whose flag is missing get no entry.
        /// </summary>
        private void BuildAuraOptions(EnumAura supportedAuras)
        {
            var options = new List<AuraOption>();
            if (supportedAuras.HasFlag(EnumAura.SwitchOff))
                options.Add(new AuraOption { Aura = EnumAura.SwitchOff, NameFunc = () => NotebookResources.SwitchOff });
            if (supportedAuras.HasFlag(EnumAura.SwitchOn))
                options.Add(new AuraOption { Aura = EnumAura.SwitchOn, NameFunc = () => NotebookResources.SwitchOn });
            if (supportedAuras.HasFlag(EnumAura.Wave))
                options.Add(new AuraOption { Aura = EnumAura.Wave, NameFunc = () => NotebookResources.Wave });
            if (supportedAuras.HasFlag(EnumAura.Breath))
                options.Add(new AuraOption { Aura = EnumAura.Breath, NameFunc = () => NotebookResources.LEDBreath });
            if (supportedAuras.HasFlag(EnumAura.Scan))
                options.Add(new AuraOption { Aura = EnumAura.Scan, NameFunc = () => NotebookResources.Scan });
            if (supportedAuras.HasFlag(EnumAura.Blink))
                options.Add(new AuraOption { Aura = EnumAura.Blink, NameFunc = () => NotebookResources.Blink });
            if (supportedAuras.HasFlag(EnumAura.Random))
                options.Add(new AuraOption { Aura = EnumAura.Random, NameFunc = () => NotebookResources.Random });
            if (supportedAuras.HasFlag(EnumAura.Ripple))
                options.Add(new AuraOption { Aura = EnumAura.Ripple, NameFunc = () => NotebookResources.Ripple });
            if (supportedAuras.HasFlag(EnumAura.Snake))
                options.Add(new AuraOption { Aura = EnumAura.Snake, NameFunc = () => NotebookResources.Snake });
            if (supportedAuras.HasFlag(EnumAura.Fn))
                options.Add(new AuraOption { Aura = EnumAura.Fn, NameFunc = () => NotebookResources.Fn });
            if (supportedAuras.HasFlag(EnumAura.FadeInFadeOut))
                options.Add(new AuraOption { Aura = EnumAura.FadeInFadeOut, NameFunc = () => NotebookResources.FadeInFadeOut });

            SupportedAuraOptions = options;
        }

        /// <summary>
        /// Missing values default to Wave, brightness 0 and MaxSpeed, with blue for every effect
        /// color except Fn, which defaults to red.
        /// </summary>
        private void LoadFromConfig(PerkeyLEDConfig config)
        {
            _selectedAura = config.KeyboardAuraMode ?? EnumAura.Wave;
            _brightness = config.KeyboardBrightness ?? 0;
            if (_brightness > 0)
                _lastBri = _brightness;
            _speed = config.KeyboardLEDSpeed ?? MaxSpeed;

            _breathColor = config.BreathColor ?? CreateDefaultColor();
            _blinkColor = config.BlinkColor ?? CreateDefaultColor();
            _rippleColor = config.RippleColor ?? CreateDefaultColor();
            _fnColor = config.FnColor ?? CreateDefaultFnColor();
            _fadeColor = config.FadeInFadeOutColor ?? CreateDefaultColor();

            _isBreathCustom = config.IsBreathCustom;
            _isBlinkCustom = config.IsBlinkCustom;
            _isRippleCustom = config.IsRippleCustom;
            _isFadeCustom = config.IsFadeInFadeOutCustom;

            // Random is on only for a random-capable effect whose custom flag is false. For
            // example, Breath with IsBreathCustom false loads as random, and Fn always loads as
            // not random.
            _isColorRandom = SupportsRandomColor(_selectedAura) && !GetIsCustomForAura(_selectedAura);
        }

        private void NotifyColorRelated()
        {
            OnPropertyChanged(nameof(IsSupportColorRandom));
            OnPropertyChanged(nameof(IsColorEnabled));
            OnPropertyChanged(nameof(IsBriVisbile));
            OnPropertyChanged(nameof(IsSpeedVisible));
        }

        /// <summary>
        /// Re-derives the random flag and palette from the stored state of the selected effect.
        /// Both setters and device events call this after changing the effect or its colors.
        /// </summary>
        private void RefreshPaletteFromCurrentAura()
        {
            if (SupportsRandomColor(SelectedAura))
                _isColorRandom = !GetIsCustomForAura(SelectedAura);
            else
                _isColorRandom = false;

            OnPropertyChanged(nameof(IsColorRandom));
            OnPropertyChanged(nameof(IsColorEnabled));

            var color = GetColorForAura(SelectedAura);
            // The palette is written through its backing field, and the flag also covers any later
            // change that goes through the setter while the refresh runs.
            _suppressPaletteSync = true;
            try
            {
                UpdatePaletteColorFromColorInfo(color);
            }
            finally
            {
                _suppressPaletteSync = false;
            }
        }

        /// <summary>
        /// Goes through the setter, so a color picked in the view is stored for the current effect
        /// and sent unless updates are suppressed.
        /// </summary>
        public void OnPaletteColorChanged(System.Windows.Media.Color color)
        {
            PaletteColor = color;
        }

        private void UpdatePaletteColorFromColorInfo(ColorInfo color)
        {
            if (color == null)
                return;

            // Uses SDKColor when its alpha is nonzero and otherwise Color. A default
            // System.Drawing.Color has alpha 0, so a ColorInfo without an SDK color falls back.
            // Alpha is dropped in the palette.
            var drawingColor = color.SDKColor.A != 0 ? color.SDKColor : color.Color;
            _paletteColor = System.Windows.Media.Color.FromRgb(drawingColor.R, drawingColor.G, drawingColor.B);
            OnPropertyChanged(nameof(PaletteColor));
        }

        private void ApplyPaletteColor(System.Windows.Media.Color color)
        {
            // Both colors of the new ColorInfo are built from the same RGB with full alpha, so
            // UpdatePaletteColorFromColorInfo will later read the SDK color.
            var colorInfo = new ColorInfo("", System.Drawing.Color.FromArgb(color.R, color.G, color.B), System.Drawing.Color.FromArgb(color.R, color.G, color.B));
            // For effects without a color slot, such as Wave, the color is not stored, but a write
            // is still scheduled.
            SetColorForAura(SelectedAura, colorInfo);

            if (SupportsRandomColor(SelectedAura))
                SetIsCustomForAura(SelectedAura, true);

            DebounceApply();
        }

        private static bool SupportsRandomColor(EnumAura aura)
        {
            return aura == EnumAura.Breath || aura == EnumAura.Blink || aura == EnumAura.Ripple || aura == EnumAura.FadeInFadeOut;
        }

        private static bool SupportsCustomColor(EnumAura aura)
        {
            return SupportsRandomColor(aura) || aura == EnumAura.Fn;
        }

        /// <summary>
        /// Fn reports custom so it never counts as random. Effects without color support report
        /// false.
        /// </summary>
        private bool GetIsCustomForAura(EnumAura aura)
        {
            switch (aura)
            {
                case EnumAura.Breath: return _isBreathCustom;
                case EnumAura.Blink: return _isBlinkCustom;
                case EnumAura.Ripple: return _isRippleCustom;
                case EnumAura.FadeInFadeOut: return _isFadeCustom;
                case EnumAura.Fn: return true;
                default: return false;
            }
        }

        private void SetIsCustomForAura(EnumAura aura, bool isCustom)
        {
            switch (aura)
            {
                case EnumAura.Breath:
                    _isBreathCustom = isCustom;
                    break;
                case EnumAura.Blink:
                    _isBlinkCustom = isCustom;
                    break;
                case EnumAura.Ripple:
                    _isRippleCustom = isCustom;
                    break;
                case EnumAura.FadeInFadeOut:
                    _isFadeCustom = isCustom;
                    break;
            }
        }

        /// <summary>
        /// Effects without their own color show the breath color, or a new default blue if that is
        /// null.
        /// </summary>
        private ColorInfo GetColorForAura(EnumAura aura)
        {
            switch (aura)
            {
                case EnumAura.Breath: return _breathColor;
                case EnumAura.Blink: return _blinkColor;
                case EnumAura.Ripple: return _rippleColor;
                case EnumAura.Fn: return _fnColor;
                case EnumAura.FadeInFadeOut: return _fadeColor;
                default: return _breathColor ?? CreateDefaultColor();
            }
        }

        private void SetColorForAura(EnumAura aura, ColorInfo color)
        {
            switch (aura)
            {
                case EnumAura.Breath:
                    _breathColor = color;
                    break;
                case EnumAura.Blink:
                    _blinkColor = color;
                    break;
                case EnumAura.Ripple:
                    _rippleColor = color;
                    break;
                case EnumAura.Fn:
                    _fnColor = color;
                    break;
                case EnumAura.FadeInFadeOut:
                    _fadeColor = color;
                    break;
            }
        }

        private static ColorInfo CreateDefaultColor()
        {
            return new ColorInfo("Blue", System.Drawing.Color.FromArgb(0, 0, 255), System.Drawing.Color.Blue);
        }

        private static ColorInfo CreateDefaultFnColor()
        {
            return new ColorInfo("Red", System.Drawing.Color.Red, System.Drawing.Color.Red);
        }

        private void DebounceApply()
        {
            // Returns without touching a pending timer, so a write already scheduled before
            // suppression began still fires, and ApplyLedSettings checks the flag again at that
            // point.
            if (_suppressApply) return;
            _debounceTimer?.Dispose();
            // The timer callback posts ApplyLedSettings to the UI context when one was captured,
            // 200 ms after the last change. Each call disposes the pending timer and starts a new
            // one, so a burst of slider moves sends only the final state.
            _debounceTimer = new Timer(_ => RunOnContext(ApplyLedSettings), null, DebounceDelay, Timeout.Infinite);
        }

        /// <summary>
        /// Without a captured context the action runs directly on the thread-pool thread that
        /// raised the timer callback.
        /// </summary>
        private void RunOnContext(Action action)
        {
            if (_syncContext == null)
                action();
            else
                _syncContext.Post(_ => action(), null);
        }

        /// <summary>
        /// Sends the full state of every effect each time, not just the field that changed.
        /// </summary>
        private void ApplyLedSettings()
        {
            if (_control == null || _suppressApply) return;

            // SwitchOff sends brightness 0 but keeps the Brightness property unchanged, so
            // switching back restores it. For example, Brightness 4 with SwitchOff sends 0 and
            // leaves _lastBri as it was.
            var bri = SelectedAura == EnumAura.SwitchOff ? 0 : Brightness;
            if (bri > 0)
                _lastBri = bri;

            var config = new PerkeyLEDConfig
            {
                KeyboardAuraMode = SelectedAura,
                KeyboardBrightness = bri,
                KeyboardLEDSpeed = Speed,
                BreathColor = _breathColor,
                IsBreathCustom = _isBreathCustom,
                BlinkColor = _blinkColor,
                IsBlinkCustom = _isBlinkCustom,
                RippleColor = _rippleColor,
                IsRippleCustom = _isRippleCustom,
                FnColor = _fnColor,
                IsFnCustom = true,
                FadeInFadeOutColor = _fadeColor,
                IsFadeInFadeOutCustom = _isFadeCustom,
            };
            _control.SetLEDInfo(config);
        }

        /// <summary>
        /// Events that are not per-key configs are ignored.
        /// </summary>
        private void OnLEDConfigChanged(object sender, INotebookLEDConfig e)
        {
            var config = e as PerkeyLEDConfig;
            if (config == null)
                return;

            // An event raised on a thread without a context is re-posted to the captured context
            // and handled there once.
            if (_syncContext != null && SynchronizationContext.Current == null)
            {
                _syncContext.Post(_ => OnLEDConfigChanged(sender, e), null);
                return;
            }

            _suppressApply = true;
            try
            {
                // Only fields that are present and different are copied and announced, so
                // unchanged values raise no notifications.
                if (config.KeyboardAuraMode.HasValue && _selectedAura != config.KeyboardAuraMode.Value)
                {
                    _selectedAura = config.KeyboardAuraMode.Value;
                    OnPropertyChanged(nameof(SelectedAura));
                    OnPropertyChanged(nameof(CurAuraIdx));
                }
                if (config.KeyboardBrightness.HasValue && _brightness != config.KeyboardBrightness.Value)
                {
                    _brightness = config.KeyboardBrightness.Value;
                    if (_brightness > 0)
                        _lastBri = _brightness;
                    OnPropertyChanged(nameof(Brightness));
                }
                if (config.KeyboardLEDSpeed.HasValue && _speed != config.KeyboardLEDSpeed.Value)
                {
                    _speed = config.KeyboardLEDSpeed.Value;
                    OnPropertyChanged(nameof(Speed));
                }

                // Null colors in the event keep the current ones, but the custom flags below are
                // plain booleans and are always overwritten.
                if (config.BreathColor != null) _breathColor = config.BreathColor;
                if (config.BlinkColor != null) _blinkColor = config.BlinkColor;
                if (config.RippleColor != null) _rippleColor = config.RippleColor;
                if (config.FnColor != null) _fnColor = config.FnColor;
                if (config.FadeInFadeOutColor != null) _fadeColor = config.FadeInFadeOutColor;

                _isBreathCustom = config.IsBreathCustom;
                _isBlinkCustom = config.IsBlinkCustom;
                _isRippleCustom = config.IsRippleCustom;
                _isFadeCustom = config.IsFadeInFadeOutCustom;

                // Recomputes the random flag and palette for the selected effect from the new
                // colors and flags while writes are still suppressed.
                RefreshPaletteFromCurrentAura();
                NotifyColorRelated();
            }
            finally
            {
                _suppressApply = false;
            }
        }

        /// <summary>
        /// Disposing the timer drops any write still pending from the debounce.
        /// </summary>
        public void Dispose()
        {
            if (_control != null)
                _control.OnLEDConfigChanged -= OnLEDConfigChanged;
            _debounceTimer?.Dispose();
            AutoOffViewModel?.Dispose();
        }
    }
}
