/*
 * Forwards input from a colour palette and two sliders to a PerkeyLEDViewModel found in
 * DataContext. The palette subscription is added on Loaded and removed on Unloaded, so an unloaded
 * control stops pushing colours to the view model. Slider values are applied only when a thumb
 * drag finishes, not on every value change. Each handler does nothing when DataContext is null or
 * of another type.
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
    /// PerkeyLEDControl.xaml 的交互逻辑
    /// </summary>
    public partial class PerkeyLEDControl : UserControl
    {
        public PerkeyLEDControl()
        {
            InitializeComponent();
            this.Loaded += PerkeyLEDControl_Loaded;
            this.Unloaded += PerkeyLEDControl_Unloaded;
        }

        private void PerkeyLEDControl_Loaded(object sender, RoutedEventArgs e)
        {
            circlePalette.ColorChangedEvent += new ColorChangedDelegate(CirclePalette_ColorChanged);
        }
        private void PerkeyLEDControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing a newly created delegate still detaches the handler, because delegate
            // equality compares the target and the method.
            circlePalette.ColorChangedEvent -= new ColorChangedDelegate(CirclePalette_ColorChanged);
        }

        
        private void CirclePalette_ColorChanged(object sender, ColorEventArgs eventArgs)
        {
            if (this.DataContext is PerkeyLEDViewModel vm)
                vm?.OnPaletteColorChanged(eventArgs.Color);
        }

        /// <summary>
        /// This is wired to Thumb.DragCompleted in the XAML, so a value changed by clicking the
        /// track or by the keyboard does not trigger ApplyBrightness.
        /// </summary>
        private void SliderBrightness_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (this.DataContext is PerkeyLEDViewModel vm)
                vm?.ApplyBrightness();
        }

        private void SliderSpeed_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (this.DataContext is PerkeyLEDViewModel vm)
                vm?.ApplySpeed();
        }
    }
}
