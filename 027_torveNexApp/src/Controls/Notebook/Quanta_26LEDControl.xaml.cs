/*
 * Sends colours picked on a palette to a Quanta_26LEDViewModel found in DataContext. The control
 * subscribes to the palette when it loads and unsubscribes when it unloads, so a removed control
 * no longer receives colour events. No slider handler is attached here, so this code never applies
 * slider values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using evreNia.Notebook.Common.ViewModel;
using torveNex.ConfigManager;

namespace torveNex.App.Controls.Notebook
{
    /// <summary>
    /// Quanta_26LEDControl.xaml 的交互逻辑
    /// </summary>
    public partial class Quanta_26LEDControl : UserControl
    {
        public Quanta_26LEDControl()
        {
            InitializeComponent();
            this.Loaded += Quanta_26LEDControl_Loaded;
            this.Unloaded += Quanta_26LEDControl_Unloaded;
        }
        private void Quanta_26LEDControl_Loaded(object sender, RoutedEventArgs e)
        {
            circlePalette.ColorChangedEvent += new ColorChangedDelegate(CirclePalette_ColorChanged);
        }
        private void Quanta_26LEDControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate instance still detaches the handler, because delegates with the same
            // target and method compare equal.
            circlePalette.ColorChangedEvent -= new ColorChangedDelegate(CirclePalette_ColorChanged);
        }


        private void CirclePalette_ColorChanged(object sender, ColorEventArgs eventArgs)
        {
            // A null DataContext, or one of any other type, turns the colour change into a no-op.
            if (this.DataContext is Quanta_26LEDViewModel vm)
                vm?.OnPaletteColorChanged(eventArgs.Color);
        }
    }
}
