/*
 * Startup splash that the shell shows modally. Its constructor starts a background task and
 * returns at once. The task makes sure the background service is running and waits up to 12 s on
 * the mutex the service holds while it initialises. It then loads hardware and network monitoring
 * and re-initialises LED and LCD in the service. ToolTip shows the current step. The finally block
 * always closes the splash on the UI thread, unless the process exits first.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Windows;
using Castle.Core.Logging;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LCD;
using torveNex.Contracts.LED;
using torveNex.Utils;
using Stylet;
using System.Threading.Tasks;
using torveNex.ConfigManager;

namespace torveNex.App.ViewModels;

public class SplashViewModel : Screen
{
    private IWindowManager windowManager;
    /// <summary>
    /// The initial text shown before the service check changes it.
    /// </summary>
    private string toolTip = $"{Language.Normal_MS0011} torveNex";
    private ILogger logger;

    /// <summary>
    /// Called from the background task, so its sleeps do not block the UI.
    /// </summary>
    private void StartService()
    {
        Thread.Sleep(500);
        // This mutex is different from the initialisation mutex used in the constructor. If it
        // exists, the service is taken as already running and nothing is started.
        Mutex.TryOpenExisting("Global\\{E9F75671-12C0-40FB-A7B3-EA13DEF73B02}", out var mutex);
        if (mutex != null)
        {
            logger.Info($"检测到服务已经启动");
            mutex.Dispose();
            return;
        }
        logger.Info("检测到torveNex.Service服务未启动，准备启动");
        // The service is started only if it is not already marked started. The 500 ms sleep gives
        // it time before the second check.
        if (!ServicesHelper.ISStart("torveNexService"))
        {
            ToolTip = $"{Language.Normal_MS0011} torveNex.Service";
            ServicesHelper.StartService("torveNexService");
            Thread.Sleep(500);
        }
        // Fallback when the service still is not started: the exe is run elevated with the "runas"
        // verb, and the 1 s sleep lets it start before the mutex check.
        if (!ServicesHelper.ISStart("torveNexService"))
        {
            logger.Info("torveNex.Service无法启动，准备采用控制台方式启动");
            ToolTip = $"{Language.Normal_MS0011} torveNex.Service";
            Process.Start(new ProcessStartInfo
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                FileName = "torveNex.Service.exe",
                CreateNoWindow = false,
                ErrorDialog = false,
                UseShellExecute = true,
                Verb = "runas"
            });
            Thread.Sleep(1000);
        }
    }

    public string ToolTip { get => toolTip;
        private set
        {
            // Ordinal comparison skips the change notification when the same text is set again.
            if (string.Equals(toolTip, value, StringComparison.Ordinal))
            {
                return;
            }
            toolTip = value;
            this.OnPropertyChanged("ToolTip");
        }
    }

    public SplashViewModel(IWindowManager windowManager, ILoggerFactory logFactory, IConfigManager<NormalConfig> configManager, IServiceApi<ILEDAPIService> ledServiceApi, IServiceApi<ILCDAPIService> lcdServiceApi, IHardwareMonitor hardwareMonitor, INetworkMonitor networkMonitor)
    {
        this.windowManager = windowManager;
        this.logger = logFactory.Create(GetType());
        // Fire-and-forget, so the constructor returns and the dialog can show while the work runs.
        _ = Task.Run(() =>
        {
            try
            {
                StartService();
                Mutex.TryOpenExisting("Global\\{CC52778B-0FD5-4FDF-AB1A-080D058A0B98}", out var mutex);
                if (mutex != null)
                {
                    try
                    {
                        // Getting the mutex means the service has finished initialising; it is
                        // released at once. On a 12 s timeout the tooltip shows a message for 2 s
                        // and startup continues.
                        if (mutex.WaitOne(12000))
                        {
                            logger.Info("torveNex.Service初始化完成");
                            mutex.ReleaseMutex();
                        }
                        else
                        {
                            ToolTip = $"torveNex.Service {Language.Normal_MS0013}";
                            Thread.Sleep(2000);
                        }
                        mutex.Dispose();
                    }
                    catch (AbandonedMutexException abandoned)
                    {
                        logger.Info(abandoned.ToString());
                        mutex.ReleaseMutex();
                        mutex.Dispose();
                        // With DRAM loading on, the user is asked. Yes turns it off, saves the
                        // config, starts a new torveNex.exe and exits this process with code 2. No
                        // lets startup continue.
                        if (configManager.Config.IsLoadDRAM)
                        {
                            Execute.OnUIThreadSync(() =>
                            {
                                if (windowManager.ShowMessageBoxEx(Language.Normal_MS0015, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    configManager.Config.IsLoadDRAM = false;
                                    configManager.SaveConfig();
                                    Process.Start("torveNex.exe");
                                    Environment.Exit(2);
                                }
                            });
                        }
                        else
                        {
                            Execute.OnUIThreadSync(() =>
                            {
                                windowManager.ShowMessageBoxEx($"torveNex.Service {Language.Normal_MS0014}", "");
                            });
                        }
                    }
                }
                ToolTip = $"{Language.Normal_MS0012} torveNex";
                try
                {
                    logger.Info("正在初始化torveNex");
                    logger.Info("正在初始化硬件监控模块");
                    hardwareMonitor.Load();
                    logger.Info("硬件监控模块初始化完成。");
                    logger.Info("正在初始化网络监控模块");
                    networkMonitor.Init();
                    networkMonitor.StartMonitoring();
                    logger.Info("网络监控模块初始化完成。");
                    // Only logs whether the WMI service is running; it never stops startup.
                    var t1 = Task.Run(() =>
                    {
                        try
                        {
                            if (!ServicesHelper.ISStart("Winmgmt"))
                            {
                                logger.Info("WMI 服务未启动");
                            }
                        }
                        catch (Exception e)
                        {
                            logger.Info(e.ToString());
                        }
                    });
                    // Each device API is unloaded and then loaded again, with a 100 ms pause
                    // between. Errors are logged and do not stop startup.
                    var t2 = Task.Run(() =>
                    {
                        try
                        {
                            logger.Info("LED Uninit");
                            ledServiceApi.Service.Uninit();
                            Thread.Sleep(100);
                            logger.Info("LED Init");
                            ledServiceApi.Service.Init();
                            logger.Info(" torveNex.Service后台LED初始化完成");

                            logger.Info("LCD Uninit");
                            lcdServiceApi.Service.Unload();
                            Thread.Sleep(100);
                            logger.Info("LCD Init");
                            lcdServiceApi.Service.Load();
                            logger.Info(" torveNex.Service后台LCD初始化完成");
                        }
                        catch (Exception ex)
                        {
                            logger.Error(ex.ToString());
                        }
                    });
                    // The wait gives up after 10 s and its result is discarded, so startup goes on
                    // even if a task is still running.
                    _ = Task.WaitAll(new Task[2]
                    {
                        t1,
                        t2
                    }, 10000);
                }
                catch (Exception e)
                {
                    var ex = e;
                    Execute.OnUIThreadSync(() =>
                    {
                        windowManager.ShowMessageBoxEx(ex.ToString(), "");
                    });
                    logger.Info(ex.ToString());
                    Environment.Exit(1);
                }
                logger.Info("torveNex初始化成功");
                return;
            }
            catch (Exception e)
            {
                var ex = e;
                Execute.OnUIThreadSync(() =>
                {
                    windowManager.ShowMessageBoxEx(ex.ToString(), "");
                });
                return;
            }
            finally
            {
                Execute.OnUIThreadSync(() =>
                {
                    RequestClose(true);
                });
            }
        });
    }
}
