using System;
using System.Threading;
using System.Windows.Threading;

namespace evreNia.Notebook.Common
{
    /// <summary>
    /// Runs actions on one STA thread that pumps messages, so hooks and WMI watchers created there keep working.
    /// </summary>
    public static class ComInvoker
    {
        private static readonly Lazy<Dispatcher> _dispatcher = new Lazy<Dispatcher>(() =>
        {
            Dispatcher dispatcher = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() => { dispatcher = Dispatcher.CurrentDispatcher; ready.Set(); Dispatcher.Run(); }) { IsBackground = true, Name = nameof(ComInvoker) };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return dispatcher;
        });

        /// <summary>
        /// With wait set, returns once the action has run.
        /// </summary>
        public static void Invoke(Action action, bool wait = true)
        {
            if (wait) _dispatcher.Value.Invoke(action);
            else _dispatcher.Value.BeginInvoke(action);
        }
    }
}
