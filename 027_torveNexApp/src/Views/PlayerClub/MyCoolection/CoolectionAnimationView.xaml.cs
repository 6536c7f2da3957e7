/*
 * Window derived from XXWindow whose content comes wholly from its XAML; the code only builds the
 * component.
 */
using torveNex.App.Controls;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace torveNex.App.Views.PlayerClub.MyCoolection
{
    /// <summary>
    /// CoolectionAnimationView.xaml 的交互逻辑
    /// </summary>
    public partial class CoolectionAnimationView : XXWindow
    {
        public CoolectionAnimationView()
        {
            InitializeComponent();
        }

    }
}
