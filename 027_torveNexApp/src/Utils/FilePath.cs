/*
 * Static paths for the plugin, VPet and resource folders, built from the process working directory
 * when the class is first used, plus a check for running processes by name.
 */
using System.Diagnostics;

namespace torveNex.App.Utils
{
    public class FilePath
    {
       
       /// <summary>
       /// Returns true as soon as one process with the name exists, so the loop body runs at most
       /// once.
       /// </summary>
       public static bool GetProcessesByName(string AppName)
       {
            Process[] processes = Process.GetProcessesByName(AppName);
            foreach (var item in processes)
            {
                return true;
            }
            return false;
       }
       public static string AppName = "IGCVPet";
       /// <summary>
       /// PluginDirPath has no trailing separator, unlike the base-directory paths used in
       /// DownloadExtendInfo.
       /// </summary>
       public static string PluginDirPath = System.IO.Directory.GetCurrentDirectory() + @"\Plugin";
        public static string DirPath = System.IO.Directory.GetCurrentDirectory() + @"\Plugin\iGCVPet";

        public static string VPetFilePath = System.IO.Directory.GetCurrentDirectory() + @"\Plugin\iGCVPet\IGCVPet.exe";

        public static string ResourcePath = System.IO.Directory.GetCurrentDirectory() + @"\Resource";
    }
}
