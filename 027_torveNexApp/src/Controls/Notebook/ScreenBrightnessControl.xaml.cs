/*
 * Code-behind for the screen brightness user control; it does nothing beyond loading the layout
 * that its XAML markup defines.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls.Notebook
{
    /// <summary>
    /// ScreenBrightnessControl.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenBrightnessControl : UserControl
    {
        public ScreenBrightnessControl()
        {
            InitializeComponent();
        }
    }
}
