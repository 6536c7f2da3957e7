/*
 * Puzzle list view whose only logic keeps the selected puzzle on screen: each selection change
 * scrolls the new item into view, and a cleared selection does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.PlayerClub
{
    /// <summary>
    /// JigsawView.xaml 的交互逻辑
    /// </summary>
    public partial class JigsawView : UserControl
    {
        public JigsawView()
        {
            InitializeComponent();
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ListBox.SelectedItem != null)
                ListBox.ScrollIntoView(ListBox.SelectedItem);
        }
    }
}
