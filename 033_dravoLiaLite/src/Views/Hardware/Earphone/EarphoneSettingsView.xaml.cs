/*
 * Constructs the headset settings page from its XAML markup, and this code-behind adds no
 * behaviour beyond that.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace dravoLia.Lite.Views.Hardware.Earphone
{
    /// <summary>
    /// EarphoneSettingsView.xaml 的交互逻辑
    /// </summary>
    public partial class EarphoneSettingsView : UserControl
    {
        public EarphoneSettingsView()
        {
            InitializeComponent();
        }
    }
}
