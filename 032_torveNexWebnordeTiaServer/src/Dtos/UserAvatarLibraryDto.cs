namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    ///  用户头像库
    /// </summary>
    public class UserAvatarLibraryDto
    {
        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 头像URL
        /// </summary>
        public string HeadImg { get; set; }
        /// <summary>
        /// 头像类别
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 动态头像url地址
        /// </summary>
        public string LiveWallpaper { get; set; }
    }
}
