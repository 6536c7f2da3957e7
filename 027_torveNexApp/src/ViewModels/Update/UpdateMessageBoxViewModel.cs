/*
 * Presents an update notice as a closable dialog. Text holds the message, IsUpdate and
 * IsControlCenter are flags for the view, and a hyperlink handler opens the clicked address
 * outside the application. ButtonClicked closes the dialog through RequestClose.
 */
using System;
using System.Diagnostics;
using System.Windows.Navigation;

namespace torveNex.App.ViewModels.Update
{
    public class UpdateMessageBoxViewModel : Stylet.Screen
    {
        private string _Text;
        /// <summary>
        /// Ordinal comparison means any character or case difference counts as a change and raises
        /// a notification.
        /// </summary>
        public string Text { get { return _Text; } set { if (String.Equals(_Text, value, StringComparison.Ordinal)) { return; } _Text = value; NotifyOfPropertyChange(() => Text); } }

        private bool _IsUpdate;
        public bool IsUpdate
        {
            get { return _IsUpdate; }
            set
            {
                if (_IsUpdate == value)
                {
                    return;
                }

                _IsUpdate = value;
                NotifyOfPropertyChange(() => IsUpdate);
            }
        }

        /// <summary>
        /// The website the new version is had from, when this version cannot update itself (IsUpdate).
        /// </summary>
        public string WebSite { get; set; }

        private bool _IsControlCenter;
        public bool IsControlCenter
        {
            get { return _IsControlCenter; }
            set
            {
                if (_IsControlCenter == value)
                {
                    return;
                }

                _IsControlCenter = value;
                NotifyOfPropertyChange(() => IsControlCenter);
            }
        }

        public void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                var ps = new ProcessStartInfo(e.Uri.AbsoluteUri);
                Process.Start(ps);
            }
            catch { }

            // Marked handled whether or not the launch succeeded, so the event goes no further.
            // Launch errors are discarded above.
            e.Handled = true;
        }

        public void ButtonClicked()
        {
            RequestClose();
        }
    }
}
