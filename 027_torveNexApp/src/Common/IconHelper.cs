/*
 * Declares WPF attached properties that let XAML attach icon geometry and content to any element,
 * for styles and templates to read back through bindings. Four hold Geometry (path data plus
 * external, internal and border outlines) and one holds arbitrary content. All default to null and
 * register no change callbacks, so setting one does nothing by itself.
 */
using System.Windows;
using System.Windows.Media;

namespace torveNex.App.Common
{
    public static class IconHelper
    {
        /// <summary>
        /// The static Get/Set pair named after each property is what lets XAML write
        /// IconHelper.PathData on an element.
        /// </summary>
        public static readonly DependencyProperty PathDataProperty =
            DependencyProperty.RegisterAttached("PathData", typeof(Geometry), typeof(IconHelper), new PropertyMetadata(null));
        public static Geometry GetPathData(DependencyObject obj)
        {
            return (Geometry)obj.GetValue(PathDataProperty);
        }
        public static void SetPathData(DependencyObject obj, Geometry value)
        {
            obj.SetValue(PathDataProperty, value);
        }

        public static readonly DependencyProperty ExternalPathProperty =
            DependencyProperty.RegisterAttached("ExternalPath", typeof(Geometry), typeof(IconHelper), new PropertyMetadata(null));

        public static Geometry GetExternalPath(DependencyObject obj)
        {
            return (Geometry)obj.GetValue(ExternalPathProperty);
        }

        public static void SetExternalPath(DependencyObject obj, Geometry value)
        {
            obj.SetValue(ExternalPathProperty, value);
        }

        /// <summary>
        /// Registered with IconHelper as owner like the others. The (object)null cast only selects
        /// the default-value overload of the PropertyMetadata constructor.
        /// </summary>
        public static readonly DependencyProperty InternalPathProperty = DependencyProperty.RegisterAttached("InternalPath", typeof(Geometry), typeof(IconHelper), new PropertyMetadata((object)null));
        public static readonly DependencyProperty BorderPathProperty = DependencyProperty.RegisterAttached("BorderPath", typeof(Geometry), typeof(IconHelper), new PropertyMetadata((object)null));

        public static Geometry GetInternalPath(DependencyObject obj)
        {
            return (Geometry)obj.GetValue(IconHelper.InternalPathProperty);
        }
        public static void SetInternalPath(DependencyObject obj, Geometry value)
        {
            obj.SetValue(IconHelper.InternalPathProperty, value);
        }

        public static Geometry GetBorderPath(DependencyObject obj)
        {
            return (Geometry)obj.GetValue(IconHelper.BorderPathProperty);
        }
        public static void SetBorderPath(DependencyObject obj, Geometry value)
        {
            obj.SetValue(IconHelper.BorderPathProperty, value);
        }
        /// <summary>
        /// Typed as object, so unlike the Geometry-only properties above it can hold a string, a
        /// Geometry or an element.
        /// </summary>
        public static readonly DependencyProperty IconContentProperty = DependencyProperty.RegisterAttached("IconContent", typeof(object), typeof(IconHelper), new PropertyMetadata((object)null));

        public static object GetIconContent(DependencyObject obj)
        {
            return obj.GetValue(IconHelper.IconContentProperty);
        }

        public static void SetIconContent(DependencyObject obj, object value)
        {
            obj.SetValue(IconHelper.IconContentProperty, value);
        }
    }
}
