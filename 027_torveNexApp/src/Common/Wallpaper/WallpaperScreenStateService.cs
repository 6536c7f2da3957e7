/*
 * Keeps per-screen wallpaper assignments in WallpaperConfig. WallpaperList holds one option per
 * GUID, and ScreenWallpapers holds one entry per screen number, with a copy of the option's type,
 * file and effect flags taken at assignment time. The older single-selection fields, CheckedGUID
 * and ScreenNumber, are migrated into ScreenWallpapers the first time it is empty.
 * SaveCheckedGuidFromAssignments writes them back from the assignments. Queries take a
 * monitorCount and ignore screens outside 1 to monitorCount.
 */
using System.Collections.Generic;
using System.Linq;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.Wallpaper;

namespace torveNex.App.Common.Wallpaper
{
    public class WallpaperScreenStateService
    {
        public void EnsureScreenWallpaperConfig(WallpaperConfig config, int monitorCount)
        {
            if (config.ScreenWallpapers == null)
            {
                config.ScreenWallpapers = new List<WallpaperScreenConfigModel>();
            }

            // A non-empty list means the migration is done. Without a CheckedGUID there is nothing
            // to migrate, so the list stays empty.
            if (config.ScreenWallpapers.Count > 0 || string.IsNullOrEmpty(config.CheckedGUID))
            {
                return;
            }

            var option = GetWallpaperOptionConfig(config, config.CheckedGUID);
            // Zero or negative values count as screen 1. For example, ScreenNumber 0 with
            // CheckedGUID set creates a single entry for screen 1.
            var legacyScreen = config.ScreenNumber <= 0 ? 1 : config.ScreenNumber;

            // 999 assigns the wallpaper to every monitor. With monitorCount 3 it creates entries
            // for screens 1, 2 and 3; with monitorCount 0 it creates none, and the migration runs
            // again on the next call.
            if (legacyScreen == 999)
            {
                for (int screen = 1; screen <= monitorCount; screen++)
                {
                    SaveScreenWallpaper(config, screen, config.CheckedGUID, option);
                }
            }
            else
            {
                SaveScreenWallpaper(config, legacyScreen, config.CheckedGUID, option);
            }
        }

        public WallpaperConfigModel GetWallpaperOptionConfig(WallpaperConfig config, string guid)
        {
            if (config == null || string.IsNullOrEmpty(guid) || config.WallpaperList == null)
            {
                return null;
            }

            // Returns the first option with this GUID, or null when none matches.
            return config.WallpaperList.FirstOrDefault(p => p.GUID == guid);
        }

        public WallpaperConfigModel SaveWallpaperOption(WallpaperConfig config, string guid, WallpaperItemType itemType, string fileUri, bool isNormalChecked, bool isRgbChecked)
        {
            if (config == null || string.IsNullOrEmpty(guid))
            {
                return null;
            }

            if (config.WallpaperList == null)
            {
                config.WallpaperList = new List<WallpaperConfigModel>();
            }

            // Inserts or updates by GUID, so each GUID keeps at most one option added here, and
            // its fields are overwritten on every save.
            var option = GetWallpaperOptionConfig(config, guid);
            if (option == null)
            {
                option = new WallpaperConfigModel { GUID = guid };
                config.WallpaperList.Add(option);
            }

            option.ItemType = itemType;
            option.FileURI = fileUri;
            option.IsNormalChecked = isNormalChecked;
            option.IsRGBChecked = isRgbChecked;

            return option;
        }

        public void SaveScreenWallpaper(WallpaperConfig config, int screenNumber, string guid, WallpaperConfigModel option)
        {
            if (config == null || screenNumber <= 0 || string.IsNullOrEmpty(guid))
            {
                return;
            }

            if (config.ScreenWallpapers == null)
            {
                config.ScreenWallpapers = new List<WallpaperScreenConfigModel>();
            }

            // Inserts or updates by screen number, so a screen gets a single entry here and the
            // GUID on it is replaced.
            var screenConfig = config.ScreenWallpapers.FirstOrDefault(p => p.ScreenNumber == screenNumber);
            if (screenConfig == null)
            {
                screenConfig = new WallpaperScreenConfigModel { ScreenNumber = screenNumber };
                config.ScreenWallpapers.Add(screenConfig);
            }

            screenConfig.GUID = guid;
            // With no option, the entry gets type undefined, a null file, Normal on and RGB off.
            screenConfig.ItemType = option == null ? WallpaperItemType.undefined : option.ItemType;
            screenConfig.FileURI = option == null ? null : option.FileURI;
            screenConfig.IsNormalChecked = option == null || option.IsNormalChecked;
            screenConfig.IsRGBChecked = option != null && option.IsRGBChecked;
        }

        public void ClearScreenWallpaper(WallpaperConfig config, int screenNumber)
        {
            if (config == null || config.ScreenWallpapers == null)
            {
                return;
            }

            // Removes every entry for that screen, including duplicates.
            config.ScreenWallpapers.RemoveAll(p => p.ScreenNumber == screenNumber);
        }

        public List<int> GetAssignedScreens(WallpaperConfig config, string guid, int monitorCount)
        {
            // Runs the legacy migration first, so older configs still report their screens.
            EnsureScreenWallpaperConfig(config, monitorCount);

            if (string.IsNullOrEmpty(guid) || config.ScreenWallpapers == null)
            {
                return new List<int>();
            }

            // Keeps only screens from 1 to monitorCount, removes duplicates and sorts. For
            // example, entries for screens 3, 1, 1 and 5 with monitorCount 4 give [1, 3].
            return config.ScreenWallpapers
                .Where(p => p.ScreenNumber > 0 && p.ScreenNumber <= monitorCount && p.GUID == guid)
                .Select(p => p.ScreenNumber)
                .Distinct()
                .OrderBy(p => p)
                .ToList();
        }

        public bool IsWallpaperAssigned(WallpaperConfig config, string guid, int monitorCount)
        {
            return GetAssignedScreens(config, guid, monitorCount).Count > 0;
        }

        public bool IsScreenUsingWallpaper(WallpaperConfig config, int screenNumber, string guid, int monitorCount)
        {
            // Does not run the migration, so a config that has not been migrated yet returns false
            // here.
            if (config == null || screenNumber <= 0 || screenNumber > monitorCount || string.IsNullOrEmpty(guid) || config.ScreenWallpapers == null)
            {
                return false;
            }

            return config.ScreenWallpapers.Any(p => p.ScreenNumber == screenNumber && p.GUID == guid);
        }

        public void UpdateAssignedScreensEffect(WallpaperConfig config, string guid, bool isRgb)
        {
            if (config == null || config.ScreenWallpapers == null)
            {
                return;
            }

            // Sets RGB and Normal as opposites on every entry for this GUID, including screens
            // beyond the current monitor count.
            foreach (var screenConfig in config.ScreenWallpapers.Where(p => p.GUID == guid))
            {
                screenConfig.IsRGBChecked = isRgb;
                screenConfig.IsNormalChecked = !isRgb;
            }
        }

        public void SaveCheckedGuidFromAssignments(WallpaperConfig config)
        {
            if (config == null)
            {
                return;
            }

            // Takes the lowest-numbered screen that has a non-empty GUID. For example, screen 1
            // with an empty GUID and screen 2 with "b" give CheckedGUID "b" and ScreenNumber 2.
            var first = config.ScreenWallpapers == null
                ? null
                : config.ScreenWallpapers.OrderBy(p => p.ScreenNumber).FirstOrDefault(p => !string.IsNullOrEmpty(p.GUID));

            config.CheckedGUID = first == null ? null : first.GUID;
            // With no assignment, CheckedGUID becomes null and ScreenNumber becomes 1. A null
            // CheckedGUID makes the migration skip on its next call.
            config.ScreenNumber = first == null ? 1 : first.ScreenNumber;
        }

        public bool HasAnyRgbScreen(WallpaperConfig config, int monitorCount)
        {
            EnsureScreenWallpaperConfig(config, monitorCount);
            // After the migration the list is non-null. Entries for screens beyond monitorCount
            // are counted here as well.
            return config.ScreenWallpapers.Any(p => p.IsRGBChecked);
        }
    }
}
