/*
 * Holds only the constructor that loads the markup for the virtual surround view.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl1.Device.AccessEquipment
{
    /// <summary>
    /// VirtualSurroundView.xaml 的交互逻辑
    /// </summary>
    public partial class VirtualSurroundView
    {
        public VirtualSurroundView()
        {
            InitializeComponent();
        }
    }
}
