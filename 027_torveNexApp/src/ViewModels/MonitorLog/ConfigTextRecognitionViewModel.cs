/*
 * Backs a show/hide text-entry dialog bound through Stylet property notifications. Show opens it
 * with an empty ComputerConfig, and Confirm refuses empty input with a message box. Otherwise
 * Confirm raises ConfigChanged and hides the dialog, while Close hides it without raising
 * anything.
 */
using Stylet;
using System;
using System.Windows;

namespace torveNex.App.ViewModels.MonitorLog
{
    public class ConfigTextRecognitionViewModel : Screen
    {
        public ConfigTextRecognitionViewModel(IWindowManager windowManager)
        {
            this.windowManager = windowManager;
        }

        public event RoutedEventHandler ConfigChanged;

        private IWindowManager windowManager;

        private string computerConfig;
        public string ComputerConfig
        {
            set
            {
                // Ordinal equality skips both the store and the notification, so assigning the
                // same text twice raises only one change.
                if (string.Equals(computerConfig, value, StringComparison.Ordinal))
                    return;
                computerConfig = value;
                NotifyOfPropertyChange(nameof(ComputerConfig));
            }
            get
            {
                return computerConfig;
            }
        }

        private bool isShow;

        public bool IsShow
        {
            get { return isShow; }
            set
            {
                if (isShow == value)
                    return;
                isShow = value;
                NotifyOfPropertyChange(nameof(IsShow));
            }
        }

        public void Show()
        {
            IsShow = true;
            // Clearing on each open stops a previous entry carrying over; no change is raised if
            // it was already empty.
            ComputerConfig = (string.Empty);
        }

        public void Close()
        {
            IsShow = false;
        }

        public void Confirm()
        {
            // Null or empty text keeps the dialog open and raises no event.
            if (string.IsNullOrEmpty(ComputerConfig))
            {
                this.windowManager.ShowMessageBoxEx(Language.Config_BS0035, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430);
                return;
            }
            // Event arguments are null, so handlers get only the sender.
            ConfigChanged?.Invoke(this,null);
            IsShow = false;
        }
    }
}
