/*
 * Hosts two child screens side by side: one for the LCD control page and one for the downloadable
 * image library. Each setter raises its change notification only when a different screen is
 * assigned.
 */
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl1.Device.LCD
{
    public class LCDViewModel:Screen
    {
        private Screen _lCDViewModelScreen;
        public Screen LCDViewModelScreen {
            get { return _lCDViewModelScreen; }
            set {
                if (Equals(_lCDViewModelScreen, value))
                {
                    return;
                }

                _lCDViewModelScreen = value;
                OnPropertyChanged(nameof(LCDViewModelScreen));
            }
        }

        private Screen _LCDLibViewModelScreen;
        public Screen LCDLibViewModelScreen
        {
            get { return _LCDLibViewModelScreen; }
            set
            {
                if (Equals(_LCDLibViewModelScreen, value))
                {
                    return;
                }

                _LCDLibViewModelScreen = value;
                OnPropertyChanged(nameof(LCDLibViewModelScreen));
            }
        }
    }
}
