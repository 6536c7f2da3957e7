using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace torveNex.App.Views
{
    public partial class MonitoringView : UserControl
    {
        public MonitoringView()
        {
            InitializeComponent();
        }

        private void lbx_ToolBar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listView1 != null)
            {
                Dispatcher.Invoke(() =>
                {
                    ((Storyboard)FindResource("ShowStoryboard")).Begin(listView1);
                });
            }
        }
    }
}
