/*
 * Code-behind for a lighting tool bar view. On first load it wires the tool bar's selection change
 * to replay the ShowStoryboard resource on listView1. A radio button click clears the selection of
 * a second tool bar.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.HardwareControl1.Device.GlobalLighting
{
    /// <summary>
    /// GlobalView.xaml 的交互逻辑
    /// </summary>
    public partial class GlobalView : UserControl
    {
        private bool Init;

        public GlobalView()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!Init)
            {
                // The subscription sits behind the Init guard because Loaded can run again when
                // the control re-enters the visual tree, and each run would otherwise add another
                // handler.
                lbx_ToolBar.SelectionChanged += lbx_ToolBar_SelectionChanged;
                Init = true;
            }
        }

        private void lbx_ToolBar_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (listView1 != null)
            {
                Dispatcher.Invoke(() =>
                {
                    (FindResource("ShowStoryboard") as Storyboard).Begin(listView1);
                });
            }
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            lbx_ToolBar1.SelectedItem = null;
        }
    }
}
