namespace torveNex.App.Views.PlayerClub.Jigsaw
{
    /// <summary>
    /// The jigsaw wallpapers that have a receive animation; None plays none.
    /// </summary>
    public enum WallpaperType
    {
        None,
        CVN,
        GeekArmed1,
        GeekArmed2,
        GeekArmed3,
        GeekArmed4,
        GeekArmed5,
        GeekArmed6,
        Colorfire
    }
}
