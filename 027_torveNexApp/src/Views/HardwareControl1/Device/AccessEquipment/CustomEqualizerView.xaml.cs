/*
 * Holds only the constructor that loads the markup for the custom equalizer view.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl1.Device.AccessEquipment
{
    /// <summary>
    /// CustomEqualizerView.xaml 的交互逻辑
    /// </summary>
    public partial class CustomEqualizerView
    {
        public CustomEqualizerView()
        {
            InitializeComponent();
        }
    }
}
