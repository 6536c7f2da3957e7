/*
 * Lighting-mode radio button carrying an icon geometry, a colour, a visibility for a colour mark,
 * and a bool that mirrors the checked state. The OnChecked and OnUnchecked overrides keep
 * IsCheckedColor in step, so templates and bindings get a plain non-nullable flag to follow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace dravoLia.Lite.Controls
{
    public class CustomLightingRadioButton : RadioButton
    {
        /// <summary>
        /// One empty GeometryGroup from the metadata serves as the default for every instance.
        /// </summary>
        public static readonly DependencyProperty PathDataProperty =
            DependencyProperty.Register("PathData", typeof(Geometry), typeof(CustomLightingRadioButton), new PropertyMetadata(new GeometryGroup()));


        public Geometry PathData
        {
            get => (Geometry)GetValue(PathDataProperty);
            set => SetValue(PathDataProperty, value);
        }

        public static readonly DependencyProperty SelectColorProperty =
            DependencyProperty.Register("SelectColor", typeof(Color), typeof(CustomLightingRadioButton), new PropertyMetadata(Colors.Red));

        public Color SelectColor
        {
            get
            {
                return (Color)GetValue(SelectColorProperty);
            }
            set
            {
                SetValue(SelectColorProperty, value);
            }
        }

        /// <summary>
        /// Typed as Visibility rather than bool and Hidden by default. A hidden mark still keeps
        /// its layout space.
        /// </summary>
        public static readonly DependencyProperty IsColorProperty =
             DependencyProperty.Register("IsColor", typeof(Visibility), typeof(CustomLightingRadioButton), new PropertyMetadata(Visibility.Hidden));

        public Visibility IsColor
        {
            get
            {
                return (Visibility)GetValue(IsColorProperty);
            }
            set
            {
                SetValue(IsColorProperty, value);
            }
        }

      

        /// <summary>
        /// Unlike the nullable IsChecked, this is always true or false. It follows the last Checked
        /// or Unchecked transition, and a value set directly is overwritten by the next transition.
        /// </summary>
        public static readonly DependencyProperty IsCheckedColorProperty =
            DependencyProperty.Register("IsCheckedColor", typeof(bool), typeof(CustomLightingRadioButton), new PropertyMetadata(false));

        public bool IsCheckedColor
        {
            get { return (bool)GetValue(IsCheckedColorProperty); }
            set { SetValue(IsCheckedColorProperty, value); }
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            // The base method raises the Checked event before the flag is set, so Checked handlers
            // still see the old IsCheckedColor value.
            base.OnChecked(e);
            IsCheckedColor = true;
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            // As with checking, the Unchecked event fires before the flag turns false.
            base.OnUnchecked(e);
            IsCheckedColor = false;
        }
    }
}
