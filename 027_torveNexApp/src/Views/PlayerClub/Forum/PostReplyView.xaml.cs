/*
 * Code-behind for PostReplyView, a CWindow subclass whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.PlayerClub.Forum
{
    /// <summary>
    /// PostReplyView.xaml 的交互逻辑
    /// </summary>
    public partial class PostReplyView : CWindow
    {
        public PostReplyView()
        {
            InitializeComponent();
        }
    }
}
