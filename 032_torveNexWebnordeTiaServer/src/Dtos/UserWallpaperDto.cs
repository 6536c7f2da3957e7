using System.Collections.Generic;

namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 用户壁纸DTO
    /// </summary>
    public class UserWallpaperDto
    {
        /// <summary>
        /// 壁纸ID
        /// </summary>
        public string WallpaperId { get; set; }
        /// <summary>
        /// 壁纸名称
        /// </summary>
        public string WallpaperTitle { get; set; }
        /// <summary>
        /// 壁纸描述
        /// </summary>
        public string WallpaperDescription { get; set; }
        /// <summary>
        /// 壁纸
        /// </summary>
        public string Wallpaper { get; set; }
        /// <summary>
        /// 壁纸动效
        /// </summary>
        public string Animate { get; set; }
        /// <summary>
        /// 头像框
        /// </summary>
        public string AvatarFrame { get; set; }
        /// <summary>
        /// 壁纸排序
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 壁纸完成状态
        /// </summary>
        public bool CompleteStatus { get; set; }
        /// <summary>
        /// 壁纸兑换状态
        /// </summary>
        public bool WallpaperExchangeStatus { get; set; }
        /// <summary>
        /// 壁纸碎片数量
        /// </summary>
        public int WallpaperChipNumber { get; set; }
        /// <summary>
        /// 壁纸碎片列表
        /// </summary>
        public List<UserWallpaperChipDto> UserWallpaperChipList { get; set; }
    }
}
