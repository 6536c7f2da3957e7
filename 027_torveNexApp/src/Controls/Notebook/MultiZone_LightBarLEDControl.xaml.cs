/*
 * Loads a layout with a list box, a toggle button, a checkbox and two sliders, and attaches no
 * handlers, so this code-behind adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using evreNia.Notebook.Common.ViewModel;

namespace torveNex.App.Controls.Notebook
{
    /// <summary>
    /// MultiZone_LightBarLEDControl.xaml 的交互逻辑
    /// </summary>
    public partial class MultiZone_LightBarLEDControl : UserControl
    {
        public MultiZone_LightBarLEDControl()
        {  
            InitializeComponent();  
        }
    }
}
