/*
 * Static helpers for Windows-level tasks. They register the program to start automatically, either
 * through the HKLM Run key or through Task Scheduler, read BIOS and board details from the
 * registry, load images without holding the file open, hand image cropping to an external
 * executable and kill processes by name. The helpers share no state; each call opens its own
 * registry key or TaskService. The Run-key helpers and the Task Scheduler helpers are separate
 * mechanisms, so IsRunWhenStart sees only Run-key entries and IsExistTaskScheduler sees only
 * scheduled tasks.
 */
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;
using System.Management;
using System.Security.Cryptography;
using torveNex.Utils;
using torveNex.ConfigManager;
namespace dravoLia.Lite.Utils
{
    /// <summary>
    /// Board details filled by GetMBoardInfo from BIOS registry values; any field may be null when
    /// its value is missing or the read fails.
    /// </summary>
    public struct MBoardInfo
    {
        public string Manufacturer { get; set; }

        public string Product { get; set; }

        public string BaseBoardVersion { get; set; }

    }
    public static class Utils
    {

        /// <summary>
        /// With Started true, the value name is written with the path as its data, replacing any
        /// earlier entry. With false, an existing entry is removed, and a missing one is left
        /// alone.
        /// </summary>
        public static void RunWhenStart(bool Started, string name, string path)
        {

            var key = Registry.LocalMachine;
            try
            {

                // CreateSubKey opens the key for writing and creates it when missing, so this
                // needs write access to HKLM. With no catch here, an access error reaches the
                // caller.
                using (RegistryKey run = key.CreateSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Run"))//HKEY_LOCAL_MACHINE->Run
                if (run != null)
                {
                    if (Started)
                    {
                        run.SetValue(name, path);
                    }
                    else
                    {
                        if (run.GetValue(name) != null)
                        {
                            run.DeleteValue(name);
                        }

                    }

                }
            }
            finally
            {
                // The finally block closes the HKLM root handle that the key variable holds.
                if (key != null)

                    key.Close();
            }
        }
        /// <summary>
        /// name 判断有没有开机自动运行的，有返回TRUE 没有返回FALSE
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool IsRunWhenStart(string name)
        { 
            // Only the presence of the value is checked, so an entry pointing at any path counts
            // as enabled.
            var key = Registry.LocalMachine;
            using (RegistryKey run = key.CreateSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Run"))//HKEY_LOCAL_MACHINE->Run
            if (run.GetValue(name)!=null)
            { 
                return true;
            }
             
            else
            {
                return false;
            }
             
        }
        /// <summary>
        /// 获取system sku（预配置信息）
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private static string GetSystemInfo(string key)
        {
            // A null or empty key returns an empty string, while a missing registry value or a
            // failed read returns null, so callers can see either.
            if (string.IsNullOrEmpty(key))
            {
                return "";
            }
            RegistryKey regKey = null;
            try
            {
                regKey = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\BIOS");
                // The null-conditional turns an absent value into null instead of throwing on
                // ToString.
                return regKey.GetValue(key)?.ToString();
            }
            catch (Exception ex)
            {

            }
            finally
            {
                if (regKey != null)
                    regKey.Close();
            }
            return null;
        }

        /// <summary>
        /// 获取system sku（预配置信息）
        /// </summary>
        /// <returns></returns>
        public static string GetSystemSKU()
        {
           // Thin wrapper; returns null when the BIOS key lacks SystemSKU.
           return  GetSystemInfo("SystemSKU");
        }
        /// <summary>
        /// 获取BaseBoardManufacturer（主板制造商）
        /// </summary>
        /// <returns></returns>
        public static string GetBaseBoardManufacturer()
        {
            // Same lookup as GetMBoardInfo uses for Manufacturer.
            return GetSystemInfo("BaseBoardManufacturer");
        }

        /// <summary>
        /// 设置程序开机自动运行
        /// </summary>
        /// <param name="taskName"></param>
        /// <param name="fileName"></param>
        /// <param name="description"></param>
        /// <param name="creater"></param>
        public static void AutoStartTaskScheduler(string taskName, string fileName, string description, string creater)
        {
            if (string.IsNullOrEmpty(taskName) || string.IsNullOrEmpty(fileName))
            {
                // Both the task name and the executable path are required; empty strings are
                // rejected like null.
                throw new ArgumentNullException();
            }

            var takTitle = taskName;
            var userName = WindowsIdentity.GetCurrent().Name;
            var takDescription = description;
            var appFilePath = fileName;

            using (TaskService ts = new TaskService())
            {
                //删除所有该标题下的计划任务
                foreach (Task t in ts.RootFolder.GetTasks(new Regex("^" + Regex.Escape(takTitle) + "$")))
                {
                    ts.RootFolder.DeleteTask(t.Name);
                }

                //创建任务
                TaskDefinition td = ts.NewTask();    //创建新的计划任务
                td.RegistrationInfo.Description = takDescription;    //描述
                td.RegistrationInfo.Author = creater;
                td.Settings.DisallowStartIfOnBatteries = false; //笔记本使用电池是是否启动
                // The task fires at logon of the account running this code, taken from
                // WindowsIdentity.
                td.Triggers.Add(new LogonTrigger { UserId = userName });//设置触发时间
                td.Principal.RunLevel = TaskRunLevel.Highest; //设置以最高优先级运行
                td.Actions.Add(new ExecAction(appFilePath, null, null));
                // Registration happens after the old tasks with this name are deleted, so repeated
                // calls leave a single task.
                ts.RootFolder.RegisterTaskDefinition(takTitle, td); //注册计划任务
            }
        }

        /// <summary>
        /// 判断应用程序是否已经设置为开机自动运行
        /// </summary>
        /// <param name="taskName"></param>
        /// <returns></returns>
        public static bool IsExistTaskScheduler(string taskName)
        {
            if (string.IsNullOrEmpty(taskName))
            {
                throw new ArgumentNullException();
            }

            var takTitle = taskName;  //注册表的计划任务标题与应用程序名称相同
            using (TaskService ts = new TaskService())
            {
                //查找已经存在的计划任务
                TaskCollection tasks = ts.RootFolder.GetTasks(new Regex("^" + Regex.Escape(takTitle) + "$"));
                // Uses the same exact-name, root-folder match as the create and delete helpers.
                return tasks.Count > 0;
            }
        }

        /// <summary>
        /// 删除已经存在的开机自动运行
        /// </summary>
        /// <param name="taskName"></param>
        public static void DeleteTaskScheduler(string taskName)
        {
            if (string.IsNullOrEmpty(taskName))
            {
                throw new ArgumentNullException();
            }

            var takTitle = taskName;
            using (TaskService ts = new TaskService())
            {
                //撤消已经存在的应用程序开机自动运行 
                foreach (Task t in ts.RootFolder.GetTasks(new Regex("^" + Regex.Escape(takTitle) + "$")))
                {
                    // Deletes every root-folder task whose name equals taskName exactly; no match
                    // is not an error.
                    ts.RootFolder.DeleteTask(t.Name);
                }
            }

        }

        /// <summary>
        /// 删除文件夹中的所有文件
        ///  参数：文件夹绝对路径
        /// </summary>
        /// <param name="dir"></param>
        public static void DeleteDirFiles(string dir)
        {
            // Only files directly in dir are removed; subfolders and their contents stay.
            // Directory.GetFiles still throws if dir does not exist.
            foreach (string d in Directory.GetFiles(dir))
            {
                try
                {
                    // A file that cannot be deleted is skipped, and the loop carries on with the
                    // rest.
                    File.Delete(d);
                }
                catch (Exception ex)
                {

                }
            }
        }


        public static BitmapImage Path2Bitmap(string path)
        {
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fileStream);
            br.BaseStream.Seek(0, SeekOrigin.Begin);
            // The whole file is read into memory; the int cast limits this to files under 2 GB.
            byte[] imgBytesIn = br.ReadBytes((int)br.BaseStream.Length);
            br.Close();
            fileStream.Close();
            // The file is closed before the bitmap is built, so the image is decoded from the
            // in-memory copy and the file is not kept open by it.
            fileStream.Dispose();
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = new System.IO.MemoryStream(imgBytesIn); ;
            bitmap.EndInit();
            return bitmap;
        }



        /// <summary>
        /// 获取主板信息
        /// </summary>
        /// <returns></returns>
        public static MBoardInfo GetMBoardInfo()
        {
            MBoardInfo mynew = new MBoardInfo();
            // Each field comes from its own registry read, so a missing value leaves that field
            // null while the others are still filled.
            mynew.BaseBoardVersion = GetSystemInfo("BaseBoardVersion");
            mynew.Manufacturer = GetSystemInfo("BaseBoardManufacturer");
            mynew.Product = GetSystemInfo("BaseBoardProduct");
            return mynew;
        }

        /// <summary>
        /// 裁剪图片大小
        /// </summary>
        /// <param name="clipParam"></param>
        public static void ClipImage(ClipParam clipParam)
        {
            // The parameters travel as JSON, UTF-8 encoded and then Base64 encoded, which gives
            // one command-line token with no spaces or quotes.
            var cmd = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(clipParam)));
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = Directory.GetCurrentDirectory() + "\\ImageProcessor\\torveNex.ImageProcessor.exe",
                Arguments = cmd,
                CreateNoWindow = true,
                UseShellExecute = false,
                WorkingDirectory = Directory.GetCurrentDirectory()
            };
            using (Process process = Process.Start(startInfo))
            {
                // Blocks the caller until the processor exits, so calling this on the UI thread
                // freezes the UI for the duration.
                process.WaitForExit();
            }
        }

        public static void CloseMonitorProcess()
        {

            // Every running process with this name is killed, and no wait follows the kill.
            foreach (var process in Process.GetProcessesByName("evreNia.LED.Immersive"))
            {
                process.Kill();
            }
        }

    }
}
