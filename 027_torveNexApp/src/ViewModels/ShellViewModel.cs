/*
 * The main window's view model. The constructor shows the splash as a modal dialog, which starts
 * the background service, then builds the setting, system-info and monitor pages and the device
 * pages. In the background it reports the computer's details to the server at most once every 90
 * days, keeping the last report date in the registry config. ReloadDevice restarts the service,
 * waits for it to finish initialising, clears the LED and LCD service state and rebuilds the
 * lighting and device pages. Event-aggregator messages disable reloading during an LCD image
 * upload and open the sign-in page.
 */
using System;
using System.Threading;
using System.Windows;
using Castle.Core.Logging;
using torveNex.App.EventMessages;
using torveNex.Contracts.LCD;
using torveNex.Contracts.LED;
using torveNex.Utils;
using torveNex.Web.nordeTiaServer;
using Stylet;
using System.Threading.Tasks;
using System.Diagnostics;
using torveNex.ConfigManager;
using torveNex.App.Hardware;

namespace torveNex.App.ViewModels;

/// <summary>
/// Both IHandle implementations are only reached because the constructor subscribes this instance
/// to the event aggregator.
/// </summary>
public class ShellViewModel : Screen, IHandle<LCDUploadImageEventMessage>, IHandle<ShowLogintEventMessage>
{
    public SystemInfoViewModel SystemInfoViewModel
    {
        get => systemInfoViewModel;
        private set
        {
            if (object.Equals(systemInfoViewModel, value))
            {
                return;
            }
            systemInfoViewModel = value;
            this.OnPropertyChanged("SystemInfoViewModel");
        }
    }

    public DeviceViewModel DeviceViewModel
    {
        get => deviceViewModel;
        private set
        {
            if (object.Equals(deviceViewModel, value))
            {
                return;
            }
            deviceViewModel = value;
            this.OnPropertyChanged("DeviceViewModel");
        }
    }

    public SettingViewModel SettingViewModel
    {
        get => settingViewModel;
        private set
        {
            if (object.Equals(settingViewModel, value))
            {
                return;
            }
            settingViewModel = value;
            this.OnPropertyChanged("SettingViewModel");
        }
    }

    public GlobalLightingViewModel GlobalLightingViewModel
    {
        get => globalLightingViewModel;
        private set
        {
            if (object.Equals(globalLightingViewModel, value))
            {
                return;
            }
            globalLightingViewModel = value;
            this.OnPropertyChanged("GlobalLightingViewModel");
        }
    }

    public MonitorViewModel MonitorViewModel
    {
        get => monitorViewModel;
        private set
        {
            if (object.Equals(monitorViewModel, value))
            {
                return;
            }
            monitorViewModel = value;
            this.OnPropertyChanged("MonitorViewModel");
        }
    }

    public Screen CurrentScreen
    {
        get => currentScreen;
        private set
        {
            if (object.Equals(currentScreen, value))
            {
                return;
            }
            currentScreen = value;
            this.OnPropertyChanged("CurrentScreen");
        }
    }

    /// <summary>
    /// Stylet pairs this with ReloadDevice by name, so the bound control is disabled while it is
    /// false. ReloadDevice also checks it itself.
    /// </summary>
    public bool CanReloadDevice
    {
        get => canReloadDevice;
        set
        {
            if (canReloadDevice == value) return;
            canReloadDevice = value;
            this.OnPropertyChanged("CanReloadDevice");
        }
    }

    /// <summary>
    /// Taken from the normal config when the view loads: false when the app is set to start
    /// minimised.
    /// </summary>
    public bool IsShow
    {
        get => isShow;
        set
        {
            if (isShow == value) return;
            isShow = value;
            this.OnPropertyChanged("IsShow");
        }
    }

    /// <summary>
    /// True only while ReloadDevice runs; the finally block there always resets it.
    /// </summary>
    public bool Loading
    {
        get => loading;
        private set
        {
            if (loading == value) return;
            loading = value;
            this.OnPropertyChanged("Loading");
        }
    }

    private SystemInfoViewModel systemInfoViewModel;
    private DeviceViewModel deviceViewModel;
    private SettingViewModel settingViewModel;
    private GlobalLightingViewModel globalLightingViewModel;
    private MonitorViewModel monitorViewModel;
    private Screen currentScreen;
    private bool canReloadDevice = true, isShow = true, loading;
    private bool IsInited;
    private IEventAggregator eventAggregator;
    private IWindowManager windowManager;
    private ILogger logger;
    private IViewModelFactory _viewModelFactory;
    private IConfigManager<NormalConfig> normalConfigManager;
    private IConfigManager<RegConfig> regConfigManager;
    private IServiceApi<ILEDAPIService> ledServiceApi;
    private IServiceApi<ILCDAPIService> lcdserviceApi;
    private IiGameServerClient iiGameServerClient;

    /// <summary>
    /// The last successful server report, kept as text in the registry config. Empty or unparseable
    /// text gives null, which makes the next report go through.
    /// </summary>
    private DateTime? SCTSLastDate
    {
        get
        {
            var text = regConfigManager.Config.SCTSLastDate;
            if (string.IsNullOrEmpty(text)) return null;
            if (DateTime.TryParse(text, out var date))
            {
                return date;
            }
            return null;
        }
        set
        {
            if (Equals(SCTSLastDate, value)) return;
            // Only the short date is stored, so the time of day is dropped and the parsed value
            // comes back at midnight. Every change is saved to the registry config at once.
            regConfigManager.Config.SCTSLastDate = value.Value.ToShortDateString();
            regConfigManager.SaveConfig();
            this.OnPropertyChanged("SCTSLastDate");
        }
    }

    public ShellViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, ILoggerFactory logFactory, IViewModelFactory viewModelFactory, IConfigManager<NormalConfig> normalConfigManager, IConfigManager<RegConfig> regConfigManager, IServiceApi<ILEDAPIService> ledServiceApi, IServiceApi<ILCDAPIService> lcdserviceApi, IiGameServerClient iiGameServerClient)
    {
        // Subscribing first means no message published during the rest of construction is missed.
        eventAggregator.Subscribe(this);
        this.regConfigManager = regConfigManager;
        this.normalConfigManager = normalConfigManager;
        this.windowManager = windowManager;
        this.eventAggregator = eventAggregator;
        _viewModelFactory = viewModelFactory;
        logger = logFactory.Create(GetType());
        this.ledServiceApi = ledServiceApi;
        this.lcdserviceApi = lcdserviceApi;
        this.iiGameServerClient = iiGameServerClient;
        // ShowDialog blocks until the splash closes itself, so the pages below are created only
        // after the splash has started the service and waited for it.
        var splashViewModel = _viewModelFactory.CreateSplashViewModel();
        windowManager.ShowDialog(splashViewModel);
        // A failure here is logged and shown, but construction goes on, so any page not yet
        // created stays null.
        try
        {
            this.SettingViewModel = viewModelFactory.CreateSettingViewModel();
            this.SystemInfoViewModel = viewModelFactory.CreateSystemInfoViewModel();
            this.MonitorViewModel = viewModelFactory.CreateMonitorViewModel();
            LoadDevice();
        }
        catch (Exception ex)
        {
            logger.Error(ex.ToString());
            windowManager.ShowMessageBoxEx(ex.ToString(), "");
        }
        // The report runs on the thread pool so it never delays the window; SendComputerToServer
        // catches its own exceptions.
        Task.Run(() =>
        {
            SendComputerToServer();
        });
    }

    /// <summary>
    /// Each call replaces both pages with new instances. The property setters raise change
    /// notifications, so the views rebind to the new pages.
    /// </summary>
    private void LoadDevice()
    {
        this.GlobalLightingViewModel = _viewModelFactory.CreateGlobalLightingViewModel();
        this.DeviceViewModel = _viewModelFactory.CreateDeviceViewModel();
    }

    /// <summary>
    /// The method is async void, so every failure must be caught inside it; the catch below only
    /// logs.
    /// </summary>
    public async void ReloadDevice()
    {
        if (!CanReloadDevice)
        {
            return;
        }
        try
        {
            logger.Info("刷新设备列表");
            Loading = true;
            // The service restart and the waits block, so they run off the UI thread.
            await Task.Run(() =>
            {
                ServicesHelper.StopService("torveNexService");
                Thread.Sleep(500);
                ServicesHelper.StartService("torveNexService");
                // If the service still does not report as started, any running torveNex.Service
                // process is killed and the exe is started elevated with the "runas" verb, which
                // needs UseShellExecute.
                if (!ServicesHelper.ISStart("torveNexService"))
                {
                    logger.Info("服务无法启动，准备采用控制台方式启动");
                    Process[] processes = Process.GetProcessesByName("torveNex.Service", ".");
                    if (processes != null)
                    {
                        foreach (Process process in processes)
                        {
                            process.Kill();
                        }
                    }
                    Thread.Sleep(500);
                    Process.Start(new ProcessStartInfo
                    {
                        WindowStyle = ProcessWindowStyle.Hidden,
                        FileName = "torveNex.Service.exe",
                        CreateNoWindow = false,
                        ErrorDialog = false,
                        UseShellExecute = true,
                        Verb = "runas"
                    });
                }
                // Gives the restarted service time to create its initialisation mutex before the
                // check below.
                Thread.Sleep(1000);
                // If the mutex does not exist, mutex stays null and the wait is skipped; the
                // reload then continues at once.
                Mutex.TryOpenExisting("Global\\{CC52778B-0FD5-4FDF-AB1A-080D058A0B98}", out var mutex);
                if (mutex != null)
                {
                    try
                    {
                        // The service holds this mutex while it initialises, so getting it within
                        // 12 s means it is ready. It is released at once so the service is not
                        // blocked. On timeout a message is shown on the UI thread and the reload
                        // still continues.
                        if (mutex.WaitOne(12000))
                        {
                            logger.Info("torveNex.Service初始化完成");
                            mutex.ReleaseMutex();
                        }
                        else
                        {
                            Execute.OnUIThreadSync(() =>
                            {
                                windowManager.ShowMessageBoxEx($"torveNex.Service {Language.Normal_MS0013}", "");
                            });
                        }
                        mutex.Dispose();
                    }
                    catch (AbandonedMutexException ex)
                    {
                        Execute.OnUIThreadSync(() =>
                        {
                            windowManager.ShowMessageBoxEx($"torveNex.Service {Language.Normal_MS0014}", "");
                        });
                        logger.Info(ex.ToString());
                        mutex.ReleaseMutex();
                        mutex.Dispose();
                    }
                }
            });
            // Clearing runs only after the service is back, then the pages are rebuilt to match
            // the new device state.
            lcdserviceApi.Clear();
            ledServiceApi.Clear();
            LoadDevice();
        }
        catch (Exception ex)
        {
            logger.Error(ex.ToString());
        }
        finally
        {
            Loading = false;
        }
    }

    protected override void OnViewLoaded()
    {
        // The config is applied before the base handler, so IsShow is set as the view finishes
        // loading.
        InitConfig();
        base.OnViewLoaded();
    }

    private void InitConfig()
    {
        this.IsShow = !this.normalConfigManager.Config.IsMinimizeAtStartup;
    }

    /// <summary>The main window closes with the program: pages settle what is pending.</summary>
    protected override void OnClose()
    {
        eventAggregator.Publish(new ClientExitEventMessage());
        base.OnClose();
    }

    private async void SendComputerToServer()
    {
        try
        {
            if (SCTSLastDate != null)
            {
                // .Days counts whole days only. A report 89 days and 23 hours old gives 89 and
                // returns; one 90 days old gives 90 and is sent again.
                if ((DateTime.Now - SCTSLastDate.Value).Days < 90)
                {
                    return;
                }
            }
            var computerInfo = ComputerHelper.GetComputerInfo();
            var result = await iiGameServerClient.Insert(computerInfo);
            // The date is stamped only on success, so a failed or thrown report is tried again at
            // the next start.
            if (result.Succeeded)
            {
                SCTSLastDate = DateTime.Now;
            }
        }
        catch (Exception e)
        {
            logger.Error(e.ToString());
        }
    }

    public void Handle(LCDUploadImageEventMessage message)
    {
        if (message != null)
        {
            // A null message is ignored. Upload status 0 enables reloading, and any other status
            // disables it until a later message brings 0.
            CanReloadDevice = message.UploadStatus == 0;
        }
    }

    /// <summary>
    /// Created on the first sign-in request and reused afterwards.
    /// </summary>
    private Login.LoginPageViewModel loginPageViewModel;

    /// <summary>
    /// A page asked for the sign-in: the account page (sign-in, then the user's data) opens over
    /// the main window. It is made once, since it keeps the signed-in user.
    /// </summary>
    public void Handle(ShowLogintEventMessage message)
    {
        Execute.OnUIThread(() => windowManager.ShowDialog(loginPageViewModel ??= _viewModelFactory.CreateLoginPageViewModel()));
    }
}
