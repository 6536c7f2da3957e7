/*
 * Limits a text box's typed input to digits, dots and minus signs by cancelling any other text
 * input.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace torveNex.App.Views.PlayerClub.Forum
{
    /// <summary>
    /// MyReplyView.xaml 的交互逻辑
    /// </summary>
    public partial class MyReplyView : UserControl
    {
        public MyReplyView()
        {
            InitializeComponent();
        }


        private void TextBox_TextInput(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("[^0-9.-]+");
            // Handled is set when any typed character falls outside 0-9, '.' or '-', so "3a" is
            // rejected while "-1.5" passes.
            e.Handled = re.IsMatch(e.Text);
        }
    }
}
