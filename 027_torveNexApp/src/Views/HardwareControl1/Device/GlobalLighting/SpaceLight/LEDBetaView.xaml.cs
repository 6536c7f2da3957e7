/*
 * Code-behind that keeps the selected item of a horizontal list in view. On a selection change it
 * finds the selected item's container, climbs the visual tree to the enclosing ScrollViewer, and
 * sets its horizontal offset from the selected index.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Views.HardwareControl1.Device.GlobalLighting.SpaceLight
{
    /// <summary>
    /// LEDBetaView.xaml 的交互逻辑
    /// </summary>
    public partial class LEDBetaView : UserControl
    {
        public LEDBetaView()
        {
            InitializeComponent();
        }

        private void ListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ListBox listBox = (ListBox)sender;
            if (listBox.SelectedIndex != -1)
            {
                int index = listBox.SelectedIndex;
                // The container is null when none has been generated for that index, and then
                // nothing scrolls.
                ListBoxItem lbi = (ListBoxItem)listBox.ItemContainerGenerator.ContainerFromIndex(index);
                if (lbi != null)
                {
                    ScrollViewer scrollViewer = FindVisualParent<ScrollViewer>(lbi);
                    if (scrollViewer != null)
                    {
                        // Indexes up to 6 reset the offset to 0. From 7 on, the offset is the
                        // index minus 7, so index 9 gives offset 2.
                        if (index >= 7)
                        {
                            scrollViewer.ScrollToHorizontalOffset(listBox.SelectedIndex - 7);
                        }
                        else
                        {
                            scrollViewer.ScrollToHorizontalOffset(0);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Climbs one visual parent at a time and returns the nearest ancestor of type T, or null
        /// when it reaches the root without a match.
        /// </summary>
        private static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null) return null;

            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }
            else
            {
                return FindVisualParent<T>(parentObject);
            }
        }
    }
}
