using System;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace evreNia.Notebook.Common.Util
{
    /// <summary>
    /// Marshals onto the WPF application's UI thread; without an application the action runs in place.
    /// </summary>
    public static class NotebookUiDispatcher
    {
        public static void Invoke(Action action)
        {
            var dispatcher = GetDispatcher();
            if (dispatcher == null || dispatcher.CheckAccess()) action();
            else dispatcher.Invoke(action);
        }

        public static void BeginInvoke(Action action)
        {
            var dispatcher = GetDispatcher();
            if (dispatcher == null) action();
            else dispatcher.BeginInvoke(action);
        }

        private static Dispatcher GetDispatcher()
        {
            try { return GetApplicationDispatcher(); } catch (Exception) { return null; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dispatcher GetApplicationDispatcher() => System.Windows.Application.Current?.Dispatcher;
    }
}
