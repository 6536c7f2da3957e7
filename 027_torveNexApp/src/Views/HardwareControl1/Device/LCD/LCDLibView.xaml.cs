/*
 * Code-behind that loads the view and filters text typed into a text box so that only digits, dots
 * and minus signs get through.
 */
using torveNex.App.ViewModels.HardwareControl1.Device.LCD;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace torveNex.App.Views.HardwareControl1.Device.LCD
{
    /// <summary>
    /// LCDLibView.xaml 的交互逻辑
    /// </summary>
    public partial class LCDLibView : UserControl
    {
        public LCDLibView()
        {
            InitializeComponent();
        }
        private void TextBox_TextInput(object sender, TextCompositionEventArgs e)
        {
            // Each typed chunk is checked on its own: "5" or "-" passes, and "a" is marked handled
            // and dropped. The order of the characters in the box is not checked.
            Regex re = new Regex("[^0-9.-]+");
            e.Handled = re.IsMatch(e.Text);
        }
    }
}
