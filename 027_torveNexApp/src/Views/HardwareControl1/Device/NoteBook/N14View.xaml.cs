/*
 * Code-behind for a notebook device panel that only builds its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl1.Device.NoteBook
{
    /// <summary>
    /// N14View.xaml 的交互逻辑
    /// </summary>
    public partial class N14View : UserControl
    {
        public N14View()
        {
            InitializeComponent();
        }
    }
}
