/*
 * Backs an update notice dialog. Text raises a change notice only when the new string differs
 * ordinally, a hyperlink handler opens the link's address as a new process, and ButtonClicked
 * closes the dialog.
 */
using System;
using System.Diagnostics;
using System.Windows.Navigation;
using Stylet;

namespace dravoLia.Lite.ViewModels.MessageBox
{
    public class UpdateMessageBoxViewModel : Screen
    {
        public string Text
        {
            get => _updateInformation;
            set
            {
                if (String.Equals(this._updateInformation, value, StringComparison.Ordinal))
                    return;
                this._updateInformation = value;
                this.NotifyOfPropertyChange(() => this.Text);
            }
        }

        public bool IsUpdate { get; set; }

        public bool IsControlCenter { get; set; }


        string _updateInformation;

        public void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Any failure to start the process is swallowed, and Handled is set either way so WPF
            // does not also try to navigate.
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch { }

            e.Handled = true;
        }

        public void ButtonClicked()
        {
            this.RequestClose();
        }
    }
}
