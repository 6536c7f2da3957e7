/*
 * Code-behind for MyPostView that loads its XAML layout and drops typed characters other than
 * digits, dots and hyphens.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace torveNex.App.Views.PlayerClub.Forum
{
    /// <summary>
    /// MyPostView.xaml 的交互逻辑
    /// </summary>
    public partial class MyPostView : UserControl
    {
        public MyPostView()
        {
            InitializeComponent();
        }

        private void TextBox_TextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9.-]+");
            // Handled is true when any character falls outside that set, so "a" is dropped while
            // "5", "." and "-" pass.
            e.Handled = re.IsMatch(e.Text);
        }
    }
}
