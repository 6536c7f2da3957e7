/*
 * The built-in wallpapers of the wallpaper extension, in list order. Each lives in its folder under
 * the extension's Resource folder (FolderGUID), starts from FileName and shows ThumbnailFileName on
 * its card. A system static picture's folder and picture are named by its id (the user's own
 * pictures share another folder, which the wallpaper page clears of unused files). The extension's
 * own folder names are not in this tree: the live wallpapers' folders are named after their tags
 * here, and the pack must use the same names.
 */
using System.Collections.Generic;

namespace iGCExtendsModels.Wallpaper
{
    public static class WallpaperInfoModel
    {
        public static List<WallpaperModel> InfoList { get; } = new List<WallpaperModel>
        {
            Live(WallpaperTagType.NightCity, 1),
            Live(WallpaperTagType.VulcanForLive, 2, "main.html"),
            Live(WallpaperTagType.Vulcan2ForLive, 3, "main.html"),
            Live(WallpaperTagType.GraphicsCardMonitor, 4),
            Live(WallpaperTagType.MotherBoardMonitor, 5),
            Live(WallpaperTagType.BSSM, 6),
            Live(WallpaperTagType.Cpunk, 7),
            Live(WallpaperTagType.WXJHD, 8),
            Live(WallpaperTagType.CatMeow, 9),
            Static("A3F1C7D9-5E2B-4A68-9F2D-1C6E8B0A5D34", 10),
            Static("C8D2A4F0-6B1E-4C7A-8D93-5F0E2A1B7C46", 11),
            Static("E1B7F3A5-9C40-4D2E-A6F8-3B5D7E9A1C02", 12),
            Static("7F2C9E1A-4B6D-48F0-9A35-D1E7C2B8F604", 13),
            Static("5D8A1F6C-2E7B-4F90-B3A6-C9E1D4F7A205", 14),
            Static("B6E4C1A9-3F8D-4A25-9C70-E2B5D7F1A638", 15),
            Static("2A9F6D3B-8C41-4E7A-B5D0-F1C6E9A2B734", 16),
            Static("D4C8E7A1-5B2F-46D9-8A03-6F1E9C2B5A70", 17),
            Static("9E5B2D7C-1A4F-4C80-B6E3-A7D2F9C1E508", 18),
            Static("F0A7C2E5-6D1B-4F38-9E4A-B2C8D5F1A973", 19),
        };

        private static WallpaperModel Live(WallpaperTagType tagType, int sort, string fileName = "index.html") => new WallpaperModel
        {
            FolderGUID = tagType.ToString(),
            FileName = fileName,
            ThumbnailFileName = "thumbnail.png",
            WallpaperType = WallpaperType.DynamicWallpaper,
            TagType = tagType,
            Sort = sort
        };

        private static WallpaperModel Static(string pictureName, int sort) => new WallpaperModel
        {
            FolderGUID = pictureName,
            FileName = "index.html",
            ThumbnailFileName = pictureName + ".png",
            WallpaperType = WallpaperType.StaticWallpaper,
            TagType = WallpaperTagType.UserStaticWallpaper,
            Sort = sort
        };
    }
}
