/*
 * Keeps wallpaper choices: how many screens, which wallpaper is checked by GUID, the wallpaper
 * library, and one entry per screen. Each library entry and each screen entry records GUID, type,
 * file URI and whether its RGB or normal form is on; screen entries add a screen number.
 * CheckedGUID stays null in free mode.
 */
using torveNex.Contracts.Wallpaper;
using System.Collections.Generic;

namespace torveNex.ConfigManager.Configs
{
    /// <summary>
    /// ScreenNumber defaults to 1 while ScreenWallpapers starts empty, so the count and the list
    /// are set independently.
    /// </summary>
    public class WallpaperConfig : IConfig
    {
        /// <summary>
        /// 壁纸屏幕数
        /// </summary>
        public int ScreenNumber { get; set; } = 1;

        /// <summary>
        /// 选中壁纸的GUID，自由模式下为空
        /// </summary>
        public string CheckedGUID { get; set; } = null;

        /// <summary>
        /// 壁纸列表
        /// </summary>
        public List<WallpaperConfigModel> WallpaperList { get; set; } = new List<WallpaperConfigModel>();

        /// <summary>
        /// 每个屏幕的壁纸信息
        /// </summary>
        public List<WallpaperScreenConfigModel> ScreenWallpapers { get; set; } = new List<WallpaperScreenConfigModel>();
    }

    /// <summary>
    /// New entries start with GUID and FileURI null, normal wallpaper on and RGB off, the same
    /// defaults as a per-screen entry.
    /// </summary>
    public class WallpaperConfigModel
    {
        /// <summary>
        /// 壁纸的GUID
        /// </summary>
        public string GUID { get; set; } = null;
        /// <summary>
        /// 壁纸类型
        /// </summary>
        public WallpaperItemType ItemType { get; set; }
        /// <summary>
        /// 壁纸文件地址
        /// </summary>
        public string FileURI { get; set; } = null;
        /// <summary>
        /// rgb壁纸是否打开
        /// </summary>
        public bool IsRGBChecked { get; set; } = false;
        /// <summary>
        /// 普通壁纸是否打开
        /// </summary>
        public bool IsNormalChecked { get; set; } = true;
    }

    /// <summary>
    /// 每个屏幕壁纸配置信息
    /// </summary>
    public class WallpaperScreenConfigModel
    {
        /// <summary>
        /// 屏幕编号
        /// </summary>
        public int ScreenNumber { get; set; }

        /// <summary>
        /// 壁纸的GUID
        /// </summary>
        public string GUID { get; set; } = null;
        
        /// <summary>
        /// 壁纸类型
        /// </summary>
        public WallpaperItemType ItemType { get; set; }
        
        /// <summary>
        /// 壁纸文件地址
        /// </summary>
        public string FileURI { get; set; } = null;
        
        /// <summary>
        /// rgb壁纸是否打开
        /// </summary>
        public bool IsRGBChecked { get; set; } = false;
        
        /// <summary>
        /// 普通壁纸是否打开
        /// </summary>
        public bool IsNormalChecked { get; set; } = true;
    }
}
