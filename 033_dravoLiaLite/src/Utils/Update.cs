/*
 * Checks a server for a newer application version and then, depending on the reply, tells the
 * user, starts an installer package, opens a download dialog or launches a separate updater
 * program. CheckUpdate drives the whole flow. It reloads BaseUrl and AppVersion through Load,
 * stamps the check date into the normal config, asks the server client for version data and
 * compares it with the local version using System.Version. The IsDetected flag is the only guard
 * against overlapping checks. It is set before the first await and cleared in the finally block,
 * so every exit path, including exceptions, frees it for the next call. Most dialogs are shown
 * through Stylet's Execute helpers, which run them on the UI thread.
 */
using torveNex;
using torveNex.ConfigManager;
using torveNex.Web.nordeTiaServer;
using Stylet;
using System;
using System.Windows;
using System.Diagnostics;
using dravoLia.Lite.ViewModels.MessageBox;
using System.IO;
using dravoLia.Lite.ViewModels.Setting;
namespace dravoLia.Lite.Utils
{
    public class Update : IUpdate
    {
        private IWindowManager windowManager;
        private IConfigManager<NormalConfig> configManager;
        private IConfigManager<RegConfig> regConfigManager;
        private IiGameServerClient nordeTiaServerClient;

        private ILanguageManager languageManager;

        /// <summary>
        /// Unlike the injected managers, this one is built in the constructor by the factory from
        /// UpdateConfig's config path, and it is the source that Load reads.
        /// </summary>
        private IConfigManager<UpdateConfig> UpdateConfigManager;

        /// <summary>
        /// True while a check is in progress; CheckUpdate returns at once when it is set, so a
        /// second call during a running check does nothing.
        /// </summary>
        private bool IsDetected;
        public Update(IWindowManager windowManager, IConfigManager<NormalConfig> configManager, IConfigManager<RegConfig> regConfigManager, ILanguageManager languageManager, IiGameServerClient nordeTiaServerClient, IConfigManagerFactory configManagerFactory)
        {
            this.languageManager = languageManager;
            this.windowManager = windowManager;
            this.configManager = configManager;
            this.regConfigManager = regConfigManager;
            this.nordeTiaServerClient = nordeTiaServerClient;
            this.UpdateConfigManager = configManagerFactory.CreateConfigManager<UpdateConfig>(SpecialPath.GetConfigPath<UpdateConfig>(""));
        }

        public void Load()
        {
            // Load runs at the start of every check, so these properties hold whatever the update
            // config contains at that moment.
            this.BaseUrl = this.UpdateConfigManager.Config.BaseUrl;
            this.AppVersion = this.UpdateConfigManager.Config.AppVersion;
        }


        /// <summary>
        /// Address passed to GetVersion. In the hot-update branch it overrides ConstConfig.baseUrl
        /// only when AppVersion is also non-empty.
        /// </summary>
        public string BaseUrl { get; set; }
        public string AppVersion { get; set; }

        /// <summary>
        /// Wraps a command-line argument in double quotes and backslash-escapes any inner quotes;
        /// null becomes an empty quoted pair. For example, zh "CN" becomes "zh \"CN\"".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            return "\"" + (value ?? "").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        public async void CheckUpdate(bool isManual = false) 
        {
            // A call made while another check is still awaiting the server ends here without
            // touching any config.
            if (IsDetected)
            {
                //正在检测更新
                return;
            }
            try
            {
                Load();
                IsDetected = true;
                //记录检查更新日期
                configManager.Config.LastCheckUpdateDate = DateTime.Today.ToString("yyyy/MM/dd");
                // The date is saved before the server is contacted, so a failed request still
                // counts as that day's check. The '/' in the format is replaced by the current
                // culture's date separator.
                configManager.SaveConfig();

                ResponseInfo<VersionDto> responseInfo = await nordeTiaServerClient.GetVersion(this.BaseUrl);
                // A null reply, a non-zero Code or missing Data skips every branch, so nothing is
                // shown even for a manual check, and the finally block clears the flag.
                if (responseInfo != null && responseInfo.Code == 0 && responseInfo.Data != null)
                {
                    if (string.IsNullOrEmpty(responseInfo.Data.Version))
                    {
                        IsDetected = false;
                        return;
                    }
                    // new Version throws FormatException on a malformed string. Here, or on the
                    // server's Version or MinVersion, that exception goes to the catch block
                    // below.
                    Version v = new Version("2.0.0.1");//当前torveNex版本号
                    Version version = new Version(responseInfo.Data.Version);
                    if (!string.IsNullOrEmpty(this.AppVersion))
                    {
                        v = new Version(this.AppVersion);//当前torveNex版本号
                    }

                    if (version <= v)
                    {
                        //当前已经是最新版本
                        if (isManual)
                        {
                            // The "already latest" message appears only for manual checks; an
                            // automatic check returns quietly.
                            Stylet.Execute.OnUIThreadSync(() =>
                            {
                                windowManager.ShowMessageBoxEx(Language.Update_MS0005);
                            });
                            IsDetected = false;
                        }
                        return;
                    }
                    else
                    {
                        // Without a MinVersion the user only sees an informational dialog with the
                        // new version number, and no update is started.
                        if (string.IsNullOrEmpty(responseInfo.Data.MinVersion))
                        {
                            IsDetected = false;
                            Stylet.Execute.OnUIThreadSync(() =>
                            {
                                UpdateMessageBoxViewModel vm = new UpdateMessageBoxViewModel();
                                vm.Text = Language.Update_MS0008 + responseInfo.Data.Version;
                                vm.IsUpdate = true;
                                windowManager.ShowDialog(vm);
                            });
                            return;
                        }

                        Version MinVersoion = new Version(responseInfo.Data.MinVersion);//最小更新版本
                        if (MinVersoion <= v)
                        {
                            var ret = windowManager.
                                ShowMessageBoxEx(Language.Update_MS0008 + responseInfo.Data.Version + "，" + Language.Update_MS0009, "",MessageBoxButton.YesNo);
                            // Any answer other than Yes cancels without further action.
                            if (ret != MessageBoxResult.Yes)
                            {
                                IsDetected = false;
                                return;
                            }
                            // IsHotMore false means a full installer is fetched; true hands the
                            // work to the external updater executable.
                            if (!responseInfo.Data.IsHotMore)
                            {
                                //服务端版本大于本度开始更新
                                ResponseInfo<DownloadDto> response = await nordeTiaServerClient.GetDownloadUrl();
                                // A failed download-URL reply falls out of this block to the
                                // return after the branches, with no message.
                                if (response != null && response.Code == 0 && response.Data != null)
                                {
                                    if (string.IsNullOrEmpty(response.Data.DownloadUrl))
                                    {
                                        IsDetected = false;
                                        return;
                                    }
                                    var SetupUrl = response.Data.DownloadUrl;
                                    string fileName = "iGC.Lite" + responseInfo.Data.Version;
                                    string appdir = Directory.GetCurrentDirectory() + @"\" + "Version";
                                    if (!Directory.Exists(appdir))
                                    {
                                        Directory.CreateDirectory(appdir);
                                    }
                                    // A package already present for this version is launched
                                    // directly, and no download dialog is shown.
                                    if (File.Exists(appdir + @"\" + fileName))//判断是否存在对应的安装包
                                    {
                                        Process.Start(appdir + @"\" + fileName);//如果存在
                                        return;
                                    }
                                    Execute.OnUIThread(() =>
                                    {
                                        // The download itself is left to UpdateViewModel, which
                                        // receives the same server client.
                                        windowManager.ShowDialog(new UpdateViewModel(this.nordeTiaServerClient));
                                    });
                                    return;
                                }
                            }
                            else
                            {
                                Trace.WriteLine(ConstConfig.baseUrl);
                                // Without both BaseUrl and AppVersion from the update config, the
                                // updater gets ConstConfig.baseUrl and version 2.0.0.1.
                                string absolutePath = ConstConfig.baseUrl;
                                string updateVersion = "2.0.0.1";
                                if (!string.IsNullOrEmpty(this.BaseUrl) && !string.IsNullOrEmpty(this.AppVersion))
                                {
                                    absolutePath = this.BaseUrl;
                                    updateVersion = this.AppVersion;
                                }
      
                                // The firmware type, version and setup path are fixed values
                                // handed to the updater unchanged.
                                string fwType = "ENE_DRAM_RGB_AIO";

                                string fwVersion = "1.0.4.16";
                                string setupPath = @"\Driver\DRAM\AacSetup_DRAM_AIO_CTI_1.0.4.16.exe";
                                string updateAppPath = System.Environment.CurrentDirectory + "\\iGC.Lite.Update.exe";
                                string currLanguage = languageManager.CurrentLanguage;
                                // Without the updater executable beside the application, the user
                                // gets UpdateFW_MS0012 and nothing is started.
                                if (!System.IO.File.Exists(updateAppPath))
                                {
                                    windowManager.ShowMessageBoxEx(Language.UpdateFW_MS0012);
                                    return;
                                }
                                try
                                {
                                    var info = new ProcessStartInfo();
                                    info.FileName = Environment.CurrentDirectory + "\\iGC.Lite.Update.exe";
                                    // Argument order is version, server path, firmware type,
                                    // firmware version, setup path, language and the literal 1.
                                    // Only the version, path and language go through
                                    // QuoteArgument.
                                    info.Arguments = QuoteArgument(updateVersion) + " " + QuoteArgument(absolutePath) + " " + fwType + " " + fwVersion + " " + setupPath + " " + QuoteArgument(currLanguage) + " " + 1;
                                    info.Verb = "runas";
                                    info.UseShellExecute = false;
                                    info.RedirectStandardInput = true;
                                    info.RedirectStandardOutput = true;
                                    info.RedirectStandardError = true;
                                    Process.Start(info);
                                }
                                catch (Exception ex)
                                { 
                                    Trace.WriteLine(ex);
                                    // A start failure is logged and shown as Update_MS0001 plus
                                    // Update_MS0002 plus the exception text, and it does not reach
                                    // the outer catch.
                                    windowManager.ShowMessageBoxEx(Language.Update_MS0001 + Language.Update_MS0002 + ex.Message);
                                }
                            }

                        }
                        else
                        {
                            // The installed version is below the server's MinVersion, so only an
                            // informational dialog with the new version is shown and no update is
                            // started.
                            Stylet.Execute.OnUIThreadSync(() =>
                            {
                                UpdateMessageBoxViewModel vm = new UpdateMessageBoxViewModel();
                                vm.Text = Language.Update_MS0008 + responseInfo.Data.Version;
                                vm.IsUpdate = true;
                                windowManager.ShowDialog(vm);
                            });

                        }
                    }
                    return;//检测完成               
                }
            }
            catch (Exception ex)
            {
                // Any exception from the try block, including a bad version string, is reported
                // only on manual checks; automatic checks fail silently.
                if (isManual)
                {
                    Stylet.Execute.OnUIThreadSync(() =>
                   {
                       windowManager.ShowMessageBoxEx(Language.Update_MS0011);
                   });
                }
                return;
            }
            finally 
            {
                // Runs after every return and after the catch, so the guard is always released
                // once the async work ends.
                IsDetected = false;
            }

            
        }
    }
}
