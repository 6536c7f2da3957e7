/*
 * Holds only the constructor that loads the markup for the power pin card.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.HardwareControl1.Device.GCard
{
    public partial class PowerPinCard
    {
        public PowerPinCard()
        {
            InitializeComponent();
        }
    }
}
