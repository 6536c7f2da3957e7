using System.Windows;

namespace torveNex.App.Views.Login
{
    /// <summary>
    /// The user agreement: OK agrees, Close declines.
    /// </summary>
    public partial class ProtocolView : Window
    {
        public ProtocolView()
        {
            InitializeComponent();
        }
    }
}
