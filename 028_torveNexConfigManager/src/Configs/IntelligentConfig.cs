/*
 * Holds three separate app lists for automatic recognition, for gaming, office and standby scenes,
 * each entry naming an app, its file path and its process name. All three lists start empty rather
 * than null.
 */
using System.Collections.Generic;

namespace torveNex.ConfigManager.Configs
{
    public class IntelligentConfig : IConfig
    {
        /// <summary>
        /// 游戏智能识别绑定数据
        /// </summary>
        public List<AppBindingModel> GameBindingModels { get; set; } = new List<AppBindingModel>();
        /// <summary>
        /// 办公智能识别绑定数据
        /// </summary>
        public List<AppBindingModel> WorkBindingModels { get; set; } = new List<AppBindingModel>();
        /// <summary>
        /// 待机智能识别绑定数据
        /// </summary>
        public List<AppBindingModel> StandbyBindingModels { get; set; } = new List<AppBindingModel>();
    }

    public class AppBindingModel
    {
        /// <summary>
        /// The only constructor takes all three values, so every entry is built with them supplied.
        /// </summary>
        public AppBindingModel(string appName, string filePath, string processName)
        {
            AppName = appName;
            FilePath = filePath;
            ProcessName = processName;
        }

        public string AppName { get; set; }

        public string FilePath { get; set; }

        public string ProcessName { get; set; }
    }
}
