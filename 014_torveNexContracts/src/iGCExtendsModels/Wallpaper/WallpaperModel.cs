namespace iGCExtendsModels.Wallpaper
{
    /// <summary>
    /// 壁纸类型
    /// </summary>
    public enum WallpaperType
    {
        None,
        DynamicWallpaper,
        StaticWallpaper,
        UserWallpaper
    }

    /// <summary>
    /// 壁纸标签，决定名称、菜单与推送的数据
    /// </summary>
    public enum WallpaperTagType
    {
        None,
        UserStaticWallpaper,
        BSSM,
        Cpunk,
        WXJHD,
        CatMeow,
        NightCity,
        Vulcan,
        VulcanForLive,
        Vulcan2ForLive,
        GraphicsCardMonitor,
        MotherBoardMonitor
    }

    /// <summary>
    /// 交给壁纸渲染进程显示的一张壁纸
    /// </summary>
    public class WallpaperModel
    {
        public string FolderGUID { get; set; }
        public string FileName { get; set; }
        public string ThumbnailFileName { get; set; }
        public WallpaperType WallpaperType { get; set; }
        public WallpaperTagType TagType { get; set; }
        public bool IsRGB { get; set; }
        public bool IsNormal { get; set; }
        public bool IsShowDeviceInfo { get; set; }
        public int ScreenNumber { get; set; }
        public bool IsAllScreen { get; set; }
        /// <summary>
        /// 在壁纸列表中的顺序
        /// </summary>
        public int Sort { get; set; }
    }
}
