/*
 * Code-behind for InvitationView; its constructor only loads the layout defined in XAML.
 */
using System.Windows;

namespace torveNex.App.Views.PlayerClub.Forum
{
    /// <summary>
    /// InvitationView.xaml 的交互逻辑
    /// </summary>
    public partial class InvitationView
    {
        public InvitationView()
        {
            InitializeComponent();
        }
    }
}
