/*
 * Gathers static hardware details for IComputerMonitor: CPU, graphics cards, mainboard, memory
 * modules, monitors, system disk and system load. It combines the NvCard NVAPI wrapper, an
 * HwinfoMonitor and a WmicMonitor, and queries WMI directly for the disk. Load must run first: it
 * loads NVAPI, enumerates cards into NvCards, and then builds the HwinfoMonitor and the
 * WmicMonitor. UnLoad releases NVAPI, clears the card list and disposes the HwinfoMonitor. Each
 * getter reads the shared HwinfoMonitor.HWComputerInfo snapshot or a WmicMonitor call and reshapes
 * raw text into contract models: it strips units, keeps first words, cuts company suffixes, parses
 * hardware IDs and derives sizes and frequencies. Before Load most getters return null,
 * GetGPUInfos returns an empty list, and GetHardDiskInfo still runs its own WMI queries.
 */
using evreNia.NVAPI.CSharp;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.Hardware.StaticData;
using DiskInfo = torveNex.Contracts.Hardware.StaticData.DiskInfo;
using torveNex.Hardware.ComputerInfo.HwInfo;
using torveNex.Hardware.ComputerInfo.Wmic;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;

namespace torveNex.Hardware.ComputerInfo
{
    public class ComputerMonitor : IComputerMonitor
    {
        #region 本地变量
        /// <summary>
        /// 外设NV显卡
        /// </summary>
        private List<NvCard> NvCards = new List<NvCard>();

        /// <summary>
        /// Created in Load and read by the CPU, graphics, mainboard, memory and display getters. It
        /// stays null until Load reaches it, and those getters check for that before touching
        /// HWComputerInfo.
        /// </summary>
        public HwinfoMonitor HwinfoMonitor;

        /// <summary>
        /// Created as the last step of Load. It is therefore null before Load, and also when
        /// building the HwinfoMonitor threw. GetSystemInfo and GetDisplayInfos check it for null.
        /// </summary>
        private WmicMonitor WmicMonitor;

        /// <summary>
        /// Becomes true only after the HwinfoMonitor constructor has returned; UnLoad does not
        /// reset it.
        /// </summary>
        public bool loadHWSDK = false;

        /// <summary>
        /// 判断名称是否包含目标值, 方便我们截取
        /// </summary>
        private string[] _Brand =
        {
            "COMPUTER INC.",
            "Computer Inc.",
            "TECHNOLOGY",
            "Technology",
            "INTERNATIONAL",
            "International",
            "Co., Ltd."
        };
        #endregion
        /// <summary>
        /// Order matters: NVAPI must be loaded before NvCard.EnumNvCard can list cards. An
        /// exception from any step stops the rest, so a failing HwinfoMonitor constructor leaves
        /// loadHWSDK false and WmicMonitor null.
        /// </summary>
        public void Load()
        {
            NvCard.LoadNVAPI();
            NvCards = NvCard.EnumNvCard();
            // Times only the HwinfoMonitor construction and writes the elapsed milliseconds to the
            // console.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            HwinfoMonitor = new HwinfoMonitor();
            stopwatch.Stop();
            Console.WriteLine("HWiNFO SDK加载共耗时：" + stopwatch.ElapsedMilliseconds.ToString() + "ms");
            loadHWSDK = true;

            WmicMonitor = new WmicMonitor();
        }

        /// <summary>
        /// Reverses Load. Emptying NvCards means GetGPUInfos no longer appends a card name, and the
        /// ?. lets UnLoad run even when Load never created the HwinfoMonitor. The fields keep their
        /// references afterwards.
        /// </summary>
        public void UnLoad()
        {
            NvCard.UnloadNVAPI();
            NvCards.Clear();
            HwinfoMonitor?.Dispose();
        }
        #region 实现IComputerMonitor 静态信息获取

        /// <summary>
        /// Returns null until Load has created the WmicMonitor; otherwise the result comes entirely
        /// from WmicMonitor.GetSystemLoadInfo.
        /// </summary>
        public SystemInfo GetSystemInfo()
        {
            if (WmicMonitor == null)
                return null;
            var systemInfo = new SystemInfo();
            return WmicMonitor.GetSystemLoadInfo();
        }
        /// <summary>
        /// 获取CPU信息
        /// </summary>
        /// <returns></returns>
        public CPUInfo GetCPUInfo()
        {
            // Both checks are needed: the monitor exists only after Load, and its HWComputerInfo
            // snapshot may still be null. In either case the caller gets null rather than an empty
            // CPUInfo.
            if (HwinfoMonitor == null)
                return null;
            if (HwinfoMonitor.HWComputerInfo == null)
                return null;

            // Copies the CPU values straight from the snapshot with no conversion, so their
            // formats are whatever HwinfoMonitor supplies.
            CPUInfo model = new CPUInfo
            {
                CPUName = HwinfoMonitor.HWComputerInfo.HW_CPU_Name,
                CPUNumberOfCores = HwinfoMonitor.HWComputerInfo.HW_CPU_CoreNum,
                CPUThreadCount = HwinfoMonitor.HWComputerInfo.HW_CPU_ThreadNum,
                CPU_L3 = HwinfoMonitor.HWComputerInfo.HW_CPU_L3,
                CPU_NM = HwinfoMonitor.HWComputerInfo.HW_CPU_NM,
                CPU_TDP = HwinfoMonitor.HWComputerInfo.HW_CPU_TDP,
                CPU_TurboFreq = HwinfoMonitor.HWComputerInfo.HW_CPU_TurboFreq,
                CPUCode = HwinfoMonitor.HWComputerInfo.HW_CPU_Code,
                CPUBaseFreq = HwinfoMonitor.HWComputerInfo.HW_CPU_BaseFreq
            };

            return model;
        }

        /// <summary>
        /// 获取显卡信息
        /// </summary>
        /// <returns></returns>
        public List<GPUInfo> GetGPUInfos()
        {
            List<GPUInfo> gpuInfos = new List<GPUInfo>();

            // Before Load, or when the HWiNFO monitor could not be created, an empty list is
            // returned.
            if(HwinfoMonitor != null && HwinfoMonitor.isLoaded)
            {
                // Any exception inside the loop is rethrown, so the caller never gets a partial
                // list. Examples are a non-numeric CUDA count or memory figure, or a hardware ID
                // with fewer than four characters after "SUBSYS_".
                try
                {
                    foreach (var item in HwinfoMonitor.HWComputerInfo.HW_GCardList)
                    {
                        // Stays 0 when the CUDA text is empty; otherwise the text must be a plain
                        // unsigned integer or Convert.ToUInt32 throws.
                        uint cuda = 0;
                        if (!string.IsNullOrEmpty(item.HW_GCard_CUDA))
                        {
                            cuda = Convert.ToUInt32(item.HW_GCard_CUDA);
                        }

                        int memoryInfo = 0;
                        if (!string.IsNullOrEmpty(item.HW_GCard_MemoryInfo))
                        {
                            // The number before the first space is divided by 1024 and rounded up.
                            // For example, "8188 MB" gives 8188 / 1024.0 = 7.996, rounded up to 8.
                            // Text with no space, or starting with a space, leaves 0.
                            int index = item.HW_GCard_MemoryInfo.IndexOf(" ");
                            if (index > 0)
                            {
                                memoryInfo = Convert.ToInt32(Math.Ceiling(Convert.ToInt32(item.HW_GCard_MemoryInfo.Substring(0, index)) / 1024.0));
                            }
                        }

                        //通过硬件设备ID来识别显卡的生产厂家和系列
                        string Manufacturer = "";
                        // A card whose hardware ID lacks the checked substring keeps SSID 0 and
                        // empty Manufacturer and Series. If the substring is present but no
                        // "SUBSYS_" follows position 0, only the default manufacturer is set.
                        uint SSID = 0;
                        string Series = "";
                        bool isKnownProduct = false;

                        if (!string.IsNullOrEmpty(item.HW_GCard_HardwareID) && item.HW_GCard_HardwareID.Contains("7377"))//彩虹ID
                        {
                            // A default that the product lookup below may replace.
                            Manufacturer = "Colorful";
                            int pos = item.HW_GCard_HardwareID.IndexOf("SUBSYS_");
                            if (pos > 0)
                            {
                                // Reads the four characters after "SUBSYS_" (7 is the marker's
                                // length) as hexadecimal; for example, "SUBSYS_1A2B..." gives
                                // 0x1A2B = 6699.
                                SSID = Convert.ToUInt32(item.HW_GCard_HardwareID.Substring(pos + 7, 4), 16);
                                // Also writes the parsed SSID back into the HwinfoMonitor's card
                                // entry, so the shared snapshot carries it after this call.
                                item.HW_GCard_SSID = SSID;

                                // The first name pattern that matches sets the generation passed
                                // to the lookup. Names matching the 20- or the 30-series pattern
                                // both give 20, and a name matching none gives 0. The name is
                                // uppercased, so matching ignores case.
                                int gpuGen = 0;

                                if (item.HW_GCard_Name.ToUpper().Contains("GTX 10"))
                                {
                                    gpuGen = 10;
                                }
                                else if (item.HW_GCard_Name.ToUpper().Contains("RTX 20") || item.HW_GCard_Name.ToUpper().Contains("RTX 30"))
                                {
                                    gpuGen = 20;
                                }
                                else if (item.HW_GCard_Name.ToUpper().Contains("RTX 40"))
                                {
                                    gpuGen = 40;
                                }
                                else if (item.HW_GCard_Name.ToUpper().Contains("RTX 50"))
                                {
                                    gpuGen = 50;
                                }
                                evreNia_CardProductsType cardProducts = new evreNia_CardProductsType();
                                // Fills cardProducts by reference from the generation and SSID.
                                // Its main type picks the manufacturer and base series, its brand
                                // type may override them, and its clocking type adds a suffix.
                                NvCard.GetCardProductsType(gpuGen, SSID, ref cardProducts);

                                // A main type not listed here leaves isKnownProduct false and
                                // Series empty, unless the brand check below changes them.
                                switch (cardProducts.cardMainType)
                                {
                                    case evreNia_CardMainType.evreNia_Det:
                                        Manufacturer = "nordeTia";
                                        isKnownProduct = true;
                                        if (cardProducts.cardSubType == evreNia_CardSubType.evreNia_DetV_W)
                                        {
                                            Series = "Vulcan W";
                                        }
                                        else if (cardProducts.cardSubType == evreNia_CardSubType.evreNia_DetV_X)
                                        {
                                            Series = "Vulcan X";
                                        }
                                        else
                                        {
                                            Series = "Vulcan";
                                        }
                                        break;
                                    case evreNia_CardMainType.evreNia_Det2:
                                        isKnownProduct = true;
                                        Manufacturer = "nordeTia";
                                        Series = "Neptune";
                                        break;
                                    case evreNia_CardMainType.evreNia_Det3:
                                        isKnownProduct = true;
                                        Manufacturer = "nordeTia";
                                        Series = "Kudan";
                                        break;
                                    case evreNia_CardMainType.evreNia_Det4:
                                        isKnownProduct = true;
                                        Manufacturer = "nordeTia";
                                        // DetL gives "LAB". Because the second test uses !=, every
                                        // other sub type except DetL_Neptune gives
                                        // "Customization", while DetL_Neptune leaves Series empty.
                                        if (cardProducts.cardSubType == evreNia_CardSubType.evreNia_DetL)
                                        {
                                            Series = "LAB";
                                        }
                                        else if (cardProducts.cardSubType != evreNia_CardSubType.evreNia_DetL_Neptune)
                                        {
                                            Series = "Customization";
                                        }                                       
                                        break;
                                    case evreNia_CardMainType.evreNia_Det5:
                                        isKnownProduct = true;
                                        Manufacturer = "nordeTia";
                                        Series = "Advanced";
                                        // "Advanced" is only the base; any of the named sub types
                                        // below replaces it.
                                        if (cardProducts.cardSubType == evreNia_CardSubType.evreNia_DetA_BlackMyth_Wukong)
                                        {
                                            Series = "AD BlackMyth Wukong";
                                        }
                                        else if (cardProducts.cardSubType == evreNia_CardSubType.evreNia_DetA_DOOM)
                                        {
                                            Series = "AD DOOM";
                                        }
                                        else if (cardProducts.cardSubType == evreNia_CardSubType.evreNia_DetA_Senna)
                                        {
                                            Series = "AD Senna";
                                        }
                                        else if (cardProducts.cardSubType == evreNia_CardSubType.evreNia_DetA_FRXCXXZ)
                                        {
                                            Series = "AD 凡人修仙传";
                                        }
                                        break;
                                    case evreNia_CardMainType.evreNia_Det6:
                                        isKnownProduct = true;
                                        Manufacturer = "nordeTia";
                                        if (cardProducts.cardSubType == evreNia_CardSubType.evreNia_DetU_W)
                                        {
                                            Series = "Ultra W";
                                        }
                                        else if (cardProducts.cardSubType == evreNia_CardSubType.evreNia_DetU_DUO)
                                        {
                                            Series = "Ultra DUO";
                                        }
                                        else if (cardProducts.cardSubType == evreNia_CardSubType.evreNia_DetU_W_DUO)
                                        {
                                            Series = "Ultra W DUO";
                                        }
                                        else if (cardProducts.cardSubType == evreNia_CardSubType.evreNia_DetU_007)
                                        {
                                            Series = "Ultra 007";
                                        }
                                        else if (cardProducts.cardSubType == evreNia_CardSubType.evreNia_DetU_FRXCXXZ)
                                        {
                                            Series = "Ultra 凡人修仙传";
                                        }
                                        else if (cardProducts.cardSubType == evreNia_CardSubType.evreNia_DetU_Wuthering_Waves)
                                        {
                                            Series = "Ultra Wuthering Waves";
                                        }
                                        else
                                        {
                                            Series = "Ultra";
                                        }
                                        break;
                                    case evreNia_CardMainType.evreNia_Det0:
                                        isKnownProduct = true;
                                        Manufacturer = "nordeTia";
                                        if (cardProducts.cardSubType == evreNia_CardSubType.evreNia_DetM)
                                        {
                                            Series = "Mini";
                                        }
                                        else if (cardProducts.cardSubType == evreNia_CardSubType.evreNia_DetM_W)
                                        {
                                            Series = "Mini W";
                                        }
                                        break;
                                }
                                // The brand type overrides the switch result. The DLC brand sets a
                                // different manufacturer, and sets its own series only for
                                // generation 40 or 50, so other generations keep the switch's
                                // series. BattleAX changes only the series and keeps the
                                // manufacturer.
                                if (cardProducts.cardBrandType == evreNia_CardBrandType.Colorful_DLC)
                                {
                                    isKnownProduct = true;
                                    Manufacturer = "ZALVOTO";
                                    if (gpuGen == 40)
                                    {
                                        Series = "MEOW";
                                    }
                                    else if (gpuGen == 50)
                                    {
                                        Series = "MEOW";
                                    }
                                }
                                else if(cardProducts.cardBrandType == evreNia_CardBrandType.BattleAX)
                                {
                                    isKnownProduct = true;
                                    Series = "BattleAX";
                                }

                                // The clocking suffix is added only to recognised products; for
                                // example, Det6 with DetU_DUO and Oc gives "Ultra DUO OC". With an
                                // empty base series the result starts with a space, as in " OC".
                                if (isKnownProduct)
                                {
                                    if (cardProducts.cardFreClockingType == evreNia_CardFreClockingType.Oc)
                                    {
                                        Series += " OC";
                                    }
                                    else if (cardProducts.cardFreClockingType == evreNia_CardFreClockingType.X_Oc)
                                    {
                                        Series += " X OC";
                                    }
                                }
                            }
                        }

                        GPUInfo gPUInfo = new GPUInfo
                        {
                            GraphicsName = item.HW_GCard_Name,
                            CUDA = cuda,
                            VideoMemory = memoryInfo,
                            Manufacturer = Manufacturer,
                            SSID = SSID,
                            Series = Series
                        };
                        // When the reported name is exactly "NVIDIA", the name of the first card
                        // enumerated in Load is appended after a space. After UnLoad the list is
                        // empty and the name stays as reported.
                        if (gPUInfo.GraphicsName == "NVIDIA" && NvCards != null && NvCards.Count > 0)
                        {
                            gPUInfo.GraphicsName = $"{gPUInfo.GraphicsName} {NvCards.FirstOrDefault().Name}";
                        }


                        gpuInfos.Add(gPUInfo);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            return gpuInfos;
        }

        /// <summary>
        /// 获取主板信息
        /// </summary>
        /// <returns></returns>
        public MainboardInfo GetMainboardInfo()
        {
            // Returns null unless Load has run and the snapshot exists.
            if (HwinfoMonitor == null)
                return null;
            if (HwinfoMonitor.HWComputerInfo == null)
                return null;

            MainboardInfo mainboardInfo = new MainboardInfo();
            mainboardInfo.MainboardName = HwinfoMonitor.HWComputerInfo.HW_MB_Name;
            string Brand = HwinfoMonitor.HWComputerInfo.HW_MB_Brand;
            mainboardInfo.Manufacturer = Brand;
            mainboardInfo.PCName = HwinfoMonitor.HWComputerInfo.HW_PCName;
            mainboardInfo.PCCaseType = HwinfoMonitor.HWComputerInfo.HW_PCType;

            mainboardInfo.MainboardVersion = HwinfoMonitor.HWComputerInfo.HW_MB_Version;

            // MainboardNameAndVersion appends the version only when it is non-empty and not
            // already part of the name. For example, "Board X" with version "1.0" gives "Board X
            // 1.0". MainboardName must be non-null whenever a version is present, since Contains
            // is called on it.
            if (!string.IsNullOrEmpty(mainboardInfo.MainboardVersion))
            {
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

            if (!string.IsNullOrEmpty(Brand))
            {
                // Each match cuts Brand at the suffix, so later suffixes are searched in the
                // already shortened and trimmed text. For example, "ASUSTeK COMPUTER INC." becomes
                // "ASUSTeK".
                for (int i = 0; i < _Brand.Count(); i++)
                {
                    // Contains is case-sensitive, which is why the suffix list holds both
                    // all-capital and mixed-case forms. Manufacturer keeps the full brand text
                    // when no suffix matches, and a suffix found at position 0 leaves it empty.
                    if (Brand.Contains(_Brand[i]))
                    {
                        //找到匹配内容的位置
                        int site = Brand.IndexOf(_Brand[i]);
                        //找到后截取到前一位
                        if (site < Brand.Length)
                        {
                            //截取到1字符串
                            string result = Brand.Substring(0, site).Trim();
                            //截取后的赋值给制造商属性
                            mainboardInfo.Manufacturer = result;
                            Brand = result;
                        }
                    }
                }
            }

            mainboardInfo.SMBIOSDate = HwinfoMonitor.HWComputerInfo.HW_MB_BIOSTime;
            mainboardInfo.SMBIOSBIOSVersion = HwinfoMonitor.HWComputerInfo.HW_MB_BIOSVersion;

            if (!string.IsNullOrEmpty(HwinfoMonitor.HWComputerInfo.HW_MB_ChipSet))
            {
                //截取北桥芯片，经过观察发现北桥芯片名称后有个括号包含芯片的修订。
                int site = HwinfoMonitor.HWComputerInfo.HW_MB_ChipSet.IndexOf("(");
                // Cuts the chipset text before the first "(" and trims it, so "Chip A (rev 2)"
                // gives "Chip A". A "(" at position 0 leaves ChipSet unset, and text with no "("
                // is used as it is, untrimmed.
                if (site != -1 && site < HwinfoMonitor.HWComputerInfo.HW_MB_ChipSet.Length)
                {
                    string result = HwinfoMonitor.HWComputerInfo.HW_MB_ChipSet.Substring(0, site);
                    if (!string.IsNullOrEmpty(result))
                    {
                        mainboardInfo.ChipSet = result.Trim();
                    }
                }
                else
                {
                    mainboardInfo.ChipSet = HwinfoMonitor.HWComputerInfo.HW_MB_ChipSet;
                }
            }
            return mainboardInfo;
        }

        /// <summary>
        /// 获取内存信息
        /// </summary>
        /// <returns></returns>
        public DRAMsInfo GetRAMInfo()
        {
            // Same guards as the mainboard getter: null before Load or without a snapshot.
            if (HwinfoMonitor == null)
                return null;
            if (HwinfoMonitor.HWComputerInfo == null)
                return null;

            DRAMsInfo dRAMsInfo = new DRAMsInfo();

            dRAMsInfo.Channels = HwinfoMonitor.HWComputerInfo.HW_DRAM_Channels;
            if (!string.IsNullOrEmpty(HwinfoMonitor.HWComputerInfo.HW_DRAM_Size))
            {
                // Only "GBytes" is removed, so "16 GBytes" gives "16". Text that is exactly
                // "GBytes" becomes "0", and any other unit stays in the string.
                string str = HwinfoMonitor.HWComputerInfo.HW_DRAM_Size.Replace("GBytes","");
                dRAMsInfo.DRAMSize = string.IsNullOrEmpty(str) ? "0" : str.Trim();
            }

            if (!string.IsNullOrEmpty(HwinfoMonitor.HWComputerInfo.HW_DRAM_Freq))
            {
                //计算DDR内存频率
                var memClock = HwinfoMonitor.HWComputerInfo.HW_DRAM_Freq.Split(' ');
                try
                {
                    if (memClock != null && memClock.Length > 0)
                    {
                        // Takes the first space-separated token, rounds it up and doubles it; for
                        // example, "1599.7 MHz" gives 1600 × 2 = 3200. A non-numeric token throws
                        // into the empty catch and leaves Freq unset.
                        var memoryClock = Math.Ceiling(Convert.ToDouble(memClock.First())) * 2;
                        dRAMsInfo.Freq = memoryClock.ToString();
                    }
                }
                catch (Exception)
                {
                }

            }

            dRAMsInfo.Timings = HwinfoMonitor.HWComputerInfo.HW_DRAM_Timings;


            if (HwinfoMonitor.HWComputerInfo.HW_DRAMList != null && HwinfoMonitor.HWComputerInfo.HW_DRAMList.Count > 0)
            {
                // Builds one DRAMInfo per module, in list order. The Add call relies on DRAMsInfo
                // creating dRAMSubsetInfos itself.
                foreach (var item in HwinfoMonitor.HWComputerInfo.HW_DRAMList)
                {
                    DRAMInfo dRAMInfo = new DRAMInfo();
                    var freqInfo = item.HW_Mem_FreqInfo;
                    if (!string.IsNullOrEmpty(freqInfo))
                    {
                        // Only the first word of the frequency text is kept, and the DDR type
                        // below is handled the same way, so "3200 MHz" gives "3200".
                        var memClockSplit = freqInfo.Split(' ');
                        if (memClockSplit != null && memClockSplit.Length > 0)
                        {
                            dRAMInfo.MemFreqInfo = memClockSplit.First();
                        }
                    }

                    dRAMInfo.MemBrand = GetRAMName(item.HW_Mem_Brand);

                    var ddrType = item.HW_Mem_DDRType;
                    if (!string.IsNullOrEmpty(ddrType))
                    {
                        var memTypeSplit = ddrType.Split(' ');
                        if (memTypeSplit != null && memTypeSplit.Length > 0)
                        {
                            dRAMInfo.MemDDRType = memTypeSplit.First();
                        }
                    }

                    dRAMInfo.MemIndex = item.HW_Mem_Index;
                    dRAMInfo.MemPN = item.HW_Mem_PN;

                    if (!string.IsNullOrEmpty(item.HW_Mem_Size))
                    {
                        // Per module, text that is exactly "GBytes" gives an empty size, whereas
                        // the total above gives "0".
                        string str = item.HW_Mem_Size.Replace("GBytes","");
                        dRAMInfo.MemSize = string.IsNullOrEmpty(str) ? "" : str.Trim();
                    }

                    // The series is derived from the part number by GetDRAM, while the brand above
                    // comes from GetRAMName.
                    dRAMInfo.DramSeries = GetDRAM(item.HW_Mem_PN);

                    dRAMsInfo.dRAMSubsetInfos.Add(dRAMInfo);
                }
            }

            return dRAMsInfo;
        }
        /// <summary>
        /// Maps a module brand text to a short name. Spaces and hyphens are removed and the text is
        /// uppercased, and the first keyword found in that form returns a fixed name. With no
        /// keyword, the normalised text itself goes on to suffix removal. Null or empty input
        /// returns an empty string.
        /// </summary>
        private string GetRAMName(string Name)
        {
            if (string.IsNullOrEmpty(Name))
            {
                return string.Empty;
            }

            string normalized = Name.Replace(" ", "").Replace("-", "").ToUpper();
            string result = normalized;
            if (normalized.Contains("Kingston".ToUpper()))
            {
                result = "Kingston";
            }
            else if (normalized.Contains("Corsair".ToUpper()))
            {
                result = "Corsair";
            }
            else if (normalized.Contains("ADATA".ToUpper()))
            {
                result = "Adata";
            }
            else if (normalized.Contains("HEORIADY".ToUpper()))
            {
                result = "Heoriady";
            }
            else if (normalized.Contains("GALAXY".ToUpper()))
            {
                result = "Galaxy";
            }
            else if (normalized.Contains("Micron".ToUpper()))
            {
                result = "Micron";
            }
            else if (normalized.Contains("Colorful".ToUpper()))
            {
                result = "Colorful";
            }
            else if (normalized.Contains("Lenovo".ToUpper()))
            {
                result = "Lenovo";
            }
            else if (normalized.Contains("GIGABYTE".ToUpper()))
            {
                result = "Gigabyte";
            }
            else if (normalized.Contains("GoldenEmpire".ToUpper()))
            {
                result = "GEIL";
            }
            else if (normalized.Contains("Hynix".ToUpper()))
            {
                result = "Hynix";
            }
            else if (normalized.Contains("TEAM".ToUpper()))
            {
                result = "Team";
            }
            else if (normalized.Contains("tigo".ToUpper()))
            {
                result = "Tigo";
            }
            else if (normalized.Contains("GSkill".ToUpper()))
            {
                result = "G Skill";
            }

            //去掉名称中公司类型后缀
            for (int i = 0; i < _Brand.Count(); i++)
            {
                // Suffixes that contain spaces or lowercase letters can never match the normalised
                // text, so only the all-capital single-word suffixes cut it. For example, "Foo
                // Technology" becomes "FOOTECHNOLOGY" and is cut to "FOO". The fixed names above
                // contain no suffix and pass unchanged. Unlike the mainboard code, the cut text is
                // not trimmed.
                if (result.Contains(_Brand[i]))
                {
                    int site = result.IndexOf(_Brand[i]);
                    if (site < result.Length)
                    {
                        result = result.Substring(0, site);
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Recognises a series only for a trimmed part number of exactly 15 characters with a
        /// capital "D" in positions 9–10 or 11–12, counting from zero. The first two characters,
        /// compared case-insensitively, then choose the name, and anything else returns an empty
        /// string. For example, "AB12345678D1234" passes the length and "D" checks, but its prefix
        /// "AB" matches no branch, so "" is returned.
        /// </summary>
        private string GetDRAM(string DRAMPartNumber)
        {
            string DRAMSymbol = DRAMPartNumber;
            string _DRAM = "";

            if (!string.IsNullOrEmpty(DRAMSymbol))
            {
                DRAMSymbol = DRAMSymbol.Trim();
                if (DRAMSymbol.Length == 15)
                {
                    string Substring11 = DRAMSymbol.Substring(11, 2);
                    string Substring9 = DRAMSymbol.Substring(9, 2);
                    if (Substring11.Contains("D") || Substring9.Contains("D"))
                    {
                        string Substring02 = DRAMSymbol.Substring(0, 2);

                        // The "CD" prefix returns at once. The two if chains below test different
                        // prefixes, so at most one of them sets the result.
                        if (Substring02.ToUpper() == "CD")
                        {
                            return _DRAM = "CD-Colorful";
                        }
                        if (Substring02.ToUpper() == "BA")
                        {
                            _DRAM = "Battle AX";
                        }
                        else if (Substring02.ToUpper() == "SI")
                        {
                            _DRAM = "网驰";
                        }
                        else if (Substring02.ToUpper() == "WH")
                        {
                            _DRAM = "战戟";
                        }

                        if (Substring02.ToUpper() == "CV")
                        {
                            _DRAM = "CVN";
                        }
                        else if (Substring02.ToUpper() == "IG")
                        {
                            _DRAM = "nordeTia";
                        }
                        else if (Substring02.ToUpper() == "NB")
                        {
                            _DRAM = "SODIMM";
                        }
                    }
                }
            }
            return _DRAM;
        }

        /// <summary>
        /// 获取显示器信息
        /// </summary>
        /// <returns></returns>
        public List<DisplayInfo> GetDisplayInfos()
        {
            // Returns null, not an empty list, before Load or without a snapshot; otherwise it
            // returns one DisplayInfo per monitor in the HwinfoMonitor list.
            if (HwinfoMonitor == null)
                return null;
            if (HwinfoMonitor.HWComputerInfo == null)
                return null;

            List<DisplayInfo> displayInfos = new List<DisplayInfo>();

            List<DisplayDetails> displayDetails = null;
            // A failing WMI call is ignored and leaves displayDetails null, which selects the
            // name-only fallback further down.
            if (WmicMonitor != null)
            {
                try
                {
                    displayDetails = WmicMonitor.GetDisplayDetails();
                }
                catch (Exception) { }
            }
            foreach (var item in HwinfoMonitor.HWComputerInfo.HW_MonitorList)
            {
                DisplayInfo model = new DisplayInfo();
                // Keeps only the first word of the manufacturer text.
                if (!string.IsNullOrEmpty(item.HW_Monitor_Nanufacturere))
                {
                    var ss = item.HW_Monitor_Nanufacturere.Split(' ');
                    if (ss != null && ss.Length > 0)
                    {
                        model.Nanufacturere = ss.First();
                    }
                }

                try
                {

                    if (displayDetails != null && displayDetails.Count > 0)
                    {
                        //获取显示器刷新率
                        foreach (var dd in displayDetails)
                        {
                            if (!string.IsNullOrEmpty(item.HW_Monitor_Name))
                            {
                                // A WMI entry matches when its MonitorID appears in the monitor's
                                // name or manufacturer text. Every matching entry overwrites the
                                // refresh rate, resolution, size and name, so the last match wins,
                                // and with no match these stay unset. HW_Monitor_Manuf must be
                                // non-null whenever the name lacks the ID.
                                if (item.HW_Monitor_Name.Contains(dd.MonitorID) || item.HW_Monitor_Manuf.Contains(dd.MonitorID))
                                {
                                    model.CurrentRefreshRate = dd.RefreshRate;
                                    model.ResolutionRatioX = dd.ResolutionX;
                                    model.ResolutionRatioY = dd.ResolutionY;

                                    if (!string.IsNullOrEmpty(item.HW_Monitor_Size_Length) && !string.IsNullOrEmpty(item.HW_Monitor_Size_Width))
                                    {
                                        // Width and length are the numbers before their first
                                        // space. A value without a space makes Substring throw;
                                        // the catch below absorbs this, and the monitor is still
                                        // added with whatever was set so far.
                                        string width = item.HW_Monitor_Size_Width.Substring(0, item.HW_Monitor_Size_Width.IndexOf(' '));
                                        string length = item.HW_Monitor_Size_Length.Substring(0, item.HW_Monitor_Size_Length.IndexOf(' '));
                                        var w = Convert.ToDouble(width);
                                        var l = Convert.ToDouble(length);
                                        if (w > 0 && l > 0)
                                        {
                                            var size = Math.Sqrt((l * l) + (w * w)); //对角线长度
                                            // The diagonal is divided by 2.54 and rounded to one
                                            // decimal. For example, 60 and 34 give √4756 ≈ 68.96,
                                            // and 68.96 / 2.54 ≈ 27.15 is stored as 27.2. Zero or
                                            // negative sizes leave DisplaySize unset.
                                            model.DisplaySize = (float)Math.Round(size / 2.54, 1);
                                        }

                                    }

                                    if (!string.IsNullOrEmpty(item.HW_Monitor_Name_2))
                                    {
                                        int space = item.HW_Monitor_Name_2.IndexOf(' ');
                                        // A name with no space does not enter this branch, so
                                        // the text before the first space can always be taken.
                                        if (space != -1 && !(item.HW_Monitor_Name_2.IndexOf(' ') == -1 && item.HW_Monitor_Name_2.Contains("Unknown")))
                                        {
                                            var Manuf = item.HW_Monitor_Name_2.Substring(0, item.HW_Monitor_Name_2.IndexOf(' '));
                                            // The first word of the second name is put before
                                            // HW_Monitor_Manuf unless HW_Monitor_Manuf already
                                            // contains it, ignoring case. For example, "Abc
                                            // Display" with "XY27" gives "Abc XY27", while with
                                            // "ABC XY27" the name stays "ABC XY27".
                                            if (!string.IsNullOrEmpty(item.HW_Monitor_Manuf) && !string.IsNullOrEmpty(Manuf))
                                            {
                                                if (!item.HW_Monitor_Manuf.ToLower().Contains(Manuf.ToLower()))
                                                {
                                                    model.DisplayName = Manuf + " " + item.HW_Monitor_Manuf;
                                                }
                                                else
                                                {
                                                    model.DisplayName = item.HW_Monitor_Manuf;
                                                }
                                            }
                                            else
                                            {
                                                model.DisplayName = item.HW_Monitor_Manuf;
                                            }

                                        }
                                        else
                                        {
                                            model.DisplayName = item.HW_Monitor_Manuf;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without WMI details, the name is split at backslashes, and the second
                        // part is used only when there are exactly two parts; "MONITOR\ABC1234"
                        // gives "ABC1234". Refresh rate, resolution and size stay unset in this
                        // case.
                        if (!string.IsNullOrEmpty(item.HW_Monitor_Name))
                        {
                            var id = item.HW_Monitor_Name.Split('\\');
                            if (id != null && id.Length == 2)
                            {
                                model.DisplayName = id[id.Length - 1];
                            }
                        }
                    }
                }
                catch (Exception) { }

                // Every monitor in the list is added, even when nothing could be filled in.
                displayInfos.Add(model);
            }
            return displayInfos;
        }


        /// <summary>
        /// Does not depend on Load: it queries WMI for the system drive's logical disk, then its
        /// partitions, then their physical drives. Any WMI failure is swallowed, so the caller may
        /// get an empty or partly filled DisksInfo.
        /// </summary>
        public DisksInfo GetHardDiskInfo()
        {
            DisksInfo disksInfo = new DisksInfo();
            try
            {
                // 获取系统盘的 DeviceID
                string systemDrive = Environment.GetEnvironmentVariable("SystemDrive");
                // The drive letter is escaped once here and reused in both the logical disk query
                // and the partition associators query.
                string safeDrive = EscapeWql(systemDrive);

                // 创建一个 ManagementObjectSearcher 对象，设置要查询的类和条件
                using (ManagementObjectSearcher searcherDisk = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk WHERE DeviceID = '" + safeDrive + "'"))
                using (ManagementObjectCollection disks = searcherDisk.Get())
                // 遍历查询结果
                foreach (var item in disks)
                {
                    var queryObj = (ManagementObject)item;
                    // 查询与系统盘相关联的分区
                    using (ManagementObjectSearcher partitionSearcher = new ManagementObjectSearcher("ASSOCIATORS OF {Win32_LogicalDisk.DeviceID='" + safeDrive + "'} WHERE ResultClass=Win32_DiskPartition"))
                    using (ManagementObjectCollection partitions = partitionSearcher.Get())
                    // 遍历关联的分区
                    foreach (ManagementObject partition in partitions)
                    {
                        // 查询物理磁盘驱动器
                        using (ManagementObjectSearcher driveSearcher = new ManagementObjectSearcher($"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{EscapeWql(partition["DeviceID"]?.ToString())}'}} WHERE ResultClass=Win32_DiskDrive"))
                        using (ManagementObjectCollection drives = driveSearcher.Get())
                        // 遍历物理磁盘驱动器
                        foreach (ManagementObject drive in drives)
                        {
                            // 获取磁盘型号
                            var diskModel = drive["Model"]?.ToString();

                            // 将磁盘大小从字节转换为GB
                            double sizeInGBs = (drive["Size"] != null ? Convert.ToUInt64(drive["Size"]) : 0) / (1024.0 * 1024.0 * 1024.0);

                            // Each physical drive found replaces both values, so with several
                            // partitions or drives only the last one is reported, as a one-item
                            // list. For example, 512110190592 bytes / 1024³ ≈ 476.94, which is
                            // kept unrounded in DiskSpaces and stored as 477 in DiskSizes. A
                            // missing Size gives 0.
                            disksInfo.DiskSpaces = sizeInGBs;

                            disksInfo.DiskInfos = new List<DiskInfo>()
                            {
                                new DiskInfo
                                {
                                    DiskNames = diskModel,
                                    DiskSizes = Math.Round(sizeInGBs)
                                }
                            };
                            

                        }
                    }
                }
            }
            catch (Exception) { }
            return disksInfo;
        }

        /// <summary>
        /// Doubles each backslash and puts a backslash before each single quote, so the value can
        /// sit inside a quoted WQL string; "C:\" becomes "C:\\". Null stays null, because ?. skips
        /// both Replace calls.
        /// </summary>
        private static string EscapeWql(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        #endregion
    }
}
