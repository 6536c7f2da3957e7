/*
 * Holds only the constructor that loads the markup for the headset lighting view.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl1.Device.AccessEquipment
{
    /// <summary>
    /// EarphoneLEDView.xaml 的交互逻辑
    /// </summary>
    public partial class EarphoneLEDView
    {
        public EarphoneLEDView()
        {
            InitializeComponent();
        }
    }
}
