/*
 * Exposes the Win/Fn key swap as an on/off toggle. It is supported only when the notebook API
 * implements IWin_FnSwapControl and the capabilities do not report Unsupported. Initialize loads
 * the saved state without sending it to the hardware. After that, each change to IsOn is sent
 * through SetWin_FnSwap.
 */
using evreNia.Notebook.Contracts;

namespace evreNia.Notebook.Common.ViewModel
{
    public class WinFnSwapViewModel : NotebookViewModelBase, IToggleViewModel
    {
        private readonly IWin_FnSwapControl _winFnSwapControl;
        private bool _isSupported;
        private bool _isOn;

        public WinFnSwapViewModel(INotebookAPI notebookAPI)
        {
            _winFnSwapControl = notebookAPI as IWin_FnSwapControl;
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
                    // Only a real change is sent: true maps to Swapped and false to Normal.
                    _winFnSwapControl?.SetWin_FnSwap(value ? EnumWin_FnSwap.Swapped : EnumWin_FnSwap.Normal);
                }
            }
        }

        public string TitleText => NotebookResources.WinFnSwap;

        public void Initialize(NotebookCapabilities capabilities, NotebookState notebookState)
        {
            if (_winFnSwapControl == null)
            {
                IsSupported = false;
                return;
            }

            var supported = capabilities.SupportedWin_FnSwap;
            IsSupported = supported != EnumWin_FnSwap.Unsupported;
            if (IsSupported && notebookState?.NotebookConfig?.Win_FnSwap != null)
            {
                // The field is written directly so that loading the saved value does not send it
                // back to the hardware. A missing saved value leaves IsOn false.
                _isOn = notebookState.NotebookConfig.Win_FnSwap.Value == EnumWin_FnSwap.Swapped;
                OnPropertyChanged(nameof(IsOn));
            }
        }

        /// <summary>
        /// Raises TitleText again so the UI picks up the resource text for the current language.
        /// </summary>
        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
        }
    }
}
