/*
 * Backs the general settings page. On construction it detects whether start-with-Windows is done
 * through a scheduled task or a registry entry, creates an idle one-shot timer used to delay
 * saves, and starts a delayed background update check. Stored settings are read into fields once,
 * on the first view load, and the Inited flag then stops setters and handlers from writing those
 * values back or acting on them while the page loads. Later changes to language, startup,
 * minimizing, DRAM loading, game detection and write speed are saved through the two config
 * managers, and some are also published on the event aggregator. Other actions open firmware
 * update dialogs, reinstall a driver, report the VC runtime state, and show a language-specific
 * change history; UpdateViewModel at the end downloads and launches an installer package.
 */
using dravoLia.Lite.EventMessages;
using dravoLia.Lite.Service;
using dravoLia.Lite.Utils;
using dravoLia.Lite.ViewModels.MessageBox;
using dravoLia.Lite.ViewModels.Setting.UpdateFW;
using torveNex.ConfigManager;
using torveNex.Contracts.Hardware;
using torveNex.Utils;
using torveNex.Web.nordeTiaServer;
using Newtonsoft.Json;
using Stylet;
using StyletIoC;
using System;
using System.Globalization;
using System.IO;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Interop;

namespace dravoLia.Lite.ViewModels.Setting;


/// <summary>
/// The Timer and Action fields are shared by OpenGame and WriteDataTimesSliderChanged: each assigns
/// Action and restarts the timer, so the one assigned last is the one that runs.
/// </summary>
public class GeneralSettingViewModel : Screen
{
    private IWindowManager windowManager;
    private ILanguageManager languageManager;

    private IConfigManager<RegConfig> regConfigManager;
    private IConfigManager<NormalConfig> configManager;
    private IEventAggregator eventAggregator;

    private ILEDAPIService ledServiceApi;
    private ILCDAPIService lcdServiceApi;

    private IUpdate update;

    private Castle.Core.Logging.ILogger logger;
    private IViewModelFactory viewModelFactory;
    /// <summary>
    /// Created with no due time, so it stays idle until Change is called; each Change restarts the
    /// countdown, which is what merges quick repeated edits into one save.
    /// </summary>
    private Timer Timer;
    /// <summary>
    /// Read by the timer callback on a thread-pool thread at the moment the timer fires.
    /// </summary>
    private Action Action;

    public GeneralSettingViewModel(IWindowManager windowManager, Castle.Core.Logging.ILoggerFactory logFactory,
        IConfigManager<NormalConfig> configManager, ILiteService LiteService,
        IUpdate update, IViewModelFactory viewModelFactory, ILanguageManager languageManager, IEventAggregator eventAggregator, IConfigManager<RegConfig> regConfigManager)
    {
        this.eventAggregator = eventAggregator;
        this.windowManager = windowManager;
        this.languageManager = languageManager;
        this.regConfigManager = regConfigManager;
        this.configManager = configManager;
        this.ledServiceApi = LiteService.GetLEDAPIService();
        this.lcdServiceApi = LiteService.GetLCDAPIService();
        this.update = update;
        this.viewModelFactory = viewModelFactory;

        this.logger = logFactory.Create(this.GetType());

        // If the scheduled task exists, startup counts as on and task mode is chosen; otherwise
        // the registry entry decides. The backing field is written here because the IsRunWhenStart
        // setter returns early before Inited. Errors are swallowed so the page still builds,
        // leaving the flags at their defaults.
        try
        {
            if (Utils.Utils.IsExistTaskScheduler("torveNexAutomaticStartTask"))
            {
                isRunWhenStart = true;
                AutoStartTask = true;
            }
            else
            {
                isRunWhenStart = Utils.Utils.IsRunWhenStart("iGC.Lite");
                AutoStartReg = true;
            }
        }
        catch (Exception ex)
        {
        }


        Timer = new Timer(PageChangedTimerCallback);

        // Default of 30 days ago, kept when the stored date is missing or not in yyyy/MM/dd form,
        // because ParseExact then throws and the catch leaves it unchanged.
        var updateDay = DateTime.Today.AddDays(-30);
        try
        {
            updateDay = DateTime.ParseExact(configManager.Config.LastCheckUpdateDate, "yyyy/MM/dd",
                CultureInfo.CurrentCulture);
        }
        catch (Exception ex)
        {
        }

        // Runs on the thread pool after a 4.5 s wait and passes false, where the user-triggered
        // CheckUpdate passes true; failures are only logged.
        Task.Run(() =>
        {
            try
            {
                Thread.Sleep(4500);

                this.logger.Info("自动检测更新");
                update.CheckUpdate(false);
            }
            catch (Exception ex)
            {
                this.logger.Error(ex.ToString());
            }
        });


        // One LCD3 update view model is created here and reused by every UpdateLCD3 call, while
        // UpdateLED creates a new one per call.
        fWUpdateViewModel = this.viewModelFactory.CreateLCD3UpdateViewModel();

    }

    /// <summary>
    /// Called on a thread-pool thread by Timer; does nothing if no Action has been assigned yet.
    /// </summary>
    public void PageChangedTimerCallback(object state)
    {
       

        Action?.Invoke();
    }

    private bool _Inited = false;

    /// <summary>
    /// Stays false until the first OnViewLoaded has run InitConfig; IsRunWhenStart,
    /// LanguageChanged, LoadDRAMCkecked and WriteDataTimesSliderChanged check it to ignore changes
    /// made while loading.
    /// </summary>
    private bool Inited
    {
        get => _Inited;
        set
        {
            if (_Inited == value)
            {
                return;
            }

            _Inited = value;
            OnPropertyChanged("Inited");

        }
    }

    /// <summary>
    /// The guard makes sure stored config is loaded into the page only once, however many times the
    /// view is loaded.
    /// </summary>
    protected override void OnViewLoaded()
    {
        if (!Inited)
        {
            InitConfig();
            Inited = true;
        }

    }

    /// <summary>
    /// Assigns the private fields isMinimizeAtStartup and isLoadDRAM and raises notifications by
    /// hand, because the public setters would save the config again. A stored language of "en"
    /// gives index 1, and any other value, including null, gives 0. The stored game detection state
    /// is published so listeners start from it.
    /// </summary>
    private void InitConfig()
    {
        isMinimizeAtStartup = configManager.Config.IsMinimizeAtStartup;
        this.NotifyOfPropertyChange("IsMinimizeAtStartup");
        var language = regConfigManager.Config.Language;
        if (language == "en")
        {
            LanguageIndex = 1;
        }
        else
        {
            LanguageIndex = 0;
        }

        this.languageManager.CurrentLanguage = language;




        isLoadDRAM = configManager.Config.IsLoadDRAM;
        this.NotifyOfPropertyChange("IsLoadDRAM");

        WriteDataTime = configManager.Config.WriteSpeed;
        IsOpenGame = configManager.Config.IsOpenGame;
        eventAggregator.Publish(new dravoLia.Lite.EventMessages.GameDetectionEventMessage() { IsOpen = IsOpenGame });

        ConstConfig.IsOpenGameLog = this.configManager.Config.IsOpenGame;
    }

    private int _LanguageIndex = 0;

    public int LanguageIndex
    {
        get => _LanguageIndex;
        set
        {
            if (_LanguageIndex == value)
            {
                return;
            }

            _LanguageIndex = value;
            OnPropertyChanged("LanguageIndex");

        }
    }


    /// <summary>
    /// Runs only after init. Index 1 maps to "en" and every other index to "zh-CN". The config is
    /// updated and applied to the language manager before it is saved and the change is published.
    /// </summary>
    public void LanguageChanged()
    {
        if (Inited)
        {
            var newLanguage = "zh-CN";

            if (LanguageIndex == 1)
            {
                newLanguage = "en";
            }
            else
            {
                newLanguage = "zh-CN";
            }

            regConfigManager.Config.Language = newLanguage;
            this.languageManager.CurrentLanguage = newLanguage;
            regConfigManager.SaveConfig();
            this.eventAggregator.Publish(new LanguageChangedEventMessage { CurrentLanguage = newLanguage });
        }


    }

    private bool _AutoStartReg = true; //注册表启动

    public bool AutoStartReg
    {
        get => _AutoStartReg;
        set
        {
            if (_AutoStartReg == value)
            {
                return;
            }

            _AutoStartReg = value;
            OnPropertyChanged("AutoStartReg");

        }
    }

    private bool _AutoStartTask = false; //任务计划启动

    public bool AutoStartTask
    {
        get => _AutoStartTask;
        set
        {
            if (_AutoStartTask == value)
            {
                return;
            }

            _AutoStartTask = value;
            OnPropertyChanged("AutoStartTask");

        }
    }

    private bool isRunWhenStart;

    /// <summary>
    /// Before Inited the value is dropped. Turning it on in task mode removes the registry entry
    /// and creates the scheduled task. Turning it on in registry mode adds the entry and deletes
    /// the task. Turning it off removes both. The executable path is quoted so paths with spaces
    /// work.
    /// </summary>
    public bool IsRunWhenStart
    {
        get => isRunWhenStart;
        set
        {
            if (isRunWhenStart == value)
            {
                return;
            }

            if (!Inited)
            {
                return;
            }
            if (value == isRunWhenStart)
            {
                return;
            }

            isRunWhenStart = value;
            OnPropertyChanged("IsRunWhenStart");

            try
            {
                if (isRunWhenStart)
                {
                    if (AutoStartTask)
                    {
                        Utils.Utils.RunWhenStart(false, "iGC.Lite", "\"" + System.Windows.Forms.Application.ExecutablePath + "\"");

                        Utils.Utils.AutoStartTaskScheduler("torveNexAutomaticStartTask", "\"" + System.Windows.Forms.Application.ExecutablePath + "\"", "torveNex automatic start", "Northwind Systems");
                    }
                    else
                    {
                        Utils.Utils.RunWhenStart(true, "iGC.Lite", "\"" + System.Windows.Forms.Application.ExecutablePath + "\"");
                        Utils.Utils.DeleteTaskScheduler("torveNexAutomaticStartTask");
                    }

                }
                else
                {
                    Utils.Utils.RunWhenStart(false, "iGC.Lite", "\"" + System.Windows.Forms.Application.ExecutablePath + "\"");
                    Utils.Utils.DeleteTaskScheduler("torveNexAutomaticStartTask");
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
                // The earlier equality check guarantees value differed from the old state, so
                // !value restores it and the notification moves the checkbox back.
                isRunWhenStart = !value;
                OnPropertyChanged("IsRunWhenStart");
                windowManager.ShowMessageBoxEx(Language.Normal_MS0007);
            }

        }
    }

    private bool isMinimizeAtStartup = false;

    /// <summary>
    /// Every change is saved to the config at once; InitConfig writes the field directly so that
    /// loading does not save.
    /// </summary>
    public bool IsMinimizeAtStartup
    {
        get => isMinimizeAtStartup;
        set
        {
            if (isMinimizeAtStartup == value)
            {
                return;
            }

            isMinimizeAtStartup = value;
            this.NotifyOfPropertyChange("IsMinimizeAtStartup");

            configManager.Config.IsMinimizeAtStartup = isMinimizeAtStartup;
            configManager.SaveConfig();
        }
    }

    private bool _isOpenGame = true;

    /// <summary>
    /// Only stores the value; saving and publishing happen later, in SetGameState, after OpenGame's
    /// delay.
    /// </summary>
    public bool IsOpenGame
    {
        get => _isOpenGame;
        set
        {
            if (_isOpenGame == value)
            {
                return;
            }

            _isOpenGame = value;
            OnPropertyChanged("IsOpenGame");
        }
    }




    /// <summary>
    /// Runs SetGameState once, 1000 ms later, with no repeat. Another toggle within that second
    /// restarts the countdown, and because SetGameState reads IsOpenGame when it runs, only the
    /// final state is saved and published.
    /// </summary>
    public void OpenGame()
    {
        Action = SetGameState;
        Timer.Change(1000, Timeout.Infinite);
    }

    /// <summary>
    /// Runs on the timer thread. It saves first, then copies the saved flag into
    /// ConstConfig.IsOpenGameLog, then publishes, so listeners see a state that is already
    /// persisted.
    /// </summary>
    public void SetGameState()
    {
        this.configManager.Config.IsOpenGame = IsOpenGame;
        this.configManager.SaveConfig();
        ConstConfig.IsOpenGameLog = this.configManager.Config.IsOpenGame;
        this.eventAggregator.Publish(new dravoLia.Lite.EventMessages.GameDetectionEventMessage() { IsOpen = IsOpenGame });
    }




    private bool _isLoadDRAM = true;

    /// <summary>
    /// Raises notifications under both the public and private name so bindings to either refresh.
    /// </summary>
    private bool isLoadDRAM
    {
        get => _isLoadDRAM;
        set
        {
            if (_isLoadDRAM == value)
            {
                return;
            }

            _isLoadDRAM = value;
            OnPropertyChanged("IsLoadDRAM");
            OnPropertyChanged("isLoadDRAM");
        }
    }



    /// <summary>
    /// Every change is saved to the config at once.
    /// </summary>
    public bool IsLoadDRAM
    {
        get => isLoadDRAM;
        set
        {
            if (IsLoadDRAM == value)
            {
                return;
            }

            isLoadDRAM = value;

            this.NotifyOfPropertyChange("IsLoadDRAM");

            configManager.Config.IsLoadDRAM = isLoadDRAM;
            configManager.SaveConfig();

        }
    }

    private bool _IsShowDRAMTip = false;

    public bool IsShowDRAMTip
    {
        get => _IsShowDRAMTip;
        set
        {
            if (_IsShowDRAMTip == value)
            {
                return;
            }

            _IsShowDRAMTip = value;
            OnPropertyChanged("IsShowDRAMTip");

        }
    }

    public void IsVisibleChanged()
    {
        IsShowDRAMTip = false;
    }

    /// <summary>
    /// The init check keeps the tip hidden while the stored value is loaded; IsVisibleChanged hides
    /// it again.
    /// </summary>
    public void LoadDRAMCkecked()
    {
        if (Inited)
        {
            IsShowDRAMTip = true;
        }
    }

    /// <summary>
    /// On a background thread it runs four silent uninstall commands, one per cached package
    /// folder, and logs each output. It then waits 500 ms and runs the bundled installer from
    /// Driver\DRAM under the process's current directory. Afterward it asks Yes/No, and Yes starts
    /// a system shutdown in 5 seconds (/s /t 5).
    /// </summary>
    public async void ReloadLEDDRAM()
    {
        await Task.Run(() =>
        {

            var str = $"\"{Directory.GetCurrentDirectory() + "\\Driver\\DRAM\\AacSetup_DRAM_AIO_CTI_1.0.4.16.exe"}\" {" /Install /quiet"}";

            var str1 = $"\"C:\\ProgramData\\Package Cache\\{{ca38f41e-a37c-41b2-82e3-28b215743448}}\\AacSetup.exe\" /uninstall /quiet";


            var str2 = $"\"C:\\ProgramData\\Package Cache\\{{813d73b6-3fe4-46c5-86fb-cb8884a6021d}}\\AacSetup.exe\" /uninstall /quiet";

            var str3 = $"\"C:\\ProgramData\\Package Cache\\{{bb670f8d-3d66-4f36-8e60-02b71bb0a4e9}}\\AacSetup.exe\" /uninstall /quiet";

            var str4 = $"\"C:\\ProgramData\\Package Cache\\{{f63720e6-2ce9-4884-b696-a67ad792b67e}}\\AacSetup.exe\" /uninstall /quiet";

            string output = "";

            // The same output variable is reused for each command, so each result is logged before
            // the next call overwrites it.
            ProcessHelper.RunCmdCommand(str1, out output);
            logger.Info(output);
            ProcessHelper.RunCmdCommand(str2, out output);
            logger.Info(output);
            ProcessHelper.RunCmdCommand(str3, out output);
            logger.Info(output);
            ProcessHelper.RunCmdCommand(str4, out output);
            logger.Info(output);

            Thread.Sleep(500);

            ProcessHelper.RunCmdCommand(str, out output);

            logger.Info(output);

            Thread.Sleep(500);
        });

        if (windowManager.ShowMessageBoxEx(Language.Update_MS0014, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
        {
            System.Diagnostics.Process.Start("shutdown.exe", "/s /t 5");
        }

    }

    private uint _WriteDataTime;

    /// <summary>
    /// Bound to the slider; only the field changes here, and StDataTime saves it after the
    /// debounce.
    /// </summary>
    public uint WriteDataTime
    {
        get => _WriteDataTime;
        set
        {
            if (_WriteDataTime == value)
            {
                return;
            }

            _WriteDataTime = value;
            OnPropertyChanged("WriteDataTime");

        }
    }

    /// <summary>
    /// Restarts a 500 ms one-shot delay on each slider change, so dragging saves and applies only
    /// once the slider rests for half a second.
    /// </summary>
    public void WriteDataTimesSliderChanged()
    {
        if (!Inited)
        {
            return;
        }

        Action = StDataTime;
        Timer.Change(500, Timeout.Infinite);
    }

    /// <summary>
    /// Saves the value as WriteSpeed, then passes it to the LED service as an int. Locking on the
    /// service instance serializes this with other code that locks the same object. A null service
    /// is skipped, and service errors are logged rather than shown.
    /// </summary>
    public void StDataTime()
    {

        this.configManager.Config.WriteSpeed = this.WriteDataTime;
        this.configManager.SaveConfig();


        try
        {
            if (ledServiceApi != null)
            {
                lock (ledServiceApi)
                {
                    ledServiceApi.SetWriteFPS((int)WriteDataTime);
                }
            }
        }
        catch (Exception ex)
        {
            logger.Error(ex.ToString());
        }
    }

    /// <summary>
    /// Passes true, marking a check the user started, and runs it off the UI thread.
    /// </summary>
    public void CheckUpdate()
    {
        Task.Run(() =>
        {
            update.CheckUpdate(true);
        });
    }

    /// <summary>
    /// Guards against starting a second LED update while one is running; repeated clicks return at
    /// once.
    /// </summary>
    private bool isUpdateLED = false;

    public void UpdateLED()
    {
        if (isUpdateLED)
        {
            return;
        }

        isUpdateLED = true;

        // A new view model is created for each run: Load, then InitUpdate, then the dialog on the
        // UI thread. OnUIThreadSync blocks this worker until the dialog closes. The finally block
        // clears the guard and calls Unload on every path, including failure and early return.
        var updateViewModel = viewModelFactory.CreateLEDUpdateViewModel();

        Task.Run(() =>
        {
            try
            {
                updateViewModel.Load();

                if (!updateViewModel.InitUpdate())
                {
                    windowManager.ShowMessageBoxEx(Language.UpdateFW_MS0002);
                    return;
                }

                Execute.OnUIThreadSync(() =>
                {
                    windowManager.ShowDialog(updateViewModel);
                });
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
            finally
            {
                isUpdateLED = false;

                updateViewModel.Unload();
            }

        });

    }

    private bool isUpdateLCD3 = false;
    private LCD3UpdateViewModel fWUpdateViewModel;

    /// <summary>
    /// Works like UpdateLED but reuses the view model built in the constructor, with no Load or
    /// Unload. The guard is cleared only after the awaited task ends, which is after the dialog
    /// closes.
    /// </summary>
    public async void UpdateLCD3()
    {
        if (isUpdateLCD3)
        {
            return;
        }

        isUpdateLCD3 = true;

        try
        {
            await Task.Run(() =>
            {
                if (!fWUpdateViewModel.InitUpdate())
                {
                    windowManager.ShowMessageBoxEx(Language.UpdateFW_MS0002);
                    return;
                }

                Execute.OnUIThreadSync(() =>
                {
                    windowManager.ShowDialog(fWUpdateViewModel);
                });
            });
        }
        catch (Exception ex)
        {
            logger.Error(ex.ToString());
        }
        finally
        {
            isUpdateLCD3 = false;
        }
    }



    /// <summary>
    /// Creates the Resource/VC folder if it is missing, then asks SystemInfoEx for the VC runtime
    /// state. Installed shows Setting_BS0037 and any other state shows Setting_BS0038, both on the
    /// UI thread.
    /// </summary>
    public async void EnvironmentalRemediation()
    {
        await Task.Run(() =>
        {
            var VCPath = Directory.GetCurrentDirectory() + "//Resource//VC";
            if (!Directory.Exists(VCPath))
            {
                Directory.CreateDirectory(VCPath);
            }

            if (SystemInfoEx.HaveInstallVc(VCPath) == SystemInfoEx.VCState.Installed)
            {
                Execute.OnUIThreadSync(() =>
                {
                    windowManager.ShowMessageBoxEx(Language.Setting_BS0037);
                });
                return;
            }

            Execute.OnUIThreadSync(() =>
            {
                windowManager.ShowMessageBoxEx(Language.Setting_BS0038);
            });
        });

    }


    /// <summary>
    /// Opens a new history dialog each time, so the log file is read again on every open.
    /// </summary>
    public void ShowHistory()
    {
        this.windowManager.ShowDialog(new HistoryViewModel(languageManager));
    }
}

/// <summary>
/// Loads the change history text during construction, so it is ready when the dialog is shown;
/// DisplayName is set empty.
/// </summary>
public class HistoryViewModel : Screen
{
    private ILanguageManager languageManager;

    public HistoryViewModel(ILanguageManager languageManager)
    {
        this.languageManager = languageManager;
        DisplayName = "";
        ReadLogFromFile();
    }

    private string _UpdateLog;

    public string UpdateLog
    {
        get => _UpdateLog;
        set
        {
            // Ordinal comparison, so only an exact character match skips the notification.
            if (string.Equals(_UpdateLog, value, StringComparison.Ordinal))
            {
                return;
            }
            _UpdateLog = value;
            OnPropertyChanged(nameof(UpdateLog));
        }
    }

    /// <summary>
    /// "zh-CN" reads History/ch.txt and any other language reads History/en.txt, both relative to
    /// the current directory, using the system default encoding. Any read error leaves UpdateLog
    /// null.
    /// </summary>
    private void ReadLogFromFile()
    {
        try
        {
            var filePath = "./History/ch.txt";
            if (languageManager.CurrentLanguage == "zh-CN")
            {
                 filePath = "./History/ch.txt";
            }
            else
            {
                 filePath = "./History/en.txt";
            }
            using (StreamReader streamReader = new StreamReader(filePath, Encoding.Default))
            {
                UpdateLog = streamReader.ReadToEnd();
            }
        }
        catch (Exception)
        {

        }
    }
}

public partial class UpdateViewModel : Screen
{
    private double _Rate = 0.0D;

    public double Rate  
    {
        get => _Rate;
        set
        {
            if (_Rate == value)
            {
                return;
            }

            _Rate = value;
            OnPropertyChanged("Rate");

        }
    }

    private bool _Error = false;

    public bool Error
    {
        get => _Error;
        set
        {
            if (_Error == value)
            {
                return;
            }

            _Error = value;
            OnPropertyChanged("Error");

        }
    }

    private torveNex.Web.nordeTiaServer.IiGameServerClient _nordeTiaServerClient;

    /// <summary>
    /// Activates itself and starts the download on the thread pool, so the download begins as soon
    /// as the object is built.
    /// </summary>
    public UpdateViewModel(torveNex.Web.nordeTiaServer.IiGameServerClient nordeTiaServerClient)
    {
        this._nordeTiaServerClient = nordeTiaServerClient;
        OnActivate();
        Task.Run(() => DownloadPackage());
    }

    /// <summary>
    /// Asks the server for download info with argument 1. A null response, a non-success code, null
    /// data or an empty URL sets Error. The file name is the URL's last segment; for example, a URL
    /// ending in /setup.exe is saved as Version\setup.exe under the current directory.
    /// </summary>
    private async void DownloadPackage()
    {
        try
        {
        ResponseInfo<DownloadDto> ret = await _nordeTiaServerClient.GetDownloadUrl(1);
        if (ret == null || ret.Code != nordeTiaServerErrorCode.Success || ret.Data == null)
        {
            Error = true;
            return;
        }
        if (ret != null && ret.Code == nordeTiaServerErrorCode.Success)
        {
            if (ret.Data == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(ret.Data.DownloadUrl))
            {
                Error = true;
                return;
            }

            var url = ret.Data.DownloadUrl;
            var filename = Path.GetFileName(ret.Data.DownloadUrl);
            string dir = string.Format("{0}\\Version", Directory.GetCurrentDirectory());

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            FilePath = dir + "\\" + filename;

            // An existing file is started directly and the window closed without downloading
            // again.
            if (File.Exists(FilePath))
            {
                System.Diagnostics.Process.Start(FilePath);

                // RequestClose is sent to the UI thread because this method runs on a background
                // thread.
                Execute.OnUIThread(() => { RequestClose(); });

                return;
            }

            GetDownloadProgressCallBack progressCallBack = new GetDownloadProgressCallBack(DownloadRate);
            // A failed download sets Error; success goes on to Launch. Any exception in the method
            // also sets Error.
            if (!HttpHelper.DownloadFile(url, FilePath, "", progressCallBack))
            {
                Error = true;
                return;
            }
            Launch();
        }
        }
        catch (Exception)
        {
            Error = true;
        }

    }

    private string FilePath;

    /// <summary>
    /// Makes up to 5 attempts, each waiting 100 ms before checking for the file and 1 s more if it
    /// is absent, about 5.5 s at most. It starts the file when found and closes the window whether
    /// or not it started.
    /// </summary>
    private void Launch()
    {
        var count = 0;
        while (count < 5)
        {
            count++;
            Thread.Sleep(100);
            if (File.Exists(FilePath))
            {
                System.Diagnostics.Process.Start(FilePath);
                break;
            }
            Thread.Sleep(1000);
        }
        Execute.OnUIThread(() => { RequestClose(); });
    }
}
