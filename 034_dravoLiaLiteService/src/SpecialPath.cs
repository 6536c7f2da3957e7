/*
 * Builds the fixed file and registry locations the service uses, rooted at the temp folder and at
 * CCData under the application base directory.
 */
using torveNex.ConfigManager;
using System;
using System.IO;

namespace dravoLia.Lite.Service
{
    public class SpecialPath
    {
        public static readonly string TempDir = Path.GetTempPath() + "torveNex\\";
        public static readonly string DataRootDir = AppDomain.CurrentDomain.BaseDirectory + "CCData\\";
        public static readonly string ConfigPathBase = DataRootDir + "Configs\\";
        public static readonly string RegConfigPathBase = "SOFTWARE\\ExampleVendor\\torveNex";
        public static readonly string AppLogPath = DataRootDir + "Logs\\torveNexLog.txt";
        public static readonly string ServiceLogPath = DataRootDir + "Logs\\ServiceLog.txt";
        public static readonly string ThumbnailPath = DataRootDir + "Thumbnails\\";

        /// <summary>
        /// Example: GetConfigPath&lt;OCConfig&gt;("abc") gives the base directory followed by
        /// CCData\Configs\abc\OCConfig.json; an empty name drops the subfolder.
        /// </summary>
        public static string GetConfigPath<T>(string parentDirName = "") where T : IConfig
        {
            string path = ConfigPathBase;
            if (!string.IsNullOrEmpty(parentDirName))
            {
                path = path + parentDirName + "\\";
            }

            path = path + typeof(T).Name + ".json";
            return path;
        }

        /// <summary>
        /// Both the type and the argument are ignored, so every type shares the same registry path.
        /// </summary>
        public static string GetRegConfigPath<T>(string parentDirName = "") where T : IRegConfig
        {
            return RegConfigPathBase;
        }
    }
}
