/*
 * Defines the message box contract: Setup takes the text plus optional caption, buttons, icon,
 * default and cancel results, custom button labels, flow direction and text alignment, and
 * ClickedButton reports which button was chosen.
 */
using System.Collections.Generic;
using System.Windows;
using Stylet;

namespace torveNex.App.ViewModels
{
    public interface IMessageBoxViewModel
    {
        void Setup(string messageBoxText,
            string caption = null,
            MessageBoxButton buttons = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None,
            MessageBoxResult defaultResult = MessageBoxResult.None,
            MessageBoxResult cancelResult = MessageBoxResult.None,
            IDictionary<MessageBoxResult, string> buttonLabels = null,
            FlowDirection? flowDirection = null,
            TextAlignment? textAlignment = null);

        MessageBoxResult ClickedButton { get; }
    }
}
