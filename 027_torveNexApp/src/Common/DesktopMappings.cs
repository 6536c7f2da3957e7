/*
 * Maps detected hardware to desktop resource keys. GetDesktopResName picks a computer image key, a
 * localized device name and a background key from a SystemInfo. It calls SetbgResName for the
 * background first, so later branches can overwrite that value. SetbgResName tries the GPU series
 * against GalleryViewModel.BackgroundTypeMap and falls back to the mainboard name, where the two
 * static board lists override any map match. Notebooks get empty strings for all three outputs.
 */
using torveNex.App.BindingModels;
using torveNex.App.ViewModels.Background;
using System.Linq;

namespace torveNex.App.Common
{
    /// <summary>
    /// 映射表
    /// </summary>
    public static class DesktopMappings
    {
        /// <summary>
        /// Uppercase full mainboard names. Callers compare ToUpper() of the board name using
        /// Contains on the array, so a board matches only when its whole name equals an entry, not
        /// when it contains one as a substring.
        /// </summary>
        public static string[] OrangeMeowMBoard = new string[] {
         "COLORFIRE B650M-MEOW WIFI ORANGE",
         "COLORFIRE B760M-A MEOW WIFI D5",
         "COLORFIRE B760M-MEOW WIFI D5" };

        /// <summary>
        /// Uses the same exact-name rule as the list above. A board in this list gets the purple
        /// computer image and the "Purple" background.
        /// </summary>
        public static string[] PurpleMeowMBoard = new string[] {
        "COLORFIRE B760M-MEOW WIFI D5 PURPLE" };

        /// <summary>
        /// Checks run in a fixed order and the first hit returns: GPU and board both containing
        /// "SENNA", then both containing "ULTRA", then a board containing "PCM", then the
        /// manufacturer check. A desktop that matches none keeps "Computer" and the background from
        /// SetbgResName.
        /// </summary>
        public static void GetDesktopResName(SystemInfo systemInfo, out string computerResName, out string deviceName, out string bgResName)
        {
            // All three outputs start empty, so a case type of "Notebook" returns three empty
            // strings. A null PCCaseType fails the comparison and is treated as a desktop.
            computerResName = string.Empty;
            deviceName = string.Empty;
            bgResName = string.Empty;
            if (systemInfo.PCCaseType != "Notebook")
            {
                computerResName = "Computer";
                deviceName = Language.SystemInfoView_BS0041;
                bgResName = SetbgResName(systemInfo);
                // Both names are upper-cased below with no further null checks, so every keyword
                // branch is skipped when either is missing, leaving the defaults set above.
                if (!string.IsNullOrEmpty(systemInfo.MainboardName) && !string.IsNullOrEmpty(systemInfo.Manufacturer))
                {

                    // 如果是sennar公版型号且主板描述型号有相关关键字
                    if (!string.IsNullOrEmpty(systemInfo.NVCardSeries) && systemInfo.NVCardSeries.ToUpper().Contains("SENNA")
                      && systemInfo.MainboardName.ToUpper().Contains("SENNA"))
                    {
                        computerResName = "Senna Computer";
                        deviceName = Language.SystemInfoView_BS0068;
                        bgResName = "Senna Computer";
                        return;
                    }

                    // 如果是ultra背景型号且主板描述型号有ULTRA关键字
                    if (!string.IsNullOrEmpty(systemInfo.NVCardSeries) && systemInfo.NVCardSeries.ToUpper().Contains("ULTRA")
                        && systemInfo.MainboardName.ToUpper().Contains("ULTRA"))
                    {
                        // The background is not reassigned here, so it stays whatever SetbgResName
                        // found.
                        computerResName = "ULTRAComputer";
                        deviceName = Language.SystemInfoView_BS0055;
                        return;
                    }
                    else
                    {

                        // 如果主板描述信息有PCM关键字默认为主机
                        if (systemInfo.MainboardName.ToUpper().Contains("PCM"))
                        {
                            computerResName = "HostComputer";
                            deviceName = Language.SystemInfoView_BS0040;
                            return;
                        }

                        // Only reached when no earlier keyword matched. A manufacturer without
                        // this keyword keeps the generic "Computer" defaults.
                        if (systemInfo.Manufacturer.ToUpper().Contains("COLORFUL"))
                        {

                            // 如果显卡型号包含喵喵关键字
                            if (!string.IsNullOrEmpty(systemInfo.NVCardSeries) && systemInfo.NVCardSeries.ToUpper().Contains("MEOW"))
                            {
                                // Example: the board "colorfire b760m-meow wifi d5" upper-cases to
                                // an entry of the orange list and gets the orange image. A board
                                // in neither list falls back to the manufacturer's default image.
                                if (OrangeMeowMBoard.Contains(systemInfo.MainboardName.ToUpper()))
                                {
                                    //橙的喵喵
                                    computerResName = "OrangeComputer";
                                    deviceName = Language.SystemInfoView_BS0061;
                                }
                                else if (PurpleMeowMBoard.Contains(systemInfo.MainboardName.ToUpper()))
                                {
                                    //紫的喵喵
                                    computerResName = "PurpleComputer";
                                    deviceName = Language.SystemInfoView_BS0062;
                                }
                                else
                                {
                                    //貔貅背景
                                    computerResName = "ColorfulComputer";
                                    deviceName = Language.SystemInfoView_BS0036;
                                }
                                return;
                            }
                            else
                            {
                                //Computer:COLORFUL
                                computerResName = "ColorfulComputer";
                                deviceName = Language.SystemInfoView_BS0036;
                            }
                        }
                    }
                }
            }
        }


        public static string SetbgResName(SystemInfo systemInfo)
        {
            // Empty means "no match", and the fallback below tests for it with IsNullOrWhiteSpace.
            string bgResName = "";
            // 显卡型号【GeForce RTX 3060 Ti Ultra OC 8G-V】
            if (!string.IsNullOrEmpty(systemInfo.NVCardSeries))
            {
                bgResName = SetbgResName(systemInfo.NVCardSeries, bgResName);
            }
            if (string.IsNullOrWhiteSpace(bgResName))
            {
                //GPU没有匹配主机回退到主板去匹配背景
                if (!string.IsNullOrWhiteSpace(systemInfo.MainboardName))
                {
                    // The board name is tried against the same map only when the GPU series
                    // produced nothing.
                    bgResName = SetbgResName(systemInfo.MainboardName, bgResName);

                    // This runs after the map lookup, so an exact board-list match replaces any
                    // map result with "Orange" or "Purple".
                    if (DesktopMappings.OrangeMeowMBoard.Contains(systemInfo.MainboardName.ToUpper()))
                    {                        
                        //橙的喵喵 ORANGE
                        bgResName = "Orange";
                    }
                    else if (DesktopMappings.PurpleMeowMBoard.Contains(systemInfo.MainboardName.ToUpper()))
                    {
                        bgResName = "Purple";
                    }
                }
            }
            return bgResName;
        }

        /// <summary>
        /// 设置桌面背景名称方法
        /// </summary>
        /// <param name="name"></param>
        /// <param name="bgResName"></param>
        /// <returns></returns>
        private static string SetbgResName(string name, string bgResName)
        {
            // Upper-cases the name but not the map keys, so only keys written in uppercase can
            // ever match.
            string nvCardName = name.ToUpper();
            // Returns the value of the first key contained in the name, in the map's enumeration
            // order, so overlapping keys resolve to whichever comes first. With no hit, the
            // passed-in default comes back unchanged.
            foreach (var item in GalleryViewModel.BackgroundTypeMap)
            {
                // 是否显卡系列型号包含关键字
                if (nvCardName.Contains(item.Key))
                {
                    return item.Value;
                }
            }
            return bgResName;
        }
    }
}
