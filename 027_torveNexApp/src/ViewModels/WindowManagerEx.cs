/*
 * Shows a MessageBoxViewModel as a modal dialog, with button labels taken from Language
 * properties, and returns the clicked result. Setup and ShowDialog run together inside
 * Execute.OnUIThread, which blocks until the action finishes. By the time ClickedButton is read,
 * the dialog has closed.
 */
using Stylet;
using System.Collections.Generic;
using System.Windows;

namespace torveNex.App.ViewModels
{
    public static class WindowManagerEx
    {
        public static MessageBoxResult ShowMessageBoxEx(this IWindowManager windowManager, string messageBoxText,
            string caption = "", MessageBoxButton messageBoxButton = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None,
            MessageBoxResult cancelResult = MessageBoxResult.None,  FlowDirection? flowDirection = null, TextAlignment? textAlignment = null, double width = double.NaN)
        {
            var vm = new MessageBoxViewModel { Width = width };
            // The labels are rebuilt on each call, so they follow the current Language values. All
            // four results are present, so the static ButtonLabels are never used.
            Dictionary<MessageBoxResult, string> MessageBoxButtonLabels = new Dictionary<MessageBoxResult, string>()
            {
                { MessageBoxResult.Yes, Language.Normal_BS0016 },
                { MessageBoxResult.No, Language.Normal_BS0017 },
                { MessageBoxResult.OK, Language.Normal_BS0018 },
                { MessageBoxResult.Cancel, Language.Normal_BS0019 }
            };
            Execute.OnUIThread(()=> 
            {
                vm.Setup(messageBoxText, caption, messageBoxButton, icon, defaultResult, cancelResult, MessageBoxButtonLabels,flowDirection,textAlignment);
                windowManager.ShowDialog(vm);
            });
            return vm.ClickedButton;
        }
    }
}
