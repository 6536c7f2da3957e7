/*
 * A device's label on the desktop setup picture: its content in a rounded, translucent card. The
 * setup view fades the cards in and out.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Views.HardwareControl1.DesktopCollocation
{
    public class DesktopNote : ContentControl
    {
        public DesktopNote()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Top;
            Foreground = Brushes.White;
            Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(
                "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' TargetType='ContentControl'>" +
                "<Border Background='#99000000' CornerRadius='6' Padding='10,4'><ContentPresenter /></Border></ControlTemplate>");
        }
    }
}
