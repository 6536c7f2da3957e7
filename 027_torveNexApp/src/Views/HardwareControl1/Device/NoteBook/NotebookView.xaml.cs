/*
 * Code-behind for a user control that only loads its XAML. No handlers or state live here, so its
 * behavior comes from markup and bindings.
 */
using evreNia.Notebook.Common.ViewModel;
using torveNex.App.ViewModels;
using torveNex.Utils;
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.HardwareControl1.Device.NoteBook
{
    /// <summary>
    /// NotebookView.xaml 的交互逻辑
    /// </summary>
    public partial class NotebookView : UserControl
    {
        public NotebookView()
        {
            InitializeComponent();
        }
    }
}
