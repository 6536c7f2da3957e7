/*
 * Code-behind for the notebook LED user control; its constructor only loads the XAML-defined
 * layout.
 */
using System.Windows.Controls;

namespace torveNex.App.Controls.Notebook
{
    /// <summary>
    /// NotebookLEDControl.xaml 的交互逻辑
    /// </summary>
    public partial class NotebookLEDControl : UserControl
    {
        public NotebookLEDControl()
        {
            InitializeComponent();
        }
    }
}
