/*
 * Message box window that can be dragged by pressing the left mouse button anywhere on it that
 * does not handle the press itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace dravoLia.Lite.Views.MessageBox
{
    /// <summary>
    /// MessageBoxView.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBoxView : Window
    {
        public MessageBoxView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// DragMove is only valid while the left button is down, which this override guarantees.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            this.DragMove();
            base.OnMouseLeftButtonDown(e);
        }
    }
}
