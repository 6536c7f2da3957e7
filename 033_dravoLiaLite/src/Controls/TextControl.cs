/*
 * Text and toggle controls meant for templating. Two text boxes carry a bindable Title that
 * defaults to an empty string, one of them also has an IsDisplay flag that defaults to false, and
 * the toggle button only switches to a default style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace dravoLia.Lite.Controls
{
    public class TitleTextBox : TextBox
    {

        /// <summary>
        /// Because the default is an empty string, a template binding to Title gets "" rather than
        /// null when Title is unset.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(TitleTextBox), new PropertyMetadata(""));


        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
    }

    public class TitlePasswordBox : TextBox
    {

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(TitlePasswordBox), new PropertyMetadata(""));

        /// <summary>
        /// Defaults to false; the class never reads it, so any effect comes from whatever binds to
        /// it.
        /// </summary>
        public static readonly DependencyProperty IsDisplayProperty =
            DependencyProperty.Register("IsDisplay", typeof(bool), typeof(TitlePasswordBox), new PropertyMetadata(false));
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool IsDisplay
        {
            get => (bool)GetValue(IsDisplayProperty);
            set => SetValue(IsDisplayProperty, value);
        }

    }

    public class TextToggleButton : ToggleButton
    {
        static TextToggleButton()
        {
            // Points the default style lookup at TextToggleButton so it gets its own style instead
            // of the ToggleButton style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextToggleButton), new FrameworkPropertyMetadata(typeof(TextToggleButton)));
        }
    }
}
