/*
 * A dialog screen holding one IsWhite choice that notifies bindings only when the value actually
 * changes; Confirm closes the screen through RequestClose and supplies no result of its own.
 */
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl1.Device.GCard
{
    public class UltraSelectViewModel : Screen
    {
        private bool isWhite;

        public bool IsWhite
        {
            get => isWhite;
            set
            {
                if (isWhite == value)
                {
                    return;
                }

                isWhite = value;
                NotifyOfPropertyChange(() => IsWhite);
            }
        }

        public void Confirm()
        {
            RequestClose();
        }
    }
}
