/*
 * Code-behind for a WPF user control whose constructor only calls InitializeComponent to build it
 * from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl.AccessEquipment
{
    /// <summary>
    /// EarphoneLEDView.xaml 的交互逻辑
    /// </summary>
    public partial class EarphoneLEDView : UserControl
    {
        public EarphoneLEDView()
        {
            InitializeComponent();
        }
    }
}
