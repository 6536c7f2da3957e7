/*
 * Presents the notebook's system performance modes and lets the user pick one. The constructor
 * subscribes to notebook state events. Initialize builds the mode list and visibility flags from
 * the capability flags and loads the current mode. Setting SysMode sends the mode to the control
 * only when it changes. Incoming state events and initial loading write the backing field
 * directly, so they update bindings without sending the mode back. Dispose removes the event
 * subscription.
 */
using evreNia.Notebook.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;


namespace evreNia.Notebook.Common.ViewModel
{
    public class SysModeViewModel : NotebookViewModelBase, IDisposable
    {
        private readonly INotebookAPI _notebookAPI;
        private readonly ISysModeControl? _sysModeControl;
        private bool _isSupported;
        private bool _isSuperEnable = true;
        private EnumSysMode _sysMode;
        private List<SysModeItem> _modes;
        private bool _isQuietVisible;
        private bool _isPowerSaveVisible;
        /// <summary>
        /// Capability flags captured by Initialize; the computed visibility getters all test this
        /// together with IsSupported.
        /// </summary>
        private EnumSysMode _supportedModes;

        /// <summary>
        /// The subscription starts here, before Initialize, so state events can update SysMode even
        /// on an unsupported instance until Dispose is called.
        /// </summary>
        public SysModeViewModel(INotebookAPI notebookAPI)
        {
            _notebookAPI = notebookAPI;
            _sysModeControl = notebookAPI as ISysModeControl;
            if (_notebookAPI != null)
            {
                _notebookAPI.OnNotebookStateChanged += OnNotebookStateChanged;
            }
        }

        public bool IsSupported
        {
            get => _isSupported;
            set => SetProperty(ref _isSupported, value);
        }

        public EnumSysMode SysMode
        {
            get => _sysMode;
            set
            {
                if (SetProperty(ref _sysMode, value))
                {
                    // Hardware is only told about real changes; state events bypass this setter.
                    _sysModeControl?.SetSysMode(value);
                }
            }
        }

        public List<SysModeItem> Modes
        {
            get => _modes;
            set => SetProperty(ref _modes, value);
        }

        public string TitleText => NotebookResources.SystemPerformance;
        public bool IsQuietVisible
        {
            get => _isQuietVisible;
            set => SetProperty(ref _isQuietVisible, value);
        }
        public bool IsPowerSaveVisible
        {
            get => _isPowerSaveVisible;
            set => SetProperty(ref _isPowerSaveVisible, value);
        }
        public bool IsSuperEnable
        {
            get => _isSuperEnable;
            set => SetProperty(ref _isSuperEnable, value);
        }
        /// <summary>
        /// These getters are computed, so Initialize raises their notifications explicitly after
        /// the flags are known.
        /// </summary>
        public bool IsUltraLifeVisible => IsSupported && _supportedModes.HasFlag(EnumSysMode.UltraLife);
        public bool IsBalanceVisible => IsSupported && _supportedModes.HasFlag(EnumSysMode.Balance);
        public bool IsSilentGameVisible => IsSupported && _supportedModes.HasFlag(EnumSysMode.SilentGame);
        public bool IsEntertainmentVisible => IsSupported && _supportedModes.HasFlag(EnumSysMode.Entertainment);
        public bool IsPerformanceVisible => IsSupported && _supportedModes.HasFlag(EnumSysMode.Performance);
        public bool IsRageVisible => IsSupported && _supportedModes.HasFlag(EnumSysMode.Rage);
        public bool IsSuperVisible => IsSupported && _supportedModes.HasFlag(EnumSysMode.Super);
        public string QuietText => NotebookResources.QuietMode;
        public string PowerSaveText => NotebookResources.PowerSavingMode;
        public string UltraLifeText => NotebookResources.UltraLongBatteryLifeMode;
        public string BalanceText => NotebookResources.BalanceMode;
        public string SilentGameText => NotebookResources.SilentGameMode;
        public string EntertainmentText => NotebookResources.EntertainmentMode;
        public string PerformanceText => NotebookResources.PerformanceMode;
        public string RageText => NotebookResources.RageMode;
        public string SuperText => NotebookResources.SuperMode;

        public void Initialize(NotebookCapabilities capabilities, NotebookState notebookState)
        {
            // Without the control interface, no mode list or visibility flags are built.
            if (_sysModeControl == null)
            {
                IsSupported = false;
                return;
            }

            var supportedModes = capabilities.SupportedSysMode;
            _supportedModes = supportedModes;
            // Any value other than UnSupported counts as support.
            IsSupported = supportedModes != EnumSysMode.UnSupported;
            if (IsSupported)
            {
                var modes = new List<SysModeItem>();
                // Distinct drops enum values that appear more than once under different names.
                // HasFlag is true for any value whose bits are all present, so combined members
                // can be listed too, and None is skipped explicitly.
                foreach (EnumSysMode mode in Enum.GetValues(typeof(EnumSysMode)).Cast<EnumSysMode>().Distinct())
                {
                    if (mode != EnumSysMode.None && supportedModes.HasFlag(mode))
                    {
                        // Each item's name comes from the map when the mode has an entry,
                        // otherwise from the enum name; the lambda captures the per-iteration loop
                        // variable.
                        modes.Add(new SysModeItem
                        {
                            Mode = mode,
                            NameFunc = ConfigConst.SysModeMap.ContainsKey(mode)
                                ? ConfigConst.SysModeMap[mode]
                                : () => mode.ToString()
                        });
                    }
                }
                Modes = modes;

                // The field is set directly so the saved mode is not sent back to the hardware.
                if (notebookState != null && notebookState.NotebookConfig?.SysMode.HasValue == true)
                {
                    _sysMode = notebookState.NotebookConfig.SysMode.Value;
                    OnPropertyChanged(nameof(SysMode));
                }

                // 更新各模式可见性
                IsQuietVisible = IsSupported && _supportedModes.HasFlag(EnumSysMode.Quiet);
                // Quiet and PowerSave are stored properties, unlike the other computed visibility
                // flags, so they are set here.
                IsPowerSaveVisible = IsSupported && _supportedModes.HasFlag(EnumSysMode.PowerSave);
                OnPropertyChanged(nameof(IsUltraLifeVisible));
                OnPropertyChanged(nameof(IsBalanceVisible));
                OnPropertyChanged(nameof(IsSilentGameVisible));
                OnPropertyChanged(nameof(IsEntertainmentVisible));
                OnPropertyChanged(nameof(IsPerformanceVisible));
                OnPropertyChanged(nameof(IsRageVisible));
                OnPropertyChanged(nameof(IsSuperVisible));
            }
        }

        private void OnNotebookStateChanged(object? sender, NotebookConfig e)
        {
            // Events without a mode, or with the mode already shown, raise nothing.
            if (e.SysMode.HasValue && _sysMode != e.SysMode.Value)
            {
                _sysMode = e.SysMode.Value;
                OnPropertyChanged(nameof(SysMode));
            }
        }

        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
            OnPropertyChanged(nameof(QuietText));
            OnPropertyChanged(nameof(PowerSaveText));
            OnPropertyChanged(nameof(UltraLifeText));
            OnPropertyChanged(nameof(BalanceText));
            OnPropertyChanged(nameof(SilentGameText));
            OnPropertyChanged(nameof(EntertainmentText));
            OnPropertyChanged(nameof(PerformanceText));
            OnPropertyChanged(nameof(RageText));
            OnPropertyChanged(nameof(SuperText));
            if (Modes != null)
            {
                foreach (var m in Modes) m.Refresh();
            }
        }

        /// <summary>
        /// Hides the base Dispose; it only removes the state event handler added in the
        /// constructor.
        /// </summary>
        new public void Dispose()
        {
            if (_notebookAPI != null)
            {
                _notebookAPI.OnNotebookStateChanged -= OnNotebookStateChanged;
            }
        }
    }

    /// <summary>
    /// Mode entry whose Name calls its name function on every read, falling back to the enum name;
    /// Refresh re-raises Name after a language change.
    /// </summary>
    public class SysModeItem : NotebookViewModelBase
    {
        public EnumSysMode Mode { get; set; }
        public Func<string>? NameFunc { get; set; }
        public string Name => NameFunc?.Invoke() ?? Mode.ToString();

        public void Refresh()
        {
            OnPropertyChanged(nameof(Name));
        }
    }
}
