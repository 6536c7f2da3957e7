/*
 * Listens for WMI events of class EmdAcpi_MonitorKeyboardBacklight in root\WMI and re-raises each
 * one as KeyBriChanged, carrying the event's KeyboardBacklightState value. StartWatching creates
 * and starts the one shared watcher, and StopWatching or Dispose tears it down. The two can be
 * called again in turn, and a start that throws leaves no watcher behind.
 */
using System;
using System.Management;

namespace evreNia.S1Pro
{
    public class KeyBriArgs : EventArgs
    {
        public uint NewBrightness { get; set; }
        public KeyBriArgs(uint newBrightness)
        {
            NewBrightness = newBrightness;
        }
    }

    public class KeyBriWatcher : IDisposable
    {
        #region Data

        private ManagementEventWatcher _watcher;

        #endregion

        #region Events

        public event EventHandler<KeyBriArgs> KeyBriChanged;

        #endregion

        #region Methods

        public void StartWatching()
        {
            try
            {
                // A second start while a watcher exists does nothing, so only one subscription is
                // live at a time.
                if (_watcher != null)
                {
                    return;
                }

                var scope = new ManagementScope(@"\\.\root\WMI");
                var query = new WqlEventQuery("SELECT * FROM EmdAcpi_MonitorKeyboardBacklight");
                _watcher = new ManagementEventWatcher(scope, query);
                _watcher.EventArrived += Wacher_EventArrived;
                _watcher.Start();
            }
            catch (Exception)
            {
                // Clearing the field before rethrowing lets a later StartWatching retry from
                // scratch instead of returning early on a broken watcher.
                var failed = _watcher;
                _watcher = null;
                if (failed != null)
                {
                    failed.EventArrived -= Wacher_EventArrived;
                    failed.Dispose();
                }
                throw;
            }
        }

        private void Wacher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            var brightness = Convert.ToInt32(e.NewEvent.Properties["KeyboardBacklightState"].Value);

            // Copying the delegate first keeps an unsubscribe on another thread from nulling it
            // between the check and the call.
            var handler = KeyBriChanged;
            handler?.Invoke(this, new KeyBriArgs((uint)brightness));
        }

        public void StopWatching()
        {
            if (_watcher != null)
            {
                _watcher.Stop();
                _watcher.EventArrived -= Wacher_EventArrived;
                _watcher.Dispose();
                _watcher = null;
            }
        }

        public void Dispose()
        {
            StopWatching();
        }

        #endregion
    }
}
