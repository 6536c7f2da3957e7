namespace iGCExtendsModels.Wallpaper
{
    /// <summary>
    /// A message to the wallpaper program: the action and what it acts on (a WallpaperModel for Start).
    /// </summary>
    public class InOutMsgWallpaper
    {
        public string Action { get; set; }
        public object Connect { get; set; }
    }
}
