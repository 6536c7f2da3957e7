namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 用户获得壁纸碎片DTO
    /// </summary>
    public class UserWallpaperChipDto
    {
        /// <summary>
        /// 壁纸ID
        /// </summary>
        public string WallpaperId { get; set; }
        /// <summary>
        /// 壁纸碎片ID
        /// </summary>
        public string WallpaperChipId { get; set; }
        /// <summary>
        /// 碎片
        /// </summary>
        public string Chip { get; set; }
        /// <summary>
        /// 碎片图像
        /// </summary>
        public string Animate { get; set; }
        /// <summary>
        /// 碎片获得状态
        /// </summary>
        public bool UserCompleteStatus { get; set; }
        /// <summary>
        /// 壁纸碎片排序
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 用户壁纸碎片ID
        /// </summary>
        public string UserWallpaperChipId { get; set; }
    }
}
