/*
 * Exposes the notebook camera switch as a bindable toggle. User changes are sent to
 * ICameraControl, and camera changes reported by the notebook API's state event are followed.
 * Initialize sets support from the capabilities and loads the saved camera setting; until it runs,
 * IsSupported stays false.
 */
using evreNia.Notebook.Contracts;

namespace evreNia.Notebook.Common.ViewModel
{
    public class CameraViewModel : NotebookViewModelBase
    {
        private readonly ICameraControl _cameraControl;
        private bool _isSupported;
        private bool _isOn;

        public CameraViewModel(INotebookAPI notebookAPI)
        {
            // Null when the API lacks ICameraControl; Initialize then reports no support, and
            // changes to IsOn are kept locally only.
            _cameraControl = notebookAPI as ICameraControl;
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
                    _cameraControl?.SetCamera(value ? EnumCamera.ENABLE : EnumCamera.DISABLE);
                }
            }
        }

        private void OnStateChanged(object sender, NotebookConfig e)
        {
            if (e.Camera.HasValue)
            {
                bool newState = e.Camera.Value == EnumCamera.ENABLE;
                // Notifies only on a real change, and writes the field rather than IsOn so the
                // reported state isn't sent back through SetCamera.
                if (_isOn != newState)
                {
                    _isOn = newState;
                    OnPropertyChanged(nameof(IsOn));
                }
            }
        }

        public string TitleText => NotebookResources.CameraControl;

        public void Initialize(NotebookCapabilities capabilities, NotebookState notebookState)
        {
            if (_cameraControl == null)
            {
                IsSupported = false;
                return;
            }

            this.IsSupported = capabilities.SupportedCamera != EnumCamera.NONE;

            if (IsSupported && notebookState?.NotebookConfig?.Camera != null)
            {
                _isOn = notebookState.NotebookConfig.Camera.Value == EnumCamera.ENABLE;
                OnPropertyChanged(nameof(IsOn));
            }
        }

        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
        }
    }
}
