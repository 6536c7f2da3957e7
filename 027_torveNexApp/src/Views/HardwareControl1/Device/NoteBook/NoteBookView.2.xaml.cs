/*
 * Code-behind for a notebook device panel that takes its DataContext as the view model once
 * loaded.
 */
using torveNex.App.ViewModelInterface;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace torveNex.App.Views.HardwareControl1.Device.NoteBook
{
    /// <summary>
    /// NoteBookView.xaml 的交互逻辑
    /// </summary>
    public partial class NoteBookView : UserControl
    {
        /// <summary>
        /// Null until Loaded fires, and stays null if the DataContext does not implement
        /// INoteBookViewModel.
        /// </summary>
        INoteBookViewModel vm;
        public NoteBookView()
        {
            InitializeComponent();
            this.Loaded += NoteBookView_Loaded;
        }

        private void NoteBookView_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes the capture run only once, so a DataContext set after the
            // first load is not picked up.
            this.Loaded -= NoteBookView_Loaded;
            vm = this.DataContext as INoteBookViewModel;
        }

        private void TextBox_PreviewTextInput_1(object sender, TextCompositionEventArgs e)
        {

        }

        private void TextBox_PreviewTextInput_2(object sender, TextCompositionEventArgs e)
        {

        }
    }
}
