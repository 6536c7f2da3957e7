namespace torveNex.Contracts.Wallpaper
{
    /// <summary>
    /// Add at 3 sits beside real wallpaper kinds, so code that walks all members meets it too; keep
    /// the numbers fixed for stored values.
    /// </summary>
    public enum WallpaperItemType
    {
        /// <summary>
        /// RGB
        /// </summary>
        RGB = 0,
        /// <summary>
        /// Vedio
        /// </summary>
        Vedio = 1,
        /// <summary>
        /// Static
        /// </summary>
        Static = 2,
        /// <summary>
        /// Add
        /// </summary>
        Add = 3,
        /// <summary>
        /// Dynamic: the wallpaper page's name for a live (video/web) wallpaper
        /// </summary>
        Dynamic = Vedio,
        /// <summary>
        /// User
        /// </summary>
        User = 4,
        /// <summary>
        /// No kind known (a screen's wallpaper saved without its options)
        /// </summary>
        undefined = 5,
    }
}
