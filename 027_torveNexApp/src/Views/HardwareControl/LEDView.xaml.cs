/*
 * Replays the ShowStoryboard resource on the whole view each time the toolbar list's selection
 * changes, and enables the grid named AllGird when the LED element is pressed.
 */
using torveNex.App.Controls;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.HardwareControl
{
    /// <summary>
    /// LEDView.xaml 的交互逻辑
    /// </summary>
    public partial class LEDView : UserControl
    {
        public LEDView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Loaded can fire again whenever the view is re-added to the visual tree. Without this
        /// flag each reload would add another SelectionChanged handler, and one selection would
        /// start the storyboard several times.
        /// </summary>
        private bool Init;//标记变量 防止多次加载
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!Init)
            {
                Init = true;
                lbx_ToolBar3.SelectionChanged += lbx_ToolBar_SelectionChanged;
            }
        }

        private void lbx_ToolBar_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this != null)
            {
                Dispatcher.Invoke(() =>
                {
                    var storyboard = (this.FindResource("ShowStoryboard") as Storyboard);
                    storyboard.Begin(this);
                });
            }
        }
        private void led_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AllGird.IsEnabled = true;
        }
    }
}
