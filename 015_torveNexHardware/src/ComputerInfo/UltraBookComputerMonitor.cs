/*
 * Collects descriptions of the displays, system disk, graphics cards, CPU, mainboard, memory and
 * general system load, and turns them into contract objects. It draws on the HwinfoMonitor sensor
 * snapshot once Load has succeeded, and otherwise on WmicMonitor or direct WMI queries. Load must
 * run before the sensor-based branches are taken: it loads the sensor API, then the card library,
 * caches the enumerated cards, and only then sets the flag that IsLoadHWAPI exposes. UnLoad clears
 * the flag and tears both down. A single lock guards the flag and the card cache, while the
 * getters read the sensor snapshot without it. Raw strings are shortened along the way: first
 * words are kept, unit text is stripped, corporate suffixes are cut and vendor names are
 * normalised.
 */
using evreNia.NVAPI.CSharp;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.Hardware.StaticData;
using DiskInfo = torveNex.Contracts.Hardware.StaticData.DiskInfo;
using torveNex.Hardware.ComputerInfo.HwInfo;
using torveNex.Hardware.ComputerInfo.Wmic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;

namespace torveNex.Hardware.ComputerInfo
{
    /// <summary>
    /// IComputerMonitor implementation whose getters read IsLoadHWAPI on every call to choose their
    /// data source, so the same getter can return richer or sparser objects before and after Load.
    /// </summary>
    public class UltraBookComputerMonitor : IComputerMonitor
    {
        #region UltraBook相关属性定义

        /// <summary>
        /// Public, so callers can reach the sensor wrapper directly. Its HWComputerInfo snapshot
        /// supplies the monitor, card, CPU, board and memory values read below.
        /// </summary>
        public UltrabookHwinfoMonitor HwinfoMonitor;
        /// <summary>
        /// WMI-based source used for display mode details, for GetSystemInfo on every call, and as
        /// the fallback for cards, CPU, board and memory when the sensor API is not loaded.
        /// </summary>
        WmicMonitor WmicMonitor;
        /// <summary>
        /// True only between a successful Load and the next UnLoad, and written only while
        /// _stateLock is held.
        /// </summary>
        private bool _isLoadHWAPI;
        /// <summary>
        /// Takes the same lock as Load and UnLoad, so a reader on another thread waits for a load
        /// or unload in progress instead of seeing it half done.
        /// </summary>
        public bool IsLoadHWAPI { get { lock (_stateLock) { return _isLoadHWAPI; } } }

        #endregion UltraBook相关属性定义
        /// <summary>
        /// Both helpers are created here. GetDisplayInfos can only see a null HwinfoMonitor if a
        /// caller later overwrites the public field.
        /// </summary>
        public UltraBookComputerMonitor() {
            HwinfoMonitor = new UltrabookHwinfoMonitor();
            WmicMonitor = new WmicMonitor();
        }
        /// <summary>
        /// A second call returns at once. The flag is set last, so if LoadHWAPI returns false
        /// nothing else is loaded and a later call can try again.
        /// </summary>
        public void Load()
        {
            lock (_stateLock)
            {
                if (_isLoadHWAPI) return;
                if (!HwinfoMonitor.LoadHWAPI()) return;
                evreNia.NVAPI.CSharp.NvCard.LoadNVAPI();
                // Replaces the cached list with the freshly enumerated cards. GetGPUInfos later
                // uses the first entry's name.
                NvCards = evreNia.NVAPI.CSharp.NvCard.EnumNvCard();
                _isLoadHWAPI = true;
            }
        }

        /// <summary>
        /// Does nothing unless loaded. Because the flag is cleared inside the lock before teardown,
        /// calls that follow take the WMI branches rather than reading data that is being released.
        /// </summary>
        public void UnLoad()
        {
            lock (_stateLock)
            {
                if (!_isLoadHWAPI) return;
                _isLoadHWAPI = false;
                // 卸载 HWiNFO 和 NVAPI
                HwinfoMonitor.hWrapper.DeInit();
                evreNia.NVAPI.CSharp.NvCard.UnloadNVAPI();
                // 清空缓存
                NvCards.Clear();
            }
        }
        /// <summary>
        /// 获取主机的所有显示器信息
        /// </summary>
        /// <returns></returns>
        public List<DisplayInfo> GetDisplayInfos()
        {
            // Returns null, not an empty list, when there is no sensor snapshot. Unlike the other
            // getters, this one does not consult IsLoadHWAPI.
            if (HwinfoMonitor == null) return null;
            if (HwinfoMonitor.HWComputerInfo == null) return null;
            var displayInfos = new List<DisplayInfo>();

            // Stays null if the WMI query throws, and that selects the fallback naming branch
            // further down.
            List<DisplayDetails> displayDetails = null;
            if (WmicMonitor != null)
            {
                try
                {
                    displayDetails = WmicMonitor.GetDisplayDetails();
                }
                catch (Exception)
                {
                }
            }
            // One DisplayInfo is produced per sensor monitor entry, in list order, whether or not
            // any WMI detail matched it.
            foreach (var item in HwinfoMonitor.HWComputerInfo.HW_MonitorList)
            {
                var displayInfo = new DisplayInfo();
                if (!string.IsNullOrEmpty(item.HW_Monitor_Nanufacturere))
                {
                    // Keeps only the first space-separated word, e.g. "ABC Display Corp" gives
                    // "ABC".
                    var splitResult = item.HW_Monitor_Nanufacturere.Split(' ');
                    if (splitResult != null && splitResult.Length > 0)
                    {
                        displayInfo.Nanufacturere = splitResult.First();
                    }
                }
                // A parse failure inside this block (such as a size without a space, or
                // non-numeric text) skips the monitor's remaining fields, but the partly filled
                // entry is still added.
                try
                {
                    if (displayDetails != null && displayDetails.Count > 0)
                    {
                        // Every WMI entry is tested. If more than one matches, the later entry's
                        // refresh rate, resolution and size overwrite the earlier ones.
                        foreach (var displayDetail in displayDetails)
                        {
                            if (!string.IsNullOrEmpty(item.HW_Monitor_Name))
                            {
                                // A match is found when the WMI monitor ID appears in the sensor
                                // name, or otherwise in the Manuf text. Manuf is only consulted
                                // when the name lacks the ID.
                                if (item.HW_Monitor_Name.Contains(displayDetail.MonitorID) || (item.HW_Monitor_Manuf.Contains(displayDetail.MonitorID)))
                                {
                                    displayInfo.CurrentRefreshRate = displayDetail.RefreshRate;
                                    displayInfo.ResolutionRatioX = displayDetail.ResolutionX;
                                    displayInfo.ResolutionRatioY = displayDetail.ResolutionY;
                                    if (!string.IsNullOrEmpty(item.HW_Monitor_Size_Length) && !string.IsNullOrEmpty(item.HW_Monitor_Size_Width))
                                    {
                                        //尺寸
                                        var width = item.HW_Monitor_Size_Width.Substring(0, item.HW_Monitor_Size_Width.IndexOf(' '));
                                        var length = item.HW_Monitor_Size_Length.Substring(0, item.HW_Monitor_Size_Length.IndexOf(' '));
                                        double cosWidth = Convert.ToDouble(width);
                                        double cosLength = Convert.ToDouble(length);
                                        if (cosWidth > 0 && cosLength > 0)
                                        {
                                            // The edge lengths are treated as centimeters. Width
                                            // "34 cm" and length "19 cm" give sqrt(1156 + 361) ≈
                                            // 38.95, which divided by 2.54 is ≈ 15.33, stored as
                                            // 15.3 inches.
                                            double diagonal = Math.Sqrt(cosLength * cosLength + cosWidth * cosWidth);
                                            displayInfo.DisplaySize = (float)Math.Round(diagonal / 2.54, 1);
                                        }
                                    }
                                    // The name is built from the first word of Name_2 plus Manuf,
                                    // unless Manuf already contains that word ignoring case. For
                                    // example, "ABC Monitor" with "XY27" gives "ABC XY27", while
                                    // "ABC Monitor" with "abc XY27" gives just "abc XY27".
                                    if (!string.IsNullOrEmpty(item.HW_Monitor_Name_2))
                                    {
                                        int index = item.HW_Monitor_Name_2.IndexOf(' ');
                                        // With no space, a space at index 0 (giving an empty
                                        // word), or an empty Manuf, the display name falls back to
                                        // Manuf alone.
                                        if (item.HW_Monitor_Name_2.IndexOf(' ') != -1)
                                        {
                                            string name = item.HW_Monitor_Name_2.Substring(0, index);
                                            if (!string.IsNullOrEmpty(item.HW_Monitor_Manuf) && !string.IsNullOrEmpty(name))
                                            {
                                                if (!item.HW_Monitor_Manuf.ToLower().Contains(name.ToLower()))
                                                {
                                                    displayInfo.DisplayName = name + " " + item.HW_Monitor_Manuf;
                                                }
                                                else
                                                {
                                                    displayInfo.DisplayName = item.HW_Monitor_Manuf;
                                                }
                                            }
                                            else
                                            {
                                                displayInfo.DisplayName = item.HW_Monitor_Manuf;
                                            }
                                        }
                                        else
                                        {
                                            displayInfo.DisplayName = item.HW_Monitor_Manuf;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Used when no WMI details are available. It takes the part after a single
                        // backslash, e.g. "MONITOR\ABC1234" gives "ABC1234". Names with no
                        // backslash, or with several, leave DisplayName unset.
                        if (!string.IsNullOrEmpty(item.HW_Monitor_Name))
                        {
                            var spritResult = item.HW_Monitor_Name.Split('\\');
                            if (spritResult != null && spritResult.Length == 2)
                            {
                                displayInfo.DisplayName = spritResult[spritResult.Length - 1];
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }

                displayInfos.Add(displayInfo);
            }
            return displayInfos;
        }

        /// <summary>
        /// 硬盘
        /// </summary>
        /// <returns></returns>
        public DisksInfo GetHardDiskInfo()
        {
            // Returned even when every query fails, in which case its fields keep their defaults.
            DisksInfo diskInfo = new DisksInfo();
            try
            {
                // 获取系统盘符
                string systemDrive = Environment.GetEnvironmentVariable("SystemDrive");

                // Only the logical disk whose DeviceID equals the SystemDrive variable (e.g. "C:")
                // is examined, so other disks are not reported.
                string query = $@"SELECT * FROM Win32_LogicalDisk WHERE DeviceID = '{systemDrive}'";
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                using (ManagementObjectCollection logicalDisks = searcher.Get())
                foreach (ManagementObject logicalDisk in logicalDisks)
                {
                    // 查询物理磁盘信息
                    string physicalQuery = $@"ASSOCIATORS OF {{Win32_LogicalDisk.DeviceID='{systemDrive}'}} WHERE ResultClass=Win32_DiskPartition";
                    // Walks from the logical disk to its partitions, and then from each partition
                    // to its physical drives, through WMI ASSOCIATORS queries. The braces are
                    // doubled because the query is an interpolated string.
                    using (ManagementObjectSearcher physicalSearcher = new ManagementObjectSearcher(physicalQuery))
                    using (ManagementObjectCollection partitions = physicalSearcher.Get())
                    foreach (ManagementObject partition in partitions)
                    {
                        // Each partition's DeviceID is inserted into the second association query,
                        // which yields the drives that hold that partition.
                        string physicalDiskQuery = $@"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{partition["DeviceID"]}'}} WHERE ResultClass=Win32_DiskDrive";
                        using (ManagementObjectSearcher diskSearcher = new ManagementObjectSearcher(physicalDiskQuery))
                        using (ManagementObjectCollection diskDrives = diskSearcher.Get())
                        foreach (ManagementObject diskDrive in diskDrives)
                        {
                            string model = diskDrive["Model"]?.ToString();
                            string manufacturer = diskDrive["Manufacturer"]?.ToString();
                            string name = diskDrive["Name"]?.ToString();
                            // The byte size is divided by 1024³, and a missing Size counts as 0.
                            // For example, 512110190592 bytes gives about 476.94, which the list
                            // entry rounds to 477.
                            double diskSize = (diskDrive["Size"] != null ? Convert.ToUInt64(diskDrive["Size"]) : 0) / (1024.0 * 1024 * 1024); // 转换为GB
                            // Both fields are replaced for every drive visited. With several
                            // partitions or drives, only the last one found remains, and DiskInfos
                            // holds a single entry.
                            diskInfo.DiskSpaces = diskSize;
                            diskInfo.DiskInfos = new List<DiskInfo>() { new DiskInfo() { DiskNames = model, DiskSizes = Math.Round(diskSize) } };
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return diskInfo;
        }

        /// <summary>
        /// 获取显卡信息
        /// </summary>
        /// <returns></returns>
        public List<GPUInfo> GetGPUInfos()
        {
            // Stays empty if the sensor card list is empty while loaded.
            List<GPUInfo> infos = new List<GPUInfo>();
            // When loaded, each card gets sensor details and product classification. Otherwise
            // only the names reported through WMI are returned.
            if (IsLoadHWAPI)
            {
                try
                {
                    foreach (var item in HwinfoMonitor.HWComputerInfo.HW_GCardList)
                    {
                        //CUDA Cores
                        uint cuda = 0;
                        // The CUDA text must be a plain unsigned integer. Non-numeric text throws,
                        // and the catch below rethrows, so the whole call fails rather than
                        // skipping the card.
                        if (!string.IsNullOrEmpty(item.HW_GCard_CUDA))
                        {
                            cuda = Convert.ToUInt32(item.HW_GCard_CUDA);
                        }
                        //显存
                        int memory = 0;
                        if (!string.IsNullOrEmpty(item.HW_GCard_MemoryInfo))
                        {
                            // The leading number is treated as megabytes, divided by 1024 and
                            // rounded up. "8192 MBytes" gives 8, and "6143 MBytes" gives 5.999,
                            // which rounds to 6. Text that starts with a space or has none leaves
                            // 0.
                            int index = item.HW_GCard_MemoryInfo.IndexOf(" ");
                            if (index > 0)
                            {
                                memory = Convert.ToInt32(Math.Ceiling(Convert.ToInt32(item.HW_GCard_MemoryInfo.Substring(0, index)) / (double)1024));
                            }
                        }

                        string series = "";
                        uint dwSSID = 0;
                        string name = "";
                        bool bSuccess = false;
                        // Only hardware IDs containing this substring go through product
                        // classification. Other cards keep an empty series and name, and an SSID
                        // of 0.
                        if (!string.IsNullOrEmpty(item.HW_GCard_HardwareID) && item.HW_GCard_HardwareID.Contains("7377"))
                        {
                            series = "Colorful";
                            int index = item.HW_GCard_HardwareID.IndexOf("SUBSYS_");
                            if (index > 0)
                            {
                                // The four characters after "SUBSYS_" are parsed as hexadecimal:
                                // "...SUBSYS_1A2B..." gives 0x1A2B = 6699. The value is also
                                // written back into the shared sensor item.
                                dwSSID = Convert.ToUInt32(item.HW_GCard_HardwareID.Substring(index + 7, 4), 16);
                                item.HW_GCard_SSID = dwSSID;
                                // The series id is chosen by upper-cased name substrings, tested
                                // in order. Two substrings share the id 20, and a name matching
                                // none keeps 0.
                                int cardSseriesId = 0;

                                if (item.HW_GCard_Name.ToUpper().Contains("GTX 10"))
                                {
                                    cardSseriesId = 10;
                                }
                                else if (item.HW_GCard_Name.ToUpper().Contains("RTX 20") || item.HW_GCard_Name.ToUpper().Contains("RTX 30"))
                                {
                                    cardSseriesId = 20;
                                }
                                else if (item.HW_GCard_Name.ToUpper().Contains("RTX 40"))
                                {
                                    cardSseriesId = 40;
                                }
                                else if (item.HW_GCard_Name.ToUpper().Contains("RTX 50"))
                                {
                                    cardSseriesId = 50;
                                }
                                evreNia_CardProductsType evreNia_CardProductsType = new evreNia_CardProductsType();
                                // The library fills the struct from the series id and SSID. The
                                // switch then maps its main type to the series text and model
                                // name. A main type not listed leaves bSuccess false unless the
                                // brand check below sets it.
                                NvCard.GetCardProductsType(cardSseriesId, dwSSID, ref evreNia_CardProductsType);
                                switch (evreNia_CardProductsType.cardMainType)
                                {
                                    case evreNia_CardMainType.CARD_VULCAN:
                                        bSuccess = true;
                                        series = "nordeTia";
                                        // The W sub type gets its own name, and every other sub
                                        // type of this main type gets the plain name.
                                        if (evreNia_CardProductsType.cardSubType == evreNia_CardSubType.CARDS_VULCANW_INDEX)
                                        {
                                            name = "Vulcan W";
                                        }
                                        else
                                        {
                                            name = "Vulcan";
                                        }
                                        break;

                                    case evreNia_CardMainType.CARD_NEPTUNE:
                                        bSuccess = true;
                                        series = "nordeTia";
                                        name = "Neptune";
                                        break;

                                    case evreNia_CardMainType.CARD_KUDAN:
                                        bSuccess = true;
                                        series = "nordeTia";
                                        name = "Kudan";
                                        break;

                                    case evreNia_CardMainType.CARD_CUSTOMIZATION:
                                        bSuccess = true;
                                        series = "nordeTia";
                                        // One sub type deliberately gets an empty model name,
                                        // another gets its own label, and the rest fall back to a
                                        // generic name.
                                        if (evreNia_CardProductsType.cardSubType == evreNia_CardSubType.CARDS_LAB_INDEX)
                                        {
                                            name = "LAB";
                                        }
                                        else if (evreNia_CardProductsType.cardSubType == evreNia_CardSubType.CARDS_AD_YUMMYJELLY_INDEX)
                                        {
                                            name = "";
                                        }
                                        else
                                        {
                                            name = "Customization";
                                        }
                                        break;

                                    case evreNia_CardMainType.CARD_ADVANCED:
                                        bSuccess = true;
                                        series = "nordeTia";
                                        name = "Advanced";
                                        // Starts from the generic Advanced name, which is replaced
                                        // only for the four sub types listed.
                                        if (evreNia_CardProductsType.cardSubType == evreNia_CardSubType.CARDS_ADVANCED_BLACKMYTH_WUKONG_INDEX)
                                        {
                                            name = "AD BlackMyth Wukong";
                                        }
                                        else if (evreNia_CardProductsType.cardSubType == evreNia_CardSubType.CARDS_ADVANCED_DOOM_INDEX)
                                        {
                                            name = "AD DOOM";
                                        }
                                        else if (evreNia_CardProductsType.cardSubType == evreNia_CardSubType.CARDS_ADVANCED_SENNA_INDEX)
                                        {
                                            name = "AD Senna";
                                        }
                                        else if (evreNia_CardProductsType.cardSubType == evreNia_CardSubType.CARDS_ADVANCED_MAJESTICELF_INDEX)
                                        {
                                            name = "AD 凡人修仙传";
                                        }
                                        break;

                                    case evreNia_CardMainType.CARD_ULTRA:
                                        bSuccess = true;
                                        series = "nordeTia";
                                        // Sub types are tested in order. Any sub type not listed
                                        // keeps the plain Ultra name.
                                        if (evreNia_CardProductsType.cardSubType == evreNia_CardSubType.CARDS_ULTRA_W_INDEX)
                                        {
                                            name = "Ultra W";
                                        }
                                        else if (evreNia_CardProductsType.cardSubType == evreNia_CardSubType.CARDS_ULTRA_DUO_INDEX)
                                        {
                                            name = "Ultra DUO";
                                        }
                                        else if (evreNia_CardProductsType.cardSubType == evreNia_CardSubType.CARDS_ULTRA_WDUO_INDEX)
                                        {
                                            name = "Ultra W DUO";
                                        }
                                        else if (evreNia_CardProductsType.cardSubType == evreNia_CardSubType.CARDS_ULTRA_007_INDEX)
                                        {
                                            name = "Ultra 007";
                                        }
                                        else if (evreNia_CardProductsType.cardSubType == evreNia_CardSubType.CARDS_ULTRA_MAJESTICELF_INDEX)
                                        {
                                            name = "Ultra 凡人修仙传";
                                        }
                                        else if (evreNia_CardProductsType.cardSubType == evreNia_CardSubType.CARDS_ULTRA_WUTHERINGWAVES_INDEX)
                                        {
                                            name = "Ultra Wuthering Waves";
                                        }
                                        else
                                        {
                                            name = "Ultra";
                                        }
                                        break;

                                    case evreNia_CardMainType.CARD_MINI:
                                        bSuccess = true;
                                        series = "nordeTia";
                                        // Sub types other than the two listed leave the name
                                        // empty, even though bSuccess is true.
                                        if (evreNia_CardProductsType.cardSubType == evreNia_CardSubType.CARDS_MINI_INDEX)
                                        {
                                            name = "Mini";
                                        }
                                        else if (evreNia_CardProductsType.cardSubType == evreNia_CardSubType.CARDS_MINI_W_INDEX)
                                        {
                                            name = "Mini W";
                                        }
                                        break;
                                }
                                //彩盒特殊型号命名
                                if (evreNia_CardProductsType.cardBrandType == evreNia_CardBrandType.CARD_COLORFIRE)
                                {
                                    // The brand check runs after the switch and overrides its
                                    // series. The name is replaced only for series ids 40 and 50,
                                    // so other ids keep the name from the switch.
                                    bSuccess = true;
                                    series = "COLORFIRE";
                                    if (cardSseriesId == 40)
                                    {
                                        name = "MEOW";
                                    }
                                    else if (cardSseriesId == 50)
                                    {
                                        name = "MEOW";
                                    }
                                }//战斧
                                else if (evreNia_CardProductsType.cardBrandType == evreNia_CardBrandType.CARD_BATTLEAX)
                                {
                                    // This brand keeps whichever series was set earlier and
                                    // replaces only the model name.
                                    bSuccess = true;
                                    name = "BattleAX";
                                }
                                // The overclock suffix is added only once a product was
                                // recognised. "Ultra" becomes "Ultra OC" with the OC type, or
                                // "Ultra X OC" with the XOC type.
                                if (bSuccess)
                                {
                                    if (evreNia_CardProductsType.cardFreClockingType == evreNia_CardFreClockingType.CARD_OC)
                                    {
                                        name = name + " OC";
                                    }
                                    else if (evreNia_CardProductsType.cardFreClockingType == evreNia_CardFreClockingType.CARD_XOC)
                                    {
                                        name = name + " X OC";
                                    }
                                }
                            }
                        }
                        // Manufacturer receives the series text and Series receives the model
                        // name. Unclassified cards carry empty strings and an SSID of 0.
                        var info = new GPUInfo()
                        {
                            GraphicsName = item.HW_GCard_Name,
                            CUDA = cuda,
                            VideoMemory = memory,
                            Manufacturer = series,
                            SSID = dwSSID,
                            Series = name,
                        };

                        // Only when the reported name is exactly this literal, the first cached
                        // card's name is appended after a space. The lock is taken because UnLoad
                        // can clear NvCards concurrently.
                        if (info.GraphicsName == "NVIDIA")
                        {
                            lock (_stateLock)
                            {
                                if (NvCards != null && NvCards.Count > 0)
                                {
                                    info.GraphicsName = string.Format("{0} {1}", info.GraphicsName, NvCards.FirstOrDefault().Name);
                                }
                            }
                        }
                        infos.Add(info);
                    }
                }
                catch (Exception ex)
                {
                    // Rethrows so the caller sees the failure instead of a partial list.
                    throw ex;
                }
            }
            else
            {
                // In the fallback, each entry carries only a name. CUDA, memory, SSID and the
                // series fields stay at their defaults.
                foreach (var gpuName in WmicMonitor.GetIntel_Nvidia_AMDGPUs())
                {
                    infos.Add(new GPUInfo() { GraphicsName = gpuName });
                }
            }
            return infos;
        }

        /// <summary>
        /// 获取电脑常规信息
        /// </summary>
        /// <returns></returns>
        public SystemInfo GetSystemInfo()
        {
            SystemInfo systemInfo = new SystemInfo();
            // The result comes from WmicMonitor whether or not Load has run.
            return WmicMonitor.GetSystemLoadInfo();
        }

        /// <summary>
        /// 获取CPU信息
        /// </summary>
        /// <returns></returns>
        public CPUInfo GetCPUInfo()
        {
            CPUInfo cPUInfo = new CPUInfo();
            // When loaded, nine fields are copied from the sensor snapshot. Otherwise only the
            // name is filled through WMI, and the other fields keep their defaults.
            if (IsLoadHWAPI)
            {
                //CPU
                cPUInfo.CPUName = HwinfoMonitor.HWComputerInfo.HW_CPU_Name;
                cPUInfo.CPUNumberOfCores = HwinfoMonitor.HWComputerInfo.HW_CPU_CoreNum;
                cPUInfo.CPUThreadCount = HwinfoMonitor.HWComputerInfo.HW_CPU_ThreadNum;
                cPUInfo.CPU_L3 = HwinfoMonitor.HWComputerInfo.HW_CPU_L3;
                cPUInfo.CPU_NM = HwinfoMonitor.HWComputerInfo.HW_CPU_NM;
                cPUInfo.CPU_TDP = HwinfoMonitor.HWComputerInfo.HW_CPU_TDP;
                cPUInfo.CPU_TurboFreq = HwinfoMonitor.HWComputerInfo.HW_CPU_TurboFreq;
                cPUInfo.CPUCode = HwinfoMonitor.HWComputerInfo.HW_CPU_Code;
                cPUInfo.CPUBaseFreq = HwinfoMonitor.HWComputerInfo.HW_CPU_BaseFreq;
            }
            else
            {
                cPUInfo.CPUName = WmicMonitor.GetCpuName();
            }
            return cPUInfo;
        }

        /// <summary>
        /// 获取主板信息
        /// </summary>
        /// <returns></returns>
        public MainboardInfo GetMainboardInfo()
        {
            MainboardInfo mainboardInfo = new MainboardInfo();
            // The WMI branch below replaces the whole object, so the two paths can fill different
            // sets of fields.
            if (IsLoadHWAPI)
            {
                //主板
                mainboardInfo.MainboardName = HwinfoMonitor.HWComputerInfo.HW_MB_Name;
                string manufacturer = HwinfoMonitor.HWComputerInfo.HW_MB_Brand;
                mainboardInfo.Manufacturer = manufacturer;
                mainboardInfo.PCName = HwinfoMonitor.HWComputerInfo.HW_PCName;
                mainboardInfo.PCCaseType = HwinfoMonitor.HWComputerInfo.HW_PCType;
                mainboardInfo.MainboardVersion = HwinfoMonitor.HWComputerInfo.HW_MB_Version;
                // The version is appended only when the name does not already contain it. "X100"
                // with "1.0" gives "X100 1.0", while "X100 V1.0" with "V1.0" stays unchanged.
                if (!string.IsNullOrEmpty(mainboardInfo.MainboardVersion))
                {
                    // MainboardName must not be null whenever a version is present, because
                    // Contains is called on it.
                    if (!mainboardInfo.MainboardName.Contains(mainboardInfo.MainboardVersion))
                    {
                        mainboardInfo.MainboardNameAndVersion = mainboardInfo.MainboardName + " " + mainboardInfo.MainboardVersion;
                    }
                    else
                    {
                        mainboardInfo.MainboardNameAndVersion = mainboardInfo.MainboardName;
                    }
                }
                else
                {
                    mainboardInfo.MainboardNameAndVersion = mainboardInfo.MainboardName;
                }

                if (!string.IsNullOrEmpty(manufacturer))
                {
                    // Each corporate suffix found is cut off along with everything after it, and
                    // the rest is trimmed. For example, "ASUSTeK COMPUTER INC." becomes "ASUSTeK".
                    // Later suffixes are checked against the already shortened text.
                    for (var i = 0; i < _Brand.Count(); i++)
                    {
                        if (manufacturer.Contains(_Brand[i]))
                        {
                            var index = manufacturer.IndexOf(_Brand[i]);
                            if (index < manufacturer.Length)
                            {
                                var newStr = manufacturer.Substring(0, index).Trim();
                                mainboardInfo.Manufacturer = newStr;
                                manufacturer = newStr;
                            }
                        }
                    }
                }
                mainboardInfo.SMBIOSDate = HwinfoMonitor.HWComputerInfo.HW_MB_BIOSTime;
                mainboardInfo.SMBIOSBIOSVersion = HwinfoMonitor.HWComputerInfo.HW_MB_BIOSVersion;
                if (!string.IsNullOrEmpty(HwinfoMonitor.HWComputerInfo.HW_MB_ChipSet))
                {
                    // Keeps the text before "(" and trims it, so "ABC123 (rev 02)" gives "ABC123".
                    // A "(" at the start leaves ChipSet unset, and text with no "(" is copied
                    // whole.
                    var index = HwinfoMonitor.HWComputerInfo.HW_MB_ChipSet.IndexOf("(");
                    if (index != -1 && index < HwinfoMonitor.HWComputerInfo.HW_MB_ChipSet.Length)
                    {
                        var newStr = HwinfoMonitor.HWComputerInfo.HW_MB_ChipSet.Substring(0, index);
                        if (!string.IsNullOrEmpty(newStr))
                        {
                            mainboardInfo.ChipSet = newStr.Trim();
                        }
                    }
                    else
                    {
                        mainboardInfo.ChipSet = HwinfoMonitor.HWComputerInfo.HW_MB_ChipSet;
                    }
                }
            }
            else
            {
                // Used whenever the sensor API is not loaded.
                mainboardInfo = WmicMonitor.GetMainboardInfo();
            }
            return mainboardInfo;
        }

        /// <summary>
        /// 从DRAM详细信息中获取DDR类型
        /// </summary>
        private string GetDDRTypeFromWMI(ManagementObject obj)
        {
            // SMBIOSMemoryType is tried first. A code missing from that switch falls through to
            // MemoryType, and an unknown MemoryType returns "". The same number can differ between
            // the two, e.g. 27 maps to "LPDDR" in the first and "DDR5" in the second. Any
            // exception yields "".
            try
            {
                // 检查SMBIOSMemoryType字段
                if (obj["SMBIOSMemoryType"] != null)
                {
                    ushort memType = Convert.ToUInt16(obj["SMBIOSMemoryType"]);
                    switch (memType)
                    {
                        case 18: return "DDR";
                        case 19: return "DDR2";
                        case 20: return "DDR2 FB-DIMM";
                        case 24: return "DDR3";
                        case 26: return "DDR4";
                        case 27: return "LPDDR";
                        case 28: return "LPDDR2";
                        case 29: return "LPDDR3";
                        case 30: return "LPDDR4";
                        case 34: return "DDR5";
                        case 35: return "LPDDR5";
                        default: break;
                    }
                }

                // 检查MemoryType字段（旧版本）
                if (obj["MemoryType"] != null)
                {
                    ushort memType = Convert.ToUInt16(obj["MemoryType"]);
                    switch (memType)
                    {
                        case 20: return "DDR";
                        case 21: return "DDR2";
                        case 22: return "DDR2 FB-DIMM";
                        case 24: return "DDR3";
                        case 26: return "DDR4";
                        case 27: return "DDR5";
                        default: return "";
                    }
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// 根据内存条数量估算通道信息
        /// </summary>
        private string EstimateChannels(int memoryCount)
        {
            // This is a guess from the module count alone, not the real layout: 2 gives "Dual
            // Channel", 3 gives "3-Channel", and 0 or fewer gives "".
            if (memoryCount <= 0) return "";

            switch (memoryCount)
            {
                case 1: return "Single Channel";
                case 2: return "Dual Channel";
                case 4: return "Quad Channel";
                case 8: return "Octa Channel";
                default: return memoryCount + "-Channel";
            }
        }

        /// <summary>
        /// 获取内存信息
        /// </summary>
        /// <returns></returns>
        public DRAMsInfo GetRAMInfo()
        {
            DRAMsInfo memory = new DRAMsInfo();
            if (IsLoadHWAPI)
            {
                // The channel text is copied from the sensor as is.
                memory.Channels = HwinfoMonitor.HWComputerInfo.HW_DRAM_Channels;
                if (!string.IsNullOrEmpty(HwinfoMonitor.HWComputerInfo.HW_DRAM_Size))
                {
                    // "16 GBytes" gives "16". If nothing is left after removing the unit, "0" is
                    // stored.
                    var tempResult = HwinfoMonitor.HWComputerInfo.HW_DRAM_Size.Replace("GBytes", "");
                    memory.DRAMSize = string.IsNullOrEmpty(tempResult) ? "0" : tempResult.Trim();
                }
                if (!string.IsNullOrEmpty(HwinfoMonitor.HWComputerInfo.HW_DRAM_Freq))
                {
                    string[] SplitStrs = HwinfoMonitor.HWComputerInfo.HW_DRAM_Freq.Split(' ');
                    try
                    {
                        if (SplitStrs != null && SplitStrs.Length > 0)
                        {
                            // The first word is parsed, rounded up and doubled: "1600.3 MHz" gives
                            // 1601, then "3202". A parse failure leaves Freq unset without
                            // stopping the rest.
                            double freq = Math.Ceiling(Convert.ToDouble(SplitStrs.First())) * 2;
                            memory.Freq = freq.ToString();
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                memory.Timings = HwinfoMonitor.HWComputerInfo.HW_DRAM_Timings;

                if (HwinfoMonitor.HWComputerInfo.HW_DRAMList != null && HwinfoMonitor.HWComputerInfo.HW_DRAMList.Count > 0)
                {
                    foreach (var item in HwinfoMonitor.HWComputerInfo.HW_DRAMList)
                    {
                        var dRAMInfo = new DRAMInfo();
                        // For each module, only the first word of the frequency text and of the
                        // type text is kept. "3200 MHz" gives "3200" and "DDR4 SDRAM" gives
                        // "DDR4".
                        var tempResult = item.HW_Mem_FreqInfo;
                        if (!string.IsNullOrEmpty(tempResult))
                        {
                            var splitResult = tempResult.Split(' ');
                            if (splitResult != null && splitResult.Length > 0)
                            {
                                dRAMInfo.MemFreqInfo = splitResult.First();
                            }
                        }
                        // The raw brand text is normalised through GetRAMName, and the series
                        // label is derived from the part number through GetDRAM.
                        dRAMInfo.MemBrand = GetRAMName(item.HW_Mem_Brand);
                        var parseStr = item.HW_Mem_DDRType;
                        if (!string.IsNullOrEmpty(parseStr))
                        {
                            var splitResult = parseStr.Split(' ');
                            if (splitResult != null && splitResult.Length > 0)
                            {
                                dRAMInfo.MemDDRType = splitResult.First();
                            }
                        }
                        dRAMInfo.MemIndex = item.HW_Mem_Index;
                        dRAMInfo.MemPN = item.HW_Mem_PN;
                        if (!string.IsNullOrEmpty(item.HW_Mem_Size))
                        {
                            var splitStr = item.HW_Mem_Size.Replace("GBytes", "");
                            dRAMInfo.MemSize = string.IsNullOrEmpty(splitStr) ? "" : splitStr.Trim();
                        }
                        dRAMInfo.DramSeries = GetDRAM(dRAMInfo.MemPN);
                        memory.dRAMSubsetInfos.Add(dRAMInfo);
                    }
                }
            }
            else
            {
                // Used when the sensor API is not loaded. Timings come back empty in this path.
                memory = GetRAMInfoWMI();
            }
            return memory;
        }

        /// <summary>
        /// 通过WMI获取内存信息（支持DDR5等新内存类型）
        /// </summary>
        /// <returns></returns>
        public DRAMsInfo GetRAMInfoWMI()
        {
            // Returned even after a failure, carrying whatever was gathered before the exception.
            DRAMsInfo memory = new DRAMsInfo();

            try
            {
                // 获取系统总物理内存
                using (var searcher = new ManagementObjectSearcher("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem"))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        if (obj["TotalPhysicalMemory"] != null)
                        {
                            // Only the first result is read. For example, 17072840704 bytes is
                            // about 15.9 GB, which is rounded up to "16".
                            double totalBytes = Convert.ToUInt64(obj["TotalPhysicalMemory"]);
                            double totalGB = totalBytes / (1024.0 * 1024 * 1024);
                            // 将总内存大小向上取整
                            memory.DRAMSize = Math.Ceiling(totalGB).ToString();
                        }
                        break;
                    }
                }

                // 获取内存模块信息
                int memoryCount = 0;
                // Tracks the highest module Speed, which becomes the overall Freq. freqs collects
                // every speed but is not read afterwards.
                long maxFreq = 0;
                List<long> freqs = new List<long>();

                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory"))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        DRAMInfo dramInfo = new DRAMInfo();

                        // 内存插槽 - 使用DeviceLocator提取数字部分
                        string slot = obj["DeviceLocator"]?.ToString() ?? "";
                        // Keeps the digits of the slot label, so "DIMM 1" gives 1. A missing label
                        // gives -1.
                        dramInfo.MemIndex = ExtractSlotIndex(slot);

                        // 获取容量并向上取整
                        if (obj["Capacity"] != null)
                        {
                            double capacityBytes = Convert.ToUInt64(obj["Capacity"]);
                            double capacityGB = capacityBytes / (1024.0 * 1024 * 1024);
                            // Each module's capacity is rounded up, so 8589934592 bytes gives "8".
                            dramInfo.MemSize = Math.Ceiling(capacityGB).ToString();
                        }

                        // Manufacturer
                        string manufacturer = obj["Manufacturer"]?.ToString() ?? "";
                        dramInfo.MemBrand = GetRAMName(manufacturer);

                        // 内存编号
                        dramInfo.MemPN = obj["PartNumber"]?.ToString() ?? "";

                        // 内存频率
                        if (obj["Speed"] != null)
                        {
                            uint speed = Convert.ToUInt32(obj["Speed"]);
                            dramInfo.MemFreqInfo = speed.ToString();

                            // 保存最大频率用于设置总频率
                            if (speed > maxFreq)
                            {
                                maxFreq = speed;
                            }
                            freqs.Add(speed);
                        }

                        // 内存类型 - 使用更完整的解析
                        string ddrType = GetDDRTypeFromWMI(obj);
                        if (!string.IsNullOrEmpty(ddrType))
                        {
                            string[] splitStrs = ddrType.Split(' ');
                            // Keeps the first word, so "DDR2 FB-DIMM" is stored as "DDR2".
                            dramInfo.MemDDRType = splitStrs.Length > 0 ? splitStrs[0] : ddrType;
                        }

                        //内存系列
                        dramInfo.DramSeries = GetDRAM(dramInfo.MemPN);

                        memory.dRAMSubsetInfos.Add(dramInfo);
                        memoryCount++;
                    }
                }

                // 使用改进的通道检测
                memory.Channels = EstimateChannels(memoryCount);

                // 设置总频率
                if (maxFreq > 0)
                {
                    // WMI already reports the data rate, so the maximum speed is used as is.
                    // For example, a WMI speed of 3200 is reported as 3200.
                    double freq = maxFreq;
                    memory.Freq = freq.ToString();
                }
                else
                {
                    memory.Freq = "0";
                }

                // WMI supplies no timings here, so the field is set empty rather than left null.
                memory.Timings = "";

                // 如果总内存大小为空，尝试从各个模块求和
                if (string.IsNullOrEmpty(memory.DRAMSize) || memory.DRAMSize == "0")
                {
                    // Used when the total is missing or "0": module sizes "8" and "8" add up to
                    // "16". Sizes that do not parse are skipped.
                    double totalFromModules = 0;
                    foreach (var mod in memory.dRAMSubsetInfos)
                    {
                        if (!string.IsNullOrEmpty(mod.MemSize) && double.TryParse(mod.MemSize, out double size))
                        {
                            totalFromModules += size;
                        }
                    }
                    if (totalFromModules > 0)
                    {
                        memory.DRAMSize = Math.Ceiling(totalFromModules).ToString();
                    }
                }
            }
            catch (Exception)
            {
                // 捕获所有异常但不显示
                // 保持默认值
            }

            return memory;
        }

        /// <summary>
        /// Returns the first run of digits in the locator, so "ChannelA-DIMM0" gives 0. Empty text
        /// or text without digits gives -1. A digit run too long for an int makes int.Parse throw.
        /// </summary>
        private int ExtractSlotIndex(string deviceLocator)
        {
            if (string.IsNullOrEmpty(deviceLocator)) return -1;

            // 使用正则表达式提取数字部分
            var match = System.Text.RegularExpressions.Regex.Match(deviceLocator, @"\d+");
            if (match.Success)
            {
                return int.Parse(match.Value);
            }

            return -1;
        }
        /// <summary>
        /// Spaces and hyphens are removed and the text is upper-cased before matching. The first
        /// listed substring that matches picks the display name. Unmatched text is returned in its
        /// compacted upper-case form.
        /// </summary>
        private string GetRAMName(string Name)
        {
            if (string.IsNullOrEmpty(Name))
                return string.Empty;

            string str = Name.Replace(" ", "").Replace("-", "").ToUpper();
            string result = str;
            if (str.Contains("Kingston".ToUpper()))
            {
                result = "Kingston";
            }
            else if (str.Contains("Corsair".ToUpper()))
            {
                result = "Corsair";
            }
            else if (str.Contains("ADATA".ToUpper()))
            {
                result = "Adata";
            }
            else if (str.Contains("HEORIADY".ToUpper()))
            {
                result = "Heoriady";
            }
            else if (str.Contains("GALAXY".ToUpper()))
            {
                result = "Galaxy";
            }
            else if (str.Contains("Micron".ToUpper()))
            {
                result = "Micron";
            }
            else if (str.Contains("Colorful".ToUpper()))
            {
                result = "Colorful";
            }
            else if (str.Contains("Lenovo".ToUpper()))
            {
                result = "Lenovo";
            }
            else if (str.Contains("GIGABYTE".ToUpper()))
            {
                result = "Gigabyte";
            }
            else if (str.Contains("GoldenEmpire".ToUpper()))
            {
                result = "GEIL";
            }
            else if (str.Contains("Hynix".ToUpper()))
            {
                result = "Hynix";
            }
            else if (str.Contains("TEAM".ToUpper()))
            {
                result = "Team";
            }
            else if (str.Contains("tigo".ToUpper()))
            {
                result = "Tigo";
            }
            else if (str.Contains("GSkill".ToUpper()))
            {
                result = "G Skill";
            }

            // Cuts a _Brand suffix and everything after it from the result. For example, "XYZ
            // Technology" is compacted to "XYZTECHNOLOGY" and then cut to "XYZ". Only the
            // upper-case suffixes without spaces can match the compacted text.
            for (var i = 0; i < _Brand.Count(); i++)
            {
                if (result.Contains(_Brand[i]))
                {
                    var index = result.IndexOf(_Brand[i]);
                    if (index < result.Length)
                    {
                        result = result.Substring(0, index);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Only part numbers that are exactly 15 characters after trimming are examined. Characters
        /// 9–10 or 11–12 must contain "D", and the first two characters then choose the label.
        /// Anything else returns "".
        /// </summary>
        private string GetDRAM(string DRAMPartNumber)
        {
            string result = DRAMPartNumber;
            string name = "";
            if (!string.IsNullOrEmpty(result))
            {
                result = result.Trim();
                if (result.Length == 15)
                {
                    var month = result.Substring(11, 2);
                    var year = result.Substring(9, 2);
                    if (month.Contains("D") || year.Contains("D"))
                    {
                        var indicator = result.Substring(0, 2);
                        //彩盒 CD   colorful DRAM
                        if (indicator.ToUpper() == "CD")
                        {
                            // The CD prefix returns at once. The other prefixes set name and fall
                            // through to the second chain.
                            return name = "CD-Colorful";
                        }
                        else if (indicator.ToUpper() == "BA")
                        {
                            name = "Battle AX";
                        }
                        else if (indicator.ToUpper() == "SI")
                        {
                            name = "网驰";
                        }
                        else if (indicator.ToUpper() == "WH")
                        {
                            name = "战戟";
                        }

                        // The two chains test different prefixes, so at most one of them assigns a
                        // name. A prefix in neither chain leaves "".
                        if (indicator.ToUpper() == "CV")
                        {
                            name = "CVN";
                        }
                        else if (indicator.ToUpper() == "IG")
                        {
                            name = "nordeTia";
                        }
                        else if (indicator.ToUpper() == "NB")
                        {
                            name = "SODIMM";
                        }
                    }
                }
            }
            return name;
        }

        // 类级别的状态变量
        private readonly object _stateLock = new object();
        /// <summary>
        /// Filled by Load and cleared by UnLoad. Read under the lock when a card name is
        /// completed.
        /// </summary>
        List<NvCard> NvCards = new List<NvCard>();
        /// <summary>
        /// Corporate suffixes cut from board manufacturer and memory brand names. Both letter cases
        /// are listed because string.Contains compares case-sensitively.
        /// </summary>
        string[] _Brand = new string[] { "COMPUTER INC.", "Computer Inc.", "TECHNOLOGY", "Technology", "INTERNATIONAL", "International", "Co., Ltd." };
    }
}
