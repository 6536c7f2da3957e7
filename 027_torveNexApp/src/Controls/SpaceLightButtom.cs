/*
 * Defines a radio button that shows three images (a normal one, an "-m" variant and a "-d"
 * variant) loaded by a shared base name from the SpaceLight image folder. The images are looked up
 * and loaded once, when the template is applied. The button also copies its checked state into
 * IsCheckedColor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace torveNex.App.Controls
{

    public class SpaceLightButtom : RadioButton
    {
        /// <summary>
        /// Template parts, assigned only in OnApplyTemplate.
        /// </summary>
        private Image Image;
        private Image SelectImage;
        private Image MoveImage;

        /// <summary>
        /// The template must supply Image elements named Image, MoveImage and SelectImage; a
        /// missing or mistyped part leaves a null field and the next line throws.
        /// </summary>
        public override void OnApplyTemplate()
        {
            Image = GetTemplateChild("Image") as Image;
            MoveImage = GetTemplateChild("MoveImage") as Image;
            SelectImage = GetTemplateChild("SelectImage") as Image;
            // ImageName "Lamp" yields ".../SpaceLight/Lamp.png", "Lamp-m.png" and "Lamp-d.png".
            Image.Source = new BitmapImage(new Uri("/Resource/Images/HardwareControl/SpaceLight/" + ImageName + ".png", UriKind.Relative));
            MoveImage.Source = new BitmapImage(new Uri("/Resource/Images/HardwareControl/SpaceLight/" + ImageName + "-m.png", UriKind.Relative));
            SelectImage.Source = new BitmapImage(new Uri("/Resource/Images/HardwareControl/SpaceLight/" + ImageName + "-d.png", UriKind.Relative));
        }

        public string ImageName
        {
            get => (string)GetValue(ImageNameProperty);
            set => SetValue(ImageNameProperty, value);
        }

        /// <summary>
        /// No change callback is registered, so the image sources reflect this value only as of the
        /// moment the template is applied.
        /// </summary>
        public static readonly DependencyProperty ImageNameProperty =
            DependencyProperty.Register("ImageName", typeof(string), typeof(SpaceLightButtom), new PropertyMetadata(""));

        public Color SelectColor
        {
            get => (Color)GetValue(SelectColorProperty);
            set => SetValue(SelectColorProperty, value);
        }

        /// <summary>
        /// Defaults to red; its callback only casts the sender and changes no element.
        /// </summary>
        public static readonly DependencyProperty SelectColorProperty =
            DependencyProperty.Register("SelectColor", typeof(Color), typeof(SpaceLightButtom), new PropertyMetadata(Colors.Red, new PropertyChangedCallback(SetColor)));

        public static void SetColor(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SpaceLightButtom TControl = (SpaceLightButtom)d;
        }


        /// <summary>
        /// Visibility value defaulting to Hidden; this class never changes it.
        /// </summary>
        public Visibility IsColor
        {
            get => (Visibility)GetValue(IsColorProperty);
            set => SetValue(IsColorProperty, value);
        }
        public static readonly DependencyProperty IsColorProperty =
            DependencyProperty.Register("IsColor", typeof(Visibility), typeof(SpaceLightButtom), new PropertyMetadata(Visibility.Hidden));

        public bool IsCheckedColor
        {
            get => (bool)GetValue(IsCheckedColorProperty);
            set => SetValue(IsCheckedColorProperty, value);
        }
        public static readonly DependencyProperty IsCheckedColorProperty =
            DependencyProperty.Register("IsCheckedColor", typeof(bool), typeof(SpaceLightButtom), new PropertyMetadata(false));


        /// <summary>
        /// Calls the base first so Checked is raised before IsCheckedColor is set; OnUnchecked
        /// resets it to false in the same order.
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
