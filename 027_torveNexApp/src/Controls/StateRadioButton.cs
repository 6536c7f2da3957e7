/*
 * A CheckBox subclass that adds six brush dependency properties: icon and text brushes for the
 * normal, hover and checked states. A style or template can bind to these brushes to switch
 * colours by state. The class contains no logic of its own.
 */
using evreNia.Notebook.Common;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    /// <summary>
    /// Because it derives from CheckBox, each click toggles it independently; it has no group
    /// exclusivity.
    /// </summary>
    public class StateRadioButton : CheckBox
    {
        /// <summary>
        /// These wrappers only call GetValue and SetValue. XAML and bindings use the dependency
        /// property directly, so any logic added to a wrapper would be bypassed.
        /// </summary>
        public Brush NormalIconBrush
        {
            get { return (Brush)GetValue(NormalIconBrushProperty); }
            set { SetValue(NormalIconBrushProperty, value); }
        }
        public Brush HoverIconBrush
        {
            get { return (Brush)GetValue(HoverIconBrushProperty); }
            set { SetValue(HoverIconBrushProperty, value); }
        }
        public Brush CheckedIconBrush
        {
            get { return (Brush)GetValue(CheckedIconBrushProperty); }
            set { SetValue(CheckedIconBrushProperty, value); }
        }

        public Brush NormalTextBrush
        {
            get { return (Brush)GetValue(NormalTextBrushProperty); }
            set { SetValue(NormalTextBrushProperty, value); }
        }
        public Brush HoverTextBrush
        {
            get { return (Brush)GetValue(HoverTextBrushProperty); }
            set { SetValue(HoverTextBrushProperty, value); }
        }
        public Brush CheckedTextBrush
        {
            get { return (Brush)GetValue(CheckedTextBrushProperty); }
            set { SetValue(CheckedTextBrushProperty, value); }
        }
        /// <summary>
        /// All six properties are registered with StateRadioButton as owner and a null default, so
        /// a state left unset has no brush until a style or a caller assigns one.
        /// </summary>
        public static readonly DependencyProperty NormalIconBrushProperty = DependencyProperty.Register("NormalIconBrush", typeof(Brush), typeof(StateRadioButton), new PropertyMetadata(null));
        public static readonly DependencyProperty HoverIconBrushProperty = DependencyProperty.Register("HoverIconBrush", typeof(Brush), typeof(StateRadioButton), new PropertyMetadata(null));
        public static readonly DependencyProperty CheckedIconBrushProperty = DependencyProperty.Register("CheckedIconBrush", typeof(Brush), typeof(StateRadioButton), new PropertyMetadata(null));
        public static readonly DependencyProperty NormalTextBrushProperty = DependencyProperty.Register("NormalTextBrush", typeof(Brush), typeof(StateRadioButton), new PropertyMetadata(null));
        public static readonly DependencyProperty HoverTextBrushProperty = DependencyProperty.Register("HoverTextBrush", typeof(Brush), typeof(StateRadioButton), new PropertyMetadata(null));
        public static readonly DependencyProperty CheckedTextBrushProperty = DependencyProperty.Register("CheckedTextBrush", typeof(Brush), typeof(StateRadioButton), new PropertyMetadata(null));
    }
}
