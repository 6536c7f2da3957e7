/*
 * Code-behind for the notebook toggle user control; it does nothing beyond loading the layout that
 * its XAML markup defines.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls.Notebook
{
    /// <summary>
    /// NotebookToggleControl.xaml 的交互逻辑
    /// </summary>
    public partial class NotebookToggleControl : UserControl
    {
        public NotebookToggleControl()
        {
            InitializeComponent();
        }
    }
}
