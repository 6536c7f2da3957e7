/*
 * Scrolls the ScrollViewer that hosts a list box's items horizontally whenever the selection
 * changes. The offset is derived from the selected index.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Views.HardwareControl.SpaceLight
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

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lb = (ListBox)sender;
            if (lb.SelectedIndex != -1)
            {
                int index = lb.SelectedIndex;
                // The container is null when the selected item has no generated container, and
                // then nothing scrolls.
                var item = (ListBoxItem)lb.ItemContainerGenerator.ContainerFromIndex(index);
                if (item != null)
                {
                    //在父元素里面找到滚动条
                    var scroll = FindVisualParent<ScrollViewer>(item);
                    //滚到水平指定位置
                    if (scroll != null)
                    {
                        // The offset is the index minus 7, so the first seven positions keep the
                        // view at the start. For example, index 10 scrolls to offset 3, and index
                        // 5 scrolls to 0.
                        if (index >= 7)
                        {
                            scroll.ScrollToHorizontalOffset(lb.SelectedIndex - 7);
                        }
                        else
                        {
                            scroll.ScrollToHorizontalOffset(0);
                        }
                    }
                }
            }
        }

        /// <summary>  
        /// 递归查找大父级 
        /// </summary>  
        private static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            // Each call moves up one visual parent. It returns the first ancestor of type T, or
            // null once the root is passed.
            var parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null) return null;
            var parent = parentObject as T;
            return parent ?? FindVisualParent<T>(parentObject);
        }
    }
}
