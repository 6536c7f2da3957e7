/*
 * Holds the list of local custom AI images, each a thumbnail path paired with a keyword; the list
 * itself starts null.
 */
using torveNex.ConfigManager.Configs;
using System.Collections.Generic;

namespace torveNex.ConfigManager.Configs
{
    public class AIDrawConfig : IConfig
    {
        public List<AICusImageModel> AICusImages { get; set; }
    }

    /// <summary>
    /// 本地AI自定义图
    /// </summary>
    public class AICusImageModel
    {
        public string ThumbnailPath { get; set; }
        public string Keyword { get; set; }
    }
}
