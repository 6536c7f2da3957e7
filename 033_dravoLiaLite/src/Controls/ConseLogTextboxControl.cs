/*
 * Text box used as an append-only log. Each new value set on NewAppendText is added as a fresh
 * line prefixed with the current local time.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace dravoLia.Lite.Controls
{
    public class ConseLogTextboxControl : TextBox
    {
        public static readonly DependencyProperty NewAppendTextProperty = DependencyProperty.Register("NewAppendText", typeof(string), typeof(ConseLogTextboxControl), new PropertyMetadata("", AppendTextPropertyCallback));

        public string NewAppendText
        {
            get
            {
                return (string)base.GetValue(NewAppendTextProperty);
            }
            set
            {
                base.SetValue(NewAppendTextProperty, value);
            }
        }

        private static void AppendTextPropertyCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBox tb = d as TextBox;
            // Setting null adds no line and leaves the existing text as it is.
            if (e.NewValue is null)
            {
                return;
            }
            // Each line reads "yyyy-MM-dd HH:mm:ss : message " followed by CR LF. The callback
            // fires only when the value changes, so setting the same string twice in a row logs it
            // once.
            tb.AppendText($"{ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")} : {e.NewValue} \r\n");
        }
    }
}
