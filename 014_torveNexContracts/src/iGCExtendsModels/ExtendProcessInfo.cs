/*
 * Where the app's extensions stand and which version of each is there. An extension of type N (the
 * server's extension type) is installed as Plugin\<name>\<name>.exe beside the app; its version
 * is the file version of that program.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace iGCExtendsModels
{
    public static class ExtendProcessInfo
    {
        /// <summary>The program name (and folder) of each extension type</summary>
        public static readonly Dictionary<string, string> AppNames = new Dictionary<string, string>
        {
            ["1"] = "iGCExWallpaper",
            ["2"] = "IGCVPet",
            ["3"] = "iGCWebBrowser",
            ["4"] = "nordeTiaEsports",
            ["5"] = "ColorHub",
            ["6"] = "Colorful3DIY",
            ["7"] = "ColorNexus",
        };

        /// <summary>The folder the extensions are installed in</summary>
        public static string PluginDirPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugin");

        public static string GetFilePath(string extendType, out string fileDirectory, out string fileName, out string fileExtension)
        {
            AppNames.TryGetValue(extendType ?? "", out fileName);
            fileName = fileName ?? extendType;
            fileExtension = ".exe";
            fileDirectory = Path.Combine(PluginDirPath, fileName);
            return Path.Combine(fileDirectory, fileName + fileExtension);
        }

        public static ExtendVersionState GetVersionState(string extendType)
        {
            return File.Exists(GetFilePath(extendType, out _, out _, out _)) ? ExtendVersionState.Downloaded : ExtendVersionState.NotDownloaded;
        }

        /// <summary>The installed version, or "" when the extension is not there</summary>
        public static string GetVersion(string extendType)
        {
            string path = GetFilePath(extendType, out _, out _, out _);
            return File.Exists(path) ? FileVersionInfo.GetVersionInfo(path).FileVersion ?? "" : "";
        }
    }
}
