/*
 * Groups the general settings, feedback and login pages under one settings screen, together with
 * the index of the page shown. The constructor builds all three child view models through the
 * factory, in the order general, feedback, login, and keeps them for the screen's lifetime. Each
 * property setter compares the new value with the stored one and raises a change notification only
 * when they differ, so assigning the same instance or index again triggers no update in the view.
 */
using dravoLia.Lite.ViewModels.Setting;
using dravoLia.Lite.ViewModels.Setting.Login;
using Stylet;
namespace dravoLia.Lite.ViewModels
{
    public class SettingViewModel : Screen, IHandle
    {
        private GeneralSettingViewModel _GeneralSettingViewModel;
        private FeedbackViewModel _FeedbackViewModel;
        private LoginPageViewModel _LoginPageViewModel;
        public GeneralSettingViewModel GeneralSettingViewModel
        {
            get { return this._GeneralSettingViewModel; }
            set
            {
                if (Equals(this._GeneralSettingViewModel, value)) return;
                this._GeneralSettingViewModel = value;
                OnPropertyChanged(nameof(this.GeneralSettingViewModel));
            }
        }
        public FeedbackViewModel FeedbackViewModel
        {
            get { return this._FeedbackViewModel; }
            set
            {
                if (Equals(this._FeedbackViewModel, value)) return;
                this._FeedbackViewModel = value;
                OnPropertyChanged(nameof(this.FeedbackViewModel));
            }
        }

        public LoginPageViewModel LoginPageViewModel
        {
            get { return this._LoginPageViewModel; }
            set
            {
                if (Equals(this._LoginPageViewModel, value)) return;
                this._LoginPageViewModel = value;
                OnPropertyChanged(nameof(this.LoginPageViewModel));
            }
        }
        /// <summary>
        /// Starts at 0, so the first page is selected when the screen opens.
        /// </summary>
        private int _SelectedIndex = 0;
        public int SelectedIndex
        {
            get { return this._SelectedIndex; }
            set
            {
                if (_SelectedIndex == value)
                {
                    return;
                }
                this._SelectedIndex = value;
                this.OnPropertyChanged(nameof(this.SelectedIndex));
            }
        }

        /// <summary>
        /// The children come from the factory rather than being injected directly, so each settings
        /// screen gets its own child instances as the factory provides them.
        /// </summary>
        public SettingViewModel(IViewModelFactory viewModelFactory)
        {
            this.GeneralSettingViewModel = viewModelFactory.CreateGeneralSettingViewModel();
            this.FeedbackViewModel = viewModelFactory.CreateFeedbackViewModel();
            this.LoginPageViewModel = viewModelFactory.CreateLoginPageViewModel();
        }
    }
}
