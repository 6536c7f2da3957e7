/*
 * Defines a radio button that shows three images (a normal one, an "-m" variant and a "-d"
 * variant) loaded by a shared base name from the AccessEquipment model image folder, and a border
 * painted in a selectable color. OnApplyTemplate fetches the template parts and fills them from
 * the current property values. The two change callbacks then keep the images and the border brush
 * in step with later changes. Checking and unchecking are copied into IsCheckedColor so templates
 * and bindings can react to the selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace torveNex.App.Controls
{

    public class AELightingButtom : RadioButton
    {
        /// <summary>
        /// Template parts, assigned in OnApplyTemplate; they stay null until then, which is why the
        /// change callbacks test them before use.
        /// </summary>
        private Image Image;
        private Image MoveImage;
        private Image SelectImage;
        private Border SelectBorder;

        /// <summary>
        /// The template must contain an Image named Image, MoveImage and SelectImage and a Border
        /// named SelectBorder; if any is missing or of another type, the "as" cast yields null and
        /// the first use throws.
        /// </summary>
        public override void OnApplyTemplate()
        {
            Image = GetTemplateChild("Image") as Image;
            MoveImage = GetTemplateChild("MoveImage") as Image;
            SelectImage = GetTemplateChild("SelectImage") as Image;
            SelectBorder = GetTemplateChild("SelectBorder") as Border;
            // Color.FromRgb drops the alpha channel, so the brush is always opaque: a SelectColor
            // of #80FF0000 paints as solid red (255, 0, 0).
            SelectBorder.Background = new SolidColorBrush(Color.FromRgb(SelectColor.R, SelectColor.G, SelectColor.B));
            // With ImageName "Fan" the three sources become ".../Model/Fan.png",
            // ".../Model/Fan-m.png" and ".../Model/Fan-d.png".
            Image.Source = new BitmapImage(new Uri("/Resource/Images/HardwareControl/AccessEquipment/Model/" + ImageName + ".png", UriKind.Relative));
            MoveImage.Source = new BitmapImage(new Uri("/Resource/Images/HardwareControl/AccessEquipment/Model/" + ImageName + "-m.png", UriKind.Relative));
            SelectImage.Source = new BitmapImage(new Uri("/Resource/Images/HardwareControl/AccessEquipment/Model/" + ImageName + "-d.png", UriKind.Relative));
        }

        public string ImageName
        {
            get => (string)GetValue(ImageNameProperty);
            set => SetValue(ImageNameProperty, value);
        }

        public static readonly DependencyProperty ImageNameProperty =
            DependencyProperty.Register("ImageName", typeof(string), typeof(AELightingButtom), new PropertyMetadata("", new PropertyChangedCallback(ImageNameChange)));

        /// <summary>
        /// Rebuilds all three image sources from the new name. If the property is set before the
        /// template is applied, nothing is done here and OnApplyTemplate uses the value instead.
        /// </summary>
        private static void ImageNameChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AELightingButtom TControl = (AELightingButtom)d;
            if (TControl.Image != null)
                TControl.Image.Source = new BitmapImage(new Uri("/Resource/Images/HardwareControl/AccessEquipment/Model/" + TControl.ImageName + ".png", UriKind.Relative));
            if (TControl.MoveImage != null)
                TControl.MoveImage.Source = new BitmapImage(new Uri("/Resource/Images/HardwareControl/AccessEquipment/Model/" + TControl.ImageName + "-m.png", UriKind.Relative));
            if (TControl.SelectImage != null)
                TControl.SelectImage.Source = new BitmapImage(new Uri("/Resource/Images/HardwareControl/AccessEquipment/Model/" + TControl.ImageName + "-d.png", UriKind.Relative));
        }


        public Color SelectColor
        {
            get => (Color)GetValue(SelectColorProperty);
            set => SetValue(SelectColorProperty, value);
        }

        public static readonly DependencyProperty SelectColorProperty =
            DependencyProperty.Register("SelectColor", typeof(Color), typeof(AELightingButtom), new PropertyMetadata(Colors.Red, new PropertyChangedCallback(SetColor)));

        /// <summary>
        /// Repaints the border with an opaque brush built from the new color; before the template
        /// is applied, SelectBorder is null and the color is picked up later in OnApplyTemplate.
        /// </summary>
        public static void SetColor(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AELightingButtom TControl = (AELightingButtom)d;
            if (TControl.SelectBorder != null)
                TControl.SelectBorder.Background = new SolidColorBrush(Color.FromRgb(TControl.SelectColor.R, TControl.SelectColor.G, TControl.SelectColor.B));
        }


        /// <summary>
        /// A Visibility value defaulting to Hidden; nothing in this class reads or changes it.
        /// </summary>
        public Visibility IsColor
        {
            get => (Visibility)GetValue(IsColorProperty);
            set => SetValue(IsColorProperty, value);
        }
        public static readonly DependencyProperty IsColorProperty =
            DependencyProperty.Register("IsColor", typeof(Visibility), typeof(AELightingButtom), new PropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// Mirrors IsChecked as a plain bool, written only by the OnChecked and OnUnchecked
        /// overrides below.
        /// </summary>
        public bool IsCheckedColor
        {
            get => (bool)GetValue(IsCheckedColorProperty);
            set => SetValue(IsCheckedColorProperty, value);
        }
        public static readonly DependencyProperty IsCheckedColorProperty =
            DependencyProperty.Register("IsCheckedColor", typeof(bool), typeof(AELightingButtom), new PropertyMetadata(false));


        /// <summary>
        /// The base handler runs first, so the Checked event is raised before IsCheckedColor
        /// becomes true.
        /// </summary>
        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            IsCheckedColor = true;
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            IsCheckedColor = false;
        }
    }
}
