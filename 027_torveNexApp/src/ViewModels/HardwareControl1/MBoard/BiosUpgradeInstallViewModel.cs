/*
 * Drives the dialog that downloads a BIOS package, unpacks it and flashes it with the AFUWINx64
 * tool in the Driver\MBBios folder under the application base directory. The constructor builds
 * the local file name from the URL's extension. AccpetClick then runs download, extraction, tool
 * checks and the flash in order, recording the last stage reached in a local counter. Its finally
 * block maps that counter to the message and state change shown, so each early return and each
 * caught exception ends in one outcome. The bound flags IsTip, IsDownloading, IsDownloadAndFlash
 * and IsFlashFailed switch the view between prompt, progress and failure states.
 */
using Castle.Core.Logging;
using Hardcodet.Wpf.TaskbarNotification;
using torveNex.Utils;
using torveNex.Web.nordeTiaServer;
using Stylet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;

namespace torveNex.App.ViewModels.HardwareControl1.MBoard
{
    public partial class BiosUpgradeInstallViewModel : Screen
    {
        bool isTip = true;
        /// <summary>
        /// Each bound property here raises a change notification only when the value actually
        /// changes, so assigning the same value again does not refresh the view.
        /// </summary>
        public bool IsTip
        {
            get
            {
                return isTip;
            }
            set
            {
                if (isTip == value)
                    return;
                isTip = value;
                NotifyOfPropertyChange(nameof(IsTip));
            }
        }

        bool isDownloading = false;
        public bool IsDownloading
        {
            get
            {
                return isDownloading;
            }
            set
            {
                if (isDownloading == value)
                    return;
                isDownloading = value;
                NotifyOfPropertyChange(nameof(IsDownloading));
            }
        }
        double progress = 0.0;
        public double Progress
        {
            get
            {
                return progress;
            }
            set
            {
                if (progress == value)
                    return;
                progress = value;
                NotifyOfPropertyChange(nameof(Progress));
            }
        }
        bool isDownloadAndFlash = false;
        public bool IsDownloadAndFlash
        {
            get
            {
                return isDownloadAndFlash;
            }
            set
            {
                if (isDownloadAndFlash == value)
                    return;
                isDownloadAndFlash = value;
                NotifyOfPropertyChange(nameof(IsDownloadAndFlash));
            }
        }
        bool isFlashFailed = false;
        public bool IsFlashFailed
        {
            get
            {
                return isFlashFailed;
            }
            set
            {
                if (isFlashFailed == value)
                    return;
                isFlashFailed = value;
                NotifyOfPropertyChange(nameof(IsFlashFailed));
            }
        }
        /// <summary>
        /// Full path of the flashing tool and the folder it runs in; AccpetClick checks that the
        /// first exists before launching and uses the second as the working directory.
        /// </summary>
        string afuWinUri = AppDomain.CurrentDomain.BaseDirectory + @"\Driver\MBBios\AFUWINx64.exe";
        string afuWinDir = AppDomain.CurrentDomain.BaseDirectory + @"\Driver\MBBios";
        /// <summary>
        /// _url and _fileNameNotEx come from the constructor; fileName is _fileNameNotEx plus the
        /// URL path's extension, and it stays empty if the URL cannot be parsed.
        /// </summary>
        string _url = "";
        string _fileNameNotEx = "";
        string fileName = "";

        bool _isAmd = false;
        bool _isIntel = false;

        IWindowManager _windowManager;
        public BiosUpgradeInstallViewModel(IWindowManager windowManager, string url,string fileNameNotEx, bool isAmd,bool isIntel)
        {
            _url = url;
            _fileNameNotEx = fileNameNotEx;
            _windowManager = windowManager;
            _isAmd = isAmd;
            _isIntel = isIntel;
            try
            {
                // For a URL ending in /pkg/v105.zip and fileNameNotEx "Board BIOS 105", the
                // extension of AbsolutePath is ".zip", giving "Board BIOS 105.zip"; a query string
                // is not part of AbsolutePath, so it never ends up in the extension.
                Uri uri = new Uri(url);
                var fileExtension = Path.GetExtension(uri.AbsolutePath);
                fileName = fileNameNotEx + fileExtension;
            }
            catch (UriFormatException)
            {
                
            }

        }

        public void Close()
        {
            RequestClose();
        }

        /// <summary>
        /// Returns the view to the prompt state after a failure that happens before flashing; the
        /// failed-flash case skips this so the failure panel stays visible.
        /// </summary>
        void Reload()
        {
            IsTip = true;
            IsDownloading = false;
        }
        /// <summary>
        /// Runs the whole pipeline when the user accepts. failWhere is raised before each stage so
        /// that, whether a stage returns early or throws into the catch, the finally block knows
        /// which stage stopped and reports it; toolCode carries the tool's exit code into that
        /// block.
        /// </summary>
        public async void AccpetClick()
        {

            IsTip = false;
            IsFlashFailed = false;
            IsDownloadAndFlash = true;
            IsDownloading = true;
            string downloadDir = AppDomain.CurrentDomain.BaseDirectory;
            string targetPath = Path.Combine(downloadDir, "Driver", "MBBios");
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            // targetPath now names the download file inside Driver\MBBios, e.g.
            // ...\Driver\MBBios\Board BIOS 105.zip.
            targetPath = targetPath + "\\" + fileName;

            int failWhere = 0;
            int toolCode = 0;
            try
            {
                failWhere = 1;
                // A false result from the download counts as a stage-1 failure; the finally block
                // shows the download message and resets the view.
                if (!await HttpHelper.HttpDownload(_url, targetPath, _fileNameNotEx, CallBack))
                {
                    return;
                }
                await Task.Delay(100);
                failWhere = 2;
                // Extraction unpacks into a sibling folder named after the archive and returns the
                // BIOS image paths. An empty list ends here as a stage-2 failure; otherwise the
                // first entry is the image that gets flashed.
                var capFiles = ExtractCapAndBinFiles(targetPath);
                string file = string.Empty;
                if (capFiles.Count > 0)
                {
                    file = capFiles.FirstOrDefault();
                }
                else
                {
                    return;
                }
                failWhere = 3;
                // Catches a null or empty first entry, reported as stage 3.
                if (string.IsNullOrEmpty(file))
                {
                    return;
                }

                failWhere = 4;
                // Stage 4 requires the bundled tool to be present; stage 5 stops if any process of
                // that name is already running, so this code never starts a second flash alongside
                // one.
                if (!File.Exists(afuWinUri))
                {
                    return;
                }
                failWhere = 5;
                if (Process.GetProcessesByName("AFUWINx64").Length > 0)
                {
                    return;
                }

                failWhere = 6;
                // The arguments depend on the CPU vendor flags passed to the constructor; see
                // GenerateFlashArguments.
                var commandArgs = GenerateFlashArguments(file, _isAmd, _isIntel);

                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = afuWinUri;
                startInfo.Arguments = commandArgs;
                startInfo.WorkingDirectory = afuWinDir;
                startInfo.UseShellExecute = false;        // 禁用操作系统外壳程序
                startInfo.RedirectStandardOutput = true;  // 重定向标准输出
                startInfo.RedirectStandardError = true;   // 重定向错误输出
                startInfo.CreateNoWindow = true;          // 不创建窗口
                // The tool's redirected streams are decoded as UTF-16.
                startInfo.StandardOutputEncoding = System.Text.Encoding.Unicode;
                startInfo.StandardErrorEncoding = System.Text.Encoding.Unicode;
                using (Process process = new Process() { StartInfo = startInfo })
                {
                    
                    process.Start();                      // 开启进程，执行startInfo中设置好的程序
                    // Both streams are read asynchronously so the pipes keep draining while
                    // WaitForExit blocks; no line handlers are attached, so the text itself is
                    // discarded.
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    process.WaitForExit();                // 阻塞等待进程结束
                    toolCode = process.ExitCode;
                    // Exit code 0 becomes stage 101, which shows nothing further; any other code
                    // becomes 102 and is shown alongside the message.
                    if (toolCode == 0)
                    {
                        failWhere = 101;
                        return;
                    }
                    else
                    {
                        failWhere = 102;
                        return;
                    }
                }
            }
            catch (Exception)
            {
                // The exception leaves failWhere at the stage that was running, so the finally
                // block reports that stage rather than a generic error.
                return;
            }
            finally
            {
                // Stages 1 to 6 clear the progress state, show their own message and reset to the
                // prompt. 102 marks the flash as failed and keeps the failure view, appending the
                // exit code, e.g. " 3" for code 3. 101 leaves every flag as it is.
                switch (failWhere)
                {
                    case 1:
                        IsDownloadAndFlash = false;
                        _windowManager.ShowMessageBox(Language.BiosUpgrad_BS0018);
                        Reload();
                        break;
                    case 2:
                        IsDownloadAndFlash = false;
                        _windowManager.ShowMessageBox(Language.BiosUpgrad_BS0019);
                        Reload();
                        break;
                    case 3:
                        IsDownloadAndFlash = false;
                        _windowManager.ShowMessageBox(Language.BiosUpgrad_BS0020);
                        Reload();
                        break;
                    case 4:
                        IsDownloadAndFlash = false;
                        _windowManager.ShowMessageBox(Language.BiosUpgrad_BS0021);
                        Reload();
                        break;
                    case 5:
                        IsDownloadAndFlash = false;
                        _windowManager.ShowMessageBox(Language.BiosUpgrad_BS0022);
                        Reload();
                        break;
                    case 6:
                        IsDownloadAndFlash = false;
                        _windowManager.ShowMessageBox(Language.BiosUpgrad_BS0028);
                        Reload();
                        break;
                    case 102:
                        IsDownloadAndFlash = false;
                        IsFlashFailed = true;
                        _windowManager.ShowMessageBox(Language.BiosUpgrad_BS0023 + " " + toolCode);
                        break;
                    case 101:
                        break;
                    // Any other counter value is reported as a general failure.
                    default:
                        IsDownloadAndFlash = false;
                        IsFlashFailed = true;
                        _windowManager.ShowMessageBox(Language.BiosUpgrad_BS0024);
                        Reload();
                        break;
                }
            }
        }

        /// <summary>
        /// Unpacks the archive and flattens it so that only .cap and .bin images remain, all in one
        /// folder. For ...\MBBios\Board BIOS 105.zip that folder is ...\MBBios\Board BIOS 105.
        /// </summary>
        public List<string> ExtractCapAndBinFiles(string zipFilePath)
        {
            if (string.IsNullOrWhiteSpace(zipFilePath))
            {
                _windowManager.ShowWindow("BIOS ZIP文件路径不能为空");
            }
            if (!File.Exists(zipFilePath))
            {
                _windowManager.ShowWindow($"找不到BIOS ZIP文件: {zipFilePath}");
            }

            string extractDir = Path.GetDirectoryName(zipFilePath);
            string zipFileName = Path.GetFileNameWithoutExtension(zipFilePath);
            string extractDir1 = Path.Combine(extractDir, zipFileName);
            // The folder is deleted first so that files from an earlier run cannot be mixed in or
            // collide with the entries being extracted.
            if (Directory.Exists(extractDir1))
            {
                Directory.Delete(extractDir1, true);
            }
            Directory.CreateDirectory(extractDir1);
            ZipFile.ExtractToDirectory(zipFilePath, extractDir1);

            List<string> biosFiles = new List<string>();
            // GetFiles returns a snapshot array, so files moved up to the root below are not
            // visited again. Non-BIOS files are deleted; BIOS files in subfolders are moved up to
            // the root.
            foreach (string file in Directory.GetFiles(extractDir1,"*.*",SearchOption.AllDirectories))
            {
                string ext = Path.GetExtension(file);
                if (ext.Equals(".cap", StringComparison.OrdinalIgnoreCase) || ext.Equals(".bin", StringComparison.OrdinalIgnoreCase))
                {
                    string fileDir = Path.GetDirectoryName(file);
                    if (!fileDir.Equals(extractDir1, StringComparison.OrdinalIgnoreCase))
                    {
                        // 目标文件路径（根目录）
                        string destPath = Path.Combine(extractDir1, Path.GetFileName(file));
                        // 处理重名：若根目录已有同名文件，添加序号
                        int counter = 1;
                        // Name clash example: if the root already holds a.cap, a nested a.cap
                        // becomes a_1.cap, then a_2.cap if that name is also taken.
                        while (File.Exists(destPath))
                        {
                            string originalName = Path.GetFileNameWithoutExtension(file);
                            destPath = Path.Combine(extractDir1, $"{originalName}_{counter}{ext}");
                            counter++;
                        }
                        // 移动文件
                        File.Move(file, destPath);
                        biosFiles.Add(destPath);
                    }
                    else
                    {
                        // Root-level images are already in place and are returned as found.
                        biosFiles.Add(file);
                        continue;
                    }
                }
                else
                {
                    File.Delete(file);
                }
            }
            // 清理空目录
            // 遍历删除空子目录
            foreach (string subDir in Directory.GetDirectories(extractDir1, "*", SearchOption.AllDirectories).OrderByDescending(d => d.Length))
            {
                // Directories are visited longest path first, so a child is removed before its
                // parent is checked, letting a chain of now-empty folders disappear in one pass.
                if (!Directory.EnumerateFileSystemEntries(subDir).Any())
                {
                    Directory.Delete(subDir);
                }
            }
            // Paths come back in the order GetFiles produced them; the caller flashes the first
            // one.
            return biosFiles;
        }

        /// <summary>
        /// Builds the tool's command line with the image path quoted so spaces survive. AMD is
        /// checked first, so it wins if both flags are set, and with neither flag the AMD arguments
        /// are used. For Intel the extension is switched to .cap, e.g. X.bin becomes X.cap, and
        /// /MEUL is added.
        /// </summary>
        private string GenerateFlashArguments(string biosFilePath,bool isAmd,bool isIntel)
        {
            if (isAmd)
            {
                return $"\"{biosFilePath}\" /P /B /N /R /K /L /X /CAPSULE /Q";
            }
            else if (isIntel)
            {
                string vFilePath = Path.ChangeExtension(biosFilePath, ".cap");
                return $"\"{vFilePath}\" /P /B /N /R /K /L /X /MEUL /CAPSULE /Q";
            }
            else
            {
                return $"\"{biosFilePath}\" /P /B /N /R /K /L /X /CAPSULE /Q";
            }
        }
    }
}
