/*
 * Backs an AMD CPU tuning screen. It holds the user's manual clock and voltage, PBO boost,
 * curve-optimizer, eco-mode and EXPO choices, passes them to the shared MBoardServices.AMD
 * service, and reports each outcome in a message box. Settings load from a config file when the
 * view first loads and are written back after each successful apply. A one-second timer polls the
 * service for a CPU snapshot and turns it into mode text, SoC voltage, CCLK Fmax and per-core
 * entries split across two CCD collections. Timer polling, EXPO status reads and the EXPO mode
 * change share one lock around their main SDK calls, and an EXPO change pauses the timer while it
 * runs.
 */
using torveNex.App.BindingModels;
using torveNex.App.Common;
using torveNex.App.ViewModelInterface;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using Castle.Core.Logging;
using Stylet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using Timer = System.Timers.Timer;

namespace torveNex.App.ViewModels.HardwareControl1.Device.MBoard;

public class AmdOverclockingViewModel :  Screen, IMBoardOverclockingViewModel
{
    /// <summary>
    /// Cores of the first CCD. When the snapshot is not split, this collection holds every core
    /// (see UpdateAllModelsCoreInfo).
    /// </summary>
    private ObservableCollection<CoreInfo> ccd0CoreInfos = [];

    public ObservableCollection<CoreInfo> CCD0CoreInfos
    {
        get => ccd0CoreInfos;
        set
        {
            if (Equals(ccd0CoreInfos, value))
            {
                return;
            }
            ccd0CoreInfos = value;
            OnPropertyChanged(nameof(CCD0CoreInfos));
        }
    }

    /// <summary>
    /// Holds the second half of the cores. It is filled only when a snapshot reports more than 8
    /// cores in an even count, and cleared otherwise.
    /// </summary>
    private ObservableCollection<CoreInfo> ccd1CoreInfos = [];

    public ObservableCollection<CoreInfo> CCD1CoreInfos
    {
        get => ccd1CoreInfos;
        set
        {
            if (Equals(ccd1CoreInfos, value))
            {
                return;
            }
            ccd1CoreInfos = value;
            OnPropertyChanged(nameof(CCD1CoreInfos));
        }
    }

    /// <summary>
    /// Shown until the first snapshot arrives. RefreshData then replaces it with FormatOCMode
    /// output whenever the reported mode changes.
    /// </summary>
    private string modeText = "--";

    public string ModeText
    {
        get => modeText;
        set
        {
            if (string.Equals(modeText, value, StringComparison.Ordinal))
            {
                return;
            }
            modeText = value;
            OnPropertyChanged(nameof(ModeText));
        }
    }

    /// <summary>
    /// The Add/Sub buttons keep this between 0.5 and 1.3 in 0.1 steps. ApplySocVoltage passes this
    /// value to SetVDDCR_SOC.
    /// </summary>
    private double _manualVoltage = 1.0;

    public double Voltage_Manual
    {
        get => _manualVoltage;
        set
        {
            if (_manualVoltage == value)
            {
                return;
            }

            _manualVoltage = value;
            // The Can* flags are computed from this value, so they are re-announced with it and
            // bound buttons can enable or disable.
            OnPropertyChanged(nameof(CanAddVoltageManual));
            OnPropertyChanged(nameof(CanSubVoltageManual));
            OnPropertyChanged(nameof(Voltage_Manual));
        }
    }

    /// <summary>
    /// Frequency passed to SetOverclockFreqAllCores. The Add/Sub methods keep it within 600–8000 in
    /// steps of 25.
    /// </summary>
    private uint manualFrequency = 3600;

    public uint Freq_Manual
    {
        get => manualFrequency;
        set
        {
            if (manualFrequency == value)
            {
                return;
            }

            manualFrequency = value;
            OnPropertyChanged(nameof(CanAddFreqManual));
            OnPropertyChanged(nameof(CanSubFreqManual));
            OnPropertyChanged(nameof(Freq_Manual));
        }
    }

    /// <summary>
    /// Curve-optimizer offset passed to SetCurveOptimizerForAllCores. Through the buttons it stays
    /// between -30 and 0, so it never goes positive.
    /// </summary>
    private short pboVoltage;

    public short Voltage_PBO
    {
        get => pboVoltage;
        set
        {
            if (pboVoltage == value)
            {
                return;
            }

            pboVoltage = value;
            OnPropertyChanged(nameof(CanAddCorePressure));
            OnPropertyChanged(nameof(CanSubCorePressure));
            OnPropertyChanged(nameof(Voltage_PBO));
        }
    }

    /// <summary>
    /// PBO boost value passed to SetAutoOverclockingCPU. It is stepped by 25 between 0 and 200.
    /// </summary>
    private uint pboFrequency;

    public uint Freq_PBO
    {
        get => pboFrequency;
        set
        {
            if (pboFrequency == value)
            {
                return;
            }

            pboFrequency = value;
            OnPropertyChanged(nameof(CanAddBoostPbo));
            OnPropertyChanged(nameof(CanSubBoostPbo));
            OnPropertyChanged(nameof(Freq_PBO));
        }
    }

    /// <summary>
    /// Passed unchanged to SetEcoMode and persisted with the other settings.
    /// </summary>
    private int seletedECoMode;

    public int SeletedECoMode
    {
        get => seletedECoMode;
        set
        {
            if (seletedECoMode == value)
            {
                return;
            }

            seletedECoMode = value;
            OnPropertyChanged(nameof(SeletedECoMode));
        }
    }

    /// <summary>
    /// Display-only value, set from each snapshot on the UI thread. Nothing in this class sends it
    /// back to the service.
    /// </summary>
    private double socVoltage;

    public double SocVoltage
    {
        get => socVoltage;
        set
        {
            if (socVoltage == value)
            {
                return;
            }

            socVoltage = value;
            OnPropertyChanged(nameof(SocVoltage));
        }
    }

    /// <summary>
    /// Display-only value copied from each snapshot. It is never sent to the service.
    /// </summary>
    private float cclkFmax;

    public float CCLKFmax
    {
        get => cclkFmax;
        set
        {
            if (cclkFmax == value)
            {
                return;
            }

            cclkFmax = value;
            OnPropertyChanged(nameof(CCLKFmax));
        }
    }

    /// <summary>
    /// Busy flag for ApplyAction. While it is true, further actions are ignored.
    /// </summary>
    private bool _loading;

    public event LoadEffect LoadEffect;

    public bool Loading
    {
        get => _loading;
        set
        {
            if (_loading == value)
            {
                return;
            }
            _loading = value;
            OnPropertyChanged(nameof(Loading));
            // LoadEffect is raised with the new value on every change, after the property
            // notification.
            LoadEffect?.Invoke(_loading);
        }
    }

    /// <summary>
    /// These limits match the clamps in the Add/Sub methods, so a button disables once its value
    /// reaches the bound the method clamps to.
    /// </summary>
    public bool CanAddVoltageManual => Voltage_Manual < 1.3;
    public bool CanSubVoltageManual => Voltage_Manual > 0.5;
    public bool CanAddFreqManual => Freq_Manual < 8000;
    public bool CanSubFreqManual => Freq_Manual > 600;

    public bool CanAddBoostPbo => Freq_PBO < 200;
    public bool CanSubBoostPbo => Freq_PBO != 0;

    /// <summary>
    /// Curve-optimizer range is -30 to 0: Add moves toward 0 and Sub toward -30.
    /// </summary>
    public bool CanAddCorePressure => Voltage_PBO < 0;
    public bool CanSubCorePressure => Voltage_PBO > -30;

    /// <summary>
    /// UI index for the EXPO mode. In SetEXPOMode, indexes 0, 1 and 2 map to SDK values 0xFF, 2 and
    /// 1; any other index is skipped.
    /// </summary>
    private int _expoModeIndex;

    public int ExpoModeIndex
    {
        get => _expoModeIndex;
        set
        {
            if (_expoModeIndex == value)
            {
                return;
            }

            _expoModeIndex = value;
            OnPropertyChanged(nameof(ExpoModeIndex));
        }
    }

    /// <summary>
    /// Text for the current EXPO mode. Only RefreshExpoStatusCore writes it, always on the UI
    /// thread.
    /// </summary>
    private string expoModeTest = "OFF";

    public string ExpoModeTest
    {
        get => expoModeTest;
        set
        {
            if (string.Equals(expoModeTest, value, StringComparison.Ordinal))
            {
                return;
            }
            expoModeTest = value;
            OnPropertyChanged(nameof(ExpoModeTest));
        }
    }

    /// <summary>
    /// Profile-loaded line. It is empty when the profile query fails or the mode cannot be read.
    /// </summary>
    private string expoProfileInfo = string.Empty;

    public string ExpoProfileInfo
    {
        get => expoProfileInfo;
        set
        {
            if (string.Equals(expoProfileInfo, value, StringComparison.Ordinal))
            {
                return;
            }
            expoProfileInfo = value;
            OnPropertyChanged(nameof(ExpoProfileInfo));
        }
    }

    private readonly IWindowManager _windowManager;
    private readonly ILogger _logger;
    private readonly IConfigManager<AmdOverclockingConfig> _configManager;
    /// <summary>
    /// Serialises SDK access between RefreshData, RefreshExpoStatus and SetEXPOMode, which can run
    /// on the timer thread, the thread pool or the UI thread.
    /// </summary>
    private readonly object _amdSdkLock = new();
    /// <summary>
    /// Last mode and per-core frequencies seen. RefreshData compares against these to skip UI
    /// updates when a snapshot matches the previous one.
    /// </summary>
    private OCMode? _lastOCMode;
    private double[] _lastFrequencies;
    private Timer _refreshTimer;

    /// <summary>
    /// Ensures the config load, first refresh and timer start in OnViewLoaded happen once per
    /// instance.
    /// </summary>
    private bool _inited;

    /// <summary>
    /// Creates the timer but leaves it stopped until the view loads. It also hooks application
    /// exit, so the timer and the AMD service are released even if the screen is never closed.
    /// </summary>
    public AmdOverclockingViewModel(IWindowManager windowManager,IConfigManagerFactory configManagerFactory,ILogger logger)
    {
        _logger = logger;
        _windowManager = windowManager;
        _configManager = configManagerFactory.CreateConfigManager<AmdOverclockingConfig>(SpecialPath.GetConfigPath<AmdOverclockingConfig>());
        InitTimer();
        EventHandlerMessage.ApplicationExiting += ShellViewModel_ApplicationExiting;
    }

    /// <summary>
    /// Stops and clears the timer before disposing the shared AMD service. Once _refreshTimer is
    /// null, RefreshData returns at its first check.
    /// </summary>
    private void ShellViewModel_ApplicationExiting(object sender,EventArgs e)
    {
        if (_refreshTimer != null)
        {
            _refreshTimer.Stop();
            _refreshTimer.Dispose();
            _refreshTimer = null;
        }
        _logger.Info("AMD 数据刷新定时器关闭并释放");
        MBoardServices.AMD?.Dispose();
        _logger.Info("AMD 超频视图已关闭，资源已释放。");
    }

    /// <summary>
    /// Config values load before the first refresh, so the controls show saved settings. The first
    /// data and EXPO read run on the thread pool with isUpdateModeIndex true, which moves the EXPO
    /// selection to match the hardware.
    /// </summary>
    protected override void OnViewLoaded()
    {
        base.OnViewLoaded();
        if (!_inited)
        {
            InitConfig();

            _ = Task.Run(() =>
            {
                RefreshData();
                RefreshExpoStatus(true);
            });
            _refreshTimer.Start();
            _inited = true;
        }
    }
    protected override void OnClose()
    {
        base.OnClose();
        if (_refreshTimer != null)
        {
            // Disposing and nulling the timer here also makes any later RefreshData call return at
            // its first check.
            _refreshTimer.Stop();
            _refreshTimer.Dispose();
            _refreshTimer = null;
        }
    }

    public void AddVoltageManual()
    {
        // Rounding to two decimals removes floating-point drift from repeated 0.1 steps. For
        // example, 1.25 + 0.1 = 1.35, which is clamped to 1.3.
        Voltage_Manual = Math.Round(Math.Min(Voltage_Manual + 0.1, 1.3), 2);
    }

    public void SubVoltageManual()
    {
        Voltage_Manual = Math.Round(Math.Max(Voltage_Manual - 0.1, 0.5), 2);
    }

    public void AddFreqManual()
    {
        // For example, 7990 + 25 = 8015 is clamped to 8000.
        Freq_Manual = Math.Min(Freq_Manual + 25, 8000);
    }

    public void SubFreqManual()
    {
        // The check comes before the subtraction because the value is unsigned. Anything below 625
        // snaps straight to 600 instead of stepping; for example, 610 becomes 600.
        if (Freq_Manual >= 625)
        {
            Freq_Manual -= 25;

        }
        else
        {
            Freq_Manual = 600;
        }
    }

    /// <summary>
    /// Applies Freq_Manual to all cores. On success all settings are saved; on failure or an
    /// exception only a message is shown and nothing is persisted.
    /// </summary>
    public void ApplyOverclock()
    {
        try
        {
            var result = MBoardServices.AMD.SetOverclockFreqAllCores(Freq_Manual);
            if (result)
            {
                _ = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0017);
                SaveConfig();
            }
            else
            {
                _ = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0018);
            }
        }
        catch (Exception ex)
        {
            _ = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0019 + ex.Message);
        }
    }

    /// <summary>
    /// Same success/failure/exception pattern as ApplyOverclock, but sends Voltage_Manual to
    /// SetVDDCR_SOC.
    /// </summary>
    public void ApplySocVoltage()
    {
        try
        {
            var result = MBoardServices.AMD.SetVDDCR_SOC(Voltage_Manual);
            if (result)
            {
                _ = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0014);
                SaveConfig();
            }
            else
            {
                _ = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0015);
            }
        }
        catch (Exception ex)
        {
            _ = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0016 + ex.Message);
        }
    }

    public void AddBoostPbo()
    {
        // For example, 190 + 25 = 215 is clamped to 200.
        Freq_PBO = Math.Min(Freq_PBO + 25, 200);
    }

    public void SubBoostPbo()
    {
        Freq_PBO = Math.Max(Freq_PBO - 25, 0);
    }

    public void AddCorePressure()
    {
        // Arithmetic on short yields int, so the clamped result is cast back. Within the -30..0
        // bounds the cast cannot overflow.
        Voltage_PBO = (short)Math.Min(Voltage_PBO + 1, 0);
    }

    public void SubCorePressure()
    {
        Voltage_PBO = (short)Math.Max(Voltage_PBO - 1, -30);
    }

    /// <summary>
    /// Same pattern as ApplyOverclock, sending Freq_PBO to SetAutoOverclockingCPU.
    /// </summary>
    public void ApplyAutoOverclock()
    {
        try
        {
            var result = MBoardServices.AMD.SetAutoOverclockingCPU(Freq_PBO);
            if (result)
            {
                _ = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0020);
                SaveConfig();
            }
            else
            {
                _ = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0021);
            }
        }
        catch (Exception ex)
        {
            _ = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0022 + ex.Message);
        }
    }

    /// <summary>
    /// Same pattern as ApplyOverclock, sending the curve-optimizer offset for all cores.
    /// </summary>
    public void ApplyCurveOptimizer()
    {
        try
        {
            var result = MBoardServices.AMD.SetCurveOptimizerForAllCores(Voltage_PBO);
            if (result)
            {
                _ = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0023);
                SaveConfig();
            }
            else
            {
                _ = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0024);
            }
        }
        catch (Exception ex)
        {
            _ = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0025 + ex.Message);
        }
    }

    /// <summary>
    /// Same pattern as ApplyOverclock, sending the selected eco-mode index.
    /// </summary>
    public void SetEcoMode()
    {
        try
        {
            var result = MBoardServices.AMD.SetEcoMode(SeletedECoMode);
            if (result)
            {
                _ = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0026);
                SaveConfig();
            }
            else
            {
                _ = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0027);
            }
        }
        catch (Exception ex)
        {
            _ = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0028 + ex.Message);
        }
    }

    /// <summary>
    /// Unlike the Apply methods, this is not routed through ApplyAction. It checks the SDK, maps
    /// the UI index, asks for confirmation and pauses polling. It then makes its SDK calls under
    /// the lock while only recording which message to show, and shows messages and the restart
    /// prompt after the lock is released.
    /// </summary>
    public void SetEXPOMode()
    {
        try
        {
            // With showTip true, the user is told the SDK is unavailable instead of the call doing
            // nothing silently.
            if (!EnsureAmdSdkInitialized(showTip: true))
            {
                return;
            }

            _logger.Info($"[SetEXPOMode] 开始，当前UI索引={ExpoModeIndex}");

            byte modeValue;
            string modeName;
            string confirmMessage;

            // Each index selects the SDK mode value, a name used in logs and tips, and the text of
            // the confirmation box.
            switch (ExpoModeIndex)
            {
                case 0:
                    modeValue = 0xFF;
                    modeName = Language.AmdOverclocking_BS0037;
                    confirmMessage = Language.AmdOverclocking_BS0038;
                    break;

                case 1:
                    modeValue = 2;
                    modeName = "Persistent（预设值）";
                    confirmMessage = Language.AmdOverclocking_BS0039;
                    break;

                case 2:
                    modeValue = 1;
                    modeName = "On The Fly";
                    confirmMessage = Language.AmdOverclocking_BS0040;
                    break;

                default:
                    _logger.Info($"[SetEXPOMode] 无效UI索引={ExpoModeIndex}，已跳过");
                    return;
            }

            _logger.Info($"[SetEXPOMode] 目标模式={modeName}, modeValue={modeValue}");

            var confirmResult = _windowManager.ShowMessageBoxEx(confirmMessage, "", MessageBoxButton.YesNo);
            _logger.Info($"[SetEXPOMode] 用户确认结果={confirmResult}");
            // Declining returns before the timer is paused, so there is nothing to resume.
            if (confirmResult != MessageBoxResult.Yes)
            {
                return;
            }

            bool showRestartPrompt = false;
            // Remembers whether polling was on, so the finally block restarts it only in that
            // case.
            bool wasRunning = PauseRefreshTimer();

            try
            {
                // Outcome flags are filled inside the lock and read after it, so no message box is
                // open while the SDK lock is held.
                bool ok = false;
                bool showInvokeFailTip = false;
                bool showNoProfileTip = false;
                bool showSetProfileFailTip = false;
                int profileCount = 0;
                bool setProfileOk = false;

                lock (_amdSdkLock)
                {
                    // Profile 0 is applied before every mode change. Its result is only logged,
                    // never checked.
                    bool applyOk = MBoardServices.AMD.ApplyEXPOProfile(0);
                    _logger.Info($"[SetEXPOMode] ApplyEXPOProfile(0) 返回={applyOk}（false 在部分平台可忽略）");

                    ok = MBoardServices.AMD.SetEXPOMode(modeValue);
                    _logger.Info($"[SetEXPOMode] SetEXPOMode({modeValue}) 返回={ok}, LastInvokeError={MBoardServices.AMD.LastInvokeError}");

                    // A failed SetEXPOMode takes precedence over every other outcome.
                    if (!ok)
                    {
                        showInvokeFailTip = true;
                    }
                    else if (modeValue is 255 or 0)
                    {
                        _logger.Info($"[SetEXPOMode] 进入关闭/Auto 分支，需重启生效");
                        showRestartPrompt = true;
                    }
                    else if (modeValue == 1)
                    {
                        _logger.Info($"[SetEXPOMode] 进入 On The Fly 分支，需重启生效");
                        showRestartPrompt = true;
                    }
                    else if (modeValue == 2)
                    {
                        // Persistent mode needs at least one profile. With one or more, profile 0
                        // is selected and then ApplyEXPOProfile(1) is called, and that call's
                        // result is not checked.
                        profileCount = MBoardServices.AMD.GetEXPOProfileCount();
                        _logger.Info($"[SetEXPOMode] Persistent 分支，ProfileCount={profileCount}");

                        if (profileCount <= 0)
                        {
                            _logger.Info($"[SetEXPOMode] 未检测到可用 Profile");
                            showNoProfileTip = true;
                        }
                        else
                        {
                            setProfileOk = MBoardServices.AMD.SetEXPOProfile(0);
                            MBoardServices.AMD.ApplyEXPOProfile(1);
                            _logger.Info($"[SetEXPOMode] SetEXPOProfile(0)={setProfileOk}, 已调用 ApplyEXPOProfile(1)");

                            // A restart is suggested only when selecting the profile succeeded.
                            if (!setProfileOk)
                            {
                                _logger.Info($"[SetEXPOMode] 设定 Profile 失败，ProfileCount={profileCount}");
                                showSetProfileFailTip = true;
                            }
                            else
                            {
                                showRestartPrompt = true;
                            }
                        }
                    }
                }

                // Only the first true flag in this chain produces a tip. The invoke-failure tip
                // returns early, but the finally block still refreshes status and resumes the
                // timer.
                if (showInvokeFailTip)
                {
                    // The SDK's last error text is appended on its own line only when it is
                    // non-empty.
                    var errSuffix = string.IsNullOrEmpty(MBoardServices.AMD.LastInvokeError)
                        ? string.Empty
                        : ("\n" + MBoardServices.AMD.LastInvokeError);
                    _ = _windowManager.ShowMessageBoxEx(
                        $"{Language.AmdOverclocking_BS0041}\nSetEXPOMode {Language.AmdOverclocking_BS0042}: {ok}\n{Language.AmdOverclocking_BS0043}: {modeName} ({modeValue}){errSuffix}",
                        Language.AmdOverclocking_BS0044);
                    return;
                }
                else if (showNoProfileTip)
                {
                    _ = _windowManager.ShowMessageBoxEx(
                        $"{Language.AmdOverclocking_BS0045} Profile（Count={profileCount}）。",
                        Language.AmdOverclocking_BS0048);
                }
                else if (showSetProfileFailTip)
                {
                    _ = _windowManager.ShowMessageBoxEx(
                        $"{Language.AmdOverclocking_BS0046}\nSetProfile: {setProfileOk}\nProfileCount: {profileCount}",
                        Language.AmdOverclocking_BS0047);
                }

                // Shown after any tip above when a branch set it. Choosing Yes runs the Windows
                // command shutdown /r /t 0, which restarts immediately.
                if (showRestartPrompt)
                {
                    var restartResult = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0049 + "\n" + Language.AmdOverclocking_BS0050 + "\n\n" + Language.AmdOverclocking_BS0051, Language.AmdOverclocking_BS0052, MessageBoxButton.YesNo);
                    _logger.Info($"[SetEXPOMode] 重启确认结果={restartResult}");

                    if (restartResult == MessageBoxResult.Yes)
                    {
                        _logger.Info($"[SetEXPOMode] 用户确认立即重启");
                        Process.Start("shutdown", "/r /t 0");
                    }
                    else
                    {
                        _logger.Info($"[SetEXPOMode] 用户暂不重启");
                    }
                }

                _logger.Info($"[SetEXPOMode] 完成，ShowRestartPrompt={showRestartPrompt}");
            }
            finally
            {
                // Runs on every exit path after the timer pause. It re-reads the EXPO state so the
                // status text reflects what the SDK now reports.
                RefreshExpoStatus();
                ResumeRefreshTimer(wasRunning);
            }
        }
        catch (Exception ex)
        {
            // The exception type name is shown alongside its message, and the full exception is
            // logged.
            _logger.Error("[SetEXPOMode] 调用异常", ex);
            _ = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0053 + "：" + ex.GetType().Name + "\n" + ex.Message, Language.AmdOverclocking_BS0054);
        }
    }

    /// <summary>
    /// Runs the named setting method on the thread pool while Loading is true. An unknown name runs
    /// nothing but still holds Loading through the delay.
    /// </summary>
    public void ApplyAction(string mode)
    {
        // Ignores clicks while a previous action is still running.
        if (Loading)
        {
            return;
        }
        Loading = true;
        _ = Task.Run(async () =>
        {
            try
            {
                switch (mode)
                {
                    case "SetEcoMode":
                        SetEcoMode();
                        break;

                    case "ApplyOverclock":
                        ApplyOverclock();
                        break;

                    case "ApplySocVoltage":
                        ApplySocVoltage();
                        break;

                    case "ApplyAutoOverclock":
                        ApplyAutoOverclock();
                        break;

                    case "ApplyCurveOptimizer":
                        ApplyCurveOptimizer();
                        break;
                }
                // Keeps Loading set for one more second after the call returns.
                await Task.Delay(1000);
            }
            finally
            {
                // Reset in finally so Loading is cleared on every path out of the task.
                Loading = false;
            }
        });
    }

    #region 应用配置
    /// <summary>
    /// Assigns through the properties, so the Can* flags and bindings are notified of the loaded
    /// values. EXPO state is not part of the config.
    /// </summary>
    private void InitConfig()
    {
        Voltage_Manual = _configManager.Config.Voltage_Manual;
        Freq_Manual = _configManager.Config.Freq_Manual;

        Voltage_PBO = _configManager.Config.Voltage_PBO;
        Freq_PBO = _configManager.Config.Freq_PBO;

        SeletedECoMode = _configManager.Config.SeletedECoMode;
    }

    /// <summary>
    /// Writes all five settings, not just the one just applied, and then saves the file.
    /// </summary>
    private void SaveConfig()
    {
        _configManager.Config.Voltage_Manual = Voltage_Manual;
        _configManager.Config.Freq_Manual = Freq_Manual;

        _configManager.Config.Voltage_PBO = Voltage_PBO;
        _configManager.Config.Freq_PBO = Freq_PBO;

        _configManager.Config.SeletedECoMode = SeletedECoMode;
        _configManager.SaveConfig();
    }
    #endregion

    #region 定时刷新
    private void InitTimer()
    {
        // AutoReset keeps the timer ticking every second. Elapsed runs on a thread-pool thread,
        // which is why RefreshData takes the lock and moves collection updates to the UI thread.
        _refreshTimer = new Timer(1000) { AutoReset = true }; // 每秒刷新
        _refreshTimer.Elapsed += (s, e) => RefreshData();
    }


    /// <summary>
    /// Polls one CPU snapshot. It returns without changes when the timer is gone, the view is not
    /// visible, the SDK is not ready or the snapshot is null. Any exception is swallowed, leaving
    /// the previous values on screen.
    /// </summary>
    private void RefreshData()
    {
        try
        {
            if (_refreshTimer == null || base.View?.IsVisible != true)
            {
                return;
            }
            if (!EnsureAmdSdkInitialized())
            {
                return;
            }

            lock (_amdSdkLock)
            {
                var snapshot = MBoardServices.AMD.RefreshCPUParameters();
                if (snapshot == null)
                {
                    return;
                }

                var mode = (OCMode)snapshot.Mode;
                // _lastOCMode starts as null, so the first snapshot always sets ModeText.
                if (_lastOCMode != mode)
                {
                    _lastOCMode = mode;
                    ModeText = FormatOCMode(mode);
                }

                // Per-core data, SoC voltage and Fmax are pushed only when some core frequency
                // moved by more than 1. The update runs on the UI thread because it changes bound
                // ObservableCollections.
                if (CheckFrequenciesChanged(snapshot.Frequencies))
                {
                    Execute.OnUIThread(() => 
                    {
                        UpdateAllModelsCoreInfo(snapshot);
                    });
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Returns whether the timer was running, or false when the timer has already been disposed.
    /// </summary>
    private bool PauseRefreshTimer()
    {
        if (_refreshTimer == null)
        {
            return false;
        }

        var wasRunning = _refreshTimer.Enabled;
        if (wasRunning)
        {
            _refreshTimer.Stop();
        }
        return wasRunning;
    }

    private void ResumeRefreshTimer(bool wasRunning)
    {
        if (_refreshTimer != null && wasRunning)
        {
            _refreshTimer.Start();
        }
    }

    /// <summary>
    /// Returns true only when the shared AMD service exists and reports itself initialised.
    /// Otherwise it logs and optionally shows a tip.
    /// </summary>
    private bool EnsureAmdSdkInitialized(bool showTip = false)
    {
        if (MBoardServices.AMD != null && MBoardServices.AMD.GetInit())
        {
            return true;
        }

        _logger.Info("[AMD] SDK 未初始化，跳过操作");
        if (showTip)
        {
            _ = _windowManager.ShowMessageBoxEx(Language.AmdOverclocking_BS0055, Language.AmdOverclocking_BS0056);
        }
        return false;
    }

    /// <summary>
    /// Wraps RefreshExpoStatusCore with the SDK check, the lock and error logging. Passing
    /// isUpdateModeIndex also moves the EXPO selection to the mode read from hardware.
    /// </summary>
    private void RefreshExpoStatus(bool isUpdateModeIndex = false)
    {
        try
        {
            if (!EnsureAmdSdkInitialized())
            {
                return;
            }

            lock (_amdSdkLock)
            {
                RefreshExpoStatusCore(isUpdateModeIndex);
            }
        }
        catch (Exception ex)
        {
            _logger.Error("[RefreshExpoStatus] 刷新异常", ex);
        }
    }

    private void RefreshExpoStatusCore(bool isUpdateModeIndex)
    {
        byte mode = 0;
        bool effective = false;

        // 检查EXPO模式
        if (!MBoardServices.AMD.GetEXPOMode(ref mode, ref effective))
        {
            // If the mode cannot be read, the status shows a fixed message and the profile line is
            // cleared.
            Execute.OnUIThread(() =>
            {
                ExpoModeTest = Language.AmdOverclocking_BS0057;
                ExpoProfileInfo = string.Empty;
            });
            return;
        }

        // Modes 0 and 0xFF show the same text, so index 0 set by SetEXPOMode reads back under the
        // same label.
        var modeText = mode switch
        {
            0 or 0xFF => Language.AmdOverclocking_BS0037,
            2 => "Persistent（预设值）",
            1 => "On The Fly",
            _ => $"Unknown({mode})"
        };

        // Only On The Fly mode appends whether the setting is currently effective.
        var modeDisplay = mode == 1
            ? $"{modeText} | {(effective ? Language.AmdOverclocking_BS0058 : Language.AmdOverclocking_BS0059)}"
            : modeText;

        // 检查是否已加载Profile
        bool profileLoaded = false;
        // When the profile query fails, the profile line is left empty.
        var profileOk = MBoardServices.AMD.IsEXPOProfileApplied(ref profileLoaded);
        var profileInfo = profileOk
            ? $"{Language.AmdOverclocking_BS0060} {(profileLoaded ? Language.AmdOverclocking_BS0061 : Language.AmdOverclocking_BS0062)}"
            : "";

        // Both texts are set on the UI thread because this method can run on the thread pool.
        Execute.OnUIThread(() =>
        {
            ExpoModeTest = modeDisplay;
            ExpoProfileInfo = profileInfo;
        });

        // Only the load-time call moves the selection; the refresh after SetEXPOMode leaves the
        // user's choice as it is.
        if (!isUpdateModeIndex)
        {
            return;
        }

        // The reverse of the mapping in SetEXPOMode: 2 is the Persistent entry and 1 the "On The
        // Fly" entry; an unknown mode gives -1 and leaves the selection unchanged.
        int newIndex = mode switch
        {
            0xFF or 0 => 0,
            2 => 1,
            1 => 2,
            _ => -1
        };
        // Assigning only on a real change avoids a redundant property notification.
        if (newIndex >= 0 && newIndex != ExpoModeIndex)
        {
            Execute.OnUIThread(() =>
            {
                ExpoModeIndex = newIndex;
            });
        }
    }

    #endregion

    /// <summary>
    /// 检查频率是否有变化（考虑精度）
    /// </summary>
    private bool CheckFrequenciesChanged(double[] currentFrequencies)
    {
        // A missing frequency array counts as no change, so RefreshData pushes nothing.
        if (currentFrequencies == null) return false;

        // The first snapshot, or a change in core count, replaces the baseline with a copy and
        // forces an update.
        if (_lastFrequencies == null || _lastFrequencies.Length != currentFrequencies.Length)
        {
            _lastFrequencies = (double[])currentFrequencies.Clone();
            return true;
        }

        bool changed = false;
        for (int i = 0; i < currentFrequencies.Length; i++)
        {
            // Only cores that moved by more than 1 get a new baseline, so slow drift accumulates.
            // From 3600, a reading of 3600.8 is no change; a later 3601.5 differs by 1.5 and
            // becomes the new baseline.
            if (Math.Abs(_lastFrequencies[i] - currentFrequencies[i]) > 1.0) // 1MHz精度
            {
                _lastFrequencies[i] = currentFrequencies[i];
                changed = true;
            }
        }

        return changed;
    }

    /// <summary>
    /// 格式化超频模式
    /// </summary>
    private string FormatOCMode(OCMode mode)
    {
        // Set flags are listed in a fixed order and joined with commas; for example, a mode with
        // Auto and PBOMode gives "Auto, PBO". A mode other than None with none of these flags
        // gives an empty string.
        if (mode == OCMode.None) return "None";

        var modes = new List<string>();
        if (mode.HasFlag(OCMode.Auto)) modes.Add("Auto");
        if (mode.HasFlag(OCMode.Manual)) modes.Add("Manual Mode");
        if (mode.HasFlag(OCMode.PBOMode)) modes.Add("PBO");
        if (mode.HasFlag(OCMode.AutoOverclocking)) modes.Add("Automatic Overclocking");
        if (mode.HasFlag(OCMode.Default_IRM)) modes.Add("Default_IRM");
        if (mode.HasFlag(OCMode.EcoMode65W)) modes.Add("EcoMode 65W");
        if (mode.HasFlag(OCMode.EcoMode105W)) modes.Add("EcoMode 105W");

        return string.Join(", ", modes);
    }

    /// <summary>
    /// 更新所有Model的核心信息（自动推算CCD结构）
    /// </summary>
    private void UpdateAllModelsCoreInfo(CpuSnapshot snapshot)
    {
        // An empty or missing snapshot leaves every displayed value untouched.
        int n = snapshot?.Frequencies?.Length ?? 0;
        if (n == 0) return;

        SocVoltage = Math.Round(snapshot.SocVoltage, 2);
        CCLKFmax = snapshot.CCLKFmax;

        // More than 8 cores in an even count are split in half across the two CCDs: 16 gives 8 and
        // 8, and 12 gives 6 and 6. A count of 8, or an odd count such as 9, stays in CCD0 and CCD1
        // is emptied.
        if (n > 8 && n % 2 == 0)
        {
            int half = n / 2;
            SyncCoreCollection(CCD0CoreInfos, snapshot, 0, half);
            SyncCoreCollection(CCD1CoreInfos, snapshot, half, half);
        }
        else
        {
            SyncCoreCollection(CCD0CoreInfos, snapshot, 0, n);
            if (CCD1CoreInfos.Count > 0)
            {
                CCD1CoreInfos.Clear();
            }
        }
    }

    /// <summary>
    /// Brings one collection in line with the slice of snapshot cores that starts at startIdx.
    /// </summary>
    private void SyncCoreCollection(ObservableCollection<CoreInfo> collection, CpuSnapshot snapshot, int startIdx, int count)
    {
        if (count == 0)
        {
            collection.Clear();
            return;
        }

        // The collection is rebuilt only when its size differs, so existing CoreInfo objects are
        // reused between ticks. IsFirstCore marks index 0 of each collection.
        if (collection.Count != count)
        {
            collection.Clear();
            for (int j = 0; j < count; j++)
            {
                collection.Add(new CoreInfo { IsFirstCore = (j == 0) });
            }
        }

        for (int j = 0; j < count; j++)
        {
            int globalIdx = startIdx + j;
            double freq = snapshot.Frequencies[globalIdx];
            // A missing or too-short CurrentFrequencies array gives NaN, which is later shown as
            // 0.
            double currentFreq = (snapshot.CurrentFrequencies != null && globalIdx < snapshot.CurrentFrequencies.Length) 
                ? snapshot.CurrentFrequencies[globalIdx] 
                : double.NaN;
            // Without CoreActive data, a core counts as active when its frequency is above 0. A
            // NaN frequency therefore counts as inactive.
            bool isActive = (snapshot.CoreActive != null && globalIdx < snapshot.CoreActive.Length) 
                ? snapshot.CoreActive[globalIdx] 
                : (freq > 0);
            
            var model = collection[j];

            // Names use the global index and are set once per CoreInfo object, so with 16 cores
            // CCD1 starts at "Core 8".
            if (string.IsNullOrEmpty(model.CoreName))
            {
                model.CoreName = $"Core {globalIdx}";
            }

            // Each value is rounded to one decimal and written only when it differs by more than
            // 0.01, so unchanged cores are not reassigned.
            double targetFreqVal = double.IsNaN(freq) ? 0 : Math.Round(freq, 1);
            if (Math.Abs(model.CoreFrequencyValue - targetFreqVal) > 0.01)
                model.CoreFrequencyValue = targetFreqVal;

            double targetCurrentFreq = double.IsNaN(currentFreq) ? 0 : Math.Round(currentFreq, 1);
            if (Math.Abs(model.CoreFrequency - targetCurrentFreq) > 0.01)
                model.CoreFrequency = targetCurrentFreq;

            if (model.IsActive != isActive)
                model.IsActive = isActive;
        }
    }
}
