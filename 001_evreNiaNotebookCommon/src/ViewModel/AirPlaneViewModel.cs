/*
 * Mirrors the notebook's airplane-mode switch as a bindable toggle. Initialize decides support
 * from the capabilities and loads the saved setting. User changes to IsOn are sent to the device,
 * while state-changed events from the notebook API update IsOn without sending anything back.
 * IsSupported stays false until Initialize runs.
 */
using evreNia.Notebook.Contracts;

namespace evreNia.Notebook.Common.ViewModel
{
    public class AirPlaneViewModel : NotebookViewModelBase, IToggleViewModel
    {
        private readonly IAirPlaneControl _airPlaneControl;
        private bool _isSupported;
        private bool _isOn;

        public AirPlaneViewModel(INotebookAPI notebookAPI)
        {
            // The cast yields null when the API doesn't implement IAirPlaneControl; Initialize
            // then reports no support, and the IsOn setter skips the device call.
            _airPlaneControl = notebookAPI as IAirPlaneControl;
            if (notebookAPI != null)
            {
                notebookAPI.OnNotebookStateChanged += OnStateChanged;
            }
        }

        public bool IsSupported
        {
            get => _isSupported;
            set => SetProperty(ref _isSupported, value);
        }

        public bool IsOn
        {
            get => _isOn;
            set
            {
                if (SetProperty(ref _isOn, value))
                {
                    _airPlaneControl?.SetAirPlane(value ? EnumAirPlane.ENABLE : EnumAirPlane.DISABLE);
                }
            }
        }

        public string TitleText => NotebookResources.AirPlane;

        private void OnStateChanged(object sender, NotebookConfig e)
        {
            if (e.AirPlane.HasValue)
            {
                // Writes the field rather than IsOn, so a state reported by the notebook isn't
                // sent back to it through SetAirPlane.
                _isOn = e.AirPlane.Value == EnumAirPlane.ENABLE;
                OnPropertyChanged(nameof(IsOn));
            }
        }

        public void Initialize(NotebookCapabilities capabilities, NotebookState notebookState)
        {
            if (_airPlaneControl == null)
            {
                IsSupported = false;
                return;
            }

            this.IsSupported = capabilities.SupportedAirPlane != EnumAirPlane.NONE;

            if (IsSupported && notebookState?.NotebookConfig?.AirPlane != null)
            {
                _isOn = notebookState.NotebookConfig.AirPlane.Value == EnumAirPlane.ENABLE;
                OnPropertyChanged(nameof(IsOn));
            }
        }

        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
        }
    }
}
