/*
 * Starts torveNex: hooks global exception logging, sets up the log (before the bootstrapper's
 * AddLogger reads its configuration), and keeps the program to a single instance with a named
 * mutex. A second launch asks the running instance over the pipe that iGCActive (008) also uses to
 * bring its main window up, and exits; the first instance listens on that pipe.
 */
using torveNex.Utils;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace torveNex.App
{
    static class Program
    {
        private const string MutexName = "{5B0E3C5A-2D5F-4C1B-9E0A-7C6B2A9F4E11}";
        /// <summary>The pipe iGCActive sends "ActiveMainWindow" to.</summary>
        public const string PipeName = "{148BBAEE-9E39-48C1-A9F4-37E4E943FD85}";
        public const string ActiveMainWindow = "ActiveMainWindow";
        private static Mutex mutex;

        [STAThread]
        static void Main(string[] args)
        {
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            System.IO.Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            torveNex.Log.Init(AppDomain.CurrentDomain.BaseDirectory + @"CCData\Logs\torveNexLog.txt");
            App app = new App();
            app.DispatcherUnhandledException += DispatcherUnhandledExceptionEvent;
            var pipe = new Pipe(PipeName);
            Mutex.TryOpenExisting(MutexName, out mutex);
            if (mutex != null)
            {
                try
                {
                    Log.Logger.Info("torveNex进程运行中，尝试激活已经运行程序的主窗口");
                    pipe.SendData(ActiveMainWindow, 1000);
                }
                catch (Exception)
                {
                    MessageBox.Show("Program is already running.");
                }
                Environment.Exit(1);
            }
            mutex = new Mutex(true, MutexName);
            Task.Run(() => pipe.WaitData(x =>
            {
                if (x == ActiveMainWindow)
                    Application.Current.Dispatcher.Invoke(ActivateMainWindow);
            }));
            app.InitializeComponent();
            app.Run();
            Log.Logger.Info("软件退出：ExitCode:" + Environment.ExitCode);
        }

        /// <summary>Restores and shows the main window before activating it, so a minimized or hidden window comes up too.</summary>
        private static void ActivateMainWindow()
        {
            var window = Application.Current.MainWindow;
            if (window == null)
                return;
            window.WindowState = WindowState.Normal;
            window.Visibility = Visibility.Visible;
            window.Show();
            window.Activate();
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var info = new StringBuilder();
            if (e.IsTerminating)
            {
                info.Append(Language.Normal_MS0002);
                Log.Logger.Error(info.ToString());
            }
            if (e.ExceptionObject is Exception ex)
            {
                Log.Logger.Error(ex);
                MessageBox.Show(ex.ToString());
            }
        }

        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Log.Logger.Error(e.Exception, Language.Normal_MS0003);
            e.SetObserved();
        }

        private static void DispatcherUnhandledExceptionEvent(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (Application.Current?.MainWindow == null)
                return;
            Log.Logger.Error(e.Exception, Language.Normal_MS0001);
            MessageBox.Show(e.Exception.ToString());
            e.Handled = true;
        }
    }
}
