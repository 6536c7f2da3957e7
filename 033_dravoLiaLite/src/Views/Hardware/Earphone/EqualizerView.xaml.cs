/*
 * Constructs the headset equalizer page from its XAML, and this code-behind has no handlers, so it
 * plays no entrance animation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace dravoLia.Lite.Views.Hardware.Earphone
{
    /// <summary>
    /// EqualizerView.xaml 的交互逻辑
    /// </summary>
    public partial class EqualizerView : UserControl
    {
        public EqualizerView()
        {
            InitializeComponent();
        }
    }
}
