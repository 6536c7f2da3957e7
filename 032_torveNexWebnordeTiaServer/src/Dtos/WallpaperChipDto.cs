/*
 * Carries one wallpaper chip record as plain settable properties with no logic or validation.
 */
namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// Unassigned strings stay null, Sort zero and UserCompleteStatus false.
    /// </summary>
    public class WallpaperChipDto
    {
        //编号
        public string WallpaperChipId { get; set; }
        //壁纸编号
        public string WallpaperId { get; set; }
        //消消乐图片
        public string Chip { get; set; }
        //消消乐动态图片
        public string Animate { get; set; }
        //排序
        public int Sort { get; set; }
        //用户完成之后是否存储
        public bool UserCompleteStatus { get; set; }
    }
}
