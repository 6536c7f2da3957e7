using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace torveNex.App.Views
{
    public partial class GameFieldView : UserControl
    {
        public GameFieldView()
        {
            InitializeComponent();
        }
        private void lbx_ToolBar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // listView1 is checked for null because this handler can run while the XAML is still
            // being loaded, before the field is assigned.
            if (listView1 != null)
            {
                // Replays ShowStoryboard on listView1 on every tab change, so the list animates in
                // again.
                Dispatcher.Invoke(() =>
                {
                    ((Storyboard)FindResource("ShowStoryboard")).Begin(listView1);
                });
            }
        }
    }
}
