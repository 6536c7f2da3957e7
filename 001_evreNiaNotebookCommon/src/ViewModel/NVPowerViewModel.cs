/*
 * Turns a notebook's NV power level into an on/off toggle, where on requests High and off requests
 * Low through the API's INVPowerControl. Switching on can first be vetoed by ConfirmSwitchFunc.
 * Each switch that goes through disables the toggle for four seconds. Initialize and the API's
 * state-changed event set the flag straight from the notebook state, without calling the control.
 */
using evreNia.Notebook.Contracts;
using System;
using System.Windows.Threading;

namespace evreNia.Notebook.Common.ViewModel
{
    public class NVPowerViewModel : NotebookViewModelBase, IToggleViewModel
    {
        private readonly INVPowerControl _nvPowerControl;

        /// <summary>
        /// A new timer is made on every switch, and the previous one is stopped first, so only the
        /// latest cooldown re-enables the toggle.
        /// </summary>
        private DispatcherTimer _cooldownTimer;

        /// <summary>
        /// Called as (requested value, current value) only when switching on; returning false
        /// cancels the switch.
        /// </summary>
        public Func<bool, bool, bool> ConfirmSwitchFunc { get; set; }

        private bool _isSupported;
        public bool IsSupported
        {
            get => _isSupported;
            set => SetProperty(ref _isSupported, value);
        }

        private bool _isOn;
        public bool IsOn
        {
            get => _isOn;
            set
            {

                if (_isOn == value)
                {
                    return;
                }

                if (!IsEnabled)
                {
                    // 冷却中，阻止用户操作
                    return;
                }

                if (value && ConfirmSwitchFunc != null && !ConfirmSwitchFunc(value, _isOn))
                {
                    // Raised without changing the field, so a bound toggle that already flipped
                    // reads back the old state.
                    OnPropertyChanged(nameof(IsOn));
                    return;
                }

                if (_isOn != value)
                {
                    // The hardware is asked first and the field changes after; with no control
                    // only the field flips.
                    _nvPowerControl?.SetNVPower(value ? EnumNVPower.High : EnumNVPower.Low);
                    SetProperty(ref _isOn, value);

                    // 开始冷却定时器
                    StartCooldownTimer();
                }
            }
        }
        private bool _isEnabled = true;
        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }
        /// <summary>
        /// The Tick handler runs on the dispatcher thread, sets IsEnabled back to true after four
        /// seconds and stops the timer so it fires once.
        /// </summary>
        private void StartCooldownTimer()
        {
            IsEnabled = false;
            _cooldownTimer?.Stop();
            _cooldownTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(4)
            };
            _cooldownTimer.Tick += (sender, e) =>
            {
                IsEnabled = true;
                _cooldownTimer.Stop();
            };
            _cooldownTimer.Start();
        }

        public string TitleText => "NVPower";

        /// <summary>
        /// Writes the backing field so outside changes skip the confirmation, the cooldown and
        /// SetNVPower; a null NVPower leaves IsOn as it is.
        /// </summary>
        private void OnStateChanged(object sender, NotebookConfig e)
        {

            if (e.NVPower != null)
            {
                _isOn = e.NVPower == EnumNVPower.High;
                OnPropertyChanged(nameof(IsOn));
            }
        }

        /// <summary>
        /// Support needs both the control cast and a capability other than None; the saved state is
        /// applied only when supported.
        /// </summary>
        public void Initialize(NotebookCapabilities capabilities, NotebookState notebookState)
        {
            if (_nvPowerControl == null)
            {
                IsSupported = false;
                return;
            }

            var supportedNVPower = capabilities.SupportedNVPower;
            IsSupported = supportedNVPower != EnumNVPower.None;

            if (IsSupported && notebookState?.NotebookConfig?.NVPower != null)
            {
                _isOn = notebookState.NotebookConfig.NVPower.Value== EnumNVPower.High;
                OnPropertyChanged(nameof(IsOn));

            }
        }

        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
        }

        public NVPowerViewModel(INotebookAPI notebookAPI)
        {
            // The cast yields null when the API lacks NV power control, but the state event is
            // still subscribed.
            _nvPowerControl = notebookAPI as INVPowerControl;
            if (notebookAPI != null)
            { notebookAPI.OnNotebookStateChanged += OnStateChanged; }
        }

    }
}
