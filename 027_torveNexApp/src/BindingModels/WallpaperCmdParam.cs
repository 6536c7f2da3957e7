/*
 * Pairs an untyped Tag with a screen index for a wallpaper command.
 */
namespace torveNex.App.BindingModels
{
    public class WallpaperCmdParam
    {
        public object Tag { get; set; }
        public int ScreenIndex { get; set; }
    }
}
