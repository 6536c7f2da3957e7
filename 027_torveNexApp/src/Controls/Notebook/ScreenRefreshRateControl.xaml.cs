/*
 * Code-behind for the screen refresh rate user control; its constructor loads the XAML layout, and
 * the class also declares a handler for a combo box's selection-changed event.
 */
using torveNex.App.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls.Notebook
{
    /// <summary>
    /// ScreenRefreshRateControl.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenRefreshRateControl : UserControl
    {
        public ScreenRefreshRateControl()
        {
            InitializeComponent();
        }

        private void TextComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
