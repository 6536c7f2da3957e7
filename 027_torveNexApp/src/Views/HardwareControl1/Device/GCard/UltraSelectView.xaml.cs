/*
 * A Window whose code-behind only loads its markup in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl1.Device.GCard
{
    /// <summary>
    /// UltraSelectView.xaml 的交互逻辑
    /// </summary>
    public partial class UltraSelectView : Window
    {
        public UltraSelectView()
        {
            InitializeComponent();
        }
    }
}
