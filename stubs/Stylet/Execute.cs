// Stand-in for Stylet's Execute: runs actions on the UI thread (inline when already on it, or when no bootstrapper has set the dispatcher).
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Stylet
{
    public static class Execute
    {
        /// <summary>The UI dispatcher; the bootstrapper sets it to the application's.</summary>
        public static Dispatcher Dispatcher { get; set; }

        private static bool OnUI => Dispatcher == null || Dispatcher.CheckAccess();

        /// <summary>Runs now on the UI thread, otherwise posts it there without waiting.</summary>
        public static void OnUIThread(Action action)
        {
            if (OnUI) action();
            else Post(action);
        }

        /// <summary>Runs on the UI thread and waits for it.</summary>
        public static void OnUIThreadSync(Action action)
        {
            if (OnUI) action();
            else Send(action);
        }

        public static Task OnUIThreadAsync(Action action)
        {
            if (!OnUI)
                return SendAsync(action);
            action();
            return Task.FromResult(0);
        }

        /// <summary>Always queues the action, even from the UI thread.</summary>
        public static void PostToUIThread(Action action)
        {
            if (Dispatcher == null) action();
            else Post(action);
        }

        // Dispatcher calls stay in their own methods, so code that never leaves the UI thread does not need them (Mono's WindowsBase lacks them).
        private static void Post(Action action) => Dispatcher.BeginInvoke(action);

        private static void Send(Action action) => Dispatcher.Invoke(action);

        private static Task SendAsync(Action action) => Dispatcher.InvokeAsync(action).Task;
    }
}
