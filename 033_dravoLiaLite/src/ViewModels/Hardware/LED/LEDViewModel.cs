/*
 * Keeps one GlobalLEDViewModel for the lighting page. It is built through the injected factory on
 * first load and reused afterwards.
 */
using Stylet;


namespace dravoLia.Lite.ViewModels.Hardware.LED
{
    public class LEDViewModel : Screen
    {
        #region Proptery
        private bool loaded;

        private IViewModelFactory _viewModelFactory;

        private GlobalLEDViewModel globalLEDViewModel;

        public GlobalLEDViewModel GlobalLEDViewModel
        {
            get { return globalLEDViewModel; }
            set
            {
                // Assigning the same instance again raises no change notification.
                if (Equals(globalLEDViewModel, value))
                {
                    return;
                }
                globalLEDViewModel = value;
                OnPropertyChanged("GlobalLEDViewModel");
            }
        }
        #endregion

        public LEDViewModel(IViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            Load();
            loaded = true;
        }

        /// <summary>
        /// Runs its body at most once. The loaded flag stops repeat loads, and a child already
        /// assigned through the setter is kept rather than replaced by one from the factory.
        /// </summary>
        public void Load()
        {
            if (loaded)
            {
                return;
            }

            if (GlobalLEDViewModel == null)
            {
                GlobalLEDViewModel = _viewModelFactory.CreateGlobalLEDViewModel();
            }

            loaded = true;
        }
    }
}
