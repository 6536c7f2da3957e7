/*
 * RadioButton carrying a ProgressType dependency property, defaulting to ProgressType.Download,
 * that can be set in markup, bound or styled like any dependency property.
 */
using torveNex.App.BindingModels;
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Controls
{
    public class ProgressButton : RadioButton
    {
        public static readonly DependencyProperty ProgressTypeProperty = DependencyProperty.Register("ProgressType", typeof(ProgressType), typeof(ProgressButton), new PropertyMetadata(ProgressType.Download));

        public ProgressType ProgressType
        {
            get { return (ProgressType)GetValue(ProgressTypeProperty); }
            set { SetValue(ProgressTypeProperty, value); }
        }
    }
}
