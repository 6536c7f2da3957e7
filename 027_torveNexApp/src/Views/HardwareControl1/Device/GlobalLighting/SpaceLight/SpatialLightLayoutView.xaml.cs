/*
 * Code-behind for the spatial lighting layout page. It turns mouse-wheel input over ListBox1 into
 * horizontal scrolling of its inner ScrollViewer, limits typed text in number boxes, and forwards
 * the reset and PC-preview controls to SpaceContainer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace torveNex.App.Views.HardwareControl1.Device.GlobalLighting.SpaceLight
{
    /// <summary>
    /// SpatialLightLayoutView.xaml 的交互逻辑
    /// </summary>
    public partial class SpatialLightLayoutView
    {
        public SpatialLightLayoutView()
        {
            InitializeComponent();
            // Registering with handledEventsToo set to true makes the handler still run after the
            // ListBox's own ScrollViewer has marked the wheel event handled.
            ListBox1.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(listBox_MouseWheel), true);
        }

        #region 触发器交互

        private void listBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = FindVisualChild<ScrollViewer>((ItemsControl)sender);
            if (scrollViewer != null)
            {
                // A wheel notch of +120 calls LineRight and moves the vertical offset up by 60; a
                // notch of -120 calls LineLeft and moves it down by 60; a delta of 0 only
                // re-applies the current offset.
                var mouseWhellState = e.Delta;
                if(mouseWhellState > 0)
                {
                    scrollViewer.LineRight();
                }
                if(mouseWhellState < 0)
                {
                    scrollViewer.LineLeft();
                }
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset  - e.Delta/2);
            }
        }

        /// <summary>
        /// Searches depth-first, checking each child before that child's descendants, and returns
        /// the first match. It returns null when obj is null or nothing matches.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            if (obj != null)
            {
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    var child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is T)
                        return (T)child;
                    var childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var textBox = (TextBox)sender;
            // Blocks any keystroke that contains a character other than a digit, '.' or '-'. The
            // position and count of these characters are not checked, so "1-2." still gets
            // through.
            var regex = new System.Text.RegularExpressions.Regex("[^0-9.-]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void Init_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SpaceContainer.ViewInit();
        }

        private void PCpreview_Check(object sender, System.Windows.RoutedEventArgs e)
        {
            // The inverted check state is passed, so an unchecked box sends true.
            SpaceContainer.ComputerHidden((bool)!PCpreview.IsChecked);
        }
        #endregion
    }
}
