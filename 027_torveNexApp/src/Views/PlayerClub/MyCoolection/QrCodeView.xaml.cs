/*
 * Plain WPF Window whose content comes wholly from its XAML; the constructor only builds the
 * component.
 */
using torveNex.App.Controls;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.PlayerClub.MyCoolection
{
    /// <summary>
    /// QrCodeView.xaml 的交互逻辑
    /// </summary>
    public partial class QrCodeView : Window
    {
        public QrCodeView()
        {
            InitializeComponent();
        }
    }
}
