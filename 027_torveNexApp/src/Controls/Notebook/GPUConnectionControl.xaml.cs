/*
 * Loads an XAML layout that is an empty grid; the code-behind adds no behaviour and attaches no
 * handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls.Notebook
{
    /// <summary>
    /// GPUConnectionControl.xaml 的交互逻辑
    /// </summary>
    public partial class GPUConnectionControl : UserControl
    {
        public GPUConnectionControl()
        {
            InitializeComponent();
        }
    }
}
