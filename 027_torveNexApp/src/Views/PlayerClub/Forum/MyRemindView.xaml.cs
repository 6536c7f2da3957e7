/*
 * Code-behind for a user control whose text box handler rejects input containing anything other
 * than digits, dots or minus signs.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace torveNex.App.Views.PlayerClub.Forum
{
    /// <summary>
    /// MyRemindView.xaml 的交互逻辑
    /// </summary>
    public partial class MyRemindView : UserControl
    {
        public MyRemindView()
        {
            InitializeComponent();
        }

        private void TextBox_TextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9.-]+");
            // A match cancels the input: "a" is blocked, "-3.5" passes.
            e.Handled = re.IsMatch(e.Text);
        }
    }
}
