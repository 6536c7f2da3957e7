/*
 * Serial-code entry view in which the check-number box unlocks only once SNCode is long enough,
 * and both boxes take input with the input method turned off.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.PlayerClub
{
    /// <summary>
    /// SNCodeRecordView.xaml 的交互逻辑
    /// </summary>
    public partial class SNCodeRecordView : UserControl
    {
        public SNCodeRecordView()
        {
            InitializeComponent();
        }


        private void TitleTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Up to 14 characters locks and clears CheckNumber and turns its border red, while 15
            // or more enables it with a grey border. A 14-character code stays locked; a
            // 15-character one unlocks.
            if (SNCode.Text.Length <= 14)
            {
                CheckNumber.IsEnabled = false;
                CheckNumberBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(218, 43, 46));
                CheckNumber.Text = "";
            }
            else
            {
                CheckNumber.IsEnabled = true;
                CheckNumberBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(133, 132, 132));
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InputMethod.SetIsInputMethodEnabled(CheckNumber, false);
            InputMethod.SetIsInputMethodEnabled(SNCode, false);
        }
    }
}
