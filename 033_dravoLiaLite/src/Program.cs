/*
 * Starts the application: it hooks global exception logging, ends any running full-suite processes
 * whose names are on a fixed list, and then keeps itself to a single instance with a named mutex.
 * A second launch sends an activation message through a named pipe to the running instance and
 * exits. The first instance listens on that pipe on a background task and brings its main window
 * forward. The App object is created before the pipe listener starts, so Application.Current
 * already exists when the listener needs it, and app.Run comes last.
 */
using torveNex;
using torveNex.Utils;
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
namespace dravoLia.Lite
{
    static class Program
    {
        /// <summary>
        /// Named mutex owned by the running instance; a later launch checks whether it exists to
        /// decide that it is the second instance.
        /// </summary>
        private const string iGCLiteMutexName = "{64C6EDDF-5F65-4FBF-8F93-955FB2C7C5D1}";
        private const string iGCLitePipeName = "{E589ECC1-C5EA-4CF9-8C62-C904FB503ECD}";
        /// <summary>
        /// Static field, so the mutex created at startup stays referenced for the life of the
        /// process.
        /// </summary>
        private static Mutex mutex;


        [STAThread]
        static void Main(string[] args)
        {
            // These handlers are attached first so that failures in the rest of startup reach
            // them.
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // Sets the working directory to the executable's folder, so relative paths resolve
            // there no matter where the program was launched from.
            System.IO.Directory.SetCurrentDirectory(System.Windows.Forms.Application.StartupPath);
            Log.Init(AppDomain.CurrentDomain.BaseDirectory + @"CCData\Logs\torveNexLog.txt");
            App app = new App();
            app.DispatcherUnhandledException += DispatcherUnhandledExceptionEvent;
            var CurrentProcessList = Process.GetProcesses();
            string[] KillProcessName = { "torveNex",
                "torveNex.Service", "torveNex.PresentMon",
                "evreNia.LED.Immersive" };
            CurrentProcessList.Where(p => p.ProcessName.Contains("nordeTia")).ToList();
            // Matches exact process names only; a process whose name merely contains a listed name
            // is not ended.
            foreach (var p in CurrentProcessList)
            {
                if (KillProcessName.Contains(p.ProcessName))
                {
                    Log.Logger.Info(p.ProcessName + "进程运行中，结束" + p.ProcessName + "进程");
                    try
                    {
                        p.Kill();
                    }
                    catch (Exception ex)
                    {
                        Log.Logger.Error(ex);
                    }
                }
            }
            // Process.Kill does not wait for the process to exit, so a short pause follows before
            // the pipe and mutex are touched.
            Thread.Sleep(50);
            Pipe pipeLite = new Pipe(iGCLitePipeName);
            // TryOpenExisting leaves mutex null when no process has created the name, and that
            // selects the first-instance branch below.
            Mutex.TryOpenExisting(iGCLiteMutexName, out mutex);
            if (mutex != null)
            {
                try
                {
                    Log.Logger.Info("iGC.Lite进程运行中，尝试激活已经运行程序的主窗口");
                    // Asks the running instance to show its window; if sending throws, the user
                    // sees a message instead.
                    pipeLite.SendData("ActiveMainWindow");
                }
                catch (Exception)
                {
                    MessageBox.Show("Program is already running.");
                }
                // Exits with code 1 in either case, so this second App never runs.
                Environment.Exit(1);
            }
            else
            {
                // Passing true makes this thread the initial owner when the name is newly created,
                // and the name then marks this process as the running instance; if another launch
                // created it first, this one defers to it and exits.
                bool createdNew;
                mutex = new Mutex(true, iGCLiteMutexName, out createdNew);
                if (!createdNew)
                {
                    try
                    {
                        pipeLite.SendData("ActiveMainWindow");
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Program is already running.");
                    }
                    Environment.Exit(1);
                }
                try
                {
                    Task.Run(() =>
                    {
                        // The callback runs off the UI thread, so window changes go through the
                        // dispatcher; only the exact text ActiveMainWindow is acted on.
                        pipeLite.WaitData(x =>
                        {
                            if (x == "ActiveMainWindow")
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (Application.Current.MainWindow != null)
                                    {
                                        // Restores and unhides the window first, so Activate also
                                        // brings forward a window that was minimized or hidden.
                                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                                        Application.Current.MainWindow.Visibility = Visibility.Visible;
                                        Application.Current.MainWindow.Activate();
                                    }
                                });
                            }
                        });
                    });
                }
                catch (Exception e1)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (Application.Current.MainWindow != null)
                        {
                            Application.Current.MainWindow.WindowState = WindowState.Normal;
                            Application.Current.MainWindow.Visibility = Visibility.Visible;
                            Application.Current.MainWindow.Activate();
                        }
                    });
                }
            }
            // Run blocks in the WPF message loop until shutdown, and the exit code is logged after
            // it returns.
            app.InitializeComponent();
            app.Run();
            Log.Logger.Info("软件退出：ExitCode:" + Environment.ExitCode);

        }

        /// <summary>
        /// Logs a terminating notice first when the runtime is ending the process, then logs and
        /// shows the exception; a non-Exception object gets only a generic message.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            StringBuilder ErrorInfo = new StringBuilder();
            if (e.IsTerminating)
            {
                ErrorInfo.Append("程序发生致命错误,即将终止。");
                Log.Logger.Error(ErrorInfo.ToString());
            }
            if (e.ExceptionObject is Exception)
            {
                var ex = e.ExceptionObject as Exception;
                Log.Logger.Error(ex);
                ErrorInfo.Append(ex.ToString());
                MessageBox.Show(ex.ToString());
            }
            else
            {
                MessageBox.Show("A fatal error occurred in the program and will be terminated.");
            }

        }

        /// <summary>
        /// Logs and shows the exception of a faulted task that nobody observed, then marks it
        /// observed so the runtime takes no further action on it.
        /// </summary>
        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Log.Logger.Error(e.Exception);
            MessageBox.Show(e.Exception.ToString());
            e.SetObserved();
        }

        /// <summary>
        /// Only when the app and its main window both exist is the exception logged, shown and
        /// marked handled, so the app keeps running; otherwise Handled stays false and WPF's
        /// default handling applies.
        /// </summary>
        private static void DispatcherUnhandledExceptionEvent(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var app = Application.Current;
            if (app != null)
            {
                var win = Application.Current.MainWindow;
                if (win != null)
                {
                    Log.Logger.Error(e.Exception);
                    MessageBox.Show(e.Exception.ToString());
                    if (app != null && win != null)
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        Environment.Exit(1);
                    }
                }
            }
        }
    }
}
