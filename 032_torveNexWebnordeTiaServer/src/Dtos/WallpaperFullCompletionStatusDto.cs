namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 用户壁纸是否完全完成状态DTO
    /// </summary>
    public class WallpaperFullCompletionStatusDto
    {
        /// <summary>
        /// 用户壁纸是否完全完成状态
        /// </summary>
        public bool IsFullCompletion { get; set; }
    }
}
