using System.Collections.Generic;

namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 壁纸DTO
    /// </summary>
    public class WallpaperDto
    {
        /// <summary>
        /// 数据ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 壁纸名称
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 壁纸描述
        /// </summary>
        public string Description { get; set; }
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
        /// 壁纸碎片列表
        /// </summary>
        public List<JackpotDto> WallpaperChips { get; set; }

    }
}
