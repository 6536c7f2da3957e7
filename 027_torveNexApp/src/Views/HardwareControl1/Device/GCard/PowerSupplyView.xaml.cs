/*
 * Holds only the constructor that loads the markup for the power supply view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.HardwareControl1.Device.GCard
{
    public partial class PowerSupplyView
    {
        public PowerSupplyView()
        {
            InitializeComponent();
        }
    }
}
