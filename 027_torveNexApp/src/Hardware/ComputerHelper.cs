/*
 * Collects a snapshot of the PC's operating system and hardware into a ComputerDto for the web
 * service. GetComputerInfo calls each collector in turn: memory, disks, graphics, main board,
 * processors, network cards and monitors. Each collector maps its own source records into a fresh
 * DTO list, so they share no state and can also be called alone. The sources are the registry,
 * hardware helper classes, NVIDIA's API, SMBIOS, the wmic tool and EDID blocks. Only the registry
 * readers catch errors; the other collectors have no handling of their own, so an exception they
 * meet ends GetComputerInfo.
 */
using evreNia.NVAPI.CSharp;
using torveNex.Web.nordeTiaServer;
using torveNex.Hardware;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using EDIDParser;
using System.Diagnostics;

namespace torveNex.App.Hardware
{
    public static class ComputerHelper
    {
        /// <summary>
        /// 获取主机信息
        /// </summary>
        /// <returns></returns>
        public static ComputerDto GetComputerInfo()
        {
            ComputerDto computerDto = new ComputerDto();
            // ProductName is read from Windows NT\CurrentVersion and is null if the key or value
            // cannot be read.
            computerDto.SystemName = GetWindowInfo("ProductName");
            computerDto.OperatingSystemBit = Environment.Is64BitOperatingSystem ? 64 : 32;
            computerDto.SystemVersion = Environment.OSVersion.VersionString;
            computerDto.SystemId = GetSystemId();
            computerDto.Drams = GetDramDtos();
            computerDto.Disks = GetDiskDtos();
            computerDto.GraphicsCards = GetGraphicsCardDtos();
            computerDto.MainBoards = GetMainBoardDtos();
            computerDto.Processors = GetProcessorDtos();
            computerDto.NetworkCards = GetNetworkCardDtos();
            computerDto.Monitors = GetMonitorDtos();
            // Takes the MAC of the first PCI network card, or an empty string when none qualifies;
            // NetworkCards must already be filled at this point.
            computerDto.MacAddress = computerDto.NetworkCards.FirstOrDefault() != null ? computerDto.NetworkCards.FirstOrDefault().MacAdress : "";
            return computerDto;
        }

        /// <summary>
        /// 获取内存信息
        /// </summary>
        /// <returns></returns>
        public static List<DramDto> GetDramDtos()
        {
            List<DramDto> DramDtos = new List<DramDto>();
            DRAMInfo[] DRAMInfos = DRAM.GetDRAMInfos();
            foreach (DRAMInfo item in DRAMInfos)
            {
                DramDto DramDto = new DramDto();
                DramDto.Name = item.PartNumber;
                DramDto.Description = item.Description;
                // The numeric type is cast to the MemoryType enum and its name is used. A number
                // with no matching member prints as digits, for example 99 becomes "99".
                DramDto.MemoryType = ((MemoryType)item.MemoryType).ToString();
                DramDto.Manufacturer = item.Manufacturer;
                DramDto.SerialNumber = item.SerialNumber;
                DramDto.Speed = (int)item.Speed;
                // Divides by 1024 and truncates in the cast, for example 8388608 gives 8192 and
                // 1500 gives 1.
                DramDto.Capacity = (uint)(item.Capacity / 1024.0);
                DramDtos.Add(DramDto);
            }
            return DramDtos;
        }

        /// <summary>
        /// 获取硬盘信息
        /// </summary>
        /// <returns></returns>
        public static List<DiskDto> GetDiskDtos()
        {
            List<DiskDto> DiskDtos = new List<DiskDto>();
            DiskInfo[] DiskInfos = Disk.GetDiskInfos();
            foreach (DiskInfo item in DiskInfos)
            {
                DiskDto DiskDto = new DiskDto();
                // Uses the same divide-by-1024 truncation as memory capacity.
                DiskDto.Capacity = (uint)(item.Size / 1024.0);
                DiskDto.Description = item.Description;
                DiskDto.InterfaceType = item.InterfaceType;
                DiskDto.Manufacturer = item.Manufacturer;
                DiskDto.Model = item.Model;
                DiskDto.Name = item.Caption;
                DiskDto.SerialNumber = item.SerialNumber;
                DiskDtos.Add(DiskDto);
            }
            return DiskDtos;
        }

        /// <summary>
        /// 获取显卡信息
        /// </summary>
        /// <returns></returns>
        public static List<GraphicsCardDto> GetGraphicsCardDtos()
        {
            List<GraphicsCardDto> GraphicsCardDtos = new List<GraphicsCardDto>();
            List<NvCard> NvGPUHanldes = NvCard.EnumNvCard();
            // If NVIDIA's API reports any card, only NVIDIA cards are listed and the WMI video
            // controllers are never read. The WMI branch runs only when no NVIDIA card is found.
            if (NvGPUHanldes.Count > 0)
            {
                foreach (var NvGPUHanlde in NvGPUHanldes)
                {
                    GraphicsCardDto GraphicsCardDto = new GraphicsCardDto();
                    GraphicsCardDto.VenderName = "NVIDIA";
                    GraphicsCardDto.MemoryCapacity = NvGPUHanlde.MemoryInfo.totalMemory;
                    GraphicsCardDto.MemoryType = NvGPUHanlde.NvInfo.MemoryType;
                    GraphicsCardDto.Name = NvGPUHanlde.Name;
                    GraphicsCardDto.VenderId = (int)NvGPUHanlde.PCIIdentifiers.DeviceID;
                    GraphicsCardDto.SubSystemId = (int)NvGPUHanlde.PCIIdentifiers.subSystemId;
                    GraphicsCardDtos.Add(GraphicsCardDto);
                }
            }
            else
            {
                VideoControllerInfo[] VideoControllerInfos = VideoController.GetVideoControllers();
                foreach (var VideoControllerInfo in VideoControllerInfos)
                {
                    GraphicsCardDto GraphicsCardDto = new GraphicsCardDto();
                    GraphicsCardDto.VenderName = VideoControllerInfo.AdapterCompatibility;
                    // Divides AdapterRAM by 1024 and truncates, as with memory capacity.
                    GraphicsCardDto.MemoryCapacity = (uint)(VideoControllerInfo.AdapterRAM / 1024.0);
                    // A VideoMemoryType number with no enum member prints as its digits.
                    GraphicsCardDto.MemoryType = ((VideoMemoryType)VideoControllerInfo.VideoMemoryType).ToString();
                    GraphicsCardDto.Name = VideoControllerInfo.Caption;
                    // The vendor ID is the four hex digits after "VEN_" in PNPDeviceID, for
                    // example "VEN_1A2B" gives 6699. Without the marker, VenderId is left unset.
                    int dex = VideoControllerInfo.PNPDeviceID.IndexOf("VEN_");
                    if (dex >= 0)
                    {
                        string venId = VideoControllerInfo.PNPDeviceID.Substring(dex + 4, 4);
                        GraphicsCardDto.VenderId = Convert.ToInt32(venId, 16);
                    }
                    // The subsystem ID is the eight hex digits after "SUBSYS_", for example
                    // "SUBSYS_0000ABCD" gives 43981. Convert.ToInt32 reads eight hex digits as
                    // two's complement, so values from 80000000 upward come out negative.
                    int dexSubSys = VideoControllerInfo.PNPDeviceID.IndexOf("SUBSYS_");
                    if (dexSubSys >= 0)
                    {
                        string subSysId = VideoControllerInfo.PNPDeviceID.Substring(dexSubSys + 7, 8);
                        GraphicsCardDto.SubSystemId = Convert.ToInt32(subSysId, 16);
                    }
                    GraphicsCardDtos.Add(GraphicsCardDto);
                }
            }
            return GraphicsCardDtos;
        }

        /// <summary>
        /// 获取主板信息
        /// </summary>
        /// <returns></returns>
        public static List<MainBoardDto> GetMainBoardDtos()
        {
            // Always returns exactly one entry, built from the SMBIOS board fields plus the
            // product UUID that wmic reports.
            List<MainBoardDto> MainBoardDtos = new List<MainBoardDto>();
            SMBIOS SMBIOS = new SMBIOS();
            MainBoardDto MainBoardDto = new MainBoardDto();
            MainBoardDto.Manufacturer = SMBIOS.Board.ManufacturerName;
            MainBoardDto.Name = SMBIOS.Board.ProductName;
            MainBoardDto.SerialNumber = SMBIOS.Board.SerialNumber;
            MainBoardDto.Version = SMBIOS.Board.Version;
            // UseShellExecute must be false for RedirectStandardOutput to take effect; the window
            // is hidden so nothing flashes on screen.
            ProcessStartInfo psi = new ProcessStartInfo()
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                FileName = "wmic",
                Arguments = "csproduct get UUID",
                CreateNoWindow = true,
                ErrorDialog = false,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                Verb = "runas",
            };
            string uuid = "";
            using (Process p = new Process
            {
                StartInfo = psi
            })
            {
                // Each output line is appended to uuid with no separator as it arrives on a background
                // thread.
                p.OutputDataReceived += (x, y) =>
                {
                    if (y != null)
                        uuid += y.Data;
                };
                p.Start();
                p.BeginOutputReadLine();
                // WaitForExit without a timeout also waits for the asynchronous output to drain, so
                // uuid is complete after this call.
                p.WaitForExit();
            }
            // Removes the header word and the surrounding whitespace, for example "UUID  "
            // followed by "ABCD-1234  " and then "" becomes "ABCD-1234".
            uuid = uuid.Replace("UUID", "").Trim();
            MainBoardDto.UUID = uuid;
            MainBoardDtos.Add(MainBoardDto);
            return MainBoardDtos;
        }

        /// <summary>
        /// 获取处理器信息
        /// </summary>
        /// <returns></returns>
        public static List<ProcessorDto> GetProcessorDtos()
        {
            List<ProcessorDto> ProcessorDtos = new List<ProcessorDto>();
            ProcessorInfo[] ProcessorInfos = ProcessorTool.GetProcessorInfos();
            foreach (ProcessorInfo item in ProcessorInfos)
            {
                ProcessorDto ProcessorDto = new ProcessorDto();
                ProcessorDto.Description = item.Description;
                ProcessorDto.Manufacturer = item.Manufacturer;
                ProcessorDto.Name = item.Name;
                // The core and logical processor counts are cast to int for the DTO.
                ProcessorDto.NumberOfCores = (int)item.NumberOfCores;
                ProcessorDto.NumberOfLogicalProcessors = (int)item.NumberOfLogicalProcessors;
                ProcessorDto.ProcessorId = item.ProcessorId;
                ProcessorDto.SerialNumber = item.SerialNumber;
                ProcessorDtos.Add(ProcessorDto);
            }
            return ProcessorDtos;
        }

        /// <summary>
        /// 获取NetworkCardDtos
        /// </summary>
        /// <returns></returns>
        public static List<NetworkCardDto> GetNetworkCardDtos()
        {
            List<NetworkCardDto> NetworkCardDtos = new List<NetworkCardDto>();
            foreach (System.Net.NetworkInformation.NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Looks up each interface's Connection subkey by its Id under the network class
                // key; interfaces with no such key are skipped.
                string keyHead = "SYSTEM\\CurrentControlSet\\Control\\Network\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\" + networkInterface.Id + "\\Connection";
                using (RegistryKey RegKey = Registry.LocalMachine.OpenSubKey(keyHead, false))
                if (RegKey != null)
                {
                    string PnpInstanceID = RegKey.GetValue("PnpInstanceID", "").ToString();
                    // Only adapters whose PnpInstanceID is longer than three characters and starts
                    // with "PCI" are reported. A missing value reads as empty and fails this test,
                    // so the list can be empty.
                    if (PnpInstanceID.Length > 3 && PnpInstanceID.Substring(0, 3) == "PCI")
                    {
                        NetworkCardDto networkCard = new NetworkCardDto();
                        // PhysicalAddress.ToString gives hex digits with no separators, for
                        // example "001122AABBCC".
                        networkCard.MacAdress = networkInterface.GetPhysicalAddress().ToString();
                        networkCard.Name = networkInterface.Description;
                        networkCard.Type = "PCI";
                        NetworkCardDtos.Add(networkCard);
                    }
                }
            }
            return NetworkCardDtos;
        }

        /// <summary>
        /// 获取MonitorDtos
        /// </summary>
        /// <returns></returns>
        public static List<MonitorDto> GetMonitorDtos()
        {
            List<MonitorDto> MonitorDtos = new List<MonitorDto>();
            IEnumerable<Edid> Edids = Edid.Get();
            foreach (var item in Edids)
            {
                MonitorDto MonitorDto = new MonitorDto();
                // Each raw EDID block from Edid.Get is parsed again with EDIDParser to read its
                // descriptors, sizes and timings.
                EDID EDID = new EDID(item._data);
                MonitorDto.Manufacturer = EDID.ManufacturerCode;
                if (EDID.Descriptors != null)
                {
                    // When several descriptors of the same kind exist, the last one wins.
                    foreach (var descriptor in EDID.Descriptors)
                    {
                        EDIDParser.Descriptors.StringDescriptor desc = descriptor as EDIDParser.Descriptors.StringDescriptor;
                        if (desc != null)
                        {
                            if (desc.Type == EDIDParser.Enums.StringDescriptorType.MonitorName)
                            {
                                MonitorDto.Name = desc.Value;
                            }
                            if (desc.Type == EDIDParser.Enums.StringDescriptorType.UnspecifiedText)
                            {
                                MonitorDto.SerialNumber = desc.Value;
                            }
                        }
                    }
                }
                if (EDID.DisplayParameters != null)
                {
                    MonitorDto.DisplaySize = (float)EDID.DisplayParameters.DisplaySizeInInch;
                    MonitorDto.HorizontalSize = EDID.DisplayParameters.PhysicalWidth;
                    MonitorDto.VerticalSize = EDID.DisplayParameters.PhysicalHeight;
                }
                // Refresh rate and resolution come from the last timing in the list; a missing or
                // empty list leaves them unset.
                if (EDID.Timings != null && EDID.Timings.Count() > 0)
                {
                    MonitorDto.RefreshRate = EDID.Timings.Last().Frequency;
                    MonitorDto.VerticalResolution = EDID.Timings.Last().Height;
                    MonitorDto.HorizontalResolution = EDID.Timings.Last().Width;
                }
                MonitorDto.SerialNumber = EDID.SerialNumber.ToString();
                MonitorDtos.Add(MonitorDto);
            }
            return MonitorDtos;
        }

        //获取机器码
        public static string GetSystemId()
        {
            // Returns the MachineGuid value, or null when the key or value is missing or the read
            // fails. The key is closed in finally on every path.
            RegistryKey rkey = null;
            try
            {
                rkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
                return rkey.GetValue("MachineGuid")?.ToString();
            }
            catch (Exception)
            {
            }
            finally
            {
                if (rkey != null)
                {
                    rkey.Close();
                }
            }
            return null;
        }

        //获取系统信息里的参数
        private static string GetWindowInfo(string key)
        {
            // Reads a value from Windows NT\CurrentVersion. Any exception, including a missing
            // key, gives null; there is no empty-key check here.
            RegistryKey registryKey = null;
            try
            {
                registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
                return registryKey.GetValue(key)?.ToString();
            }
            catch (Exception)
            {
            }
            finally
            {
                if (registryKey != null)
                {
                    registryKey.Close();
                }
            }
            return null;
        }
    }
}
