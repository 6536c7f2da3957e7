using System;
using System.Management;

namespace evreNia.Notebook.Common
{
    /// <summary>
    /// Watches one WMI event query in root\WMI and raises EventOccurred with the value each event carries.
    /// </summary>
    public abstract class OEMWmiWatcherBase<T> : IDisposable where T : EventArgs
    {
        private ManagementEventWatcher _watcher;

        public event EventHandler<T> EventOccurred;

        public abstract string WqlQuery { get; }

        protected abstract object ExtractValue(EventArrivedEventArgs e);

        protected abstract T CreateEvent(object value);

        public void Start()
        {
            if (_watcher != null) return;
            _watcher = new ManagementEventWatcher(new ManagementScope(@"\\.\root\WMI"), new WqlEventQuery(WqlQuery));
            _watcher.EventArrived += (s, e) => EventOccurred?.Invoke(this, CreateEvent(ExtractValue(e)));
            try
            {
                _watcher.Start();
            }
            catch (Exception)
            {
                _watcher.Dispose();
                _watcher = null;
                throw;
            }
        }

        public void Dispose()
        {
            _watcher?.Stop();
            _watcher?.Dispose();
            _watcher = null;
        }
    }
}
