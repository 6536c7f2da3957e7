/*
 * Radio button that carries two geometries, top and bottom, for a control template to draw as icon
 * paths. It adds no behaviour beyond RadioButton's grouping and checking.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace dravoLia.Lite.Controls
{
    public class CustomRadioButton : RadioButton
    {
        /// <summary>
        /// The empty GeometryGroup default is created once in the metadata and shared by every
        /// instance that does not set its own geometry.
        /// </summary>
        public static readonly DependencyProperty TopPathDataProperty =
            DependencyProperty.Register("TopPathData", typeof(Geometry), typeof(CustomRadioButton), new PropertyMetadata(new GeometryGroup()));


        public Geometry TopPathData
        {
            get { return (Geometry)GetValue(TopPathDataProperty); }
            set { SetValue(TopPathDataProperty, value); }
        }

        public static readonly DependencyProperty BottomPathDataProperty =
            DependencyProperty.Register("BottomPathData", typeof(Geometry), typeof(CustomRadioButton), new PropertyMetadata(new GeometryGroup()));


        public Geometry BottomPathData
        {
            get { return (Geometry)GetValue(BottomPathDataProperty); }
            set { SetValue(BottomPathDataProperty, value); }
        }
    }
}
