/*
 * Code-behind for a user control with no logic of its own; construction only loads its
 * XAML-defined content.
 */
using torveNex.App.Controls;
using torveNex.App.ViewModels;
using torveNex.Utils;
using MvvmDialogs;
using Panuon.UI.Silver;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace torveNex.App.Views.Login
{
    /// <summary>
    /// LoginMainView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginMainView : UserControl
    {
        public LoginMainView()
        {
            InitializeComponent();
        }
    }
}
