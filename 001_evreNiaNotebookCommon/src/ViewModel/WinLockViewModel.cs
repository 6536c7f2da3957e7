/*
 * Exposes the Windows-key lock as an on/off toggle. It is supported only when the notebook API
 * implements IWinLockControl and the capabilities do not report Unsupported. Initialize loads the
 * saved state without sending it to the hardware. After that, each change to IsOn is sent through
 * SetWinLock.
 */
using evreNia.Notebook.Contracts;

namespace evreNia.Notebook.Common.ViewModel
{
    public class WinLockViewModel : NotebookViewModelBase, IToggleViewModel
    {
        private readonly IWinLockControl _winLockControl;
        private bool _isSupported;
        private bool _isOn;

        public WinLockViewModel(INotebookAPI notebookAPI)
        {
            _winLockControl = notebookAPI as IWinLockControl;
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
                    // Only a real change is sent: true maps to Locked and false to Unlocked.
                    _winLockControl?.SetWinLock(value ? EnumWinLock.Locked : EnumWinLock.Unlocked);
                }
            }
        }

        public void Initialize(NotebookCapabilities capabilities, NotebookState notebookState)
        {

            if (_winLockControl == null)
            {
                IsSupported = false;
                return;
            }

            var supported = capabilities.SupportedWinLock;
            IsSupported = supported != EnumWinLock.Unsupported;
            if (IsSupported && notebookState?.NotebookConfig?.WinLock != null)
            {
                // The field is written directly so that loading the saved value does not send it
                // back to the hardware. A missing saved value leaves IsOn false.
                _isOn = notebookState.NotebookConfig.WinLock.Value == EnumWinLock.Locked;
                OnPropertyChanged(nameof(IsOn));
            }
        }

        public string TitleText => NotebookResources.WinKeyLock;

        /// <summary>
        /// Raises TitleText again so the UI picks up the resource text for the current language.
        /// </summary>
        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
        }
    }
}
