using System.Windows;

namespace torveNex.App.Views.Update
{
    /// <summary>
    /// Interaction logic for UpdateMessageBoxView.xaml
    /// </summary>
    public partial class UpdateMessageBoxView : Window
    {
        /// <summary>
        /// Update message window; all of its content comes from XAML.
        /// </summary>
        public UpdateMessageBoxView()
        {
            InitializeComponent();
        }
    }
}
