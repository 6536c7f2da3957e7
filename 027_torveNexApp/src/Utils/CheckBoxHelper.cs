/*
 * Attached boolean ShowText, default true and with no change callback, stored on any
 * DependencyObject through the usual static Get and Set pair.
 */
using System.Windows;

namespace torveNex.App.Utils
{
    public static class CheckBoxHelper
    {
        public static readonly DependencyProperty ShowTextProperty =
            DependencyProperty.RegisterAttached("ShowText", typeof(bool), typeof(CheckBoxHelper), new PropertyMetadata(true, null));

        public static bool GetShowText(DependencyObject obj) => (bool)obj.GetValue(ShowTextProperty);
        public static void SetShowText(DependencyObject obj, bool value) => obj.SetValue(ShowTextProperty, value);
    }
}
