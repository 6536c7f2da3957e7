/*
 * Backs the keyboard control panel. It shows the connection mode, which is read once from the LED
 * service when the view first loads. It launches an external web-browser plugin on the
 * key-remapping URL, switches the keyboard into VIA mode and saves IsVIAMode as true. Any
 * effect-parameter event raised through PageManager saves IsVIAMode as false again, so the saved
 * flag follows whichever was used last. It also opens the device's PDF manual or the manuals
 * folder.
 */
using System;
using Stylet;
using System.Diagnostics;
using System.Windows;
using System.IO;
using System.Linq;
using torveNex.Contracts.LED;
using torveNex.App.Utils;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using System.Diagnostics.CodeAnalysis;
using torveNex.App.Common;

namespace torveNex.App.ViewModels.HardwareControl1.Device.Keyboard
{
    public class ControlsViewModel : Screen
    {
        private bool _IsWife = false;
        public bool IsWife
        {
            get { return _IsWife; }
            set
            {
                if (_IsWife == value)
                {
                    return;
                }
                _IsWife = value;
                OnPropertyChanged(nameof(IsWife));
            }
        }

        private IServiceApi<ILEDAPIService> ledApiService;
        private ILanguageManager LanguageManager;
        private IWindowManager windowManager;
        private IEventAggregator eventAggregator;
        private IConfigManager<KeyBoardConfig> configManager;
        /// <summary>
        /// Comes from the constructor, with a default. KeyChanging does nothing unless it contains
        /// "https".
        /// </summary>
        private string ChangeTheKeyUrl = "";
        private string devName;
        private string id;
        /// <summary>
        /// Values 1 and 2 make KeyChanging also open the Specification folder.
        /// </summary>
        private int? nordeTiaKeyBoard_DeviceFlag;
        /// <summary>
        /// Built from the working directory at construction time.
        /// </summary>
        private string iGCWebBrowserPath= System.Environment.CurrentDirectory + "\\Plugin\\iGCWebBrowser\\iGCWebBrowser.exe";
        /// <summary>
        /// The configuration file is chosen by device ID, so each keyboard keeps its own IsVIAMode
        /// setting.
        /// </summary>
        public ControlsViewModel(IConfigManagerFactory configManagerFactory, ILanguageManager LanguageManager, IWindowManager windowManager, IEventAggregator eventAggregator, IServiceApi<ILEDAPIService> ledApiService, evreNia_LEDCalc_LightingDeviceInfo deviceInfo, int nordeTiaKeyBoard_DeviceFlag = 0, string ChangeTheKeyUrl = "https://www.usevia.app/")
        {
            this.eventAggregator = eventAggregator;
            this.windowManager = windowManager;
            this.LanguageManager = LanguageManager;
            this.ledApiService = ledApiService;
            this.id = deviceInfo.ID;
            this.devName = deviceInfo.Name;
            this.ChangeTheKeyUrl = ChangeTheKeyUrl;
            this.nordeTiaKeyBoard_DeviceFlag = nordeTiaKeyBoard_DeviceFlag;
            configManager = configManagerFactory.CreateConfigManager<KeyBoardConfig>(SpecialPath.GetConfigPath<KeyBoardConfig>(this.id));
            // All three effect events share one handler, so any of them resets the saved mode.
            PageManager.pgm.SpaceCalcEffectParameterChanged += new RoutedEventHandler(EffectParameterChanged);
            PageManager.pgm.LightingEffectParameterChanged += new RoutedEventHandler(EffectParameterChanged);
            PageManager.pgm.AtmosSyncLightingEffectParameterChanged += new RoutedEventHandler(EffectParameterChanged);
        }
        /// <summary>
        /// Saves IsVIAMode as false whenever any of the three effect-parameter events fires.
        /// </summary>
        void EffectParameterChanged(object sender, RoutedEventArgs e)
        {
            SaveConfig(false);
        }
        /// <summary>
        /// Save errors are swallowed, so neither the event handlers nor KeyChanging throw because
        /// of the config file.
        /// </summary>
        private void SaveConfig(bool IsVIAMode)
        {
            try
            {
                configManager.Config.IsVIAMode = IsVIAMode;
                configManager.SaveConfig();
            }
            catch (Exception ex)
            {
            }
        }
        private bool _IsUBS = false;
        public bool IsUBS
        {
            get { return _IsUBS; }
            set
            {
                if (_IsUBS == value)
                {
                    return;
                }
                _IsUBS = value;
                OnPropertyChanged(nameof(IsUBS)); //改变有线模式图片显示
            }
        }
        private bool _IsBT = false;
        public bool IsBT
        {
            get { return _IsBT; }
            set
            {
                if (_IsBT == value)
                {
                    return;
                }
                _IsBT = value;
                OnPropertyChanged(nameof(IsBT));  //改变蓝牙模式图片显示
            }
        }
        private bool _IsUBS_Wireless = false;
        public bool IsUBS_Wireless
        {
            get { return _IsUBS_Wireless; }
            set
            {
                if (_IsUBS_Wireless == value)
                {
                    return;
                }
                _IsUBS_Wireless = value;
                OnPropertyChanged(nameof(IsUBS_Wireless));
            }
        }
        private bool Init;  //用来标记是否已经获取过最新一次的模式值，固件改模式也要变化
        /// <summary>
        /// Reads the mode only on the first view load. The null-conditional chain gives null when
        /// the service or its Service is missing. A null or any value other than 1, 2 or 4 leaves
        /// all three flags unchanged. A matching value sets exactly one flag and clears the other
        /// two.
        /// </summary>
        protected override void OnViewLoaded()
        {
            if (!Init)
            {
                try
                {
                    int? nordeTiaKeyBoard_ComMode = ledApiService?.Service?.Get_KeyBoardComMode(id);
                    if (nordeTiaKeyBoard_ComMode == 1)
                    {
                        IsUBS = true;   //有线模式
                        IsBT = IsUBS_Wireless = false;
                    }
                    else if (nordeTiaKeyBoard_ComMode == 2)
                    {
                        IsBT = true;  //蓝牙模式
                        IsUBS = IsUBS_Wireless = false;
                    }
                    else if (nordeTiaKeyBoard_ComMode == 4)
                    {
                        IsUBS_Wireless = true;  //2.4G无线模式
                        IsBT = IsUBS = false;
                    }
                }
                catch (Exception ex)
                {
                }
                Init = true;
            }
        }
        /// <summary>
        /// VIA/VIL
        /// </summary>
        public void KeyChanging()
        {
            try
            {
                // This is a substring test, so "https" anywhere in the URL passes.
                if (!string.IsNullOrEmpty(ChangeTheKeyUrl) && ChangeTheKeyUrl.Contains("https"))
                {
                    // If the plugin is missing, the user is asked first. On Yes a download request
                    // is published, and this same call still goes on to try launching.
                    if (!File.Exists(iGCWebBrowserPath))
                    {
                        if (WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Keyboard_BS0011, "", System.Windows.MessageBoxButton.YesNo) != System.Windows.MessageBoxResult.Yes)
                        {
                            return;
                        }
                        eventAggregator.Publish(new EventMessages.DownloadWebBrowserEventMessage());
                    }
                    // When TopStoryToRun returns true, the plugin is not started again. When both
                    // calls fail, nothing after this point runs, so VIA mode is neither set nor
                    // saved.
                    if (!(Utils.Utils.TopStoryToRun("iGCWebBrowser") || RuniGCWebBrowser()))  //iGC开启网络拓展
                    {
                        return;
                    }
                    if (nordeTiaKeyBoard_DeviceFlag==2 || nordeTiaKeyBoard_DeviceFlag==1)
                    {
                        var resInfo = FilePath.ResourcePath + "\\Specification";
                        if (!Directory.Exists(resInfo))
                        {
                            Directory.CreateDirectory(resInfo);
                        }
                        Process.Start(resInfo);     //开启说明书目录
                    }
                    // The device is switched and IsVIAMode is saved as true only after the browser
                    // step succeeded.
                    ledApiService?.Service?.Set_KeyBoardVIA(id);    //VIA/VIL 固件模式
                    SaveConfig(true);
                }
            }
            catch (Exception ex)
            {
                WindowManagerEx.ShowMessageBoxEx(windowManager, ex.Message, "", System.Windows.MessageBoxButton.OK);
            }
        }
        /// <summary>
        /// 说明书
        /// </summary>
        public void Specification()
        {
            try
            {
                // Opens ResourcePath\Other\<device name>.pdf; for example, a device named "K1"
                // opens Other\K1.pdf. Nothing happens when the name is empty or the file is
                // absent.
                if (!string.IsNullOrEmpty(devName))
                {
                    var resInfo = FilePath.ResourcePath + "\\Other\\" + devName + ".pdf";
                    if (File.Exists(resInfo))
                    {
                        Process.Start(resInfo);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Starts the plugin with the URL and the current language as arguments and returns true
        /// once the process has started. Returns false when the start throws, for example when the
        /// executable is missing.
        /// </summary>
        public bool RuniGCWebBrowser()  //若未运行
        {
            try
            {
                using (Process process = new Process())
                {
                process.StartInfo.FileName = iGCWebBrowserPath; //命令[运行文件]
                process.StartInfo.Arguments = "\"" + ChangeTheKeyUrl.Replace("\"", "") + "\" " + LanguageManager.CurrentLanguage;
                process.StartInfo.Verb = "runas";
                process.StartInfo.UseShellExecute = false; //不使用Shell启动
                process.StartInfo.RedirectStandardInput = true; //重定向输入
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.Start();
                return true;
                }
            }
            catch (Exception ex)
            {
                
            }
            return false;
        }
    }
}
