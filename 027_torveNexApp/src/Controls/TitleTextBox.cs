/*
 * A TextBox with an extra Title string dependency property that defaults to empty, for a style to
 * show; it adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls
{
    public class TitleTextBox : TextBox
    {
        public static readonly DependencyProperty TitleProperty = 
            DependencyProperty.Register("Title", typeof(string), typeof(TitleTextBox),new PropertyMetadata(""));

        public string Title
        {
            set { SetValue(TitleProperty, value); }
            get { return (string)GetValue(TitleProperty); }
        }
    }
}
