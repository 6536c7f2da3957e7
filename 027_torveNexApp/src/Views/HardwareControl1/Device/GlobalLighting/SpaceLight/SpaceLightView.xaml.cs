/*
 * Code-behind for the space lighting view; any mouse press on the view sets AllGrid.IsEnabled to
 * true, turning that grid back on.
 */
using torveNex.App.ViewModels.HardwareControl1.Device.GlobalLighting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using torveNex.App.BindingModels;

namespace torveNex.App.Views.HardwareControl1.Device.GlobalLighting.SpaceLight
{
    /// <summary>
    ///     SpaceLightView.xaml 的互動邏輯
    /// </summary>
    public partial class SpaceLightView : UserControl
    {
        public SpaceLightView()
        {
            InitializeComponent();
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AllGrid.IsEnabled = true;
        }
    }
}
