/*
 * Holds a yes-or-no white choice for a small screen, raising change notification only on a real
 * change, and closes the screen through Stylet's RequestClose when Confirm is called.
 */
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl.GCard
{
    public class UltraSelectViewModel : Screen
    {
        private bool _isWhite;

        public bool IsWhite
        {
            get { return _isWhite; }
            set
            {
                if (_isWhite == value) return;
                _isWhite = value;
                OnPropertyChanged(nameof(IsWhite));
            }
        }

        public void Confirm()
        {
            RequestClose();
        }
    }
}
