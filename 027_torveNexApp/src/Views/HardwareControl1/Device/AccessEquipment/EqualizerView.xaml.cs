/*
 * A UserControl whose code-behind only loads the markup for the equalizer view.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl1.Device.AccessEquipment
{
    /// <summary>
    /// EqualizerView.xaml 的交互逻辑
    /// </summary>
    public partial class EqualizerView : UserControl
    {
        public EqualizerView()
        {
            InitializeComponent();
        }
    }
}
