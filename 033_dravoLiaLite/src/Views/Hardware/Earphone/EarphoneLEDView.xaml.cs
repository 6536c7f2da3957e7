/*
 * Builds the headset lighting page from its XAML and defines no visibility handler, so no entrance
 * animation replays here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace dravoLia.Lite.Views.Hardware.Earphone
{
    /// <summary>
    /// EarphoneLEDView.xaml 的交互逻辑
    /// </summary>
    public partial class EarphoneLEDView : UserControl
    {
        public EarphoneLEDView()
        {
            InitializeComponent();
        }
    }
}
