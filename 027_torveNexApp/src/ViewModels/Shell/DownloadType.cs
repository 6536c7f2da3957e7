/*
 * Downloadable item kinds numbered from 1, so a default 0 matches no member.
 */
namespace torveNex.App.ViewModels.Shell
{
    public enum DownloadType
    {
        iGCExWallpaper = 1,
        iGCVPet = 2,
        iGCWebBrowser = 3,
        nordeTiaEsports = 4,
        ColorHub = 5,
        Colorful3DIY = 6,
        ColorNexus = 7
    }
}
