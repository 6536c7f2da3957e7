/*
 * Wraps machine-level Windows settings the app relies on: start-up entries in the 32-bit view of
 * the HKLM Run key, logon tasks in the Task Scheduler root folder, board details from the BIOS
 * registry key, and launching the image-processor helper. Every member is static and keeps no
 * state, and each call opens and releases its own registry key or TaskService. Writing to HKLM and
 * registering a highest-privilege task both need administrator rights, so those calls throw in a
 * non-elevated process.
 */
using torveNex.Web.nordeTiaServer;
using torveNex.Hardware;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Text;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using Newtonsoft.Json;
using torveNex.App.ViewModels;
using System.Text.RegularExpressions;
using Microsoft.Win32.TaskScheduler;
using System.Security.Principal;
using torveNex.Utils;

namespace torveNex.App.Utils
{
    /// <summary>
    /// Board fields read from the BIOS registry key; any of them is null when its value is missing
    /// or cannot be read.
    /// </summary>
    public struct MBoardInfo
    {
        public string Manufacturer { get; set; }
        public string Product { get; set; }
        public string BaseBoardVersion { get; set; }
    }

    public static class Utils
    {
        //设置/取消开机自启动。
        public static void RunWhenStart(bool Started, string name, string path)
        {
            using (RegistryKey HKLM = Registry.LocalMachine)
            {
                using (RegistryKey Run = HKLM.CreateSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Run"))
                if (Run != null)
                {
                    if (Started == true)
                    {
                        // SetValue overwrites an existing entry with the same name, so enabling
                        // twice still leaves a single entry.
                        Run.SetValue(name, path);
                    }
                    else
                    {
                        // DeleteValue throws when the value does not exist, so it is checked
                        // first; disabling an entry that was never set does nothing.
                        if (Run.GetValue(name) != null)
                        {
                            Run.DeleteValue(name);
                        }
                    }
                }
            }
        }

        //现在是否开机自启动。
        public static bool IsRunWhenStart(string name)
        {
            // CreateSubKey opens the Run key writable and creates it if absent, so even this check
            // needs write access to HKLM. The result is true whenever a value with this name
            // exists, whatever path it holds.
            using (RegistryKey Rkey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Run"))
            return Rkey.GetValue(name) != null;
        }

        //获取系统信息里的参数
        private static string GetSystemInfo(string key)
        {
            // A null or empty key returns an empty string, while a missing value or a failed read
            // returns null.
            if (string.IsNullOrEmpty(key))
            {
                return "";
            }
            RegistryKey registryKey = null;
            try
            {
                registryKey = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\BIOS");
                // If the BIOS key cannot be opened, registryKey is null and the
                // NullReferenceException is caught below, so the method returns null.
                return registryKey.GetValue(key)?.ToString();
            }
            catch (Exception)
            {
            }
            finally
            {
                if (registryKey != null)
                {
                    registryKey.Close();
                }
            }
            return null;
        }

        //获取系统sku
        public static string GetSystemSKU()
        {
            return GetSystemInfo("SystemSKU");
        }

        //获取主板厂商
        public static string GetBaseBoardManufacturer()
        {
            return GetSystemInfo("BaseBoardManufacturer");
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Brings the window of a running program (by process name) to the top; false when the
        /// program is not running.
        /// </summary>
        public static bool TopStoryToRun(string processName)
        {
            foreach (var process in Process.GetProcessesByName(processName))
            {
                if (process.MainWindowHandle != IntPtr.Zero)
                {
                    ShowWindow(process.MainWindowHandle, 9);
                    SetForegroundWindow(process.MainWindowHandle);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts the immersive lighting monitor (the game-screen colour effect), unless it runs.
        /// </summary>
        public static void OpenMonitorProcess()
        {
            if (Process.GetProcessesByName("evreNia.LED.Immersive").Length == 0)
            {
                Process.Start(Directory.GetCurrentDirectory() + @"\evreNia\evreNia.LED.Immersive.exe");
            }
        }

        public static void CloseMonitorProcess()
        {
            foreach (var process in Process.GetProcessesByName("evreNia.LED.Immersive"))
            {
                process.Kill();
            }
        }

        public static string GetSystemProductName()
        {
            return GetSystemInfo("SystemProductName");
        }

        /// <summary>
        /// A notebook is a machine whose model the notebook model tables (021) map to a notebook SDK.
        /// </summary>
        public static bool IsNotebook()
        {
            return evreNia.Notebook.Contracts.Mappings.NotebookMappings.GetNotebookSDKType(GetSystemProductName()) != evreNia.Notebook.Contracts.EnumNotebookSDK.None;
        }

        /// <summary>
        /// 自启动程序添加到任务计划程序
        /// </summary>
        /// <param name="taskName">任务名</param>
        /// <param name="fileName">文件路径</param>
        /// <param name="description">描述</param>
        /// <param name="creater">创建者</param>
        public static void AutoStartTaskScheduler(string taskName, string fileName, string description, string creater)
        {
            if (string.IsNullOrEmpty(taskName) || string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException();
            }
            // A root-folder task with exactly this name is deleted before the new task is
            // registered.
            Regex reg = new Regex("^" + Regex.Escape(taskName) + "$");
            string userid = WindowsIdentity.GetCurrent().Name;
            using (TaskService taskService = new TaskService())
            {
                foreach (Task task in taskService.RootFolder.GetTasks(reg))
                {
                    taskService.RootFolder.DeleteTask(task.Name);
                }
                var td = taskService.NewTask();
                td.RegistrationInfo.Description = description;
                td.RegistrationInfo.Author = creater;
                // Lets the task start while the machine runs on battery power.
                td.Settings.DisallowStartIfOnBatteries = false;
                LogonTrigger trigger = new LogonTrigger();
                // Restricts the trigger to logons by the user running this code.
                trigger.UserId = userid;
                td.Triggers.Add(trigger);
                td.Principal.RunLevel = TaskRunLevel.Highest;
                td.Actions.Add(new ExecAction(fileName, null, null));
                taskService.RootFolder.RegisterTaskDefinition(taskName, td);
            }
        }

        /// <summary>
        /// 是否存在任务。
        /// </summary>
        /// <param name="taskName"></param>
        /// <returns></returns>
        public static bool IsExistTaskScheduler(string taskName)
        {
            if (string.IsNullOrEmpty(taskName))
            {
                throw new ArgumentNullException();
            }
            Regex reg = new Regex("^" + Regex.Escape(taskName) + "$");
            bool IsExist = false;
            using (TaskService taskService = new TaskService())
            {
                // Uses the same exact-name matching as AutoStartTaskScheduler.
                IsExist = taskService.RootFolder.GetTasks(reg).Count > 0;
            }
            return IsExist;
        }

        /// <summary>
        /// 删除计划任务。
        /// </summary>
        /// <param name="taskName"></param>
        public static void DeleteTaskScheduler(string taskName)
        {
            if (string.IsNullOrEmpty(taskName))
            {
                throw new ArgumentNullException();
            }
            Regex reg = new Regex("^" + Regex.Escape(taskName) + "$");
            using (TaskService taskService = new TaskService())
            {
                foreach (Task task in taskService.RootFolder.GetTasks(reg))
                {
                    taskService.RootFolder.DeleteTask(task.Name);
                }
            }
        }

        //删除文件夹全部文件，不删除文件夹。
        public static void DeleteDirFiles(string dir)
        {
            // Only top-level files are deleted; subfolders and their contents stay. A missing dir
            // throws from GetFiles.
            foreach (string file in Directory.GetFiles(dir))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception)
                {
                }
            }
        }

        //获取基本信息。
        public static MBoardInfo GetMBoardInfo()
        {
            return new MBoardInfo()
            {
                BaseBoardVersion = GetSystemInfo("BaseBoardVersion"),
                Manufacturer = GetSystemInfo("BaseBoardManufacturer"),
                Product = GetSystemInfo("BaseBoardProduct")

            };
        }

        /// <summary>
        /// 剪切图片
        /// </summary>
        /// <param name="clipParam"></param>
        public static void ClipImage(ClipParam clipParam)
        {
            // Serialises clipParam to JSON, then to UTF-8 bytes, then to Base64, so the whole
            // object travels as one argument with no spaces or quotes.
            string param = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(clipParam)));
            // The helper path is built from the current directory, not the executable's folder.
            // The call blocks until the helper exits.
            using (Process process = Process.Start(new ProcessStartInfo()
            {
                FileName = Directory.GetCurrentDirectory() + "\\ImageProcessor\\torveNex.ImageProcessor.exe",
                Arguments = param,
                CreateNoWindow = true,
                UseShellExecute = false,
                WorkingDirectory = Directory.GetCurrentDirectory()
            }))
            {
                process.WaitForExit();
            }
        }

        // download centre, AI drawing, VIP
        /// <summary>
        /// Empties a folder but for the files named in keep (by file name).
        /// </summary>
        public static void DeleteDirectoryExceptFile(string dir, List<string> keep)
        {
            foreach (string file in Directory.GetFiles(dir))
            {
                if (!keep.Contains(Path.GetFileName(file)))
                    File.Delete(file);
            }
            foreach (string sub in Directory.GetDirectories(dir))
            {
                DeleteDirectoryExceptFile(sub, keep);
                if (Directory.GetFileSystemEntries(sub).Length == 0)
                    Directory.Delete(sub);
            }
        }

        /// <summary>
        /// Deletes the folders of an extension's older downloads: those named the title followed
        /// by a version lower than version.
        /// </summary>
        public static void DeleteLowerVersionFolders(string title, string dir, string version)
        {
            if (!Directory.Exists(dir) || !Version.TryParse(version, out Version current))
                return;
            foreach (string folder in Directory.GetDirectories(dir, title + "*"))
            {
                if (Version.TryParse(Path.GetFileName(folder).Substring(title.Length), out Version old) && old < current)
                    Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Whether the file holds a PNG, JPEG, BMP or GIF picture (by its first bytes).
        /// </summary>
        public static bool IsImageFile(string path)
        {
            byte[] head = new byte[4];
            using (var stream = File.OpenRead(path))
            {
                stream.Read(head, 0, head.Length);
            }
            return (head[0] == 0x89 && head[1] == 0x50 && head[2] == 0x4E && head[3] == 0x47)
                || (head[0] == 0xFF && head[1] == 0xD8)
                || (head[0] == 0x42 && head[1] == 0x4D)
                || (head[0] == 0x47 && head[1] == 0x49 && head[2] == 0x46);
        }

        public static string ImageToBase64(string path)
        {
            return Convert.ToBase64String(File.ReadAllBytes(path));
        }

        /// <summary>
        /// The QR code of text as a picture of the given size.
        /// </summary>
        public static System.Windows.Media.ImageSource GenerateQRCodeAsImageSource(string text, int width, int height)
        {
            using (var generator = new QRCoder.QRCodeGenerator())
            using (var data = generator.CreateQrCode(text, QRCoder.QRCodeGenerator.ECCLevel.Q))
            {
                var image = new System.Windows.Media.Imaging.BitmapImage();
                image.BeginInit();
                image.StreamSource = new MemoryStream(new QRCoder.PngByteQRCode(data).GetGraphic(10));
                image.DecodePixelWidth = width;
                image.DecodePixelHeight = height;
                image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        // Images (backgrounds, wallpapers)
        /// <summary>
        /// Reads the whole file first, so the picture holds no lock on it. A missing file gives null
        /// (the wallpaper cards show no thumbnail until the wallpaper pack is downloaded).
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage Path2Bitmap(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            var bitmap = new System.Windows.Media.Imaging.BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = new MemoryStream(File.ReadAllBytes(path));
            bitmap.EndInit();
            return bitmap;
        }

        /// <summary>
        /// Loads a picture from a URI (a pack URI for the app's own images).
        /// </summary>
        public static System.Windows.Media.ImageSource LoadImage(string uri, UriKind uriKind)
        {
            return new System.Windows.Media.Imaging.BitmapImage(new Uri(uri, uriKind));
        }

        /// <summary>
        /// The install folder of a 64-bit program, from its uninstall entry; empty when not found.
        /// </summary>
        public static string FindAppInstallPath64(string appName)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + appName))
            {
                return key?.GetValue("InstallLocation") as string ?? "";
            }
        }
    }
}
