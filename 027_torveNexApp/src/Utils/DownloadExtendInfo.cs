/*
 * Drives the view state of one downloadable plugin: it asks the server for the plugin's packages,
 * compares the chosen package's version with the installed one, and sets the DownloadInfo flags to
 * show download, update or open. Load must run first to set the extend type and process name that
 * every later call uses. LoadtDownloadState then refreshes the state, and Download or Update runs
 * GetDownloadExtend on a worker task. That method kills running copies of the plugin, clears its
 * folder, downloads the package while reporting progress to ProgressBar, then starts it if it is
 * an .exe or extracts it otherwise. DownloadType records whether a download is running and is
 * announced through DownloadEventChanged, while flag changes are sent to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;
using iGCExtendsModels;
using Stylet;

namespace torveNex.App.Utils
{
    public class DownloadExtendInfo
    {
        private IiGameServerClient nordeTiaServerClient { get; set; }
        private string ExtendType { get; set; }
        private string AppName { get; set; }

        /// <summary>
        /// Every flag change below goes through Execute.OnUIThread, because this object raises
        /// PropertyChanged for the bound view.
        /// </summary>
        public DownloadInfo DownloadInfo { get; set; } = new DownloadInfo();
        /// <summary>
        /// Starts at the enum's default value, becomes Downloading only once the server returns a
        /// usable package, and goes back to Downloaded when that attempt ends.
        /// </summary>
        private DownloadType DownloadType;

        public DownloadExtendInfo(IiGameServerClient nordeTiaServerClient)
        {
            this.nordeTiaServerClient = nordeTiaServerClient;
        }

        /// <summary>
        /// Raised only when the installed version is at least the server version, which is the
        /// state where the plugin can be opened.
        /// </summary>
        public event Action ExtendOK;
        public event EventHandler<DownloadEventArgs> DownloadEventChanged;

        public void Load(string ExtendType,string AppName)
        {
            this.ExtendType = ExtendType;
            this.AppName = AppName;
        }
        /// <summary>
        /// Skips the refresh while a download is running, so a server check cannot reset the
        /// progress view partway through.
        /// </summary>
        public void LoadtDownloadState()
        {
            if (DownloadType != DownloadType.Downloading)
            {
               
                GetDownloadState();
            }

        }
        /// <summary>
        /// Async void, so callers do not wait: it shows the local version first, and
        /// ApplyServerPackageStateAsync overwrites the flags once the server answers.
        /// </summary>
        async void GetDownloadState()
        {
           
                DownloadInfo.Versions = ExtendProcessInfo.GetVersion(ExtendType);
                ExtendVersionState state = ExtendProcessInfo.GetVersionState(ExtendType);
                await ApplyServerPackageStateAsync(state);
           
        }
        /// <summary>
        /// There are four outcomes: hidden (failed call, empty list, or no package with a version),
        /// download available (nothing installed), update (server newer or local version blank), or
        /// open (local version current).
        /// </summary>
        private async Task ApplyServerPackageStateAsync(ExtendVersionState state)
        {
            var result = await GetDownloadExtendInfo();
            if (result == null || result.Code != 0 || !result.Success)
            {
                SetModuleHidden();
                return;
            }

            List<DownloadExtendDto> extendItems = result.Data;
            if (extendItems == null || extendItems.Count == 0)
            {
                SetModuleHidden();
                return;
            }

            DownloadExtendDto maxVersionItem = GetMaxVersion(extendItems);
            if (maxVersionItem == null || string.IsNullOrWhiteSpace(maxVersionItem.Version))
            {
                SetModuleHidden();
                return;
            }

            string serverVersion = maxVersionItem.Version;
            if (state == ExtendVersionState.NotDownloaded)
            {
                SetModuleDownloadAvailable(serverVersion);
                return;
            }

            string currentVersion = ExtendProcessInfo.GetVersion(ExtendType);
            // System.Version compares each part as a number, so server "1.10.0" against local
            // "1.9.0" compares 10 with 9 and shows Update, where a string comparison would not.
            if (string.IsNullOrWhiteSpace(currentVersion) ||
                new Version(serverVersion) > new Version(currentVersion))
            {
                Execute.OnUIThread(() =>
                {
                    DownloadInfo.ShowDownload = false;
                    DownloadInfo.ShowRate = false;
                    DownloadInfo.ShowUpdate = true;
                    DownloadInfo.ShowList = true;
                    DownloadInfo.ShowOpen = false;
                    DownloadInfo.Versions = serverVersion;
                    DownloadInfo.IsShowView = true;
                });
            }
            else
            {
                Execute.OnUIThread(() =>
                {
                    DownloadInfo.ShowDownload = false;
                    DownloadInfo.ShowRate = false;
                    DownloadInfo.ShowUpdate = false;
                    DownloadInfo.ShowOpen = true;
                    DownloadInfo.ShowList = true;
                    DownloadInfo.IsShowView = true;

                });
                // Execute.OnUIThread may only queue the flag change, so subscribers can run before
                // the view shows Open.
                ExtendOK?.Invoke();
            }


        }

        private void SetModuleDownloadAvailable(string serverVersion)
        {
            Execute.OnUIThread(() =>
            {
                DownloadInfo.ShowDownload = true;
                DownloadInfo.ShowRate = false;
                DownloadInfo.ShowUpdate = false;
                DownloadInfo.ShowList = false;
                DownloadInfo.ShowOpen = false;
                DownloadInfo.Versions = serverVersion;
                DownloadInfo.IsShowView = true;
                // Resets the bar so a later download starts from 0.
                DownloadInfo.ProgressBar = 0;
            });
        }

        /// <summary>
        /// The whole view is hidden through IsShowView, and ShowList stays true.
        /// </summary>
        private void SetModuleHidden()
        {
            Execute.OnUIThread(() =>
            {
                DownloadInfo.ShowDownload = false;
                DownloadInfo.ShowRate = false;
                DownloadInfo.ShowUpdate = false;
                DownloadInfo.ShowList = true;
                DownloadInfo.ShowOpen = false;
                DownloadInfo.IsShowView = false;
            });
        }

        /// <summary>
        /// Shows only the progress bar, then runs the download on the thread pool so the UI thread
        /// is not blocked. Update below does the same.
        /// </summary>
        public void Download()
        {

            Execute.OnUIThread(() => { 
                DownloadInfo.ShowRate = true;
                DownloadInfo.ShowDownload = false;
                DownloadInfo.ShowUpdate = false;
                DownloadInfo.ShowList = false;
                DownloadInfo.ShowOpen = false;
            });

            Task.Run(async () =>
           {
               await GetDownloadExtend();
           });


        }
        public void Update()
        {
            Execute.OnUIThread(() => {
                DownloadInfo.ShowRate = true;
                DownloadInfo.ShowDownload = false;
                DownloadInfo.ShowUpdate = false;
                DownloadInfo.ShowList = false;
                DownloadInfo.ShowOpen = false;
            });


            Task.Run(async () =>
            {
                await GetDownloadExtend();
            });

        }
        private async Task<ResponseInfo<List<DownloadExtendDto>>> GetDownloadExtendInfo()
        {
            return await nordeTiaServerClient.GetDownloadExtend("0", ExtendType);
        }
        /// <summary>
        /// Highest whole percent reported in the current download. GetDownloadExtend resets it to 0
        /// at its start.
        /// </summary>
        double countNumber = 0;
        private async Task GetDownloadExtend()
        {
            countNumber = 0;
            // Runs synchronously, so the bar reads 0 before any progress callback compares against
            // it.
            Execute.OnUIThreadSync(() => {
                    DownloadInfo.ProgressBar = 0;
                });
            var resultExtend=await nordeTiaServerClient.GetDownloadExtend("0", ExtendType);
            if (resultExtend!=null&&resultExtend.Code==0&&resultExtend.Success)
            {
                List<DownloadExtendDto> extendDtos = resultExtend.Data;
                // An empty list, or no matching package, refreshes the view through ReloadView
                // without touching any process or file.
                if (extendDtos.Count==0)
                {
                    ReloadView();
                    return;
                }
                DownloadExtendDto DownloadExtendDto= GetMaxVersion(extendDtos);
                if (DownloadExtendDto == null)
                {
                    ReloadView();
                    return;
                }
                // Set before any process is killed, so LoadtDownloadState calls made during the
                // download are ignored.
                DownloadType = DownloadType.Downloading;
                DownloadEventChanged?.Invoke(this,new DownloadEventArgs(DownloadType.Downloading));
                // Kills every process that has the plugin's process name, so the files in its
                // folder can be replaced.
                foreach (var item in Process.GetProcessesByName(AppName))
                {
                    item.Kill();
                }
                // For extend types "2" and "7", python processes are killed as well, but only
                // those whose executable path lies under the application base directory.
                if (ExtendType == "2")
                {
                    foreach (var item in Process.GetProcessesByName("python"))
                    {
                        if (IsProcessUnder(item, currentDirectory))
                        {
                            item.Kill();
                        }
                    }
                }
                else if (ExtendType == "7")
                {
                    foreach (var item in Process.GetProcessesByName("python"))
                    {
                        if (IsProcessUnder(item, currentDirectory))
                        {
                            item.Kill();
                        }
                    }
                }
                // Gives the killed processes time to exit before their folder is deleted.
                Thread.Sleep(500);
                string DownloadUrl = DownloadExtendDto.DownloadUrl;
                // The plugin folder is the base directory, then "Plugin\", then the process name.
                // currentDirectory already ends with a separator.
                string filePath = currentDirectory+ "Plugin\\"+AppName;

                try
                {
                    if (Directory.Exists(filePath) == false)
                    {
                        Directory.CreateDirectory(filePath);
                    }
                    else
                    {
                        // For every type except "2", the folder is wiped and recreated empty.
                        if (ExtendType!="2")
                        {
                            Directory.Delete(filePath, true);
                            Directory.CreateDirectory(filePath);
                        }
                        else
                        {
                            // For type "2", these four file names are passed to
                            // Utils.DeleteDirectoryExceptFile instead of deleting the whole
                            // folder.
                            List<string> list = new List<string>()
                                {
                                    "AmbientAudioSources.json",
                                    "PersonalizationStyleLayout.config",
                                    "Setting.lps",
                                    "LoginConfig.json",
                                };
                            Utils.DeleteDirectoryExceptFile(filePath, list);
                        }

                    }
                }
                catch (Exception ex)
                {
                    // If the folder cannot be prepared, the view is refreshed and the state is
                    // marked Downloaded, so later LoadtDownloadState calls work again.
                    ReloadView();
                    DownloadType = DownloadType.Downloaded;
                    DownloadEventChanged?.Invoke(this,new DownloadEventArgs(DownloadType.Downloaded));
                    return;
                }
                // Example: Title "Pet" and Version "1.2" give FileName "Pet1.2", so a zip package
                // is stored at <base>Plugin\Pet1.2\Pet1.2.zip.
                string FileName = DownloadExtendDto.Title+ DownloadExtendDto.Version;
                string packageExt = GetDownloadPackageExtension(DownloadUrl);
                string File = AppDomain.CurrentDomain.BaseDirectory + "Plugin\\" +FileName + "\\" + FileName + packageExt;
                // GetDownloadExtend returns before this task finishes, so DownloadType stays
                // Downloading until the finally block below runs.
                Task.Run(async () => {
                    try
                    {
                    // A package that already exists on disk is not downloaded again; the bar is
                    // simply set to 100.
                    if (System.IO.File.Exists(File)==false)
                        {
                            await HttpHelper.HttpDownload(DownloadUrl, File, FileName, DownloadExtend);
                        }
                    else
                    {
                            Execute.OnUIThread(() => {
                                    DownloadInfo.ProgressBar = 100;
                                });
                        }
                    Thread.Sleep(500);
                    // An .exe package is launched through the shell. Every other package is
                    // treated as a zip and extracted into the Plugin folder.
                    if (packageExt.Equals(".exe", StringComparison.OrdinalIgnoreCase))
                    {
                        string exeFullPath = Path.IsPathRooted(File) ? File : Path.Combine(currentDirectory, File);
                        if (System.IO.File.Exists(exeFullPath))
                        {
                            var info = new ProcessStartInfo(exeFullPath)
                            {
                                UseShellExecute = true
                            };
                            Process.Start(info);
                        }
                    }
                    else
                    {
                        if (ExtendType=="2")
                            {
                                UnZipVPet(File, currentDirectory + "Plugin\\");
                            }
                            else
                            {
                                UnZip(File, currentDirectory + "Plugin\\");
                            }
                            // After extraction, the title, plugin directory and new version are
                            // passed to Utils.DeleteLowerVersionFolders.
                            Utils.DeleteLowerVersionFolders(DownloadExtendDto.Title, FilePath.PluginDirPath, DownloadExtendDto.Version);
                    }
                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                    // This runs whether the download and install succeed or throw: the view is
                    // refreshed and Downloaded is announced.
                    ReloadView();
                    DownloadType = DownloadType.Downloaded;
                    DownloadEventChanged?.Invoke(this,new DownloadEventArgs(DownloadType.Downloaded));
                }
                    
                });

            }
        }

        /// <summary>
        /// Compares full paths as a case-insensitive prefix, so C:\App\python.exe counts as under
        /// C:\app\. Reading MainModule can throw, for example when access is denied, and that case
        /// returns false.
        /// </summary>
        private static bool IsProcessUnder(Process process, string directory)
        {
            try
            {
                string path = process.MainModule?.FileName;
                return path != null && Path.GetFullPath(path).StartsWith(Path.GetFullPath(directory), StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A null or blank URL, an extension other than .exe or .zip, or a parse error gives
        /// ".zip". For an absolute URI, only AbsolutePath is used, so a query string is ignored:
        /// .../pkg.EXE?x=1 gives ".exe".
        /// </summary>
        private static string GetDownloadPackageExtension(string downloadUrl)
        {
            if (string.IsNullOrWhiteSpace(downloadUrl))
            {
                return ".zip";
            }

            try
            {
                string pathCandidate = downloadUrl;
                if (Uri.TryCreate(downloadUrl, UriKind.Absolute, out Uri absoluteUri))
                {
                    pathCandidate = absoluteUri.AbsolutePath;
                }

                string ext = Path.GetExtension(pathCandidate);
                if (string.Equals(ext, ".exe", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(ext, ".zip", StringComparison.OrdinalIgnoreCase))
                {
                    return ext.ToLowerInvariant();
                }
            }
            catch
            {
            }

            return ".zip";
        }

        /// <summary>
        /// Returns the first item whose ClientVersion contains the fixed string, in list order, and
        /// null when none does.
        /// </summary>
        private DownloadExtendDto GetMaxVersion(List<DownloadExtendDto> list)
        {
            var maxdtostart = "2.0.0.82";
            foreach (var item in list)
            {
                if (item.ClientVersion.Contains(maxdtostart))
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Example: progress 42.7 floors countNumber to 42, and with ProgressBar at 40 the bar
        /// moves to 42. A later 42.9 floors to 42 again and causes no update. The bar only moves
        /// forward.
        /// </summary>
        private void DownloadExtend(double progress,string name)
        {
            if (progress> countNumber)
            {
                countNumber = Math.Floor(progress);
            }
            if (countNumber>DownloadInfo.ProgressBar)
            {
                Execute.OnUIThread(() => {
                    DownloadInfo.ProgressBar = Convert.ToInt32(countNumber);
                });
            }
        }
        /// <summary>
        /// Extracts entry by entry and overwrites existing files, rather than failing on them. A
        /// relative path is resolved against the base directory, and a missing file returns without
        /// calling ReloadView.
        /// </summary>
        public void UnZipVPet(string sourcePath, string filePath)
        {
            string zipFullPath = Path.IsPathRooted(sourcePath)
                ? sourcePath
                : Path.Combine(currentDirectory, sourcePath);

            if (!File.Exists(zipFullPath))
            {
                return;
            }

            Directory.CreateDirectory(filePath);

            // Entry names are decoded as GBK.
            var gbkEncoding = Encoding.GetEncoding("GBK");
            // The trailing separator makes the prefix check exact: a root of ...\Plugin\ does not
            // match a path inside ...\Plugin2\.
            string destinationRoot = Path.GetFullPath(filePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                                     + Path.DirectorySeparatorChar;

            using (FileStream fileStream = new FileStream(zipFullPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (ZipArchive zipArchive = new ZipArchive(fileStream, ZipArchiveMode.Read, leaveOpen: false, entryNameEncoding: gbkEncoding))
            {
                foreach (ZipArchiveEntry entry in zipArchive.Entries)
                {
                    // Directory entries have an empty Name and are skipped; their folders are
                    // created from file paths below.
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        continue;
                    }

                    try
                    {
                        string destinationPath = Path.GetFullPath(Path.Combine(filePath, entry.FullName));
                        // An entry such as "..\x" resolves outside the destination root and is
                        // skipped.
                        if (!destinationPath.StartsWith(destinationRoot, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        string destinationDirectory = Path.GetDirectoryName(destinationPath);
                        if (!string.IsNullOrEmpty(destinationDirectory))
                        {
                            Directory.CreateDirectory(destinationDirectory);
                        }

                        if (File.Exists(destinationPath))
                        {
                            File.Delete(destinationPath);
                        }

                        using (Stream entryStream = entry.Open())
                        using (FileStream outputStream = File.Create(destinationPath))
                        {
                            entryStream.CopyTo(outputStream);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rethrowing stops the remaining entries. The catch in GetDownloadExtend's
                        // task absorbs the error, and its finally still refreshes the view.
                        throw;
                    }
                }
            }

            ReloadView();
        }
        /// <summary>
        /// Extracts only when the archive exists, with entry names decoded as GBK. ReloadView runs
        /// either way.
        /// </summary>
        public void UnZip(string sourcePath, string filePath)
        {
            if (File.Exists(sourcePath))
            {
                Encoding encoding = Encoding.GetEncoding("GBK");
                ZipFile.ExtractToDirectory(sourcePath, filePath, encoding);  
            }
            ReloadView();
        }   
        /// <summary>
        /// Clears the download, list and progress flags, then re-derives every flag through
        /// GetDownloadState. Calling it directly bypasses the Downloading check in
        /// LoadtDownloadState.
        /// </summary>
        private void ReloadView()
        {
            Execute.OnUIThread(() =>
            {
                DownloadInfo.ShowDownload = false;
                DownloadInfo.ShowList = false;
                DownloadInfo.ShowRate = false;
                GetDownloadState();
            });
        }
        /// <summary>
        /// Static and evaluated once. AppDomain base directories end with a separator, which the
        /// "Plugin\\" concatenations above depend on.
        /// </summary>
        static string currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
    }
}
