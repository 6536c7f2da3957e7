/*
 * A ProgressBar whose template shows one of three background bands by value (up to 50, above 50 up
 * to 75, above 75) and colors the temperature text to match. OnApplyTemplate looks up the named
 * parts, sets the starting bands, text color and which of the temperature or ratio text is
 * visible, and only then sets the apply flag. After that, ValueChanged keeps the bands and color
 * current while UpdateState is true, and hides both texts for values at or below 0 or above 110.
 * The template is expected to supply each named part with the type used in OnApplyTemplate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    [TemplatePart(Name = PART_Background1, Type = typeof(FrameworkElement)),
    TemplatePart(Name = PART_Background2, Type = typeof(FrameworkElement)),
    TemplatePart(Name = PART_Background3, Type = typeof(FrameworkElement)),
     TemplatePart(Name = PART_Temp, Type = typeof(FrameworkElement)),
    TemplatePart(Name = PART_Ratio, Type = typeof(FrameworkElement))]
    public class ProcessbarTemp : ProgressBar
    {
        /// <summary>
        /// Stays false until OnApplyTemplate has filled the part fields, so value changes arriving
        /// earlier are ignored.
        /// </summary>
        private bool apply = false;
        /// <summary>
        /// TemplatePart
        /// </summary> 
        private const string PART_Background1 = "PART_Background1";
        private const string PART_Background2 = "PART_Background2";
        private const string PART_Background3 = "PART_Background3";
        private const string PART_Temp = "PART_Temp";
        private const string PART_Ratio = "PART_Ratio";
      
        private Border _border1;
        private Border _border2;
        private Border _border3;
        private TextBlock _TextTemp;
        private TextBlock _TextRatio;
        /// <summary>
        /// Read only in OnApplyTemplate, where it picks the temperature text (true) or the ratio
        /// text (false).
        /// </summary>
        public static readonly DependencyProperty IsTempProperty = DependencyProperty.Register("IsTemp", typeof(bool), typeof(ProcessbarTemp),
            new PropertyMetadata(true));
        public bool IsTemp
        {
            get { return (bool)GetValue(IsTempProperty); }
            set { SetValue(IsTempProperty, value); }
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        public static readonly DependencyProperty UpdateStateProperty = DependencyProperty.Register("UpdateState", typeof(bool), typeof(ProcessbarTemp),
      new PropertyMetadata(true));
        public bool UpdateState
        {
            get { return (bool)GetValue(UpdateStateProperty); }
            set { SetValue(UpdateStateProperty, value); }

        }

        /// <summary>
        /// One brush per band for the temperature text: up to 50, above 50 up to 75, and above 75.
        /// </summary>
        SolidColorBrush brush1 = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#48C0E9"));
        SolidColorBrush brush2 = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF8E37"));
        SolidColorBrush brush3 = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#B31726"));

        public ProcessbarTemp()
        {
            // Subscribed in the constructor, but the handler does nothing until apply is set.
            this.ValueChanged += new RoutedPropertyChangedEventHandler<double>(ProcessbarTemp_ValueChanged);

        }

        private void ProcessbarTemp_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (apply == false)
                return;
            if (sender is ProcessbarTemp)
            {
                if ((sender as ProcessbarTemp).UpdateState)
                {
                    // Each condition comes down to the range of the new value: 40 shows band 1
                    // only, 60 band 2 only, 80 band 3 only.
                    _border1.Visibility = Bool2Vis(e.NewValue <= 50 || ((e.NewValue <= 50) && (e.OldValue <= 50)));
                    _border2.Visibility = Bool2Vis((e.NewValue <= 75 || (e.NewValue <= 75 && e.OldValue <= 75)) &&
                        (e.NewValue > 50 || (e.NewValue > 50 && e.OldValue > 50)));
                    _border3.Visibility = Bool2Vis((e.NewValue > 75 || (e.NewValue > 75 && e.OldValue > 75)));
                    if (e.NewValue <= 50)
                    {
                        _TextTemp.Foreground = brush1;
                    }
                    else if (e.NewValue <= 75 && e.NewValue > 50)
                    {
                        _TextTemp.Foreground = brush2;
                    }
                    else if (e.NewValue > 75)
                    {
                        _TextTemp.Foreground = brush3;
                    }

                    // While UpdateState is true, any value change switches to the temperature
                    // text, whatever IsTemp was when the template was applied.
                    if (_TextRatio.Visibility == System.Windows.Visibility.Visible)
                    {
                        _TextRatio.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    if (_TextTemp.Visibility == System.Windows.Visibility.Collapsed)
                    {
                        _TextTemp.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                // For example 0 or 120 hides both texts; a later in-range value brings back only
                // the temperature text, and only when UpdateState is true.
                if (e.NewValue <= 0 || e.NewValue > 110)
                {
                    _TextRatio.Visibility = System.Windows.Visibility.Collapsed;
                    _TextTemp.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Maps true to Visible and false to Collapsed.
        /// </summary>
        private Visibility Bool2Vis(bool value)
        {
            if (!value)
            {
                return Visibility.Collapsed;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this._border1 = this.GetTemplateChild(ProcessbarTemp.PART_Background1) as Border;
            this._border2 = this.GetTemplateChild(ProcessbarTemp.PART_Background2) as Border;
            this._border3 = this.GetTemplateChild(ProcessbarTemp.PART_Background3) as Border;
            this._TextTemp = this.GetTemplateChild(ProcessbarTemp.PART_Temp) as TextBlock;
            this._TextRatio = this.GetTemplateChild(ProcessbarTemp.PART_Ratio) as TextBlock;

            // With UpdateState false, band 1 keeps its template visibility and the text color is
            // left as the template set it.
            if (!UpdateState)
            {
                _border2.Visibility = Visibility.Collapsed;
                _border3.Visibility = Visibility.Collapsed;
            }
            else
            {
                _border1.Visibility = Bool2Vis(this.Value <= 50);
                _border2.Visibility = Bool2Vis(this.Value <= 75 && this.Value > 50);
                _border3.Visibility = Bool2Vis(this.Value > 75);
                // Same band rule as in ValueChanged: 60 gives brush2.
                _TextTemp.Foreground = this.Value <= 50 ? brush1 : (this.Value <= 75 ? brush2 : brush3);
            }

            _TextTemp.Visibility = Bool2Vis(this.IsTemp);
            _TextRatio.Visibility = Bool2Vis(!this.IsTemp);
            // Set last so ValueChanged never sees part fields that are still unset.
            apply = true;
        }

    }
}
