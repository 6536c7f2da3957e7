/*
 * Builds file locations under the temp folder and the application base directory, plus a registry
 * key path, as static strings set once at type initialization.
 */
using System.IO;
using torveNex.ConfigManager;

namespace torveNex
{
    public class SpecialPath
    {
        public static readonly string TempDir = Path.GetTempPath() + "torveNex" + @"\";
        public static readonly string DataRootDir = System.AppDomain.CurrentDomain.BaseDirectory + "CCData" + @"\";
        public static readonly string ConfigPathBase = DataRootDir + @"Configs\";
        public static readonly string RegConfigPathBase = @"SOFTWARE\Colorful\torveNex";
        public static readonly string AppLogPath = DataRootDir + @"Logs\torveNexLog.txt";
        public static readonly string ServiceLogPath = DataRootDir + @"Logs\ServiceLog.txt";
        public static readonly string ThumbnailPath = DataRootDir + @"Thumbnails\";

        /// <summary>
        /// For a config type named Foo and parentDirName "Sub", returns ConfigPathBase +
        /// "Sub\Foo.json"; a null or empty parentDirName skips the subfolder.
        /// </summary>
        public static string GetConfigPath<T>(string parentDirName = "") where T : IConfig
        {
            string path = ConfigPathBase;
            if (!string.IsNullOrEmpty(parentDirName))
            {
                path += parentDirName + @"\";
            }
            path += typeof(T).Name + @".json";
            return path;
        }
        public static string GetRegConfigPath<T>(string parentDirName = "") where T : IRegConfig
        {
            // Neither T nor parentDirName affects the result, so every IRegConfig type shares this
            // one key.
            return RegConfigPathBase;
        }
    }
}
