/*
 * Code-behind for a WPF user control whose constructor only calls InitializeComponent, which
 * builds the control from its XAML markup.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl.AccessEquipment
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
