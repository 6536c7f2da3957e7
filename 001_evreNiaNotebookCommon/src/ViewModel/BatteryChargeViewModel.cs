/*
 * Presents the battery charge mode and the custom start and stop thresholds for binding, and
 * writes changes through IBatteryChargeControl. Initialize loads the allowed threshold lists from
 * the capabilities and the current values from saved config or from the device, writing backing
 * fields so nothing is sent while loading. After that, changing the mode, or changing a threshold
 * while the mode is CUSTOM, calls ApplySettings. The threshold setters keep start below stop by
 * moving the other value, and the index properties let a list control select by position.
 */
using System.Linq;
using evreNia.Notebook.Contracts;

namespace evreNia.Notebook.Common.ViewModel
{
    public class BatteryChargeViewModel : NotebookViewModelBase
    {
        private readonly IBatteryChargeControl _batteryControl;
        private readonly INotebookAPI _notebookAPI;

        private bool _isSupported;
        private EnumBatteryChargeMode _selectedMode;
        /// <summary>
        /// Allowed threshold values from the capabilities; the index properties point into these,
        /// and Initialize replaces any selected value not found in them with the first entry.
        /// </summary>
        private uint[] _initCharges;
        private uint[] _stopCharges;
        private uint _selectedInitCharge;
        private uint _selectedStopCharge;

        public BatteryChargeViewModel(INotebookAPI notebookAPI)
        {
            _notebookAPI = notebookAPI;
            _batteryControl = notebookAPI as IBatteryChargeControl;
        }

        public bool IsSupported
        {
            get => _isSupported;
            set => SetProperty(ref _isSupported, value);
        }

        public EnumBatteryChargeMode SelectedMode
        {
            get => _selectedMode;
            set
            {
                if (SetProperty(ref _selectedMode, value))
                {
                    ApplySettings();
                }
            }
        }

        public uint[] InitCharges
        {
            get => _initCharges;
            set => SetProperty(ref _initCharges, value);
        }

        public uint[] StopCharges
        {
            get => _stopCharges;
            set => SetProperty(ref _stopCharges, value);
        }

        public uint SelectedInitCharge
        {
            get => _selectedInitCharge;
            set
            {
                if (SetProperty(ref _selectedInitCharge, value))
                {
                    // Keeps start below stop: with InitCharges {50,60,70,80} and StopCharges
                    // {60,70,80,90,100}, choosing 80 while stop is 70 moves stop to 100. In CUSTOM
                    // mode that nested setter also calls ApplySettings, so the device is written
                    // twice.
                    if (_selectedInitCharge >= SelectedStopCharge && StopCharges != null && StopCharges.Length > 0)
                    {
                        SelectedStopCharge = StopCharges.Last();
                    }

                    if (SelectedMode == EnumBatteryChargeMode.CUSTOM)
                    {
                        ApplySettings();
                    }
                }

                // Raised on every set, changed or not, so the bound index is re-read each time.
                OnPropertyChanged(nameof(CurInitChargeIdx));
            }
        }

        public uint SelectedStopCharge
        {
            get => _selectedStopCharge;
            set
            {
                if (SetProperty(ref _selectedStopCharge, value))
                {
                    // Mirror of the start rule: a stop at or below start resets start to the first
                    // InitCharges entry, so with the lists above, start 70 and a new stop of 60
                    // gives start 50.
                    if (_selectedStopCharge <= SelectedInitCharge && InitCharges != null && InitCharges.Length > 0)
                    {
                        SelectedInitCharge = InitCharges.First();
                    }

                    if (SelectedMode == EnumBatteryChargeMode.CUSTOM)
                    {
                        ApplySettings();
                    }
                }

                OnPropertyChanged(nameof(CurStopChargeIdx));
            }
        }

        public int CurInitChargeIdx
        {
            // Array.IndexOf returns -1 when the selected value isn't in the list.
            get => InitCharges != null ? System.Array.IndexOf(InitCharges, SelectedInitCharge) : -1;
            set
            {
                // Negative or out-of-range indexes are ignored and leave the threshold unchanged.
                if (value >= 0 && InitCharges != null && value < InitCharges.Length)
                {
                    SelectedInitCharge = InitCharges[value];
                }
            }
        }

        public int CurStopChargeIdx
        {
            get => StopCharges != null ? System.Array.IndexOf(StopCharges, SelectedStopCharge) : -1;
            set
            {
                if (value >= 0 && StopCharges != null && value < StopCharges.Length)
                {
                    SelectedStopCharge = StopCharges[value];
                }
            }
        }

        public string TitleText => NotebookResources.BatteryChargeTitle;
        public string FullChargeText => NotebookResources.BatteryChargeMaximum;
        public string BalancedText => NotebookResources.BatteryChargeRecommended;
        public string CustomText => NotebookResources.BatteryChargeCustom;

        public string StartChargeText => NotebookResources.BatteryChargeStartValue;
        public string StopChargeText => NotebookResources.BatteryChargeStopValue;

        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
            OnPropertyChanged(nameof(FullChargeText));
            OnPropertyChanged(nameof(BalancedText));
            OnPropertyChanged(nameof(CustomText));
            OnPropertyChanged(nameof(StartChargeText));
            OnPropertyChanged(nameof(StopChargeText));
        }

        public void Initialize(NotebookCapabilities capabilities, NotebookState notebookState)
        {
            if (_batteryControl == null)
            {
                IsSupported = false;
                return;
            }

            // Support needs both the control interface and a mode other than NONE; an empty
            // threshold list below also turns support off.
            this.IsSupported = capabilities.SupportedBatteryChargeMode != EnumBatteryChargeMode.NONE;

            if (IsSupported)
            {
                InitCharges = capabilities.InitCharges;
                StopCharges = capabilities.StopCharges;

                if (InitCharges != null && InitCharges.Length > 0)
                {
                    // Initialize writes backing fields directly because the setters would call
                    // ApplySettings and push values to the device while they are only being
                    // loaded.
                    _selectedInitCharge = InitCharges.FirstOrDefault();
                }
                else
                {
                    IsSupported = false;
                    return;
                }

                if (StopCharges != null && StopCharges.Length > 0)
                {
                    _selectedStopCharge = StopCharges.FirstOrDefault();
                }
                else
                {
                    IsSupported = false;
                    return;
                }

                if (notebookState?.NotebookConfig?.BatteryChargeMode != null)
                {
                    this._selectedMode = notebookState.NotebookConfig.BatteryChargeMode.Value;
                    // Saved config takes precedence; a missing start or stop keeps the first list
                    // entry chosen above.
                    this._selectedInitCharge = notebookState.NotebookConfig.InitCharge ?? _selectedInitCharge;
                    this._selectedStopCharge = notebookState.NotebookConfig.StopCharge ?? _selectedStopCharge;
                }
                else
                {
                    uint stopCharge = 0;
                    uint initCharge = 0;
                    // Without a saved mode the device is queried, and a reported 0 is treated as
                    // no value, so the first list entry is kept.
                    _selectedMode = _batteryControl.GetBatteryChargeMode(out initCharge, out stopCharge);
                    if (initCharge > 0) _selectedInitCharge = initCharge;
                    if (stopCharge > 0) _selectedStopCharge = stopCharge;
                }

                // Snaps unlisted values to the first entry so the index getters don't return -1.
                // For example, a device-reported start of 55 with InitCharges {50,60} becomes 50.
                if (InitCharges != null && !InitCharges.Contains(_selectedInitCharge) && InitCharges.Length > 0)
                {
                    _selectedInitCharge = InitCharges[0];
                }

                if (StopCharges != null && !StopCharges.Contains(_selectedStopCharge) && StopCharges.Length > 0)
                {
                    _selectedStopCharge = StopCharges[0];
                }

                // These notifications stand in for the ones the setters would have raised had the
                // fields not been written directly.
                OnPropertyChanged(nameof(SelectedMode));
                OnPropertyChanged(nameof(CurInitChargeIdx));
                OnPropertyChanged(nameof(CurStopChargeIdx));
            }
        }

        private void ApplySettings()
        {
            // IsSupported starts false, so selections made before Initialize enables support are
            // not sent.
            if (!IsSupported) return;

            if (SelectedMode == EnumBatteryChargeMode.CUSTOM)
            {
                _batteryControl.SetBatteryChargeMode(SelectedMode, SelectedInitCharge, SelectedStopCharge);
            }
            else
            {
                // Non-CUSTOM modes send 0 for both thresholds, and the selected custom values stay
                // only in this view model.
                _batteryControl.SetBatteryChargeMode(SelectedMode, 0, 0);
            }
        }
    }
}
