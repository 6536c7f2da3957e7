/*
 * Loads an XAML layout that is an empty grid; the code-behind adds no behaviour and attaches no
 * handlers of its own.
 */
using evreNia.Notebook.Common.ViewModel;
using torveNex.App.Views.HardwareControl1.Device.NoteBook;
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls.Notebook
{    
    public partial class BatteryChargeControl : UserControl
    {
        public BatteryChargeControl()
        {
            InitializeComponent();
        }
    }
}
