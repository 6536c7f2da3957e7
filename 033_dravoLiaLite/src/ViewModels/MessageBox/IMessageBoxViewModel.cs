/*
 * Configures a message box from its text and optional settings, then reports which button the user
 * clicked through ClickedButton.
 */
using evreNia.Contracts;
using NLog;
using Stylet;
using System.Windows;

namespace dravoLia.Lite.ViewModels.MessageBox
{
    public interface IMessageBoxViewModel
    {
        /// <summary>
        /// Only the text is required. The defaults are an OK button, no icon, None for both the
        /// default and cancel results, and null button labels, flow direction and text alignment.
        /// </summary>
        void Setup(string messageBoxText,
            string caption = null,
            MessageBoxButton buttons = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None,
            MessageBoxResult defaultResult = MessageBoxResult.None,
            MessageBoxResult cancelResult = MessageBoxResult.None,
            System.Collections.Generic.IDictionary<MessageBoxResult, string> buttonLabels = null,
            FlowDirection? flowDirection = null,
            TextAlignment? textAlignment = null);

        MessageBoxResult ClickedButton { get; }
    }
}
