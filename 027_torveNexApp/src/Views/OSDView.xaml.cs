using System.Windows;
using System.Windows.Input;

namespace torveNex.App.Views
{
    /// <summary>
    /// The in-game overlay. It takes the mouse only while its setting says so (IsHitTestVisible),
    /// and then it can be dragged; its new place goes back through LocationChanged.
    /// </summary>
    public partial class OSDView : Window
    {
        public OSDView()
        {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            DragMove();
            base.OnMouseLeftButtonDown(e);
        }
    }
}
