/*
 * A TextBox that adds a Title string, defaulting to empty, and an IsDisplay flag, defaulting to
 * false. Neither property has a change callback, so any visible effect of IsDisplay comes only
 * from a style that binds to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls
{
    public class TitlePasswordBox : TextBox
    {
        public static readonly DependencyProperty TitleProperty = 
            DependencyProperty.Register("Title", typeof(string), typeof(TitlePasswordBox), new PropertyMetadata(""));

        public string Title
        {
            set { SetValue(TitleProperty, value); }
            get { return (string)GetValue(TitleProperty); }
        }

        /// <summary>
        /// Boolean and bool are the same type, so the default value false matches the registered
        /// type and the wrapper's cast always succeeds.
        /// </summary>
        public static readonly DependencyProperty IsDisplayProperty =
            DependencyProperty.Register("IsDisplay", typeof(Boolean), typeof(TitlePasswordBox), new PropertyMetadata(false));

        public bool IsDisplay
        {
            set { SetValue(IsDisplayProperty, value); }
            get { return (bool)GetValue(IsDisplayProperty); }
        }
    }
}
