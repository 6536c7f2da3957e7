/*
 * Reads static hardware details and live sensor readings through the native HWAPI library and
 * turns them into the contract types used elsewhere. The constructor starts the library and copies
 * its XML hardware report into a managed string. It then walks fixed paths under COMPUTER to fill
 * HWComputerInfo with OS, CPU, board, memory, graphics, drive and monitor entries. Each
 * ParseSensors call pulls a JSON snapshot of sensor groups, matches groups and readings by name
 * against those stored entries, and builds a fresh HardwareInfo while keeping running maxima in
 * instance fields across calls. ParseSensors and Dispose share one lock, and Dispose clears the
 * flag that ParseSensors checks first, so a disposed monitor returns null without calling the
 * native library.
 */
using torveNex.Contracts.Hardware;
using torveNex.Contracts.Hardware.DynamicData;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

namespace torveNex.Hardware.ComputerInfo.HwInfo
{
    /// <summary>
    /// Construction calls HWAPI.Init and Dispose calls HWAPI.DeInit. Between them ParseSensors can
    /// be polled repeatedly, and each call reuses the static description parsed once in the
    /// constructor.
    /// </summary>
    public class HwinfoMonitor : IDisposable
    {
        /// <summary>
        /// True once Init succeeded and the library reported at least one sensor. It is set before
        /// the XML is parsed, so it stays true even if parsing throws partway, and it is the gate
        /// ParseSensors checks first.
        /// </summary>
        public bool initHWiNFOSDK;
        /// <summary>
        /// Set only after every XML section has been parsed without an exception. Unlike
        /// initHWiNFOSDK, it stays false when parsing fails partway.
        /// </summary>
        public bool isLoaded;
        /// <summary>
        /// Static hardware description filled by the constructor. Every ParseSensors call reads it
        /// to pick sensor groups by CPU name, card index, board name and drive name. It is null
        /// when Init fails or after Dispose.
        /// </summary>
        public HWComputerInfo HWComputerInfo;
        /// <summary>
        /// Running maxima of live readings. Each one only grows from 0 and persists across
        /// ParseSensors calls for the life of the instance. For example, CPU volts of 1.20, 1.35
        /// and 1.10 on three calls report VoltMax values of 1.20, 1.35 and 1.35.
        /// </summary>
        public double cpuVoltMax = 0;
        public double cpuClockMax = 0;
        public double cpuPowerMax = 0;
        public double dramVoltMax = 0;
        public double dramFreqMax = 0;
        public double netwrokMaxDownload = 0;
        public double netwrokMaxUpload = 0;
        /// <summary>
        /// Per-card maxima indexed by a card's position i in HW_GCardList, not by its
        /// HW_GCard_Index, so they hold values for up to 15 cards.
        /// </summary>
        public double[] gpuCoreClockMax = new double[15];
        public double[] gpuMemoryClockMax = new double[15];
        public double[] gpuVoltMax = new double[15];
        public double[] gpuPowerMax = new double[15];
        /// <summary>
        /// Stays -1 if Init fails; otherwise it holds the count from GetSensorCount. Only a
        /// positive count enables XML parsing and sensor reading.
        /// </summary>
        public int sensorCount = -1;
        private bool CPU_AMD_Temp_Tctl_TDie = false;
        /// <summary>
        /// Serialises ParseSensors with Dispose so the native session is not torn down during a
        /// read; the constructor runs outside this lock.
        /// </summary>
        private object lockobject = new object();
        /// <summary>
        /// Maps a raw board fan sensor name to a display name for a given board. An empty result
        /// makes ParseSensors fall back to the raw name.
        /// </summary>
        MBFanSensorHelper mbFanSensorHelper = new MBFanSensorHelper();
        /// <summary>
        /// Limits the constructor's error dialog to a single showing for this instance.
        /// </summary>
        bool showXmlError = true;
        System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// Any exception while parsing, such as a null node from a missing section or a non-numeric
        /// module number, ends parsing at that point and keeps whatever fields were already filled.
        /// </summary>
        public HwinfoMonitor()
        {
            try
            {
                // If Init fails, the constructor returns early with HWComputerInfo null, both
                // flags false and sensorCount at -1, so ParseSensors returns null.
                var isInit = HWAPI.Init();

                if (!isInit)
                {
                    return;
                }

                sensorCount = HWAPI.GetSensorCount();

                HWComputerInfo = new HWComputerInfo();

                // A zero or negative count skips XML parsing entirely, leaving HWComputerInfo as
                // an empty object and both flags false.
                if (sensorCount > 0)
                {
                    initHWiNFOSDK = true;

                    // 获取XML
                    IntPtr xmlPtr = HWAPI.GetXml();

                    // The native string is copied into managed memory before FreePtr releases the
                    // buffer, so this copy must come before the free.
                    string xmlStr = Marshal.PtrToStringAnsi(xmlPtr);

                    HWAPI.FreePtr(xmlPtr);

                    #region Xml

                    XmlDocument xDocRoot = new XmlDocument();
                    // LoadXml throws on malformed text, which the catch at the end of the
                    // constructor handles.
                    xDocRoot.LoadXml(xmlStr);

                    //填写XML路径
                    XmlNode root = xDocRoot.DocumentElement.SelectSingleNode("COMPUTER");
                    // Each hardware section below (CPU, MOBO, MEMORY, VIDEO, DRIVES, MONITOR) is
                    // looked up under this SubNodes node.
                    XmlNode node = root.SelectSingleNode("SubNodes");

                    #region OS信息

                    // Operating system and brand name come from Property nodes directly under
                    // COMPUTER.
                    if (root != null)
                    {
                        XmlNode childNode = root.SelectSingleNode("Property");
                        string local_o1 = "Operating System";
                        string local_o2 = "Computer Brand Name";
                        // No flags are kept here, so if several properties match a label, the last
                        // one wins. The operating-system label is tested first for each property.
                        while (childNode != null)
                        {
                            if (FindXml(childNode, local_o1, ref HWComputerInfo.HW_OS))
                            {
                                childNode = childNode.NextSibling;
                                continue;
                            }
                            else if (FindXml(childNode, local_o2, ref HWComputerInfo.HW_PCName))
                            {
                                childNode = childNode.NextSibling;
                                continue;
                            }

                            childNode = childNode.NextSibling;
                        }
                    }

                    #endregion

                    #region CPU信息

                    // CPU
                    string local_c1 = "Number of CPU Cores";
                    string local_c2 = "Number of Logical CPUs";
                    string local_c3 = "CPU Code Name";
                    string local_c4 = "CPU HFM (Base)";
                    string local_c5 = "CPU Turbo Max";
                    // These two labels fill the same fields as local_c4 and local_c5 but with
                    // their own flags. When both labels of a pair appear, the one later in the
                    // property list overwrites the other.
                    string local_c9 = "Original Processor Frequency [MHz]";
                    string local_c10 = "CPU Boost Max (Fmax)";
                    string local_c6 = "CPU Thermal Design Power (TDP)";
                    string local_c7 = "L3 Cache";
                    string local_c8 = "CPU Technology";

                    // Each Load flag records that its field has been filled. Testing the flag
                    // before FindXml means the first matching property wins and later matches for
                    // that field are never read.
                    bool Load_c1 = false;
                    bool Load_c2 = false;
                    bool Load_c3 = false;
                    bool Load_c4 = false;
                    bool Load_c5 = false;
                    bool Load_c6 = false;
                    bool Load_c7 = false;
                    bool Load_c8 = false;
                    bool Load_c9 = false;
                    bool Load_c10 = false;

                    // Only the first SubNode under CPU is read, so only that node fills the CPU
                    // fields.
                    XmlNode CPUNode = node.SelectSingleNode("CPU").SelectSingleNode("SubNode");//CPU节点
                    // The SubNode's NodeName text becomes the CPU name, which ParseSensors later
                    // tests for a vendor substring to choose its sensor layout.
                    HWComputerInfo.HW_CPU_Name = CPUNode.SelectSingleNode("NodeName").InnerText;
                    for (XmlNode childNode = CPUNode.SelectSingleNode("Property"); childNode != null; childNode = childNode.NextSibling)
                    {
                        if (!Load_c1 && FindXml(childNode, local_c1, ref HWComputerInfo.HW_CPU_CoreNum))
                        {
                            Load_c1 = true;
                            continue;
                        }
                        else if (!Load_c2 && FindXml(childNode, local_c2, ref HWComputerInfo.HW_CPU_ThreadNum))
                        {
                            Load_c2 = true;
                            continue;
                        }
                        else if (!Load_c3 && FindXml(childNode, local_c3, ref HWComputerInfo.HW_CPU_Code))
                        {
                            Load_c3 = true;
                            continue;
                        }
                        else if (!Load_c4 && FindXml(childNode, local_c4, ref HWComputerInfo.HW_CPU_BaseFreq))
                        {
                            Load_c4 = true;
                            continue;
                        }
                        else if (!Load_c5 && FindXml(childNode, local_c5, ref HWComputerInfo.HW_CPU_TurboFreq))
                        {
                            Load_c5 = true;
                            continue;
                        }
                        else if (!Load_c6 && FindXml(childNode, local_c6, ref HWComputerInfo.HW_CPU_TDP))
                        {
                            Load_c6 = true;
                            continue;
                        }
                        else if (!Load_c7 && FindXml(childNode, local_c7, ref HWComputerInfo.HW_CPU_L3))
                        {
                            Load_c7 = true;
                            continue;
                        }
                        else if (!Load_c8 && FindXml(childNode, local_c8, ref HWComputerInfo.HW_CPU_NM))
                        {
                            Load_c8 = true;
                            continue;
                        }
                        else if (!Load_c9 && FindXml(childNode, local_c9, ref HWComputerInfo.HW_CPU_BaseFreq))
                        {
                            Load_c9 = true;
                            continue;
                        }
                        else if (!Load_c10 && FindXml(childNode, local_c10, ref HWComputerInfo.HW_CPU_TurboFreq))
                        {
                            Load_c10 = true;
                            continue;
                        }
                    }

                    #endregion

                    #region 主板信息

                    // 主板
                    string local_m1 = "Motherboard Chipset";
                    string local_m2 = "BIOS Release Date";
                    string local_m3 = "BIOS Version";
                    string local_m4 = "Mainboard Manufacturer";
                    string local_m5 = "Case Type";
                    string local_m6 = "Mainboard Name";
                    string local_m7 = "Mainboard Version";

                    bool Load_m1 = false;
                    bool Load_m2 = false;
                    bool Load_m3 = false;
                    bool Load_m4 = false;
                    bool Load_m5 = false;
                    bool Load_m6 = false;
                    bool Load_m7 = false;
                    bool Load_m8 = false;
                    bool Load_m9 = false;

                    XmlNode MBNode = node.SelectSingleNode("MOBO");
                    // The chipset comes from the MOBO node's own properties, and the loop stops at
                    // the first match.
                    for (XmlNode childNode = MBNode.SelectSingleNode("Property"); childNode != null; childNode = childNode.NextSibling)
                    {
                        if (FindXml(childNode, local_m1, ref HWComputerInfo.HW_MB_ChipSet))
                        {
                            break;
                        }
                    }

                    // Only the first SubNode named SMBIOS DMI is used, because the break after its
                    // scan skips any later ones. A SubNode without a NodeName makes GetXmlName
                    // return null, the InnerText access throws, and parsing ends there.
                    for (XmlNode layer_1 = MBNode.SelectSingleNode("SubNode"); layer_1 != null; layer_1 = layer_1.NextSibling)
                    {
                        if (GetXmlName(layer_1, "NodeName").InnerText == "SMBIOS DMI")
                        {
                            XmlNode layer_2 = layer_1.SelectSingleNode("SubNode");
                            // BIOS, System Enclosure and Mainboard nodes are recognised by exact
                            // NodeName text; other SubNodes are passed over.
                            while (layer_2 != null)
                            {
                                XmlNode node_2 = GetXmlName(layer_2, "NodeName");

                                // Load_m2 marks the BIOS section done only when a property is
                                // visited after both the date (tracked by Load_m1) and the version
                                // are filled. Until then a later BIOS node is scanned again, but
                                // the field flags stop it from overwriting values already found.
                                if (!Load_m2 && node_2.InnerText == "BIOS")
                                {
                                    // 找主版信息
                                    for (XmlNode child3 = layer_2.SelectSingleNode("Property"); child3 != null; child3 = child3.NextSibling)
                                    {
                                        if (!Load_m1 && FindXml(child3, local_m2, ref HWComputerInfo.HW_MB_BIOSTime))
                                        {
                                            Load_m1 = true;
                                            continue;
                                        }
                                        else if (!Load_m3 && FindXml(child3, local_m3, ref HWComputerInfo.HW_MB_BIOSVersion))
                                        {
                                            Load_m3 = true;
                                            continue;
                                        }
                                        else if (Load_m1 && Load_m3)
                                        {
                                            Load_m2 = true;
                                            break;
                                        }
                                    }
                                }
                                else if (!Load_m5 && node_2.InnerText == "System Enclosure")
                                {
                                    // 找主版信息
                                    for (XmlNode child3 = layer_2.SelectSingleNode("Property"); child3 != null; child3 = child3.NextSibling)
                                    {
                                        // The enclosure scan stops at the first Case Type entry,
                                        // and both flags keep a later enclosure node from being
                                        // scanned again.
                                        if (!Load_m8 && FindXml(child3, local_m5, ref HWComputerInfo.HW_PCType))
                                        {
                                            Load_m8 = true;
                                            Load_m5 = true;
                                            break;
                                        }
                                    }
                                }
                                else if (!Load_m9 && node_2.InnerText == "Mainboard")
                                {
                                    // 找主版信息
                                    for (XmlNode child3 = layer_2.SelectSingleNode("Property"); child3 != null; child3 = child3.NextSibling)
                                    {
                                        // The board name uses a separate if, so when it matches,
                                        // continue skips the brand and version tests for that
                                        // property. The section is marked done only on a later
                                        // property once name, brand and version are all found.
                                        if (!Load_m6 && FindXml(child3, local_m6, ref HWComputerInfo.HW_MB_Name))
                                        {
                                            Load_m6 = true;
                                            continue;
                                        }

                                        if (!Load_m4 && FindXml(child3, local_m4, ref HWComputerInfo.HW_MB_Brand))
                                        {
                                            Load_m4 = true;
                                            continue;
                                        }
                                        else if (!Load_m7 && FindXml(child3, local_m7, ref HWComputerInfo.HW_MB_Version))
                                        {
                                            Load_m7 = true;
                                            continue;
                                        }
                                        else if (Load_m6 && Load_m4 && Load_m7)
                                        {
                                            Load_m9 = true;
                                            break;
                                        }
                                    }
                                }

                                layer_2 = layer_2.NextSibling;
                            }
                            break;
                        }
                    }

                    #endregion

                    #region 内存信息

                    // 内存
                    string local_drm1 = "Total Memory Size";
                    string local_drm2 = "Current Timing (tCAS-tRCD-tRP-tRAS)";
                    string local_drm3 = "Memory Channels Active";
                    string local_drm4 = "Current Memory Clock";

                    bool Load_drm2 = false;
                    bool Load_drm3 = false;
                    bool Load_drm4 = false;
                    bool Load_drm5 = false;

                    XmlNode DRAMNode = node.SelectSingleNode("MEMORY");
                    // The first match wins for each field. The break fires only on a property
                    // visited after all four are filled.
                    for (XmlNode childNode = DRAMNode.SelectSingleNode("Property"); childNode != null; childNode = childNode.NextSibling)
                    {
                        if (!Load_drm2 && FindXml(childNode, local_drm1, ref HWComputerInfo.HW_DRAM_Size))
                        {
                            Load_drm2 = true;
                            continue;
                        }
                        else if (!Load_drm3 && FindXml(childNode, local_drm2, ref HWComputerInfo.HW_DRAM_Timings))
                        {
                            Load_drm3 = true;
                            continue;
                        }
                        else if (!Load_drm4 && FindXml(childNode, local_drm3, ref HWComputerInfo.HW_DRAM_Channels))
                        {
                            Load_drm4 = true;
                            continue;
                        }
                        else if (!Load_drm5 && FindXml(childNode, local_drm4, ref HWComputerInfo.HW_DRAM_Freq))
                        {
                            Load_drm5 = true;
                            continue;
                        }
                        else if (Load_drm2 && Load_drm3 && Load_drm4 && Load_drm5)
                        {
                            break;//退出循环
                        }
                    }

                    // 内存模组
                    XmlNode DRAMNode_Mod_ = DRAMNode.SelectSingleNode("SubNode");
                    string local_drm_mod_1 = "Module Number";
                    string local_drm_mod_3 = "Module Size";
                    string local_drm_mod_4 = "Module Manufacturer";
                    string local_drm_mod_5 = "Module Part Number";
                    string local_drm_mod_6 = "Memory Speed";
                    string local_drm_mod_7 = "Memory Type";
                    // Reusable buffer for the module number, which FindXml returns as text; it is
                    // cleared before each property.
                    string SValue = "";

                    // Each SubNode under MEMORY becomes one HWDRAMInfo, which is added even if
                    // none of its properties matched.
                    while (DRAMNode_Mod_ != null)
                    {
                        // 控制搜索否完成
                        bool Load1 = false;
                        bool Load2 = false;
                        bool Load3 = false;
                        bool Load4 = false;
                        bool Load5 = false;
                        bool Load6 = false;

                        var DRAMInfo = new HWDRAMInfo();

                        for (XmlNode DRAM_Mod = DRAMNode_Mod_.SelectSingleNode("Property"); DRAM_Mod != null; DRAM_Mod = DRAM_Mod.NextSibling)
                        {
                            if (SValue != "")
                            {
                                SValue = "";
                            }

                            if (!Load1 && FindXml(DRAM_Mod, local_drm_mod_1, ref SValue))
                            {
                                // Convert.ToInt32 turns an entry of "2" into index 2. Text that is
                                // not an integer throws and aborts the rest of the constructor.
                                DRAMInfo.HW_Mem_Index = Convert.ToInt32(SValue);
                                Load1 = true;
                                continue;
                            }
                            else if (!Load2 && FindXml(DRAM_Mod, local_drm_mod_3, ref DRAMInfo.HW_Mem_Size))
                            {
                                Load2 = true;
                                continue;
                            }
                            else if (!Load3 && FindXml(DRAM_Mod, local_drm_mod_4, ref DRAMInfo.HW_Mem_Brand))
                            {
                                Load3 = true;
                                continue;
                            }
                            else if (!Load4 && FindXml(DRAM_Mod, local_drm_mod_5, ref DRAMInfo.HW_Mem_PN))
                            {
                                Load4 = true;
                                continue;
                            }
                            else if (!Load5 && FindXml(DRAM_Mod, local_drm_mod_6, ref DRAMInfo.HW_Mem_FreqInfo))
                            {
                                Load5 = true;
                                continue;
                            }
                            else if (!Load6 && FindXml(DRAM_Mod, local_drm_mod_7, ref DRAMInfo.HW_Mem_DDRType))
                            {
                                Load6 = true;
                                continue;
                            }
                            else if (Load1 && Load2 && Load4 && Load5 && Load6)
                            {
                                break;//退出循环
                            }
                        }

                        HWComputerInfo.HW_DRAMList.Add(DRAMInfo);

                        DRAMNode_Mod_ = DRAMNode_Mod_.NextSibling;
                    }

                    #endregion

                    #region 显卡信息

                    // 显卡
                    XmlNode GPUNode_SubNode_ = node.SelectSingleNode("VIDEO").SelectSingleNode("SubNode");
                    string local_g1 = "Video Chipset";
                    string local_g2 = "Video Chipset Codename";
                    string local_g3 = "Video Memory";
                    string local_g4 = "Hardware ID";
                    // The unified shader count and the ALU count both fill HW_GCard_CUDA with
                    // separate flags. If both appear, the later one in the property list stays.
                    string local_g5 = "Number Of Unified Shaders";
                    string local_g6 = "Driver Version";
                    string local_g7 = "Number Of ALUs (cores)";
                    string local_g8 = "GPU Type";

                    // Card_Index counts every VIDEO SubNode from 0 in report order, before
                    // filtering and sorting. ParseSensors later uses it to find the "gpu [#N]"
                    // sensor group.
                    int Card_Index = 0;

                    while (GPUNode_SubNode_ != null)
                    {
                        bool Load1 = false;
                        bool Load2 = false;
                        bool Load3 = false;
                        bool Load4 = false;
                        bool Load5 = false;
                        bool Load6 = false;
                        bool Load7 = false;
                        bool Load8 = false;

                        XmlNode GPUNode_Property_ = GPUNode_SubNode_.SelectSingleNode("Property");
                        // The index is assigned before the property scan by post-increment, so the
                        // first card gets 0 even if it is later dropped for having no name.
                        var HWGCardInfo = new HWGCardInfo() { HW_GCard_Index = Card_Index++ };

                        for (; GPUNode_Property_ != null; GPUNode_Property_ = GPUNode_Property_.NextSibling)
                        {
                            if (!Load1 && FindXml(GPUNode_Property_, local_g1, ref HWGCardInfo.HW_GCard_Name))
                            {
                                Load1 = true;
                                continue;
                            }
                            else if (!Load2 && FindXml(GPUNode_Property_, local_g2, ref HWGCardInfo.HW_GCard_Chipset))
                            {
                                Load2 = true;
                                continue;
                            }
                            else if (!Load3 && FindXml(GPUNode_Property_, local_g3, ref HWGCardInfo.HW_GCard_MemoryInfo))
                            {
                                Load3 = true;
                                continue;
                            }
                            else if (!Load4 && FindXml(GPUNode_Property_, local_g4, ref HWGCardInfo.HW_GCard_HardwareID))
                            {
                                Load4 = true;
                                continue;
                            }
                            else if (!Load5 && FindXml(GPUNode_Property_, local_g5, ref HWGCardInfo.HW_GCard_CUDA))
                            {
                                Load5 = true;
                                continue;
                            }
                            else if (!Load6 && FindXml(GPUNode_Property_, local_g6, ref HWGCardInfo.HW_GCard_DriverInfo))
                            {
                                Load6 = true;
                                continue;
                            }
                            else if (!Load7 && FindXml(GPUNode_Property_, local_g7, ref HWGCardInfo.HW_GCard_CUDA))
                            {
                                Load7 = true;
                                continue;
                            }
                            else if (!Load8 && FindXml(GPUNode_Property_, local_g8, ref HWGCardInfo.HW_GCard_GPUType))
                            {
                                Load8 = true;
                                continue;
                            }
                            else if (Load1 && Load2 && Load3 && Load4 && Load5 && Load6 && Load7 && Load8)
                            {
                                break;
                            }
                        }

                        HWComputerInfo.HW_GCardList.Add(HWGCardInfo);

                        GPUNode_SubNode_ = GPUNode_SubNode_.NextSibling;
                    }

                    // Cards with no chipset name are dropped, and the rest are ordered with GPU
                    // Type "Discrete" first. OrderByDescending on a bool puts true first and keeps
                    // report order among equals. For example, cards with indices 0 (integrated)
                    // and 1 (discrete) end up in the order [1, 0], and each keeps its own
                    // HW_GCard_Index.
                    HWComputerInfo.HW_GCardList = HWComputerInfo.HW_GCardList.Where(p => !string.IsNullOrEmpty(p.HW_GCard_Name)).OrderByDescending(p => p.HW_GCard_GPUType == "Discrete").ToList();

                    #endregion

                    #region 硬盘信息

                    // 硬盘
                    int Disk_Index = 0;
                    // DRIVES holds two levels: each SubNode under it is a group, and each SubNode
                    // inside a group is one drive.
                    XmlNode DiskNode = node.SelectSingleNode("DRIVES").SelectSingleNode("SubNode");
                    string local_dk1 = "Drive Model";
                    string local_dk2 = "Device Description";
                    string local_dk3 = "Drive Capacity";
                    string local_dk4 = "Drive Controller";
                    string local_dk5 = "NVMe Version Supported";
                    string local_dk6 = "SCSI Version";

                    for (XmlNode layer_1 = DiskNode; layer_1 != null; layer_1 = layer_1.NextSibling)
                    {
                        for (XmlNode layer_2 = layer_1.SelectSingleNode("SubNode"); layer_2 != null; layer_2 = layer_2.NextSibling)
                        {
                            bool Load1 = false;
                            bool Load2 = false;
                            bool Load3 = false;
                            bool Load4 = false;

                            // Disk_Index is pre-incremented, so numbering starts at 1. It advances
                            // for every drive node, including ones later dropped for lacking a
                            // name, so the kept indices can have gaps.
                            var HWDiskInfo = new HWDiskInfo() { HW_Disk_Index = ++Disk_Index };

                            for (XmlNode ChildNode = layer_2.SelectSingleNode("Property"); ChildNode != null; ChildNode = ChildNode.NextSibling)
                            {
                                // Drive Model and Device Description both fill the name; whichever
                                // appears first in the property list sets Load1 and blocks the
                                // other. After the first if matches, the else-if chain still runs
                                // on the same property, but its first test fails because Load1 is
                                // set.
                                if (!Load1 && FindXml(ChildNode, local_dk1, ref HWDiskInfo.HW_Disk_Name))
                                {
                                    Load1 = true;
                                }

                                if (!Load1 && FindXml(ChildNode, local_dk2, ref HWDiskInfo.HW_Disk_Name))
                                {
                                    Load1 = true;
                                }
                                else if (!Load3 && FindXml(ChildNode, local_dk3, ref HWDiskInfo.HW_Disk_Size))
                                {
                                    Load3 = true;
                                }
                                else if (!Load4 && FindXml(ChildNode, local_dk4, ref HWDiskInfo.HW_Disk_Type))
                                {
                                    // FindXml first writes the description into HW_Disk_Type; it
                                    // is then moved to HW_Disk_Version and the type is replaced by
                                    // a fixed bus label. For example, a controller description "X"
                                    // leaves Version = "X" and Type = "SATA". Only the first of
                                    // the three bus entries counts, since all three share Load4.
                                    Load4 = true;
                                    HWDiskInfo.HW_Disk_Version = HWDiskInfo.HW_Disk_Type;
                                    HWDiskInfo.HW_Disk_Type = "SATA";
                                }
                                else if (!Load4 && FindXml(ChildNode, local_dk5, ref HWDiskInfo.HW_Disk_Type))
                                {
                                    Load4 = true;
                                    HWDiskInfo.HW_Disk_Version = HWDiskInfo.HW_Disk_Type;
                                    HWDiskInfo.HW_Disk_Type = "NVME";
                                }
                                else if (!Load4 && FindXml(ChildNode, local_dk6, ref HWDiskInfo.HW_Disk_Type))
                                {
                                    Load4 = true;
                                    HWDiskInfo.HW_Disk_Version = HWDiskInfo.HW_Disk_Type;
                                    HWDiskInfo.HW_Disk_Type = "SCSI";
                                }
                                else if (Load1 && Load2 && Load3)
                                {
                                    break;
                                }
                            }

                            // Drives without a name are not kept, because ParseSensors matches
                            // sensor groups by that name.
                            if (!string.IsNullOrEmpty(HWDiskInfo.HW_Disk_Name))
                            {
                                HWComputerInfo.HW_DiskList.Add(HWDiskInfo);
                            }
                        }
                    }

                    #endregion

                    #region 显示器信息

                    // 显示器
                    int Monitor_Index = 0;
                    XmlNode MonitorNode_1 = node.SelectSingleNode("MONITOR").SelectSingleNode("SubNode");
                    string local_mr1 = "Monitor Hardware ID";
                    string local_mr2 = "Monitor Name (Manuf)";
                    string local_mr3 = "Serial Number";
                    string local_mr4 = "Monitor Name";
                    string local_mr5 = "Max. Horizontal Size";
                    string local_mr6 = "Max. Vertical Size";

                    while (MonitorNode_1 != null)
                    {
                        // 控制搜索否完成
                        bool Load1 = false;
                        bool Load2 = false;
                        bool Load3 = false;
                        bool Load4 = false;
                        bool Load5 = false;
                        bool Load6 = false;

                        Monitor_Index++;

                        // Monitor indices start at 1 and advance for every MONITOR SubNode.
                        var MonitorInfo = new HWMonitorInfo() { HW_Monitor_Index = Monitor_Index };

                        XmlNode Monitor_Node_Property_ = MonitorNode_1.SelectSingleNode("Property");

                        while (Monitor_Node_Property_ != null)
                        {
                            // The Hardware ID entry fills HW_Monitor_Name, while the Monitor Name
                            // entry fills HW_Monitor_Name_2. This loop has no continue, so the
                            // property pointer advances at the bottom of the body after each test.
                            if (!Load1 && FindXml(Monitor_Node_Property_, local_mr1, ref MonitorInfo.HW_Monitor_Name))
                            {
                                Load1 = true;
                            }
                            else if (!Load2 && FindXml(Monitor_Node_Property_, local_mr3, ref MonitorInfo.HW_Monitor_SN))
                            {
                                Load2 = true;
                            }
                            else if (!Load3 && FindXml(Monitor_Node_Property_, local_mr2, ref MonitorInfo.HW_Monitor_Manuf))
                            {
                                Load3 = true;
                            }
                            else if (!Load4 && FindXml(Monitor_Node_Property_, local_mr4, ref MonitorInfo.HW_Monitor_Name_2))
                            {
                                Load4 = true;
                            }
                            else if (!Load5 && FindXml(Monitor_Node_Property_, local_mr5, ref MonitorInfo.HW_Monitor_Size_Length))
                            {
                                Load5 = true;
                            }
                            else if (!Load6 && FindXml(Monitor_Node_Property_, local_mr6, ref MonitorInfo.HW_Monitor_Size_Width))
                            {
                                Load6 = true;
                            }
                            else if (Load1 && Load2 && Load3 && Load4 && Load5 && Load6)
                            {
                                break;
                            }

                            Monitor_Node_Property_ = Monitor_Node_Property_.NextSibling;
                        }

                        // Each monitor is added even if none of its properties matched.
                        HWComputerInfo.HW_MonitorList.Add(MonitorInfo);

                        MonitorNode_1 = MonitorNode_1.NextSibling;
                    }

                    #endregion

                    #endregion

                    isLoaded = true;
                }
                else
                {
                    initHWiNFOSDK = false;
                    isLoaded = false;
                }
            }
            catch (Exception ex)
            {
                // The serialised exception is shown once. isLoaded stays false, and initHWiNFOSDK
                // keeps whatever value it had when the exception was thrown.
                if (showXmlError)
                {
                    MessageBox.Show("Parse Sensors Error:" + JsonConvert.SerializeObject(ex));
                    showXmlError = false;
                }
            }
        }

        /// <summary>
        /// Returns a new snapshot on each call, or null when the library was not initialised, after
        /// Dispose, or when any step throws. Sections whose sensor groups are absent leave their
        /// HardwareInfo properties unset.
        /// </summary>
        public HardwareInfo ParseSensors()
        {
            lock (lockobject)
            {
                try
                {
                    if (initHWiNFOSDK == false)
                    {
                        return null;
                    }
                    // A fresh HardwareInfo is built on every call; only the maxima fields carry
                    // over between calls.
                    var HardwareInfo = new HardwareInfo();

                    // As in the constructor, the native string is copied before FreePtr releases
                    // it.
                    IntPtr ptr = HWAPI.ParseSensors();

                    string result = Marshal.PtrToStringAnsi(ptr);
                    HWAPI.FreePtr(ptr);

                    // Each SensorsResult is one named sensor group with typed lists (Temp, Usage,
                    // Clock, Volt, Power, Other, Fan) of name/value readings. All later lookups
                    // search this list first by group name and then by reading name. Group-name
                    // tests such as "cpu [#0]" are case-sensitive substring checks.
                    var targets = JsonConvert.DeserializeObject<List<SensorsResult>>(result);

                    // This check comes after deserialisation, so the native snapshot is fetched
                    // even when the stored description is missing.
                    if (HWComputerInfo == null)
                    {
                        return null;
                    }

                    #region CPU

                    // The lower-cased CPU name is tested against two vendor substrings, and each
                    // branch reads a different layout of sensor groups. A name matching neither
                    // leaves CPULoadInfo unset.
                    if (!string.IsNullOrEmpty(HWComputerInfo.HW_CPU_Name))
                    {
                        if (HWComputerInfo.HW_CPU_Name.ToLower().Contains("intel"))
                        {
                            // Temperature comes from the group whose name contains both "cpu [#0]"
                            // and "dts". Load, clock, volts and power come from the first "cpu
                            // [#0]" group that contains none of the excluded words. Both groups
                            // must exist, or the CPU entry is skipped.
                            SensorsResult cpuTempResult = targets.Where(p => p.Name.Contains("cpu [#0]") && p.Name.Contains("dts")).FirstOrDefault();
                            SensorsResult cpuPowerUsageResult = targets.Where(p => p.Name.Contains("cpu [#0]") && !p.Name.Contains("dts") && !p.Name.Contains("enhanced") && !p.Name.Contains("c-state") && !p.Name.Contains("performance")).FirstOrDefault();

                            if (cpuTempResult != null && cpuPowerUsageResult != null)
                            {
                                CPULoadInfo cpu = new CPULoadInfo();
                                cpu.Name = HWComputerInfo.HW_CPU_Name;

                                if (!string.IsNullOrEmpty(HWComputerInfo.HW_CPU_TurboFreq))
                                {
                                    // The ceiling is the first space-separated token of the static
                                    // turbo string, e.g. "4700 MHz" gives 4700, rather than an
                                    // observed maximum. A non-numeric token throws, and the whole
                                    // call returns null.
                                    cpu.CoreClockMax = Convert.ToDouble(HWComputerInfo.HW_CPU_TurboFreq.Split(' ').First());
                                }

                                if (cpuTempResult.Temp.Count > 0)
                                {
                                    cpu.CoreTemp = cpuTempResult.Temp.First().Value;
                                }

                                // Within the chosen group, package power and total usage are
                                // picked by exact reading name.
                                SensorsData cpuPowerData = cpuPowerUsageResult.Power.Where(p => p.Name == "CPU Package Power").FirstOrDefault();
                                SensorsData cpuUsageData = cpuPowerUsageResult.Usage.Where(p => p.Name == "Total CPU Usage").FirstOrDefault();

                                if (cpuUsageData != null)
                                {
                                    cpu.Load = cpuUsageData.Value;
                                }

                                if (cpuPowerUsageResult.Clock.Count > 0)
                                {
                                    cpu.CoreClockValue = cpuPowerUsageResult.Clock.First().Value;
                                }

                                if (cpuPowerUsageResult.Volt.Count > 0)
                                {
                                    cpu.Volt = cpuPowerUsageResult.Volt.First().Value;
                                }

                                // Only volts get a running maximum in this branch; PackagePowerMax
                                // is not set here.
                                if (cpu.Volt > cpuVoltMax)
                                {
                                    cpuVoltMax = cpu.Volt;
                                }

                                cpu.VoltMax = cpuVoltMax;

                                if (cpuPowerData != null)
                                {
                                    cpu.PackagePower = cpuPowerData.Value;
                                }

                                HardwareInfo.CPULoadInfo = cpu;
                            }
                        }
                        else if (HWComputerInfo.HW_CPU_Name.ToLower().Contains("amd"))
                        {
                            // Compared with the other branch, the roles of the groups differ.
                            // Usage, clock and volts come from the general "cpu [#0]" group, while
                            // temperature and package power come from the group whose name
                            // contains "enhanced".
                            SensorsResult cpuTempResult = targets.Where(p => p.Name.Contains("cpu [#0]") && !p.Name.Contains("dts") && !p.Name.Contains("enhanced") && !p.Name.Contains("c-state") && !p.Name.Contains("performance")).FirstOrDefault();
                            SensorsResult cpuPowerUsageResult = targets.Where(p => p.Name.Contains("cpu [#0]") && p.Name.Contains("enhanced")).FirstOrDefault();

                            if (cpuTempResult != null && cpuPowerUsageResult != null)
                            {
                                CPULoadInfo cpu = new CPULoadInfo();
                                cpu.Name = HWComputerInfo.HW_CPU_Name;

                                SensorsData cpuTemp = cpuPowerUsageResult.Temp.FirstOrDefault();
                                SensorsData cpuUsage = cpuTempResult.Usage.Where(p => p.Name == "Total CPU Usage").FirstOrDefault();
                                SensorsData cpuClock = cpuTempResult.Clock.FirstOrDefault();
                                SensorsData cpuVolt = cpuTempResult.Volt.FirstOrDefault();
                                SensorsData cpuPower = cpuPowerUsageResult.Power.Where(p => p.Name == "CPU Package Power").FirstOrDefault();

                                if (cpuTemp != null)
                                {
                                    cpu.CoreTemp = cpuTemp.Value;

                                    if (CPU_AMD_Temp_Tctl_TDie == false)
                                    {
                                        if (cpuTemp.Name.ToLower().Contains("tctl/tdie"))
                                        {
                                            CPU_AMD_Temp_Tctl_TDie = true;
                                        }
                                    }
                                }

                                if (cpuUsage != null)
                                {
                                    cpu.Load = cpuUsage.Value;
                                }

                                if (cpuClock != null)
                                {
                                    cpu.CoreClockValue = cpuClock.Value;

                                    // Here the clock ceiling is the highest clock seen so far
                                    // rather than a static value, and package power also gets a
                                    // running maximum.
                                    if (cpuClockMax < cpu.CoreClockValue)
                                    {
                                        cpuClockMax = cpu.CoreClockValue;
                                    }
                                }

                                cpu.CoreClockMax = cpuClockMax;

                                if (cpuVolt != null)
                                {
                                    cpu.Volt = cpuVolt.Value;
                                }

                                if (cpu.Volt > cpuVoltMax)
                                {
                                    cpuVoltMax = cpu.Volt;
                                }

                                cpu.VoltMax = cpuVoltMax;

                                if (cpuPower != null)
                                {
                                    cpu.PackagePower = cpuPower.Value;
                                }

                                if (cpu.PackagePower > cpuPowerMax)
                                {
                                    cpuPowerMax = cpu.PackagePower;
                                }

                                cpu.PackagePowerMax = cpuPowerMax;

                                HardwareInfo.CPULoadInfo = cpu;
                            }
                        }
                    }

                    #endregion

                    #region Memory

                    // The memory section needs a group whose name contains "system:". The group
                    // matched by "dimm" adds temperature and voltage, and the group named exactly
                    // "memory timings" adds frequency.
                    SensorsResult memorySystemResult = targets.Where(p => p.Name.Contains("system:")).FirstOrDefault();
                    SensorsResult memoryTempResult = targets.Where(p => p.Name.Contains("dimm")).FirstOrDefault();
                    SensorsResult memoryTypeResutl = targets.Where(p => p.Name == "memory timings").FirstOrDefault();

                    if (memorySystemResult != null)
                    {
                        double dramTemp = 0;

                        var DRAMLoadInfo = new DRAMLoadInfo();

                        if (memoryTempResult != null)
                        {
                            if (memoryTempResult.Temp != null && memoryTempResult.Temp.Count() > 0)
                            {
                                dramTemp = memoryTempResult.Temp.First().Value;
                            }

                            // Voltage is the first DIMM reading whose name contains "VDD". With no
                            // match, Volt stays 0, which also leaves VoltMax unchanged.
                            SensorsData memoryTemp_DDR5 = memoryTempResult.Volt.Where(p => p.Name.Contains("VDD")).FirstOrDefault();

                            if (memoryTemp_DDR5 != null)
                            {
                                DRAMLoadInfo.Volt = memoryTemp_DDR5.Value;
                            }
                        }

                        // Used, available and load readings come from the system group's Other
                        // list by exact name; missing ones stay 0.
                        SensorsData memoryUsedData = memorySystemResult.Other.Where(p => p.Name == "Physical Memory Used").FirstOrDefault();
                        SensorsData memoryAvailableData = memorySystemResult.Other.Where(p => p.Name == "Physical Memory Available").FirstOrDefault();
                        SensorsData memoryLoadData = memorySystemResult.Other.Where(p => p.Name == "Physical Memory Load").FirstOrDefault();
                        // Frequency is the first clock reading of the "memory timings" group, and
                        // only when that group exists.
                        SensorsData memoryClockData = memoryTypeResutl != null ? memoryTypeResutl.Clock.FirstOrDefault() : null;

                        if (memoryUsedData != null)
                        {
                            DRAMLoadInfo.UsedMemory = memoryUsedData.Value;
                        }

                        if (memoryAvailableData != null)
                        {
                            DRAMLoadInfo.AvailableMemory = memoryAvailableData.Value;
                        }

                        if (memoryLoadData != null)
                        {
                            DRAMLoadInfo.Load = memoryLoadData.Value;
                        }

                        if (memoryClockData != null)
                        {
                            DRAMLoadInfo.Freq = memoryClockData.Value;
                        }

                        if (DRAMLoadInfo.Volt > dramVoltMax)
                        {
                            dramVoltMax = DRAMLoadInfo.Volt;
                        }

                        DRAMLoadInfo.VoltMax = dramVoltMax;

                        if (DRAMLoadInfo.Freq > dramFreqMax)
                        {
                            dramFreqMax = DRAMLoadInfo.Freq;
                        }

                        DRAMLoadInfo.FreqMax = dramFreqMax;

                        // The total is derived rather than read: Used 8192 and Available 24576
                        // give 32768, in whatever unit the library reports.
                        DRAMLoadInfo.TotalMemory = DRAMLoadInfo.UsedMemory + DRAMLoadInfo.AvailableMemory;
                        DRAMLoadInfo.Temp = dramTemp;

                        HardwareInfo.DRAMLoadInfo = DRAMLoadInfo;
                    }

                    #endregion

                    #region GPU

                    if (HWComputerInfo.HW_GCardList.Count > 0)
                    {
                        List<GPULoadInfo> gpuLoadList = new List<GPULoadInfo>();
                        HWComputerInfo.HW_GCardList = HWComputerInfo.HW_GCardList.ToList();

                        for (int i = 0; i < HWComputerInfo.HW_GCardList.Count; i++)
                        {
                            GPULoadInfo gpu = new GPULoadInfo();
                            // The group is found by the card's HW_GCard_Index, its position in the
                            // XML report, not by i, because the list was filtered and reordered in
                            // the constructor. A card with index 1 that was sorted to position 0
                            // reads "gpu [#1]" but records its maxima in slot 0.
                            SensorsResult GPUResult = targets.Where(p => p.Name.Contains($"gpu [#{HWComputerInfo.HW_GCardList[i].HW_GCard_Index}]")).FirstOrDefault();

                            if (GPUResult != null)
                            {
                                gpu.Name = HWComputerInfo.HW_GCardList[i].HW_GCard_Name;
                                // A card whose name is exactly the vendor string and whose
                                // hardware ID contains a specific device code gets a fixed display
                                // name.
                                if (gpu.Name == "NVIDIA" && HWComputerInfo.HW_GCardList[i].HW_GCard_HardwareID.Contains("DEV_2B8C"))
                                {
                                    gpu.Name = "NVIDIA GeForce RTX 5090 D v2";
                                }

                                // Readings are picked by exact name, except power and memory
                                // temperature, which take the first reading whose name contains
                                // the given text.
                                SensorsData gpuUsageData = GPUResult.Usage.Where(p => p.Name == "GPU Core Load").FirstOrDefault();
                                SensorsData gpuTempData = GPUResult.Temp.Where(p => p.Name == "GPU Temperature").FirstOrDefault();
                                SensorsData gpuUsedData = GPUResult.Other.Where(p => p.Name == "GPU Memory Allocated").FirstOrDefault();
                                SensorsData gpuClockData = GPUResult.Clock.Where(p => p.Name == "GPU Clock").FirstOrDefault();
                                SensorsData gpuPowerData = GPUResult.Power.Where(p => p.Name.Contains("GPU Power")).FirstOrDefault();
                                SensorsData gpuPowerData_HV = GPUResult.Usage.Where(p => p.Name == "GPU Utilization").FirstOrDefault();
                                SensorsData gpuVoltData = GPUResult.Volt.Where(p => p.Name == "GPU Core Voltage").FirstOrDefault();
                                SensorsData gpuMemoryLoadData = GPUResult.Usage.Where(p => p.Name == "GPU Core Load").FirstOrDefault();
                                List<SensorsData> gpuMemoryFreqData = GPUResult.Clock.Where(p => p.Name == "GPU Memory Clock").ToList();
                                SensorsData gpuMemoryTempData = GPUResult.Temp.Where(p => p.Name.Contains("GPU Memory")).FirstOrDefault();

                                // Core load falls back to the "GPU Utilization" reading when "GPU
                                // Core Load" is absent.
                                if (gpuUsageData != null)
                                {
                                    gpu.Load = gpuUsageData.Value;
                                }
                                else if (gpuPowerData_HV != null)
                                {
                                    gpu.Load = gpuPowerData_HV.Value;
                                }


                                if (gpuTempData != null)
                                {
                                    gpu.CoreTemp = gpuTempData.Value;
                                }

                                if (gpuUsedData != null)
                                {
                                    // Convert.ToUInt32 rounds to the nearest integer with ties to
                                    // even, so 1023.5 becomes 1024. A negative value throws, and
                                    // the call returns null.
                                    gpu.Used = Convert.ToUInt32(gpuUsedData.Value);
                                }

                                if (gpuClockData != null)
                                {
                                    gpu.CoreClockValue = gpuClockData.Value;
                                }

                                if (gpuPowerData != null)
                                {
                                    gpu.Power = gpuPowerData.Value;
                                }

                                if (gpuVoltData != null)
                                {
                                    gpu.CoreVolt = gpuVoltData.Value;
                                }

                                if (gpuMemoryLoadData != null)
                                {
                                    gpu.MemoryLoad = gpuMemoryLoadData.Value;
                                }

                                if (GPUResult.Clock != null && gpuMemoryFreqData.Count() > 0)
                                {
                                    gpu.MemoryClockValue = gpuMemoryFreqData.First().Value;
                                }

                                if (gpuMemoryTempData != null)
                                {
                                    gpu.MemoryTemp = gpuMemoryTempData.Value;
                                }

                                // HW_GCardList is not reordered after construction, so slot i
                                // refers to the same card on every call and its maxima accumulate
                                // consistently.
                                if (gpu.CoreClockValue > gpuCoreClockMax[i])
                                {
                                    gpuCoreClockMax[i] = gpu.CoreClockValue;
                                }

                                gpu.CoreClockMax = gpuCoreClockMax[i];

                                if (gpu.CoreVolt > gpuVoltMax[i])
                                {
                                    gpuVoltMax[i] = gpu.CoreVolt;
                                }

                                gpu.CoreVoltMax = gpuVoltMax[i];

                                if (gpu.MemoryClockValue > gpuMemoryClockMax[i])
                                {
                                    gpuMemoryClockMax[i] = gpu.MemoryClockValue;
                                }

                                gpu.MemoryClockMax = gpuMemoryClockMax[i];

                                if (gpu.Power > gpuPowerMax[i])
                                {
                                    gpuPowerMax[i] = gpu.Power;
                                }

                                gpu.PowerMax = gpuPowerMax[i];

                                // 添加风扇数据
                                gpu.FanDatas = new List<FanData>();
                                // Every fan reading of the group is copied with its raw name and
                                // value.
                                if (GPUResult.Fan != null)
                                {
                                    for (int ii = 0; ii < GPUResult.Fan.Count; ii++)
                                    {
                                        gpu.FanDatas.Add(new FanData()
                                        {
                                            Name = GPUResult.Fan[ii].Name,
                                            Speed = GPUResult.Fan[ii].Value,
                                        });
                                    }
                                }

                                gpuLoadList.Add(gpu);
                            }
                        }

                        if (gpuLoadList != null)
                        {
                            // Cards whose name contains the vendor string come first, and the sort
                            // keeps list order among the rest. Cards with no matching sensor group
                            // were skipped, so this list can be shorter than HW_GCardList.
                            HardwareInfo.GPULoadInfo = gpuLoadList.OrderByDescending(p => p.Name.Contains("NVIDIA")).ToList();
                        }
                    }

                    #endregion

                    #region MB

                    if (!string.IsNullOrEmpty(HWComputerInfo.HW_MB_Name))
                    {
                        // Board groups are those whose upper-cased name contains the upper-cased
                        // board name, excluding groups whose names contain any of the listed
                        // lowercase words.
                        List<SensorsResult> mbResultOrigins = targets.Where(p => p.Name.ToUpper().Contains(HWComputerInfo.HW_MB_Name.ToUpper()) && !p.Name.Contains("system:") && !p.Name.Contains("intel pch") && !p.Name.Contains("performance") && !p.Name.Contains("acpi") && !p.Name.Contains("national")).ToList();

                        if (mbResultOrigins != null)
                        {
                            MBoardInfo mb = new MBoardInfo();

                            // Once a board temperature is accepted, this flag keeps it for all
                            // later groups; localVRFlag does the same for the VR reading.
                            bool localCPUTDieFlag = false;

                            bool localVRFlag = false;

                            foreach (SensorsResult mbResult in mbResultOrigins)
                            {
                                // Each group overwrites the name, so the result carries the last
                                // group's name, while fans accumulate across all groups.
                                mb.Name = mbResult.Name;

                                // 风扇提取
                                if (mbResult.Fan != null)
                                {
                                    foreach (SensorsData fanData in mbResult.Fan)
                                    {
                                        // The helper receives the trimmed board name and the raw
                                        // fan name. A fan with neither a mapped name nor a raw
                                        // name is dropped.
                                        string fanName = mbFanSensorHelper.GetFanName(HWComputerInfo.HW_MB_Name.Trim(), fanData.Name);

                                        if (!string.IsNullOrEmpty(fanName))
                                        {
                                            mb.FanDatas.Add(new FanData()
                                            {
                                                Name = fanName,
                                                Speed = fanData.Value,
                                            });
                                        }
                                        else if (!string.IsNullOrEmpty(fanData.Name))
                                        {
                                            mb.FanDatas.Add(new FanData()
                                            {
                                                Name = fanData.Name,
                                                Speed = fanData.Value,
                                            });
                                        }
                                    }
                                }

                                if (mbResult != null && mbResult.Temp != null)
                                {
                                    SensorsData main_temp = null;

                                    // The first reading whose lower-cased name contains "vr loop1"
                                    // becomes the VR extended temperature. It is added once, or
                                    // updated in place if an entry named VR already exists.
                                    SensorsData temp_2 = mbResult.Temp.Where(p => p.Name.ToLower().Contains("vr loop1")).FirstOrDefault();

                                    if (temp_2 != null && !localVRFlag)
                                    {
                                        var extend = mb.ExtendTemp.Where(p => p.Name == "VR").FirstOrDefault();

                                        if (extend != null)
                                        {
                                            extend.Temp = temp_2.Value;
                                        }
                                        else
                                        {
                                            mb.ExtendTemp.Add(new TempData()
                                            {
                                                Name = "VR",
                                                Temp = temp_2.Value,
                                            });
                                        }

                                        localVRFlag = true;
                                    }

                                    if (main_temp != null && false == localCPUTDieFlag && main_temp.Value < 100)
                                    {
                                        mb.Temp = main_temp.Value;
                                        localCPUTDieFlag = true;
                                    }
                                    else
                                    {
                                        SensorsData other_temp = new SensorsData();

                                        // The board temperature is the group's second reading if
                                        // it is below 100, otherwise its first reading if that is
                                        // below 100. For example, readings [45, 120] give 45 and
                                        // readings [30, 42] give 42. A group whose readings are
                                        // all 100 or more sets nothing.
                                        if (mbResult.Temp.Count >= 2 && mbResult.Temp[1] != null)
                                        {
                                            other_temp = mbResult.Temp[1];

                                            if (other_temp != null && false == localCPUTDieFlag && other_temp.Value < 100)
                                            {
                                                mb.Temp = other_temp.Value;
                                                localCPUTDieFlag = true;
                                            }
                                        }

                                        SensorsData base_temp = mbResult.Temp.FirstOrDefault();

                                        if (base_temp != null && false == localCPUTDieFlag && base_temp.Value < 100)
                                        {
                                            mb.Temp = base_temp.Value;
                                            localCPUTDieFlag = true;
                                        }
                                    }
                                }

                                // The same mb object is assigned on every pass, so the final value
                                // holds the merged data. With no matching groups, MBLoadInfo stays
                                // unset.
                                HardwareInfo.MBLoadInfo = mb;
                            }
                        }
                    }

                    #endregion

                    #region 网络

                    // Only the first adapter group with both total download and total upload above
                    // zero is reported, and the loop stops there.
                    foreach (SensorsResult oNetwork in targets.Where(p => p.Name.Contains("network:")).ToList())
                    {
                        SensorsData networkSpeedDownloadData = oNetwork.Other.Where(p => p.Name == "Total DL").FirstOrDefault();
                        SensorsData networkSpeedUploadData = oNetwork.Other.Where(p => p.Name == "Total UP").FirstOrDefault();

                        if (networkSpeedDownloadData != null && networkSpeedDownloadData.Value > 0 && networkSpeedUploadData != null && networkSpeedUploadData.Value > 0 && oNetwork != null)
                        {
                            var NetworkInfo = new NetworkInfo();

                            // Only the prefix text is removed, so "network: LAN" becomes " LAN"
                            // with its leading space kept.
                            NetworkInfo.Name = oNetwork.Name.Replace("network:", "");

                            if (oNetwork.Other != null)
                            {
                                // Current rates come from exact-named entries in the same Other
                                // list; missing ones stay 0.
                                SensorsData DownloadSpeedData = oNetwork.Other.Where(p => p.Name == "Current DL rate").FirstOrDefault();
                                SensorsData UpladSpeedData = oNetwork.Other.Where(p => p.Name == "Current UP rate").FirstOrDefault();

                                if (DownloadSpeedData != null)
                                {
                                    NetworkInfo.DownloadSpeed = DownloadSpeedData.Value;
                                }

                                if (UpladSpeedData != null)
                                {
                                    NetworkInfo.UploadSpeed = UpladSpeedData.Value;
                                }
                            }

                            HardwareInfo.NetwrokLoadInfo = NetworkInfo;

                            break;
                        }
                    }

                    #endregion

                    #region 硬盘

                    if (HWComputerInfo.HW_DiskList.Count > 0)
                    {
                        List<DiskInfo> diskInfoList = new List<DiskInfo>();

                        for (int i = 0; i < HWComputerInfo.HW_DiskList.Count; i++)
                        {
                            var diskInfo = new DiskInfo();
                            SensorsResult diskSmartResult = null;

                            if (!string.IsNullOrEmpty(HWComputerInfo.HW_DiskList[i].HW_Disk_Name))
                            {
                                // A drive's group must contain the drive name, compared with both
                                // sides upper-cased, and also the lowercase "s.m.a.r.t.:" marker.
                                // Drives with no such group are left out of the output.
                                diskSmartResult = targets.Where(p => p.Name.ToUpper().Contains(HWComputerInfo.HW_DiskList[i].HW_Disk_Name.ToUpper()) && p.Name.Contains("s.m.a.r.t.:")).FirstOrDefault();

                                if (diskSmartResult != null)
                                {
                                    if (diskSmartResult.Temp != null)
                                    {
                                        // Temperature and remaining life are the first readings
                                        // whose names contain the given text; a missing reading
                                        // leaves its field at 0.
                                        SensorsData temp = diskSmartResult.Temp.Where(p => p.Name.Contains("Drive Temperature")).FirstOrDefault();

                                        if (temp != null)
                                        {
                                            diskInfo.Temp = temp.Value;
                                        }
                                    }

                                    if (diskSmartResult.Usage != null)
                                    {
                                        SensorsData life = diskSmartResult.Usage.Where(p => p.Name.Contains("Drive Remaining Life")).FirstOrDefault();

                                        if (life != null)
                                        {
                                            diskInfo.Life = life.Value;
                                        }
                                    }

                                    diskInfo.Name = HWComputerInfo.HW_DiskList[i].HW_Disk_Name;
                                    diskInfoList.Add(diskInfo);
                                }
                            }
                        }

                        // DiskLoadInfo is set whenever the stored drive list is non-empty, even if
                        // no drive matched, in which case it is an empty list.
                        HardwareInfo.DiskLoadInfo = diskInfoList;
                    }

                    #endregion

                    return HardwareInfo;
                }
                catch (Exception ex)
                {
                    // The error dialog shows at most once per instance, but every failing call
                    // still returns null.
                    if (showError)
                    {
                        MessageBox.Show("Parse Sensors Error:" + JsonConvert.SerializeObject(ex));
                        showError = false;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Counterpart of showXmlError for ParseSensors; it is cleared after the first dialog.
        /// </summary>
        bool showError = true;

        /// <summary>
        /// Reads one Property node's Entry and Description children. It returns true and writes the
        /// Description text into hwInfo when the Entry text contains findNode as a substring;
        /// otherwise hwInfo is left untouched. For example, Entry "BIOS Version" with Description
        /// "1.20" and findNode "BIOS Version" sets hwInfo to "1.20". Because the match is a
        /// substring test, a label also matches longer entries that contain it.
        /// </summary>
        private bool FindXml(XmlNode propertyNode, string findNode, ref string hwInfo)
        {
            XmlNode XNode = propertyNode.SelectSingleNode("Entry");//Entry节点
            XmlNode XNodeValue = propertyNode.SelectSingleNode("Description");//Description节点

            if (XNode != null && XNodeValue != null)
            {
                if (XNode.InnerText.Contains(findNode))
                {
                    hwInfo = XNodeValue.InnerText;
                    return true;
                }
            }
            else
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Returns the first child element named findNode, or null when there is none. Callers read
        /// InnerText on the result directly.
        /// </summary>
        private XmlNode GetXmlName(XmlNode propertyNode, string findNode)
        {
            XmlNode XNode = propertyNode.SelectSingleNode(findNode);//NodeName标签

            if (XNode != null)
            {
                return XNode;
            }

            return null;
        }

        /// <summary>
        /// Under the same lock as ParseSensors, clears both flags and the stored description before
        /// calling DeInit, so a later ParseSensors returns null at its first check. The running
        /// maxima are kept.
        /// </summary>
        public void Dispose()
        {
            lock (lockobject)
            {
                isLoaded = false;
                initHWiNFOSDK = false;
                HWComputerInfo = null;
                HWAPI.DeInit();
            }
        }
    }

}
