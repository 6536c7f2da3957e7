/*
 * A Stylet screen that holds two child view models, one for FPS and one for a configuration list,
 * both built by an injected factory in the constructor. Each property setter ignores a value equal
 * to the current one and otherwise raises a change notification, so bound views refresh only on a
 * real swap.
 */
using torveNex.App.ViewModels.GameField;
using torveNex.App.ViewModels.MonitorLog;
using Stylet;

namespace torveNex.App.ViewModels
{
    public class GameFieldViewModel : Screen
    {
        private GameFPSViewModel _gameFPSViewModel;
        private ConfigurationListViewModel _configurationListViewModel;

        public GameFPSViewModel GameFPSViewModel
        {
            get => _gameFPSViewModel;
            set
            {
                // Equals compares by reference unless the child type overrides it, so reassigning
                // the same instance raises no notification.
                if (Equals(_gameFPSViewModel, value))
                {
                    return;
                }
                _gameFPSViewModel = value;
                NotifyOfPropertyChange(nameof(GameFPSViewModel));
            }
        }

        public ConfigurationListViewModel ConfigurationListViewModel
        {
            get => _configurationListViewModel;
            set
            {
                if (Equals(_configurationListViewModel, value))
                {
                    return;
                }
                _configurationListViewModel = value;
                NotifyOfPropertyChange(nameof(ConfigurationListViewModel));
            }
        }

        /// <summary>
        /// The factory must be able to supply both children, since each is created once here.
        /// </summary>
        public GameFieldViewModel(IViewModelFactory viewModelFactory)
        {
            GameFPSViewModel = viewModelFactory.CreateGameFPSViewModel();
            ConfigurationListViewModel = viewModelFactory.CreateConfigurationListViewModel();
        }
    }
}
