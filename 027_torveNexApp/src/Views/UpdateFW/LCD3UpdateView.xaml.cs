/*
 * Window code-behind that only loads its XAML-defined components through InitializeComponent in
 * the constructor.
 */
using System.Windows;

namespace torveNex.App.Views.UpdateFW
{
    /// <summary>
    /// LCD3UpdateView.xaml 的交互逻辑
    /// </summary>
    public partial class LCD3UpdateView : CWindow
    {
        public LCD3UpdateView()
        {
            InitializeComponent();
        }
    }
}
