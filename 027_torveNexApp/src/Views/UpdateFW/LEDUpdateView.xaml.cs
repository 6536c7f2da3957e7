/*
 * Window code-behind with no logic of its own beyond loading its XAML-defined components.
 */
using System.Windows;

namespace torveNex.App.Views.UpdateFW
{
    /// <summary>
    /// LEDUpdateView.xaml 的交互逻辑
    /// </summary>
    public partial class LEDUpdateView : CWindow
    {
        public LEDUpdateView()
        {
            InitializeComponent();
        }
    }
}
