/*
 * Keeps the selected background by index and by name, the user's custom images, a global opacity
 * and the list of skin arguments supported. Each CusImage carries its own index, skin type,
 * opacity and deletion flag.
 */
using System.Collections.Generic;

namespace torveNex.ConfigManager.Configs
{
    public class BackgroundConfig : IConfig
    {
        public BackgroundConfig()
        {

        }

        /// <summary>
        /// Starts at 0, the first entry, while SelectIndexName starts null.
        /// </summary>
        public int SelectedIndex { get; set; } = 0;

        public List<CusImage> CusImages { get; set; } = new List<CusImage>();

        public string SelectIndexName { get; set; }

        /// <summary>
        /// 全局背景应用透明度
        /// </summary>
        public double AllBackgroundOpacity { get; set; } = 1;

        /// <summary>
        /// 皮肤支持的arg参数
        /// </summary>
        public List<string> BackgroundTypes { get; set; } = new List<string>();
    }
    public class CusImage
    {
        public int Index { get; set; }

        public string Name { get; set; }

        public string ThumbnailPath { get; set; }

        public string ThumbnailPathImgSource { get; set; }

        public bool IsDelete { get; set; }

        public int SkinType { get; set; }

        public string SelectIndexName { get; set; }

        /// <summary>
        /// 皮肤背景应用的透明度, 按照皮肤的
        /// </summary>
        public double BackgroundOpacity { get; set; }
    }
}
