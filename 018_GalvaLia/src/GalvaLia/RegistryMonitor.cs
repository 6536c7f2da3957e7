using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace GalvaLia
{
    /// <summary>
    /// Watches one registry key (given with its hive, e.g. HKEY_CURRENT_USER\...) on a background
    /// thread and raises RegChanged on every change of the key or its values. A failure to watch is
    /// reported once through Error and ends the watch.
    /// </summary>
    public class RegistryMonitor
    {
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, uint options, int samDesired, out IntPtr phkResult);
        [DllImport("advapi32.dll")]
        static extern int RegNotifyChangeKeyValue(IntPtr hKey, bool watchSubtree, RegChangeNotifyFilter notifyFilter, IntPtr hEvent, bool asynchronous);
        [DllImport("advapi32.dll")]
        static extern int RegCloseKey(IntPtr hKey);

        public event EventHandler RegChanged;
        public event ErrorEventHandler Error;

        private readonly UIntPtr hive;
        private readonly string subKey;
        private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);

        public RegistryMonitor(string keyPath)
        {
            int slash = keyPath.IndexOf('\\');
            hive = keyPath.StartsWith("HKEY_LOCAL_MACHINE") ? new UIntPtr(0x80000002u) : new UIntPtr(0x80000001u);
            subKey = keyPath.Substring(slash + 1);
        }

        public void Start()
        {
            stopEvent.Reset();
            new Thread(Monitor) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Only signals the thread, so it may be called from a RegChanged or Error handler.
        /// </summary>
        public void Stop()
        {
            stopEvent.Set();
        }

        private void Monitor()
        {
            try
            {
                // 0x20019 is KEY_READ, which includes KEY_NOTIFY.
                int result = RegOpenKeyEx(hive, subKey, 0, 0x20019, out IntPtr key);
                if (result != 0)
                    throw new Win32Exception(result);
                try
                {
                    using (var changed = new AutoResetEvent(false))
                    {
                        var handles = new WaitHandle[] { changed, stopEvent };
                        while (true)
                        {
                            result = RegNotifyChangeKeyValue(key, true, RegChangeNotifyFilter.Key | RegChangeNotifyFilter.Value, changed.SafeWaitHandle.DangerousGetHandle(), true);
                            if (result != 0)
                                throw new Win32Exception(result);
                            if (WaitHandle.WaitAny(handles) == 1)
                                break;
                            RegChanged?.Invoke(this, EventArgs.Empty);
                        }
                    }
                }
                finally
                {
                    RegCloseKey(key);
                }
            }
            catch (Exception ex)
            {
                Error?.Invoke(this, new ErrorEventArgs(ex));
            }
        }
    }
}
