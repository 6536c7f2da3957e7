using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace WallpaperAPI
{
    /// <summary>
    /// Starts a wallpaper renderer (the wallpaper extension's program) with its start message, a
    /// JSON text, as its one argument; the renderer then registers with the pipe hub for its screen.
    /// </summary>
    public class WallpaperCore
    {
        public string ExePath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugin", "iGCExWallpaper", "iGCExWallpaper.exe");

        public Process RunProcess(string json)
        {
            if (!File.Exists(ExePath))
            {
                return null;
            }
            // One quoted argument: quotes escaped, and the backslashes before a quote or the end doubled.
            string argument = Regex.Replace(Regex.Replace(json, @"(\\*)""", m => m.Groups[1].Value + m.Groups[1].Value + "\\\""), @"(\\+)$", "$1$1");
            return Process.Start(new ProcessStartInfo(ExePath, "\"" + argument + "\"")
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(ExePath)
            });
        }
    }
}
