/*
 * Declares a service contract with setup, teardown and displaying a WallpaperModel.
 */
using iGCExtendsModels.Wallpaper;

namespace torveNex.Contracts.Wallpaper
{
    public interface IWallpaperAPIService
    {
        void Init();
        void Uninit();
        void Show(WallpaperModel model);
    }
}
