/*
 * Opens the custom fan curve dialog. A click reads the fan view model from the NotebookManager
 * instance, sets its fan mode to Custom, and shows NoteBookFanCtrlView modally. The dialog is
 * owned by this control's window and bound to the custom fan view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using evreNia.Notebook.Common.ViewModel;
using torveNex.App.ViewModels.HardwareControl1.Device.NoteBook;
using evreNia.Notebook.Common;
using torveNex.App.Views.HardwareControl1.Device.NoteBook;

namespace torveNex.App.Controls.Notebook
{
    /// <summary>
    /// FanMode.xaml 的交互逻辑
    /// </summary>
    public partial class FanModeControl : UserControl
    {

        public FanModeControl()
        {
            InitializeComponent();

        }



        private void Button_Click(object sender, RoutedEventArgs e)
        {
            FanViewModel fanVM = NotebookManager.Instance.FanViewModel;
            CustomFanViewModel customFanVM = fanVM?.CustomFanViewModel;
            // If either view model is null, the click does nothing and the fan mode stays as it
            // was.
            if (customFanVM == null) return;

            // The mode is set before the dialog opens, so it remains Custom even if the dialog is
            // closed without edits.
            fanVM.FanMode = evreNia.Notebook.Contracts.EnumFanMode.Custom;
            NoteBookFanCtrlView fanView = new NoteBookFanCtrlView()
            {
                DataContext = customFanVM,
                Owner = Window.GetWindow(this),
            };
            fanView.ShowDialog();
        }

    }
}
