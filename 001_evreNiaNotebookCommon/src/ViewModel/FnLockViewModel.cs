/*
 * Presents the Fn lock as an on/off toggle and maps it to the EnumFnLock values that
 * IFnLockControl accepts. Initialize takes support from the capabilities and the initial state
 * from the saved config, and only then subscribes to state-change events. Dispose removes that
 * subscription.
 */
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Common.ViewModel;

namespace evreNia.Notebook.Common.ViewModel
{
    public class FnLockViewModel : NotebookViewModelBase, IToggleViewModel
    {
        private readonly IFnLockControl _fnLockControl;
        private bool _isSupported;
        private bool _isOn;

        public FnLockViewModel(INotebookAPI notebookAPI)
        {
            // Null when the API lacks IFnLockControl, which makes Initialize report the feature
            // unsupported.
            _fnLockControl =  notebookAPI as IFnLockControl;
        }

        public bool IsSupported
        {
            get { return _isSupported; }
            set { SetProperty(ref _isSupported, value); }
        }

        public bool IsOn
        {
            get { return _isOn; }
            set
            {
                if (SetProperty(ref _isOn, value))
                {
                    // true maps to Enable and false maps to Disable.
                    _fnLockControl?.SetFnLock(value ? EnumFnLock.Enable : EnumFnLock.Disable);
                }
            }
        }

        public string TitleText => NotebookResources.FnLock;


        public void Initialize(NotebookCapabilities capabilities, NotebookState notebookState)
        {
            if (_fnLockControl == null)
            {
                IsSupported = false;
                return;
            }

            EnumFnLock fnLock = capabilities.SupportedFnLock;
            IsSupported = fnLock != EnumFnLock.NULL;
            // The event subscription below happens only when support and a saved Fn_Lock value are
            // both present.
            if (IsSupported && notebookState?.NotebookConfig?.Fn_Lock != null)
            {
                _isOn = notebookState.NotebookConfig.Fn_Lock.Value == EnumFnLock.Enable;
                OnPropertyChanged(nameof(IsOn));
                var notebookAPI = _fnLockControl as INotebookAPI;
                if (notebookAPI != null)
                {
                    // Removing the handler before adding it keeps a single subscription even if
                    // Initialize runs several times.
                    notebookAPI.OnNotebookStateChanged -= OnNotebookStateChanged;
                    notebookAPI.OnNotebookStateChanged += OnNotebookStateChanged;
                }
            }
        }


        private void OnNotebookStateChanged(object sender, NotebookConfig e)
        {
            var state = IsOn ? EnumFnLock.Enable : EnumFnLock.Disable;
            // A config without Fn_Lock, or one that matches the value already shown, is ignored. A
            // differing value updates the field directly, so the change is not sent back through
            // SetFnLock.
            if (e.Fn_Lock != null && state != e.Fn_Lock)
            {
                state = e.Fn_Lock.Value;
                _isOn = state == EnumFnLock.Enable;
                OnPropertyChanged(nameof(IsOn));
            }
        }

        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
        }

        public void Dispose()
        {
            var notebookAPI = _fnLockControl as INotebookAPI;
            if (notebookAPI != null)
            {
                notebookAPI.OnNotebookStateChanged -= OnNotebookStateChanged;
            }
        }
    }
}
