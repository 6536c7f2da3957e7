namespace iGCExtendsModels.Wallpaper
{
    /// <summary>
    /// The action text that a message to the wallpaper program carries.
    /// </summary>
    public static class InOutAcitonWallpaper
    {
        public static string Get(InOutActionEnumWallpaper action) => action.ToString();
    }
}
