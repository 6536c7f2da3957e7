/*
 * Toggles whether an on-screen display appears for hotkeys, by reading and writing IsShowOSD on
 * the API's OSDControl.
 */
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Common.ViewModel;

namespace evreNia.Notebook.Common.ViewModel
{
    public class HotkeyOSDViewModel : NotebookViewModelBase, IToggleViewModel
    {
        private readonly IOSDControl _customHotKey;
        private bool _isSupported;
        private bool _isOn;

        public HotkeyOSDViewModel(INotebookAPI notebookAPI)
        {
            _customHotKey = notebookAPI.OSDControl;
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
                    _customHotKey.IsShowOSD = value;
                }
            }
        }

        public string TitleText => NotebookResources.HotkeyOSD;


        public void Initialize()
        {
            _isSupported = _customHotKey != null;
            // Going through the setter writes a true reading back to IsShowOSD once. A false
            // reading equals the initial field, so nothing is sent or raised.
            IsOn = _customHotKey?.IsShowOSD ?? false;
        }

        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
        }
    }
}
