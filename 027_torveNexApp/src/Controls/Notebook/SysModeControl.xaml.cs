/*
 * Code-behind for the system mode user control; it does nothing beyond loading the layout that its
 * XAML markup defines.
 */
using torveNex.App.Controls;
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls.Notebook
{
    /// <summary>
    /// SysModeControl.xaml 的交互逻辑
    /// </summary>
    public partial class SysModeControl : UserControl
    {
        public SysModeControl()
        {
            InitializeComponent();
        }
    }
}
