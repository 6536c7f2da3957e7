namespace iGCExtendsModels.Wallpaper
{
    /// <summary>
    /// 发给壁纸程序的动作
    /// </summary>
    public enum InOutActionEnumWallpaper
    {
        Start
    }
}
