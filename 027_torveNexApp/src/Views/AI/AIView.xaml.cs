/*
 * Code-behind for a user control that replays the ShowStoryboard resource on the list view each
 * time the toolbar list's selection changes.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.AI
{
    /// <summary>
    ///     AIView.xaml 的交互逻辑
    /// </summary>
    public partial class AIView : UserControl
    {
        public AIView()
        {
            InitializeComponent();
        }

        private void lbx_ToolBar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection can change before the list view is created, so a null listView1 skips
            // the animation.
            if (listView1 != null)
            {
                Dispatcher.Invoke(new Action(delegate
                {
                    (FindResource("ShowStoryboard") as Storyboard).Begin(listView1);
                }));
            }
        }
    }
}
