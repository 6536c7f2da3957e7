/*
 * Holds the OSD and taskbar setting child view models and the selected tab index for a monitor
 * screen. The constructor creates both children once through the factory, so they live as long as
 * this screen. Every setter raises a change notification only when the value actually differs.
 */
using dravoLia.Lite.ViewModels.Monitor;
using Stylet;

namespace dravoLia.Lite.ViewModels
{
    public class MonitorViewModel : Screen
    {
        /// <summary>
        /// The index of the tab shown. It starts at 0, the first tab.
        /// </summary>
        private int _SelectedIndex = 0;

        private OSDSettingViewModel _OSDSettingViewModel;
        private TaskbarSettingViewModel _TaskbarSettingViewModel;
        public int SelectedIndex
        {
            get { return this._SelectedIndex; }
            set
            {
                if (this._SelectedIndex == value) return;
                this._SelectedIndex = value;
                OnPropertyChanged(nameof(this.SelectedIndex));
            }
        }

        public OSDSettingViewModel OSDSettingViewModel
        {
            get { return this._OSDSettingViewModel; }
            set
            {
                if (Equals(this._OSDSettingViewModel, value)) return;
                this._OSDSettingViewModel = value;
                OnPropertyChanged(nameof(this.OSDSettingViewModel));
            }
        }

        public TaskbarSettingViewModel TaskbarSettingViewModel
        {
            get { return this._TaskbarSettingViewModel; }
            set
            {
                if (Equals(this._TaskbarSettingViewModel, value)) return;
                this._TaskbarSettingViewModel = value;
                OnPropertyChanged(nameof(this.TaskbarSettingViewModel));
            }
        }IViewModelFactory _viewModelFactory;

        public MonitorViewModel(IViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
            // Both children are ready as soon as construction finishes, so the view can bind to
            // them immediately.
            OSDSettingViewModel = _viewModelFactory.CreateOSDSettingViewModel();
            TaskbarSettingViewModel = _viewModelFactory.CreateTaskbarSettingViewModel();
        }
    }
}
