/*
 * Code-behind for a window that only loads its XAML-defined content on construction.
 */
using System.Windows;

namespace torveNex.App.Views.PlayerClub.Jigsaw
{
    /// <summary>
    /// ReceiveAwardView.xaml 的交互逻辑
    /// </summary>
    public partial class ReceiveAwardView : Window
    {
        public ReceiveAwardView()
        {
            InitializeComponent();
        }

    }
}
