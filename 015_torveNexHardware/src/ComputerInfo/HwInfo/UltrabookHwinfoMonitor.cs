/*
 * Builds a static hardware inventory once and then a live sensor snapshot on each poll, both from
 * an HWrapper instance. LoadHWAPI must run first: it initializes the wrapper, loads its XML
 * report, and walks the COMPUTER, CPU, MOBO, MEMORY, VIDEO, DRIVES and MONITOR sections into
 * HWComputerInfo, using FindXml to match a Property's Entry label and copy its Description.
 * ParseSensors then deserializes the wrapper's JSON sensor list on every call. It matches that
 * list against the inventory (CPU name, graphics card indices, mainboard name, disk names) to fill
 * a HardwareInfo, and the public max fields carry running peaks from one call to the next. Either
 * method turns an exception into false or null and shows the first one in a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torveNex.Contracts.Hardware;
using Newtonsoft.Json;
using System.Xml;
using System.Threading;
using System.Windows.Forms;
using torveNex.Contracts.Hardware.DynamicData;

namespace torveNex.Hardware.ComputerInfo.HwInfo
{
    /// <summary>
    /// The peak values held here grow only while the same instance is reused across ParseSensors
    /// calls, so a fresh instance starts every maximum again from zero.
    /// </summary>
    public class UltrabookHwinfoMonitor : IDisposable
    {
        /// <summary>
        /// Stays at -1 until LoadHWAPI gets past a successful Init. It is then set from
        /// GetSensorCount, and the XML inventory is parsed only when the count is above zero.
        /// </summary>
        public int sensorCount = -1;
        /// <summary>
        /// LoadHWAPI replaces this with a new object on every call. ParseSensors returns null
        /// without reading any sensors while it is null.
        /// </summary>
        public HWComputerInfo HWComputerInfo;
        /// <summary>
        /// Highest CPU voltage seen so far, updated by both CPU branches of ParseSensors. It starts
        /// at 0 and only rises, so the reported VoltMax never falls below an earlier reading from
        /// this instance.
        /// </summary>
        public double cpuVoltMax;
        /// <summary>
        /// Running CPU clock peak, updated only by the second CPU branch of ParseSensors. The first
        /// branch reports the static turbo frequency from the inventory instead.
        /// </summary>
        public double cpuClockMax;

        /// <summary>
        /// These three arrays are indexed by the loop position i over HW_GCardList in ParseSensors,
        /// which is the position in the filtered and sorted card list, not HW_GCard_Index. Each
        /// slot starts at 0 and only rises.
        /// </summary>
        public double[] gpuCoreClockMax = new double[15];
        public double[] gpuMemoryClockMax = new double[15];
        public double[] gpuVoltMax = new double[15];
        public double netwrokMaxDownload;
        public double netwrokMaxUpload;

        /// <summary>
        /// Created by LoadHWAPI. ParseSensors checks its Initialized flag before anything else, and
        /// Dispose calls DeInit on it.
        /// </summary>
        public HWrapper hWrapper;
        /// <summary>
        /// Maps a raw fan sensor name to a display name for the current mainboard name. A null or
        /// empty result makes ParseSensors drop that fan.
        /// </summary>
        MBFanSensorHelper mbFanSensorHelper = new MBFanSensorHelper();

        #region 工具函数

        /// <summary>
        /// Becomes true the first time the second CPU branch sees a temperature entry whose name
        /// contains "tctl/tdie". Nothing in this class resets it to false.
        /// </summary>
        bool CPU_AMD_Temp_Tctl_TDie = false;//AMD是否有新的Tctl/Tdie温度

 
        #endregion

        /// <summary>
        /// Lets the LoadHWAPI catch block show its message box only for the first failure on this
        /// instance; later failures just return false.
        /// </summary>
        bool showXmlError = true;
        /// <summary>
        /// Same one-shot switch for ParseSensors: after the first message, failures return null
        /// silently.
        /// </summary>
        bool showError = true;

        #region Hardware

        #region 获取硬件数据

        /// <summary>
        /// Returns false when Init fails or when anything throws while parsing. It returns true
        /// otherwise, even when sensorCount is zero or negative, in which case the inventory is
        /// left empty. Each call creates a new wrapper and a new inventory.
        /// </summary>
        public bool LoadHWAPI()
        {
            try
            {
                // Assigned before Init so that HWComputerInfo is non-null even when Init fails and
                // the method returns false. The later assignment replaces it with another empty
                // object.
                HWComputerInfo = new HWComputerInfo();
                hWrapper = new HWrapper();

                // On failure sensorCount keeps its previous value, which is -1 on a first call.
                if (!hWrapper.Init())
                {
                    return false;
                }
                sensorCount = hWrapper.GetSensorCount();

                HWComputerInfo = new HWComputerInfo();
                // With no sensors the XML is never read, and the method still returns true. In
                // that case ParseSensors can only fill the DRAM and network sections, because
                // those two do not depend on the inventory.
                if (sensorCount > 0)
                {

                    // The XML text goes into an XmlDocument. Malformed text makes LoadXml throw,
                    // which ends in the catch block and a false result.
                    var xmlDoc = hWrapper.GetXml();

                    var doc = new XmlDocument();
                    doc.LoadXml(xmlDoc);



                    // COMPUTER is looked up under the document element, and its SubNodes child
                    // holds every hardware section read below, such as CPU, MOBO and VIDEO.
                    XmlNode root = doc.DocumentElement.SelectSingleNode("COMPUTER");
                    XmlNode sub = root.SelectSingleNode("SubNodes");

                    XmlNode xmlRoot;
                    //COMPUTER PROPERTY
                    if (root != null)
                    {
                        // This loop has no found flags, so a later Property whose Entry also
                        // contains one of the labels overwrites the earlier value. When several
                        // Property nodes contain "Operating System", the last one wins.
                        xmlRoot = root.SelectSingleNode("Property");


                        string osStr = "Operating System";
                        string brandName = "Computer Brand Name";
                        while (xmlRoot != null)
                        {
                            // The continue moves past a node already taken as the OS entry, so
                            // that node is not also tested against the brand label.
                            if (FindXml(xmlRoot, osStr, ref HWComputerInfo.HW_OS))
                            {
                                xmlRoot = xmlRoot.NextSibling;
                                continue;
                            }

                            if (FindXml(xmlRoot, brandName, ref HWComputerInfo.HW_PCName))
                            {
                                xmlRoot = xmlRoot.NextSibling;
                                continue;
                            }
                            xmlRoot = xmlRoot.NextSibling;

                        }
                    }

                    //CPU
                    string xmlCPUCoreNum = "Number of CPU Cores";
                    // Each CPU label below is captured at most once through its found flag.
                    // Because the checks form an else-if chain, each Property node fills at most
                    // one field.
                    string xmlCPUThreadNum = "Number of Logical CPUs";
                    string xmlCPUCode = "CPU Code Name";

                    string xmlCPUBaseFreq = "CPU HFM (Base)";
                    string xmlCPUTurboFreq = "CPU Turbo Max";

                    // These alternate labels write into the same HW_CPU_BaseFreq and
                    // HW_CPU_TurboFreq fields but have their own flags. If a report holds both
                    // label sets, the one appearing later in the Property list wins.
                    string xmlCPUBaseFreqAMD = "Original Processor Frequency [MHz]";
                    string xmlCPUTurboFreqAMD = "CPU Boost Max (Fmax)";
                    string xmlCPUTDP = "CPU Thermal Design Power (TDP)";
                    string xmlCPUL3 = "L3 Cache";
                    string xmlCPUNM = "CPU Technology";

                    bool bCPUCoreNum = false;
                    bool bCPUThreadNum = false;
                    bool bCPUCode = false;
                    bool bCPUBaseFreq = false;
                    bool bCPUTurboFreq = false;
                    bool bCPUTDP = false;
                    bool bCPUL3 = false;
                    bool bCPUNM = false;


                    bool bCPUBaseFreqAMD = false;
                    bool bCPUTurboFreqAMD = false;
                    // SelectSingleNode returns only the first CPU SubNode, so any further CPU
                    // SubNodes are not read.
                    XmlNode cpu = sub.SelectSingleNode("CPU").SelectSingleNode("SubNode");
                    // The CPU name comes from NodeName rather than a Property. ParseSensors later
                    // uses this string to pick its CPU branch and the mainboard temperature rules.
                    HWComputerInfo.HW_CPU_Name = cpu.SelectSingleNode("NodeName").InnerText;

                    xmlRoot = cpu.SelectSingleNode("Property");

                    while (xmlRoot != null)
                    {
                        if (!bCPUCoreNum && FindXml(xmlRoot, xmlCPUCoreNum, ref HWComputerInfo.HW_CPU_CoreNum))
                        {
                            bCPUCoreNum = true;
                        }
                        else if (!bCPUThreadNum && FindXml(xmlRoot, xmlCPUThreadNum, ref HWComputerInfo.HW_CPU_ThreadNum))
                        {
                            bCPUThreadNum = true;
                        }
                        else if (!bCPUCode && FindXml(xmlRoot, xmlCPUCode, ref HWComputerInfo.HW_CPU_Code))
                        {
                            bCPUCode = true;
                        }
                        else if (!bCPUBaseFreq && FindXml(xmlRoot, xmlCPUBaseFreq, ref HWComputerInfo.HW_CPU_BaseFreq))
                        {
                            bCPUBaseFreq = true;
                        }
                        else if (!bCPUTurboFreq && FindXml(xmlRoot, xmlCPUTurboFreq, ref HWComputerInfo.HW_CPU_TurboFreq))
                        {
                            bCPUTurboFreq = true;
                        }
                        else if (!bCPUTDP && FindXml(xmlRoot, xmlCPUTDP, ref HWComputerInfo.HW_CPU_TDP))
                        {
                            bCPUTDP = true;
                        }
                        else if (!bCPUL3 && FindXml(xmlRoot, xmlCPUL3, ref HWComputerInfo.HW_CPU_L3))
                        {
                            bCPUL3 = true;
                        }
                        else if (!bCPUNM && FindXml(xmlRoot, xmlCPUNM, ref HWComputerInfo.HW_CPU_NM))
                        {
                            bCPUNM = true;
                        }
                        else if (!bCPUBaseFreqAMD && FindXml(xmlRoot, xmlCPUBaseFreqAMD, ref HWComputerInfo.HW_CPU_BaseFreq))
                        {
                            bCPUBaseFreqAMD = true;
                        }
                        else if (!bCPUTurboFreqAMD && FindXml(xmlRoot, xmlCPUTurboFreqAMD, ref HWComputerInfo.HW_CPU_TurboFreq))
                        {
                            bCPUTurboFreqAMD = true;
                        }
                        // The cursor advances after every branch, matched or not, so the loop
                        // always walks the whole Property list.
                        xmlRoot = xmlRoot.NextSibling;
                    }

                    //MOBO
                    string xmlMBChipSet = "Motherboard Chipset";
                    string xmlMBBIOSTime = "BIOS Release Date";
                    string xmlMBBIOSVersion = "BIOS Version";
                    string xmlMBBrand = "Mainboard Manufacturer";
                    string xmlPCType = "Case Type";
                    string xmlMBName = "Mainboard Name";
                    string xmlMBVersion = "Mainboard Version";

                    bool bMBBIOSTime = false;
                    bool bMBBIOSVersion = false;
                    bool bMBBrand = false;
                    bool bMBName = false;
                    bool bMBVersion = false;
                    bool bPCTYpe = false;
                    bool bMBBIOS = false;
                    bool bMBSMBiOS = false;
                    bool bMBMainboard = false;



                    XmlNode motherboard = sub.SelectSingleNode("MOBO");
                    XmlNode entry;
                    // The chipset scan stops at the first Property whose Entry contains the
                    // chipset label.
                    entry = motherboard.SelectSingleNode("Property");
                    while (entry != null)
                    {
                        if (FindXml(entry, xmlMBChipSet, ref HWComputerInfo.HW_MB_ChipSet))
                        {
                            break;
                        }

                        entry = entry.NextSibling;
                    }

                    XmlNode property;
                    // Only the SubNode named "SMBIOS DMI" is processed. A SubNode without a
                    // NodeName child makes GetXmlName return null, and the InnerText read then
                    // throws, which ends the load in the catch block.
                    property = motherboard.SelectSingleNode("SubNode");
                    while (property != null)
                    {
                        XmlNode nodeName = GetXmlName(property, "NodeName");
                        if (nodeName.InnerText == "SMBIOS DMI")
                        {
                            XmlNode subnode = property.SelectSingleNode("SubNode");
                            // subnode advances to the next sibling after every pass, whether the
                            // section matched or not.
                            while (subnode != null)
                            {
                                XmlNode subNodeName = GetXmlName(subnode, "NodeName");
                                // bMBBIOS is set only after both the date and the version are
                                // found and a further non-matching Property is reached. For
                                // Properties [date, version, other], the third node sets it and
                                // breaks. If the version is the last node, the loop simply ends,
                                // and a later "BIOS" subnode is scanned but cannot overwrite
                                // anything because both field flags are already true.
                                if (!bMBBIOS && subNodeName.InnerText == "BIOS")
                                {
                                    entry = subnode.SelectSingleNode("Property");
                                    while (entry != null)
                                    {
                                        if (!bMBBIOSTime && FindXml(entry, xmlMBBIOSTime, ref HWComputerInfo.HW_MB_BIOSTime))
                                        {
                                            bMBBIOSTime = true;
                                        }
                                        else if (!bMBBIOSVersion && FindXml(entry, xmlMBBIOSVersion, ref HWComputerInfo.HW_MB_BIOSVersion))
                                        {
                                            bMBBIOSVersion = true;
                                        }
                                        else if (bMBBIOSTime && bMBBIOSVersion)
                                        {
                                            bMBBIOS = true;
                                            break;
                                        }
                                        entry = entry.NextSibling;
                                    }
                                }
                                else if (!bMBSMBiOS && subNodeName.InnerText == "System Enclosure")
                                {
                                    entry = subnode.SelectSingleNode("Property");
                                    while (entry != null)
                                    {
                                        // The first Case Type match fills HW_PCType and marks the
                                        // whole enclosure section done, so later "System
                                        // Enclosure" subnodes are skipped.
                                        if (!bPCTYpe && FindXml(entry, xmlPCType, ref HWComputerInfo.HW_PCType))
                                        {
                                            bPCTYpe = true;
                                            bMBSMBiOS = true;
                                            break;
                                        }
                                        entry = entry.NextSibling;
                                    }
                                }
                                else if (!bMBMainboard && subNodeName.InnerText == "Mainboard")
                                {
                                    entry = subnode.SelectSingleNode("Property");
                                    while (entry != null)
                                    {
                                        // This follows the BIOS pattern: name, brand and version
                                        // are each taken once. The section is marked done only
                                        // when a non-matching Property follows all three.
                                        if (!bMBName && FindXml(entry, xmlMBName, ref HWComputerInfo.HW_MB_Name))
                                        {
                                            bMBName = true;
                                        }
                                        else if (!bMBBrand && FindXml(entry, xmlMBBrand, ref HWComputerInfo.HW_MB_Brand))
                                        {
                                            bMBBrand = true;
                                        }

                                        else if (!bMBVersion && FindXml(entry, xmlMBVersion, ref HWComputerInfo.HW_MB_Version))
                                        {
                                            bMBVersion = true;
                                        }
                                        else
                                        {
                                            if (bMBName && bMBBrand && bMBVersion)
                                            {
                                                bMBMainboard = true;
                                                break;
                                            }
                                        }
                                        entry = entry.NextSibling;
                                    }

                                }
                                subnode = subnode.NextSibling;


                            }
                            // Stops the outer scan once the SMBIOS DMI node has been handled, so
                            // sibling SubNodes after it are never visited.
                            break;

                        }
                        property = property.NextSibling;
                    }





                    //MEMORY
                    string xmlMemSize = "Total Memory Size";
                    // The memory summary labels are matched against MEMORY's own Property list.
                    // The per-module labels are matched against its SubNodes further down.
                    string xmlMemTimings = "Current Timing (tCAS-tRCD-tRP-tRAS)";
                    string xmlMemChannels = "Memory Channels Active";
                    string xmlMemFreq = "Current Memory Clock";



                    bool bMemSize = false;
                    bool bMemTimings = false;
                    bool bMemChannels = false;
                    bool bMemFreq = false;


                    // The summary loop breaks on the first non-matching Property after all four
                    // values are found. Otherwise it runs to the end of the list.
                    XmlNode memory = sub.SelectSingleNode("MEMORY");
                    entry = memory.SelectSingleNode("Property");
                    while (entry != null)
                    {
                        if (!bMemSize && FindXml(entry, xmlMemSize, ref HWComputerInfo.HW_DRAM_Size))
                        {
                            bMemSize = true;
                        }
                        else if (!bMemTimings && FindXml(entry, xmlMemTimings, ref HWComputerInfo.HW_DRAM_Timings))
                        {
                            bMemTimings = true;
                        }
                        else if (!bMemChannels && FindXml(entry, xmlMemChannels, ref HWComputerInfo.HW_DRAM_Channels))
                        {
                            bMemChannels = true;
                        }
                        else if (!bMemFreq && FindXml(entry, xmlMemFreq, ref HWComputerInfo.HW_DRAM_Freq))
                        {
                            bMemFreq = true;
                        }
                        else
                        {
                            if (bMemSize && bMemTimings && bMemChannels && bMemFreq)
                                break;
                        }

                        entry = entry.NextSibling;
                    }

                    //MemoryList
                    XmlNode memRoot = memory.SelectSingleNode("SubNode");

                    // Each MEMORY SubNode is read as one module and gets its own found flags, so
                    // one module's values never block another's.
                    string xmlMemIndex = "Module Number";
                    string xmlMemSizeSingle = "Module Size";
                    string xmlMemBrand = "Module Manufacturer";
                    string xmlMemPN = "Module Part Number";
                    string xmlMemFreqSingle = "Memory Speed";
                    string xmlMemType = "Memory Type";
                    // Scratch buffer for the module number text, which is converted to an int
                    // instead of being stored as a string.
                    string xmlMemDDR = "";
                    while (memRoot != null)
                    {
                        bool _bMemIndex = false;
                        bool _bMemSize = false;
                        bool _bMemBrand = false;
                        bool _bMemPN = false;
                        bool _bMemFreq = false;
                        bool _bMemDDRType = false;

                        // A module object is created for every SubNode and added to HW_DRAMList
                        // even when none of its labels matched.
                        HWDRAMInfo dramInfo = new HWDRAMInfo();

                        xmlRoot = memRoot.SelectSingleNode("Property");

                        while (xmlRoot != null)
                        {
                            // Cleared before every Property so the buffer never carries text from
                            // an earlier node into the conversion.
                            if (xmlMemDDR != "")
                                xmlMemDDR = "";
                            if (!_bMemIndex && FindXml(xmlRoot, xmlMemIndex, ref xmlMemDDR))
                            {
                                // Convert.ToInt32 throws a FormatException on text such as "" or
                                // "A1". That aborts the whole load and the method returns false.
                                dramInfo.HW_Mem_Index = Convert.ToInt32(xmlMemDDR);
                                _bMemIndex = true;
                            }
                            else if (!_bMemSize && FindXml(xmlRoot, xmlMemSizeSingle, ref dramInfo.HW_Mem_Size))
                            {
                                _bMemSize = true;
                            }
                            else if (!_bMemBrand && FindXml(xmlRoot, xmlMemBrand, ref dramInfo.HW_Mem_Brand))
                            {
                                _bMemBrand = true;
                            }
                            else if (!_bMemPN && FindXml(xmlRoot, xmlMemPN, ref dramInfo.HW_Mem_PN))
                            {
                                _bMemPN = true;
                            }
                            else if (!_bMemFreq && FindXml(xmlRoot, xmlMemFreqSingle, ref dramInfo.HW_Mem_FreqInfo))
                            {
                                _bMemFreq = true;
                            }
                            else if (!_bMemDDRType && FindXml(xmlRoot, xmlMemType, ref dramInfo.HW_Mem_DDRType))
                            {
                                _bMemDDRType = true;
                            }
                            else if (_bMemIndex && _bMemSize && _bMemPN && _bMemFreq && _bMemDDRType)
                                break;
                            xmlRoot = xmlRoot.NextSibling;
                        }

                        HWComputerInfo.HW_DRAMList.Add(dramInfo);

                        memRoot = memRoot.NextSibling;
                    }


                    //VIDEO //GPU
                    string xmlGCardName = "Video Chipset";
                    string xmlGCardChipset = "Video Chipset Codename";
                    string xmlGCardMem = "Video Memory";
                    string xmlGCardHardwareID = "Hardware ID";
                    // The unified-shader label and the ALU label below both write HW_GCard_CUDA,
                    // each with its own flag, so whichever appears later in a card's Property list
                    // wins.
                    string xmlGCardCUDA = "Number Of Unified Shaders";
                    string xmlGCardDrviverInfo = "Driver Version";

                    string xmlGCardCUDA_AMD = "Number Of ALUs (cores)";
                    string xmlGCardGPUType = "GPU Type";

                    XmlNode video = sub.SelectSingleNode("VIDEO");
                    XmlNode videoRoot = video.SelectSingleNode("SubNode");
                    // Counts every VIDEO SubNode from 0 in document order and is stored before the
                    // list is filtered and sorted. After the loop, cards with an empty name are
                    // dropped and cards whose GPU Type is "Discrete" move first; the LINQ sort
                    // keeps the remaining order. With an integrated card at 0 and a discrete one
                    // at 1, the discrete card ends up first but keeps index 1, so ParseSensors
                    // still looks for "gpu [#1]".
                    int xmlGCardIndex = 0;


                    while (videoRoot != null)
                    {
                        bool bGCardName = false;
                        bool bGCardChipset = false;
                        bool bGCardMem = false;
                        bool bGCardHardwareID = false;
                        bool bGCardCUDA = false;
                        bool bGCardDrviverInfo = false;
                        bool bGCardCUDA_AMD = false;
                        bool bGCardGPUType = false;

                        xmlRoot = videoRoot.SelectSingleNode("Property");

                        HWGCardInfo gCardInfo = new HWGCardInfo();
                        gCardInfo.HW_GCard_Index = xmlGCardIndex++;
                        while (xmlRoot != null)
                        {
                            if (!bGCardName && FindXml(xmlRoot, xmlGCardName, ref gCardInfo.HW_GCard_Name))
                            {
                                bGCardName = true;
                            }
                            else if (!bGCardChipset && FindXml(xmlRoot, xmlGCardChipset, ref gCardInfo.HW_GCard_Chipset))
                            {
                                bGCardChipset = true;
                            }
                            else if (!bGCardMem && FindXml(xmlRoot, xmlGCardMem, ref gCardInfo.HW_GCard_MemoryInfo))
                            {
                                bGCardMem = true;
                            }
                            else if (!bGCardHardwareID && FindXml(xmlRoot, xmlGCardHardwareID, ref gCardInfo.HW_GCard_HardwareID))
                            {
                                bGCardHardwareID = true;
                            }
                            else if (!bGCardCUDA && FindXml(xmlRoot, xmlGCardCUDA, ref gCardInfo.HW_GCard_CUDA))
                            {
                                bGCardCUDA = true;
                            }
                            else if (!bGCardDrviverInfo && FindXml(xmlRoot, xmlGCardDrviverInfo, ref gCardInfo.HW_GCard_DriverInfo))
                            {
                                bGCardDrviverInfo = true;
                            }
                            else if (!bGCardCUDA_AMD && FindXml(xmlRoot, xmlGCardCUDA_AMD, ref gCardInfo.HW_GCard_CUDA))
                            {
                                bGCardCUDA_AMD = true;
                            }
                            else if (!bGCardGPUType && FindXml(xmlRoot, xmlGCardGPUType, ref gCardInfo.HW_GCard_GPUType))
                            {
                                bGCardGPUType = true;
                            }
                            else
                            {
                                if (bGCardName && bGCardChipset && bGCardMem && bGCardHardwareID && bGCardCUDA && bGCardDrviverInfo && bGCardCUDA_AMD && bGCardGPUType)
                                    break;
                            }
                            xmlRoot = xmlRoot.NextSibling;
                        }
                        // Every card is added here, and the empty-name filter after the loop
                        // removes the ones that found no Video Chipset.
                        HWComputerInfo.HW_GCardList.Add(gCardInfo);

                        videoRoot = videoRoot.NextSibling;
                    }

                    //排序 & 删除重复
                    HWComputerInfo.HW_GCardList = HWComputerInfo.HW_GCardList.Where(p => !string.IsNullOrEmpty(p.HW_GCard_Name))
                        .OrderByDescending(p => p.HW_GCard_GPUType == "Discrete")
                        .ToList();
                    //DRIVES
                    int hdCount = 0;
                    // Model and description both feed HW_Disk_Name. The three interface labels
                    // further down decide HW_Disk_Type and HW_Disk_Version.
                    string driveModel = "Drive Model";
                    string driveDescription = "Device Description";
                    string driveCapacity = "Drive Capacity";
                    string driveController = "Drive Controller";


                    string driveVersionNVME = "NVMe Version Supported";
                    string driveVersionNSATA = "SCSI Version";



                    // Each DRIVES SubNode holds further SubNodes, and each inner SubNode is read
                    // as one drive.
                    XmlNode drives = sub.SelectSingleNode("DRIVES");
                    property = drives.SelectSingleNode("SubNode");
                    while (property != null)
                    {
                        XmlNode subnode = property.SelectSingleNode("SubNode");
                        while (subnode != null)
                        {
                            bool bDriveModel = false;
                            bool bDriveDescription = false;
                            bool bDriveCapacity = false;
                            bool bDriveController = false;

                            HWDiskInfo diskInfo = new HWDiskInfo();
                            // Pre-increment numbers drives from 1, and every inner SubNode takes a
                            // number even when it is later discarded.
                            diskInfo.HW_Disk_Index = ++hdCount;
                            entry = subnode.SelectSingleNode("Property");
                            while (entry != null)
                            {
                                // If Drive Model comes first, it sets the flag and the description
                                // check below is skipped. If Device Description comes first, it
                                // fills the name and sets the same flag, so a later Drive Model is
                                // ignored. Whichever of the two appears first wins.
                                if (!bDriveModel && FindXml(entry, driveModel, ref diskInfo.HW_Disk_Name))
                                {
                                    bDriveModel = true;
                                }
                                if (!bDriveModel && FindXml(entry, driveDescription, ref diskInfo.HW_Disk_Name))
                                {
                                    bDriveModel = true;
                                }
                                else if (!bDriveCapacity && FindXml(entry, driveCapacity, ref diskInfo.HW_Disk_Size))
                                {
                                    bDriveCapacity = true;
                                }
                                else if (!bDriveController && FindXml(entry, driveController, ref diskInfo.HW_Disk_Type))
                                {
                                    // The matched controller text moves into HW_Disk_Version, and
                                    // HW_Disk_Type becomes the fixed interface tag. The SATA, NVMe
                                    // and SCSI labels share one flag, so the first of them in the
                                    // Property list decides the type.
                                    bDriveController = true;
                                    diskInfo.HW_Disk_Version = diskInfo.HW_Disk_Type;
                                    diskInfo.HW_Disk_Type = "SATA";
                                }
                                else if (!bDriveController && FindXml(entry, driveVersionNVME, ref diskInfo.HW_Disk_Type))
                                {
                                    bDriveController = true;
                                    diskInfo.HW_Disk_Version = diskInfo.HW_Disk_Type;
                                    diskInfo.HW_Disk_Type = "NVME";
                                }
                                else if (!bDriveController && FindXml(entry, driveVersionNSATA, ref diskInfo.HW_Disk_Type))
                                {
                                    bDriveController = true;
                                    diskInfo.HW_Disk_Version = diskInfo.HW_Disk_Type;
                                    diskInfo.HW_Disk_Type = "SCSI";
                                }
                                else
                                {
                                    if (bDriveModel && bDriveDescription && bDriveCapacity)
                                        break;
                                }
                                entry = entry.NextSibling;
                            }
                            //硬盘名称为空的过滤掉
                            if (!string.IsNullOrEmpty(diskInfo.HW_Disk_Name))
                            {
                                // Only named drives are kept, but discarded drives still used an
                                // index. Disk indices can therefore have gaps, such as 1 and 3.
                                HWComputerInfo.HW_DiskList.Add(diskInfo);
                            }

                            subnode = subnode.NextSibling;
                        }
                        property = property.NextSibling;
                    }

                    //MONITOR
                    int monitorIndex = 0;
                    // The brand label "Monitor Name (Manuf)" also contains "Monitor Name", and
                    // FindXml matches by substring, so the brand check must run before the name
                    // check. A brand Property reaches the name branch only after a brand has
                    // already been captured.
                    string xmlMonitorHardwardID = "Monitor Hardware ID";
                    string xmlMonitorBrand = "Monitor Name (Manuf)";
                    string xmlMonitorSN = "Serial Number";
                    string xmlMonitorName = "Monitor Name";
                    string xmlMonitorSizeLength = "Max. Horizontal Size";
                    string xmlMonitorSizeWidth = "Max. Vertical Size";

                    XmlNode monitors = sub.SelectSingleNode("MONITOR");
                    property = monitors.SelectSingleNode("SubNode");
                    while (property != null)
                    {
                        bool bMonitorHardwardID = false;
                        bool bMonitorBrand = false;
                        bool bMonitorSN = false;
                        bool bMonitorName = false;
                        bool bMonitorSizeLength = false;
                        bool bMonitorSizeWidth = false;
                        // Monitor indices start at 1 and count every MONITOR SubNode.
                        monitorIndex++;

                        HWMonitorInfo monitorInfo = new HWMonitorInfo();
                        monitorInfo.HW_Monitor_Index = monitorIndex;
                        XmlNode proxmonitor = property.SelectSingleNode("Property");
                        while (proxmonitor != null)
                        {
                            // The hardware ID is stored in HW_Monitor_Name, and the "Monitor Name"
                            // text goes into HW_Monitor_Name_2.
                            if (!bMonitorHardwardID && FindXml(proxmonitor, xmlMonitorHardwardID, ref monitorInfo.HW_Monitor_Name))
                            {
                                bMonitorHardwardID = true;
                            }
                            else if (!bMonitorSN && FindXml(proxmonitor, xmlMonitorSN, ref monitorInfo.HW_Monitor_SN))
                            {
                                bMonitorSN = true;
                            }
                            else if (!bMonitorBrand && FindXml(proxmonitor, xmlMonitorBrand, ref monitorInfo.HW_Monitor_Manuf))
                            {
                                bMonitorBrand = true;
                            }
                            else if (!bMonitorName && FindXml(proxmonitor, xmlMonitorName, ref monitorInfo.HW_Monitor_Name_2))
                            {
                                bMonitorName = true;
                            }
                            else if (!bMonitorSizeLength && FindXml(proxmonitor, xmlMonitorSizeLength, ref monitorInfo.HW_Monitor_Size_Length))
                            {
                                bMonitorSizeLength = true;
                            }
                            else if (!bMonitorSizeWidth && FindXml(proxmonitor, xmlMonitorSizeWidth, ref monitorInfo.HW_Monitor_Size_Width))
                            {
                                bMonitorSizeWidth = true;
                            }
                            else
                            {
                                if (bMonitorHardwardID && bMonitorSN && bMonitorBrand && bMonitorName && bMonitorSizeLength && bMonitorSizeWidth)
                                    break;
                            }
                            proxmonitor = proxmonitor.NextSibling;
                        }
                        // Each monitor SubNode is added whether or not any of its labels matched.
                        HWComputerInfo.HW_MonitorList.Add(monitorInfo);
                        property = property.NextSibling;
                    }

                }
                return true;
            }
            catch (Exception ex)
            {
                // The exception is serialized to JSON for display. Only the first failure shows a
                // message box, and every failure falls through to return false.
                if (showXmlError)
                {
                    MessageBox.Show("Parse Sensors Error:" + JsonConvert.SerializeObject(ex));
                    showXmlError = false;
                }

            }
            return false;
        }
        /// <summary>
        /// 获取动态数据
        /// </summary>
        /// <returns></returns>
        public HardwareInfo ParseSensors()
        {
            try
            {

                if (!hWrapper.Initialized)
                    return null;
                HardwareInfo hardwareInfo = new HardwareInfo();
                // Sensor group names are matched below with case-sensitive Contains against fixed
                // fragments such as "cpu [#0]", "system:" and "network:", so these matches depend
                // on the exact text the wrapper produces.
                var sensors = JsonConvert.DeserializeObject<List<SensorsResult>>(hWrapper.ParseSensors());

                if (this.HWComputerInfo != null)
                {
                    //CPU

                    if (!string.IsNullOrEmpty(this.HWComputerInfo.HW_CPU_Name))
                    {

                        // The CPU branch is chosen by a substring test on the lower-cased
                        // inventory CPU name. A name matching neither branch leaves CPULoadInfo
                        // unset.
                        if (this.HWComputerInfo.HW_CPU_Name.ToLower().Contains("intel"))
                        {
                            // In this branch the temperature comes from the "cpu [#0]" group whose
                            // name has "dts". Load, clock and voltage come from the "cpu [#0]"
                            // group that lacks dts, enhanced, c-state and performance. Both groups
                            // must exist, or CPULoadInfo stays unset.
                            var cpuTemp = sensors.Where(p => p.Name.Contains("cpu [#0]") && p.Name.Contains("dts")).FirstOrDefault();
                            var cpuClock = sensors.Where(p => p.Name.Contains("cpu [#0]") && !p.Name.Contains("dts") && !p.Name.Contains("enhanced") && !p.Name.Contains("c-state") && !p.Name.Contains("performance")).FirstOrDefault();
                            if (cpuTemp != null && cpuClock != null)
                            {
                                Contracts.Hardware.CPULoadInfo cpuLoadInfo = new Contracts.Hardware.CPULoadInfo();


                                cpuLoadInfo.Name = this.HWComputerInfo.HW_CPU_Name;
                                // The turbo text is split on spaces and its first token is parsed,
                                // so "4700.0 MHz" gives 4700. This is a static figure, not a
                                // running peak.
                                if (!string.IsNullOrEmpty(this.HWComputerInfo.HW_CPU_TurboFreq))
                                    cpuLoadInfo.CoreClockMax = Convert.ToDouble(this.HWComputerInfo.HW_CPU_TurboFreq.Split(' ').First());
                                if (cpuTemp.Temp.Count > 0)
                                {
                                    cpuLoadInfo.CoreTemp = cpuTemp.Temp.First().Value;
                                }

                                var cpuLoad = cpuClock.Usage.Where(p => p.Name == "Total CPU Usage").FirstOrDefault();
                                if (cpuLoad != null)
                                {
                                    cpuLoadInfo.Load = cpuLoad.Value;

                                }

                                if (cpuClock.Clock.Count > 0)
                                {
                                    cpuLoadInfo.CoreClockValue = cpuClock.Clock.First().Value;
                                }

                                if (cpuClock.Volt.Count > 0)
                                {
                                    cpuLoadInfo.Volt = cpuClock.Volt.First().Value;
                                }
                                // Running peak across calls. With readings of 1.20, 1.35 and then
                                // 1.10, VoltMax reports 1.20, 1.35 and 1.35.
                                if (cpuLoadInfo.Volt > cpuVoltMax)
                                    cpuVoltMax = cpuLoadInfo.Volt;

                                cpuLoadInfo.VoltMax = cpuVoltMax;
                                hardwareInfo.CPULoadInfo = cpuLoadInfo;
                            }
                        }
                        else if (this.HWComputerInfo.HW_CPU_Name.ToLower().Contains("amd"))
                        {
                            // Here the roles are swapped despite the variable names. The plain
                            // "cpu [#0]" group (cpuTemp) supplies load, clock and voltage, while
                            // the "enhanced" group (cpuClock) supplies the temperature.
                            var cpuTemp = sensors.Where(p => p.Name.Contains("cpu [#0]") && !p.Name.Contains("dts") && !p.Name.Contains("enhanced") && !p.Name.Contains("c-state") && !p.Name.Contains("performance")).FirstOrDefault();
                            var cpuClock = sensors.Where(p => p.Name.Contains("cpu [#0]") && p.Name.Contains("enhanced")).FirstOrDefault();
                            if (cpuTemp != null && cpuClock != null)
                            {
                                Contracts.Hardware.CPULoadInfo cpuLoadInfo = new Contracts.Hardware.CPULoadInfo();


                                cpuLoadInfo.Name = this.HWComputerInfo.HW_CPU_Name;
                                var cpuTempEntry = cpuClock.Temp.FirstOrDefault();
                                var cpuLoad = cpuTemp.Usage.Where(p => p.Name == "Total CPU Usage").FirstOrDefault();
                                var cpuClockEntry = cpuTemp.Clock.FirstOrDefault();
                                var cpuVoltClockEntry = cpuTemp.Volt.FirstOrDefault();


                                if (cpuTempEntry != null)
                                {
                                    cpuLoadInfo.CoreTemp = cpuTempEntry.Value;
                                    if (!CPU_AMD_Temp_Tctl_TDie && cpuTempEntry.Name.ToLower().Contains("tctl/tdie"))
                                        CPU_AMD_Temp_Tctl_TDie = true;
                                }
                                if (cpuLoad != null)
                                {
                                    cpuLoadInfo.Load = cpuLoad.Value;
                                }

                                if (cpuClockEntry != null)
                                {
                                    cpuLoadInfo.CoreClockValue = cpuClockEntry.Value;
                                    // Unlike the first branch, CoreClockMax here is the highest
                                    // clock seen on this instance, starting from 0.
                                    if (cpuClockMax < cpuLoadInfo.CoreClockValue)
                                        cpuClockMax = cpuLoadInfo.CoreClockValue;

                                }

                                cpuLoadInfo.CoreClockMax = cpuClockMax;
                                if (cpuVoltClockEntry != null)
                                    cpuLoadInfo.Volt = cpuVoltClockEntry.Value;

                                if (cpuLoadInfo.Volt > cpuVoltMax)
                                    cpuVoltMax = cpuLoadInfo.Volt;

                                cpuLoadInfo.VoltMax = cpuVoltMax;
                                hardwareInfo.CPULoadInfo = cpuLoadInfo;
                            }
                        }

                    }

                    //DRAM
                    var ramResult1 = sensors.Where(p => p.Name.Contains("system:")).FirstOrDefault();
                    // Uses the first group whose name contains "system:" for the memory figures
                    // and the first group containing "dimm" for the temperature. Without a
                    // "system:" group, DRAMLoadInfo stays unset.
                    var ramResult2 = sensors.Where(p => p.Name.Contains("dimm")).FirstOrDefault();
                    if (ramResult1 != null)
                    {

                        // Stays 0 when there is no dimm group or the group has no temperature
                        // entries.
                        double dimmTemp = 0;
                        if (ramResult2 != null && ramResult2.Temp != null && ramResult2.Temp.Count() > 0)
                        {
                            dimmTemp = ramResult2.Temp.First().Value;
                        }


                        DRAMLoadInfo dramLoadInfo = new DRAMLoadInfo();

                        var ramUsed = ramResult1.Other.Where(p => p.Name == "Physical Memory Used").FirstOrDefault();
                        var ramAvailable = ramResult1.Other.Where(p => p.Name == "Physical Memory Available").FirstOrDefault();
                        var ramLoad = ramResult1.Other.Where(p => p.Name == "Physical Memory Load").FirstOrDefault();
                        if (ramUsed != null)
                        {
                            dramLoadInfo.UsedMemory = ramUsed.Value;

                        }
                        if (ramAvailable != null)
                        {
                            dramLoadInfo.AvailableMemory = ramAvailable.Value;
                        }
                        if (ramLoad != null)
                        {
                            dramLoadInfo.Load = ramLoad.Value;
                        }
                        // The total is derived rather than read: with 6000 used and 10000
                        // available, TotalMemory is 16000 in the sensor's own unit. A missing
                        // entry counts as 0.
                        dramLoadInfo.TotalMemory = dramLoadInfo.UsedMemory + dramLoadInfo.AvailableMemory;

                        dramLoadInfo.Temp = dimmTemp;

                        hardwareInfo.DRAMLoadInfo = dramLoadInfo;
                    }

                    //GPU
                    if (this.HWComputerInfo.HW_GCardList.Count > 0)
                    {
                        // Cards without a matching sensor group are skipped, so this list can be
                        // shorter than HW_GCardList.
                        List<GPULoadInfo> lstGPULoadInfo = new List<GPULoadInfo>();
                        this.HWComputerInfo.HW_GCardList = this.HWComputerInfo.HW_GCardList.ToList();

                        for (int i = 0; i < this.HWComputerInfo.HW_GCardList.Count; i++)
                        {
                            GPULoadInfo gpuLoadInfo = new GPULoadInfo();
                            // The sensor group is found by the card's original XML index, not its
                            // list position. For example, HW_GCard_Index 1 looks for a name
                            // containing "gpu [#1]", which "gpu [#10]" does not contain.
                            var gpuResult = sensors.Where(p => p.Name.Contains($"gpu [#{this.HWComputerInfo.HW_GCardList[i].HW_GCard_Index}]")).FirstOrDefault();
                            if (gpuResult != null)
                            {
                                gpuLoadInfo.Name = this.HWComputerInfo.HW_GCardList[i].HW_GCard_Name;
                                if (gpuLoadInfo.Name == "NVIDIA")
                                {
                                    if (this.HWComputerInfo.HW_GCardList[i].HW_GCard_HardwareID.Contains("DEV_2B8C"))
                                    {
                                        gpuLoadInfo.Name = "NVIDIA GeForce RTX 5090 D v2";
                                    }
                                }
                                // Load prefers the "GPU Core Load" entry and falls back to "GPU
                                // Utilization" when that entry is absent.
                                var load = gpuResult.Usage.Where(p => p.Name == "GPU Core Load").FirstOrDefault();
                                var coreTemp = gpuResult.Temp.Where(p => p.Name == "GPU Temperature").FirstOrDefault();
                                var memUsed = gpuResult.Other.Where(p => p.Name == "GPU Memory Allocated").FirstOrDefault();
                                var coreClock = gpuResult.Clock.Where(p => p.Name == "GPU Clock").FirstOrDefault();
                                var power = gpuResult.Power.Where(p => p.Name.Contains("GPU Power")).FirstOrDefault();
                                var load_v2 = gpuResult.Usage.Where(p => p.Name == "GPU Utilization").FirstOrDefault();
                                var volt_v2 = gpuResult.Volt.Where(p => p.Name == "GPU Core Voltage").FirstOrDefault();
                                var loadMem_v2 = gpuResult.Usage.Where(p => p.Name == "GPU Core Load").FirstOrDefault();
                                var memClock = gpuResult.Clock.Where(p => p.Name == "GPU Memory Clock").ToList();
                                var memTemp = gpuResult.Temp.Where(p => p.Name.Contains("GPU Memory")).FirstOrDefault();
                                if (load != null)
                                    gpuLoadInfo.Load = load.Value;
                                else if (load_v2 != null)
                                {
                                    gpuLoadInfo.Load = load_v2.Value;
                                }
                                if (coreTemp != null)
                                    gpuLoadInfo.CoreTemp = coreTemp.Value;
                                // Convert.ToUInt32 rounds to the nearest integer, so 1023.6
                                // becomes 1024. A negative value throws an OverflowException, and
                                // the whole call then returns null.
                                if (memUsed != null)
                                    gpuLoadInfo.Used = Convert.ToUInt32(memUsed.Value);
                                if (coreClock != null)
                                    gpuLoadInfo.CoreClockValue = coreClock.Value;

                                if (power != null)
                                    gpuLoadInfo.Power = power.Value;
                                if (volt_v2 != null)
                                {
                                    gpuLoadInfo.CoreVolt = volt_v2.Value;

                                }
                                if (loadMem_v2 != null)
                                {
                                    gpuLoadInfo.MemoryLoad = loadMem_v2.Value;

                                }


                                if (gpuResult.Clock != null && memClock.Count() > 0)
                                    gpuLoadInfo.MemoryClockValue = memClock.First().Value;
                                if (memTemp != null)
                                    gpuLoadInfo.MemoryTemp = memTemp.Value;

                                // The peaks are kept per list position i. They follow the same
                                // card only while the filtered and sorted card list keeps the same
                                // order between calls.
                                if (gpuLoadInfo.CoreClockValue > gpuCoreClockMax[i])
                                    gpuCoreClockMax[i] = gpuLoadInfo.CoreClockValue;
                                gpuLoadInfo.CoreClockMax = gpuCoreClockMax[i];

                                if (gpuLoadInfo.CoreVolt > gpuVoltMax[i])
                                    gpuVoltMax[i] = gpuLoadInfo.CoreVolt;
                                gpuLoadInfo.CoreVoltMax = gpuVoltMax[i];

                                if (gpuLoadInfo.MemoryClockValue > gpuMemoryClockMax[i])
                                    gpuMemoryClockMax[i] = gpuLoadInfo.MemoryClockValue;
                                gpuLoadInfo.MemoryClockMax = gpuMemoryClockMax[i];


                                // Each call builds a fresh fan list with one FanData for every fan
                                // entry in the card's sensor group.
                                gpuLoadInfo.FanDatas = new List<FanData>();

                                if (gpuResult.Fan != null)
                                {
                                    for (int j = 0; j < gpuResult.Fan.Count; j++)
                                    {
                                        gpuLoadInfo.FanDatas.Add(new FanData()
                                        {
                                            Name = gpuResult.Fan[j].Name,
                                            Speed = gpuResult.Fan[j].Value
                                        });
                                    }
                                }
                                lstGPULoadInfo.Add(gpuLoadInfo);
                            }
                        }

                        if (lstGPULoadInfo != null)
                        {
                            // Cards whose name contains the tested substring are placed first, and
                            // the LINQ sort keeps the original order among the rest.
                            hardwareInfo.GPULoadInfo = lstGPULoadInfo.OrderByDescending(p => p.Name.Contains("NVIDIA")).ToList();
                        }

                    }


                    //MBoard
                    if (!string.IsNullOrEmpty(this.HWComputerInfo.HW_MB_Name))
                    {

                        // Matches groups whose upper-cased name contains the upper-cased mainboard
                        // name, excluding system, PCH, performance, ACPI and "national" groups.
                        // With no matching group, MBLoadInfo stays unset.
                        var mbResult = sensors.Where(p => p.Name.ToUpper().Contains(this.HWComputerInfo.HW_MB_Name.ToUpper()) && !p.Name.Contains("system:") && !p.Name.Contains("intel pch") && !p.Name.Contains("performance") && !p.Name.Contains("acpi") && !p.Name.Contains("national")).ToList();



                        if (mbResult != null)
                        {
                            // One MBoardInfo collects data from every matching group. Name ends as
                            // the last group's name, fans add up across groups, and the
                            // temperature comes from the first group that yields a suitable value.
                            MBoardInfo mBoardInfo = new MBoardInfo();
                            bool mbTemp = false;

                            foreach (var item in mbResult)
                            {
                                mBoardInfo.Name = item.Name;
                                if (item.Fan != null)
                                {
                                    foreach (var fan in item.Fan)
                                    {
                                        // The trimmed mainboard name and the raw fan name are
                                        // passed to the helper, and fans it returns no name for
                                        // are left out.
                                        string fanName = mbFanSensorHelper.GetFanName(this.HWComputerInfo.HW_MB_Name.Trim(), fan.Name);
                                        if (!string.IsNullOrEmpty(fanName))
                                        {
                                            mBoardInfo.FanDatas.Add(new FanData()
                                            {
                                                Name = fanName,
                                                Speed = fan.Value

                                            });
                                        }
                                    }
                                }


                                if (item != null && item.Temp != null)
                                {

                                    SensorsData tempResult = null;
                                    // The CPU name picks the preferred temperature entry. In this
                                    // branch the order is an exact "CPU" entry, then any "sys"
                                    // entry, then an "auxtin" entry below 100. In the other branch
                                    // it is a "system" entry, then a "cpu" entry without "peci".
                                    if (this.HWComputerInfo.HW_CPU_Name.ToUpper().Contains("AMD"))
                                    {
                                        SensorsData temp1 = item.Temp.Where(p => p.Name.ToUpper() == "CPU").FirstOrDefault();
                                        if (temp1 != null)
                                        {
                                            tempResult = temp1;
                                        }
                                        else
                                        {
                                            tempResult = item.Temp.Where(p => p.Name.ToLower().Contains("sys")).FirstOrDefault();
                                            if (tempResult == null)
                                                tempResult = item.Temp.Where(p => p.Name.ToLower().Contains("auxtin") && p.Value < 100).FirstOrDefault();
                                        }

                                    }
                                    else
                                    {
                                        tempResult = item.Temp.Where(p => p.Name.ToLower().Contains("system")).FirstOrDefault();
                                        if (tempResult == null)
                                        {
                                            tempResult = item.Temp.Where(p => p.Name.ToLower().Contains("cpu") && !p.Name.ToLower().Contains("peci")).FirstOrDefault();
                                        }
                                    }




                                    // A value is accepted only below 100 and only if no earlier
                                    // group has already set the temperature. Once mbTemp is true,
                                    // later groups reach the fallback below but cannot change
                                    // Temp.
                                    if (tempResult != null && !mbTemp && tempResult.Value < 100)//就取第一个合适的值好伐
                                    {
                                        mBoardInfo.Temp = tempResult.Value;
                                        mbTemp = true;
                                    }
                                    else
                                    {
                                        // The fallback tries the second temperature entry first
                                        // and then the first. For entries [120, 45] with no
                                        // preferred match, the second check takes 45. For [45,
                                        // 120], the second entry fails the limit and the first
                                        // gives 45.
                                        SensorsData firstResult = new SensorsData() { };
                                        if (item.Temp.Count >= 2 && item.Temp[1] != null)
                                        {
                                            firstResult = item.Temp[1];
                                            if (firstResult != null && !mbTemp && firstResult.Value < 100)
                                            {
                                                mBoardInfo.Temp = firstResult.Value;
                                                mbTemp = true;
                                            }
                                        }

                                        var firstResult2 = item.Temp.FirstOrDefault();
                                        if (firstResult2 != null && !mbTemp && firstResult2.Value < 100)
                                        {
                                            mBoardInfo.Temp = firstResult2.Value;
                                            mbTemp = true;
                                        }
                                    }

                                }
                                // The same object is assigned on every pass, so the result already
                                // contains data from all groups read so far.
                                hardwareInfo.MBLoadInfo = mBoardInfo;
                            }
                        }
                    }



                    //Network
                    var networResults = sensors.Where(p => p.Name.Contains("network:")).ToList();
                    // Only one adapter is reported: the first "network:" group whose Total DL and
                    // Total UP entries are both present and above 0. An adapter with a Total DL of
                    // 0 is skipped, and the break stops the search after the first hit.
                    foreach (var networResult in networResults)
                    {
                        var downloadSpeed = networResult.Other.Where(p => p.Name == "Total DL").FirstOrDefault();
                        var uploadSpeed = networResult.Other.Where(p => p.Name == "Total UP").FirstOrDefault();
                        if (downloadSpeed != null && downloadSpeed.Value > 0 && uploadSpeed != null && uploadSpeed.Value > 0 && networResult != null)
                        {
                            Contracts.Hardware.NetworkInfo networkInfo = new Contracts.Hardware.NetworkInfo();
                            // The displayed name is the group name with the "network:" prefix
                            // removed.
                            networkInfo.Name = networResult.Name.Replace("network:", "");

                            if (networResult.Other != null)
                            {
                                // The reported speeds are the current rates. The totals above only
                                // decide whether this adapter is chosen.
                                var l = networResult.Other.Where(p => p.Name == "Current DL rate").FirstOrDefault();
                                var u = networResult.Other.Where(p => p.Name == "Current UP rate").FirstOrDefault();
                                if (l != null)
                                {
                                    networkInfo.DownloadSpeed = l.Value;
                                }
                                if (u != null)
                                {
                                    networkInfo.UploadSpeed = u.Value;
                                }
                            }
                            hardwareInfo.NetwrokLoadInfo = networkInfo;
                            break;
                        }
                    }


                    //Disk
                    if (this.HWComputerInfo.HW_DiskList.Count > 0)
                    {
                        // A disk appears only when a sensor group matches both its name, compared
                        // case-insensitively, and "s.m.a.r.t.:". The result can be shorter than
                        // HW_DiskList, and it is an empty list rather than null when nothing
                        // matches.
                        List<Contracts.Hardware.DiskInfo> lstDiskLoadInfo = new List<Contracts.Hardware.DiskInfo>();
                        for (int i = 0; i < this.HWComputerInfo.HW_DiskList.Count; i++)
                        {
                            Contracts.Hardware.DiskInfo diskInfo = new Contracts.Hardware.DiskInfo();
                            if (string.IsNullOrEmpty(this.HWComputerInfo.HW_DiskList[i].HW_Disk_Name))
                                continue;

                            // Takes the first group whose upper-cased name contains the inventory
                            // disk name and whose original name contains "s.m.a.r.t.:".
                            var diskResult = sensors.Where(p => p.Name.ToUpper().Contains(this.HWComputerInfo.HW_DiskList[i].HW_Disk_Name.ToUpper()) && p.Name.Contains("s.m.a.r.t.:")).FirstOrDefault();

                            if (diskResult != null)
                            {
                                if (diskResult.Temp != null)
                                {
                                    var diskTemp = diskResult.Temp.Where(p => p.Name.Contains("Drive Temperature")).FirstOrDefault();
                                    if (diskTemp != null)
                                        diskInfo.Temp = diskTemp.Value;
                                }
                                if (diskResult.Usage != null)
                                {
                                    var diskLife = diskResult.Usage.Where(p => p.Name.Contains("Drive Remaining Life")).FirstOrDefault();
                                    if (diskLife != null)
                                        diskInfo.Life = diskLife.Value;
                                }

                                // The name is copied from the inventory, not from the sensor
                                // group, so the inventory spelling is what callers see.
                                diskInfo.Name = this.HWComputerInfo.HW_DiskList[i].HW_Disk_Name;
                                lstDiskLoadInfo.Add(diskInfo);

                            }

                        }

                        hardwareInfo.DiskLoadInfo = lstDiskLoadInfo;
                    }

                }
                else
                {
                    // Reached only when the inventory is null. A successful LoadHWAPI always sets
                    // it, even when it finds no sensors.
                    return null;
                }

                return hardwareInfo;
            }
            catch (Exception ex)
            {
                // The same one-shot message pattern as LoadHWAPI, using its own flag, so a failure
                // in one method does not silence the other.
                if (showError)
                {
                    MessageBox.Show("Parse Sensors Error:" + JsonConvert.SerializeObject(ex));
                    showError = false;
                }

            }
            return null;
        }



        #region Xml函数部分
        /// <summary>
        /// Reads the Entry and Description children of one Property node. It returns false when
        /// either child is missing. It writes hwInfo only on a match, so the caller's field keeps
        /// its earlier value otherwise. The label test is a substring test, so "Monitor Name" also
        /// matches an Entry of "Monitor Name (Manuf)".
        /// </summary>
        private bool FindXml(XmlNode propertyNode, string findNode, ref string hwInfo)
        {
            var xmlRoot = propertyNode.SelectSingleNode("Entry");
            var item = propertyNode.SelectSingleNode("Description");

            if (xmlRoot == null || item == null)
                return false;
            if (xmlRoot.InnerText.Contains(findNode))
            {
                hwInfo = item.InnerText;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the first child with the given name, or null when there is none.
        /// </summary>
        private XmlNode GetXmlName(XmlNode propertyNode, string findNode)
        {
            var xmlRoot = propertyNode.SelectSingleNode(findNode);
            if (xmlRoot == null)
                return null;
            return xmlRoot;
        }
        #endregion


        public void Dispose()
        {
            // Does nothing if LoadHWAPI was never called, because hWrapper is then still null.
            hWrapper?.DeInit();

        }
    }
    #endregion

    #endregion
}
