/*
 * Three small view-model contracts: a LoadEffect event, a SaveSafeTime call, and opening a
 * wallpaper menu by guid string.
 */
using torveNex.App.ViewModels;

namespace torveNex.App.ViewModelInterface
{
    public interface IMBoardOverclockingViewModel
    {
        event LoadEffect LoadEffect;
    }

    public interface IOverclockingViewModel
    {
        void SaveSafeTime();
    }

    public interface IWallpaperViewModel
    {
        void OpenWallpaperMenu(string guid);
    }
}
