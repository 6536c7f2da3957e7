/*
 * Code-behind for a plain window whose construction only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.Login
{
    /// <summary>
    /// HeadPortraitsView.xaml 的交互逻辑
    /// </summary>
    public partial class HeadPortraitsView : Window
    {
        public HeadPortraitsView()
        {
            InitializeComponent();
        }
    }
}
