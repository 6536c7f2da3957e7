using System;
using System.IO;
using IWshRuntimeLibrary;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace torveNex.App;

/// <summary>
/// 启动器配置读取器，负责在主程序启动时读取临时文件
/// </summary>
public class BootstrapperConfigHelper
{
    private const string FileName = "dravoLiaBootstrapper.txt";
    private readonly string _filePath;

    public bool IsLoaded { get; private set; }
    public BootstrapperConfig? Config { get; private set; }

    public BootstrapperConfigHelper()
    {
        // The file is in the current user's temp folder, so it must be written by the same user
        // account.
        _filePath = Path.Combine(Path.GetTempPath(), FileName);
        IsLoaded = false;
        Config = null;
    }

    /// <summary>
    /// 读取并反序列化启动器配置
    /// </summary>
    public void Load()
    {
        if (!File.Exists(_filePath))
        {
            IsLoaded = false;
            Config = null;
            return;
        }

        try
        {
            var lastWriteUtc = File.GetLastWriteTimeUtc(_filePath);
            var ageMinutes = (DateTime.UtcNow - lastWriteUtc).TotalMinutes;
            // A file older than 10 minutes is treated as left over from an earlier run and deleted
            // without being read.
            if (ageMinutes > 10)
            {
                IsLoaded = false;
                Config = null;
                File.Delete(_filePath);
                return;
            }

            var content = File.ReadAllText(_filePath);
            Config = JsonConvert.DeserializeObject<BootstrapperConfig>(content);
            // JSON that deserializes to null, such as the literal null, leaves the helper
            // unloaded.
            IsLoaded = Config != null;
            // The shortcut is only touched when the config loaded and ExePath points to an
            // existing file.
            DeleteInk();

        }
        catch
        {
            IsLoaded = false;
            Config = null;
        }
        finally
        {
            // Runs on every path after the existence check, so the file is read at most once, even
            // when parsing fails.
            if (File.Exists(_filePath))
            {
                try
                {
                    File.Delete(_filePath);
                }
                catch
                {
                    // ignore delete errors
                }
            }
        }
    }

    public void DeleteInk()
    {
        // Config is non-null whenever IsLoaded is true; a null ExePath makes File.Exists return
        // false.
        if(IsLoaded && File.Exists(Config.ExePath))
        {
            // 配置已读取。需要移除桌面快捷方式，防止主程序复制
            DeleteShortcutForCurrentExe(Config.ExePath);
        }
    }

    public static void DeleteShortcutForCurrentExe(string exePath)
    {
        // The shortcut may be on either the user or all-users desktop, so both are searched.
        var paths = new[]
        {
            Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
            Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory)
        };

        var shell = new WshShell();
        foreach (var p in paths)
        {
            if (!Directory.Exists(p)) continue;
            var lnks = Directory.GetFiles(p, "*.lnk");
            foreach (var lnk in lnks)
            {
                try
                {
                    // A .lnk file that can't be read or deleted is skipped silently and the search
                    // goes on.
                    var sc = (IWshShortcut)shell.CreateShortcut(lnk);
                    if (string.Equals(sc.TargetPath, exePath, StringComparison.OrdinalIgnoreCase))
                    {
                        File.Delete(lnk);
                        // Only the first matching shortcut is deleted; any others pointing to the
                        // same exe stay.
                        return;
                    }
                }
                catch { }
            }
        }
    }
}

/// <summary>
/// 启动器配置实体类
/// </summary>
public class BootstrapperConfig
{
    public string ExePath { get; set; }
    public string PCName { get; set; }
    public bool IsMinimizeAtStartup { get; set; }
    public bool IsRunWhenStart { get; set; }
}
