using System.Windows;
using System.Windows.Controls;
using Panuon.UI.Silver;
using MvvmDialogs;
using torveNex.Utils;
using torveNex.App.ViewModels;

#pragma warning disable CS0168, CS0219
namespace torveNex.App.Views.MonitorLog.Config
{
    /// <summary>
    /// ConfigurationPreviewView.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigurationPreviewView : Window
    {
        /// <summary>
        /// Code-behind only loads the XAML; the preview's content and behaviour come from the
        /// markup and its bound view model.
        /// </summary>
        public ConfigurationPreviewView()
        {
            InitializeComponent();
        }
    }
}
