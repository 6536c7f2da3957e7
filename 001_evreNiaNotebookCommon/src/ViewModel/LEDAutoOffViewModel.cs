/*
 * Lets the user choose an automatic LED switch-off mode and delay for one LED module, and sends
 * each choice to ILEDAutoOffControl. Initialize asks the control which modes and delays the module
 * supports and builds display labels from those delays. It then restores the saved selection for
 * the keyboard module. A delay can be picked by value through SelectedTimeSpan or by list position
 * through CurAutoOffTimeSpan, and every applied change goes through ApplySettings, which sends
 * module, mode and delay together.
 */
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace evreNia.Notebook.Common.ViewModel
{
    public class LEDAutoOffViewModel : NotebookViewModelBase, IDisposable
    {
        private readonly ILEDAutoOffControl _autoOffControl;
        private readonly INotebookAPI _notebookAPI;
        private readonly EnumLEDModule _module;
        private bool _isSupported;
        private bool _isOnlyDCVisible;
        private EnumLEDAutoOff _selectedMode;
        private TimeSpan _selectedTimeSpan;
        private List<string> _autoOffTimeSpans;
        /// <summary>
        /// -1 means no list item is selected; any other value is an index into TimeSpans and
        /// AutoOffTimeSpans, which share one order.
        /// </summary>
        private int _curAutoOffTimeSpan = -1;

        public LEDAutoOffViewModel(INotebookAPI notebookAPI, EnumLEDModule enumLEDModule)
        {
            _notebookAPI = notebookAPI;
            _autoOffControl = notebookAPI as ILEDAutoOffControl;
            _module = enumLEDModule;
        }

        /// <summary>
        /// The delay picker is shown only when there is a real choice, that is, more than one
        /// supported delay.
        /// </summary>
        public bool IsTimeSettingsVisible => TimeSpans != null && TimeSpans.Length > 1;
        public bool IsSupported
        {
            get { return _isSupported; }
            set { SetProperty(ref _isSupported, value); }
        }

        public bool IsOnlyDCVisible
        {
            get { return _isOnlyDCVisible; }
            set { SetProperty(ref _isOnlyDCVisible, value); }
        }

        public EnumLEDAutoOff SelectedMode
        {
            get { return _selectedMode; }
            set
            {
                if (SetProperty(ref _selectedMode, value))
                {
                    ApplySettings();
                }
            }
        }

        public TimeSpan[] TimeSpans { get; private set; }

        public TimeSpan SelectedTimeSpan
        {
            get { return _selectedTimeSpan; }
            // A delay change is sent only when the mode is not IdleMode. The stored value is still
            // updated and goes out with the next mode change.
            set { if (SetProperty(ref _selectedTimeSpan, value) && SelectedMode != EnumLEDAutoOff.IdleMode) ApplySettings(); }
        }
        public List<string> AutoOffTimeSpans
        {
            get { return _autoOffTimeSpans; }
            set { SetProperty(ref _autoOffTimeSpans, value); }
        }

        public int CurAutoOffTimeSpan
        {
            get { return _curAutoOffTimeSpan; }
            set
            {
                // An out-of-range index is stored but not applied. Example: with TimeSpans {15s,
                // 30s, 60s}, index 1 sets SelectedTimeSpan to 30s, while index 5 changes nothing
                // else.
                if (SetProperty(ref _curAutoOffTimeSpan, value)
                    && value >= 0
                    && TimeSpans != null
                    && value < TimeSpans.Length)
                {
                    SelectedTimeSpan = TimeSpans[value];
                }
            }
        }

        public void Initialize(NotebookCapabilities capabilities, NotebookState notebookState)
        {
            if (_autoOffControl == null)
            {
                IsSupported = false;
                return;
            }

            EnumLEDAutoOff supportedAutoOff = _autoOffControl.GetSupportedLEDAutoOff(_module, out TimeSpan[] supportedTimeSpans);
            if (supportedAutoOff == EnumLEDAutoOff.None)
            {
                IsSupported = false;
                return;
            }

            IsSupported = true;
            IsOnlyDCVisible = supportedAutoOff.HasFlag(EnumLEDAutoOff.DCMode);
            TimeSpans = supportedTimeSpans ?? new TimeSpan[0];
            // Labels show whole seconds only, so 90 seconds becomes "90s" and 1.5 seconds becomes
            // "1s".
            AutoOffTimeSpans = TimeSpans.Select(t => $"{(int)t.TotalSeconds}s").ToList();

            var notebookLEDConfig = notebookState?.NotebookLEDConfig;
            // Any config that does not implement INotebookLEDAutoOffConfig, including a null
            // state, makes Initialize throw.
            if (notebookLEDConfig is INotebookLEDAutoOffConfig ledConfig)
            {
                if (_module == EnumLEDModule.Keyboard)
                {
                    // A missing saved mode defaults to IdleMode. A missing delay falls back to the
                    // first supported delay, or to zero when no delay is supported.
                    _selectedMode = ledConfig.KeyboardLEDAutoOff ?? EnumLEDAutoOff.IdleMode;
                    // This goes through the setter, so a delay that differs from the current one
                    // is sent to the control unless the mode is IdleMode.
                    SelectedTimeSpan = ledConfig.KeyboardAutoOffTimeSpan ?? (TimeSpans.Length > 0 ? TimeSpans[0] : TimeSpan.Zero);
                    // IndexOf yields -1 when the saved delay is not among the supported ones,
                    // which leaves no list item selected.
                    _curAutoOffTimeSpan = TimeSpans != null ? Array.IndexOf(TimeSpans, SelectedTimeSpan) : -1;
                }
            }
            else
            {
                throw new Exception("InCorrect notebookState");
            }

            // The mode and index fields were written directly, so their changes are raised here
            // once.
            OnPropertyChanged(nameof(SelectedMode));
            OnPropertyChanged(nameof(CurAutoOffTimeSpan));
        }

        private void ApplySettings()
        {
            if (!IsSupported) return;

            _autoOffControl.SetLEDAutoOff(_module, _selectedMode, _selectedTimeSpan);
        }

        public void Dispose()
        {
        }
    }
}
