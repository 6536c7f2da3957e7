/*
 * Code-behind for the system mode image user control; it only loads the layout that its XAML
 * markup defines.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls.Notebook
{
    /// <summary>
    /// SysModeImageControl.xaml 的交互逻辑
    /// </summary>
    public partial class SysModeImageControl : UserControl
    {
        public SysModeImageControl()
        {
            InitializeComponent();
        }
    }
}
