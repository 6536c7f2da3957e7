using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace torveNex.App.Hardware
{
    /// <summary>
    /// The computer's parts as Windows' management classes describe them (Win32_PhysicalMemory,
    /// Win32_DiskDrive, Win32_VideoController, Win32_Processor, Win32_BaseBoard); each Get* lists
    /// one entry per instance.
    /// </summary>
    internal static class Wmi
    {
        public static T[] Query<T>(string wmiClass, Func<ManagementBaseObject, T> read)
        {
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM " + wmiClass))
            using (var results = searcher.Get())
                return results.Cast<ManagementBaseObject>().Select(read).ToArray();
        }

        public static string Text(ManagementBaseObject o, string name) => o[name]?.ToString()?.Trim();

        public static ulong Number(ManagementBaseObject o, string name) => o[name] == null ? 0 : Convert.ToUInt64(o[name]);
    }

    public class DRAMInfo
    {
        public string Tag { get; set; }
        public string BankLabel { get; set; }
        public uint Speed { get; set; }
        public ulong Capacity { get; set; }
        public string Manufacturer { get; set; }
        public string PartNumber { get; set; }
        public string SerialNumber { get; set; }
        public int MemoryType { get; set; }
        public string Description { get; set; }
    }

    public static class DRAM
    {
        public static DRAMInfo[] GetDRAMInfos() => Wmi.Query("Win32_PhysicalMemory", o => new DRAMInfo
        {
            Tag = Wmi.Text(o, "Tag"),
            BankLabel = Wmi.Text(o, "BankLabel"),
            Speed = (uint)Wmi.Number(o, "Speed"),
            Capacity = Wmi.Number(o, "Capacity"),
            Manufacturer = Wmi.Text(o, "Manufacturer"),
            PartNumber = Wmi.Text(o, "PartNumber"),
            SerialNumber = Wmi.Text(o, "SerialNumber"),
            MemoryType = (int)Wmi.Number(o, "MemoryType"),
            Description = Wmi.Text(o, "Description"),
        });
    }

    public class DiskInfo
    {
        public string Caption { get; set; }
        public string Model { get; set; }
        public string Manufacturer { get; set; }
        public string InterfaceType { get; set; }
        public string SerialNumber { get; set; }
        public string Description { get; set; }
        public ulong Size { get; set; }
    }

    public static class Disk
    {
        public static DiskInfo[] GetDiskInfos() => Wmi.Query("Win32_DiskDrive", o => new DiskInfo
        {
            Caption = Wmi.Text(o, "Caption"),
            Model = Wmi.Text(o, "Model"),
            Manufacturer = Wmi.Text(o, "Manufacturer"),
            InterfaceType = Wmi.Text(o, "InterfaceType"),
            SerialNumber = Wmi.Text(o, "SerialNumber"),
            Description = Wmi.Text(o, "Description"),
            Size = Wmi.Number(o, "Size"),
        });
    }

    public class VideoControllerInfo
    {
        public string Caption { get; set; }
        public string AdapterCompatibility { get; set; }
        public ulong AdapterRAM { get; set; }
        public int VideoMemoryType { get; set; }
        public string PNPDeviceID { get; set; }
    }

    public static class VideoController
    {
        public static VideoControllerInfo[] GetVideoControllers() => Wmi.Query("Win32_VideoController", o => new VideoControllerInfo
        {
            Caption = Wmi.Text(o, "Caption"),
            AdapterCompatibility = Wmi.Text(o, "AdapterCompatibility"),
            AdapterRAM = Wmi.Number(o, "AdapterRAM"),
            VideoMemoryType = (int)Wmi.Number(o, "VideoMemoryType"),
            PNPDeviceID = Wmi.Text(o, "PNPDeviceID") ?? "",
        });
    }

    public class ProcessorInfo
    {
        public string Name { get; set; }
        public string Manufacturer { get; set; }
        public string Description { get; set; }
        public string ProcessorId { get; set; }
        public string SerialNumber { get; set; }
        public uint NumberOfCores { get; set; }
        public uint NumberOfLogicalProcessors { get; set; }
    }

    public static class ProcessorTool
    {
        public static ProcessorInfo[] GetProcessorInfos() => Wmi.Query("Win32_Processor", o => new ProcessorInfo
        {
            Name = Wmi.Text(o, "Name"),
            Manufacturer = Wmi.Text(o, "Manufacturer"),
            Description = Wmi.Text(o, "Description"),
            ProcessorId = Wmi.Text(o, "ProcessorId"),
            SerialNumber = Wmi.Text(o, "SerialNumber"),
            NumberOfCores = (uint)Wmi.Number(o, "NumberOfCores"),
            NumberOfLogicalProcessors = (uint)Wmi.Number(o, "NumberOfLogicalProcessors"),
        });
    }

    /// <summary>The board's identity from the system management BIOS (through Win32_BaseBoard).</summary>
    public class SMBIOS
    {
        public BoardInfo Board { get; }

        public SMBIOS()
        {
            Board = Wmi.Query("Win32_BaseBoard", o => new BoardInfo
            {
                ManufacturerName = Wmi.Text(o, "Manufacturer"),
                ProductName = Wmi.Text(o, "Product"),
                SerialNumber = Wmi.Text(o, "SerialNumber"),
                Version = Wmi.Text(o, "Version"),
            }).FirstOrDefault() ?? new BoardInfo();
        }

        public class BoardInfo
        {
            public string ManufacturerName { get; set; }
            public string ProductName { get; set; }
            public string SerialNumber { get; set; }
            public string Version { get; set; }
        }
    }

    /// <summary>
    /// The EDID blocks of the monitors Windows has seen, as it keeps them under each display
    /// device's parameters in the registry.
    /// </summary>
    public class Edid
    {
        public byte[] _data;

        public static IEnumerable<Edid> Get()
        {
            var list = new List<Edid>();
            using (var display = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\DISPLAY"))
            {
                if (display == null)
                    return list;
                foreach (var model in display.GetSubKeyNames())
                    using (var modelKey = display.OpenSubKey(model))
                        foreach (var instance in modelKey.GetSubKeyNames())
                            using (var parameters = modelKey.OpenSubKey(instance + @"\Device Parameters"))
                                if (parameters?.GetValue("EDID") is byte[] data && data.Length >= 128)
                                    list.Add(new Edid { _data = data });
            }
            return list;
        }
    }
}
