/*
 * The extensions of the download centre, one DownloadExtendInfo each (named as the server's
 * extension types, DownloadType). The download centre loads them when it is made; IsAllNew is
 * true while every loaded one is installed and current, and IsAllNewEventChanged tells when that
 * may have changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using iGCExtendsModels;
using torveNex.Web.nordeTiaServer;

namespace torveNex.App.Utils
{
    public static class DownloadCenter
    {
        public static DownloadExtendInfo iGCExWallpaper;
        public static DownloadExtendInfo iGCVPet;
        public static DownloadExtendInfo iGCWebBrowser;
        public static DownloadExtendInfo nordeTiaEsports;
        public static DownloadExtendInfo ColorHub;
        public static DownloadExtendInfo Colorful3DIY;

        private static readonly List<DownloadExtendInfo> loaded = new List<DownloadExtendInfo>();

        public static event EventHandler<object> IsAllNewEventChanged;

        public static bool IsAllNew => loaded.All(d => d.DownloadInfo.IsNew);

        public static void LoadiGCExWallpaper(IiGameServerClient client) => Load(ref iGCExWallpaper, client, ViewModels.Shell.DownloadType.iGCExWallpaper);

        public static void LoadiGCVPet(IiGameServerClient client) => Load(ref iGCVPet, client, ViewModels.Shell.DownloadType.iGCVPet);

        public static void LoadiGCWebBrowser(IiGameServerClient client) => Load(ref iGCWebBrowser, client, ViewModels.Shell.DownloadType.iGCWebBrowser);

        public static void LoadiGameEsports(IiGameServerClient client) => Load(ref nordeTiaEsports, client, ViewModels.Shell.DownloadType.nordeTiaEsports);

        public static void LoadColorHub(IiGameServerClient client) => Load(ref ColorHub, client, ViewModels.Shell.DownloadType.ColorHub);

        public static void LoadColorful3DIY(IiGameServerClient client) => Load(ref Colorful3DIY, client, ViewModels.Shell.DownloadType.Colorful3DIY);

        private static void Load(ref DownloadExtendInfo info, IiGameServerClient client, ViewModels.Shell.DownloadType downloadType)
        {
            if (info != null)
            {
                return;
            }
            string extendType = ((int)downloadType).ToString();
            info = new DownloadExtendInfo(client);
            info.Load(extendType, ExtendProcessInfo.AppNames[extendType]);
            info.DownloadInfo.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(DownloadInfo.IsNew))
                {
                    IsAllNewEventChanged?.Invoke(sender, IsAllNew);
                }
            };
            loaded.Add(info);
        }
    }
}
