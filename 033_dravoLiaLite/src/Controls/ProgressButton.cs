/*
 * A RadioButton with one extra dependency property, ProgressType, which defaults to Download; the
 * class has no behaviour of its own, so any difference between download and install display must
 * come from a style or template that reads it.
 */
using dravoLia.Lite.BindingModels;
using System.Windows;
using System.Windows.Controls;

namespace dravoLia.Lite.Controls
{
    public class ProgressButton : RadioButton
    {
        #region >--   Property.

        /// <summary>
        /// Plain PropertyMetadata has no change callback, so setting the value only stores it.
        /// </summary>
        public static readonly DependencyProperty ProgressTypeProperty = DependencyProperty.Register(
            nameof(ProgressType),
            typeof(BindingModels.ProgressType),
            typeof(ProgressButton),
            new PropertyMetadata(BindingModels.ProgressType.Download));

        public BindingModels.ProgressType ProgressType
        {
            get => (BindingModels.ProgressType)GetValue(ProgressTypeProperty);
            set => SetValue(ProgressTypeProperty, value);
        }

        #endregion<--  Property.
    }
}
