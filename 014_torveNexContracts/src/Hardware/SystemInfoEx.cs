/*
 * Gathers static machine details on Windows from WMI, the registry, the primary screen and the
 * logical drives, and can check for, download and silently run a runtime installer. Each Load
 * method queries its own sources and writes public properties on the instance. None of them calls
 * another, so they can run in any order, and a property stays unset until its method runs. Many
 * loops overwrite values for each WMI instance, so the last processor, module, controller or board
 * enumerated is what remains. LoadDisplay and LoadDisk go through virtual query methods, letting a
 * subclass substitute the data sources. The static helpers stand alone, and HaveInstallVc chains
 * FileExistsInFolder, HttpDownload and InstallVC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
using System.Management;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace torveNex.Contracts.Hardware
{
    public class SystemInfoEx
    {
        /// <summary>
        /// Pairs a drive model with its WMI Name so that GetPNPDeviceID can order the models by
        /// device path.
        /// </summary>
        private class DiskDriveInfo
        {
            public string Model { get; set; }

            public string Path { get; set; }
        }

        public string SystemName { get; set; }

        public string SystemVersions { get; set; }

        public string DisplayVersion { get; set; }

        public string DisplayName { get; set; }

        public int ResolutionRatioX { get; set; }

        public int  ResolutionRatioY { get; set; }

        public float DisplaySize { get; set; }

        public string CurrentRefreshRate { get; set; }

        public string CurrentBitsPerPixel { get; set; }

        /// <summary>
        /// Filled by LoadDisk: one entry when the Index 0 disk is found, otherwise one model per
        /// physical drive.
        /// </summary>
        public List<string> DiskNames { get; set; }

        /// <summary>
        /// Sizes in MiB of ready logical volumes. The list is index-aligned with FreeSpaces but not
        /// with DiskNames, so the counts may differ.
        /// </summary>
        public List<double> DiskSizes { get; set; }

        public List<double> FreeSpaces { get; set; }

        /// <summary>
        /// LoadBaseboard stores the board's WMI Product value here, while Baseboard gets the first
        /// word of the board's manufacturer.
        /// </summary>
        public string Manufacturer { get; set; }

        public string Baseboard { get; set; }

        public string CPUName { get; set; }

        public string CPUThreadCount { get; set; }

        public string CPUNumberOfCores { get; set; }

        public string MemoryManufacturer { get; set; }

        public string ConfiguredClockSpeed { get; set; }

        public string MemorySpeed { get; set; }

        /// <summary>
        /// Set from RamType, which maps the SMBIOS memory type code to text such as DDR4.
        /// </summary>
        public string SMBIOSMemoryType { get; set; }

        /// <summary>
        /// LoadBios builds this as major.minor from two numeric BIOS fields.
        /// </summary>
        public string SMBIOSBIOSVersion { get; set; }

        public string SMBIOSDate { get; set; }

        /// <summary>
        /// Fills SystemName, SystemVersions and DisplayVersion. Any exception, such as a missing
        /// registry key, is swallowed, and the properties not yet assigned at that point keep their
        /// previous values.
        /// </summary>
        public void LoadComputerInfo()
        {
            try
            {
                var info = new ComputerInfo();
                var name = info.OSFullName;
                var v = info.OSVersion;
                // Removes the leading vendor word from the OS caption and trims the surrounding
                // spaces.
                this.SystemName = name.Replace("Microsoft", "").Trim();

                var regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
                // The update build revision number. The ?. operator yields null when the value is
                // absent, and null concatenates as empty text below.
                var UBR = regKey.GetValue("UBR")?.ToString();
                var DisplayVersion = regKey.GetValue("DisplayVersion")?.ToString();
                if(!String.IsNullOrEmpty(v))
                {
                    // Drops the last two characters of the version and appends the revision. For
                    // example, "10.0.19045.0" with a UBR of 3448 becomes "10.0.19045.3448".
                    this.SystemVersions = v.Trim().Substring(0, v.Length - 2) + "." + UBR;
                }
                this.DisplayVersion = DisplayVersion;
            }
            catch (Exception e)
            {
            }



        }
        /// <summary>
        /// Static version of the SystemName step in LoadComputerInfo, but without its exception
        /// handling, so failures reach the caller.
        /// </summary>
        public static string GetSystemName()
        {
            String SystemName;
            var info = new ComputerInfo();
             var name = info.OSFullName;
            SystemName = name.Replace("Microsoft", "").Trim();
            return SystemName;
        }
        /// <summary>
        /// The resolution comes from the primary screen's bounds in pixels, while the name and size
        /// come from the first monitor PnP ID and the refresh data comes from the video
        /// controllers.
        /// </summary>
        public void LoadDisplay()
        {
            this.ResolutionRatioX = Screen.PrimaryScreen.Bounds.Width;
            this.ResolutionRatioY = Screen.PrimaryScreen.Bounds.Height;

            //获取显示器即插即用设备ID集合
            List<string> monitorPnpDevIdList = GetMonitorPnpDeviceId();

            // With no monitor IDs, DisplayName and DisplaySize keep their previous values.
            if (monitorPnpDevIdList != null && monitorPnpDevIdList.Count > 0)
            {
                string monitorPnpDevId = monitorPnpDevIdList.First();
                // A PnP ID such as DISPLAY\ABC1234\5&1 splits into three parts, and the second
                // part, ABC1234, becomes DisplayName.
                string[] name = monitorPnpDevId.Split('\\');
                if (name.Length > 1)
                {
                    this.DisplayName = name[1];
                }
                SizeF moniPhySize = GetMonitorPhysicalSize(monitorPnpDevId);
                this.DisplaySize = MonitorScaler(moniPhySize);

            }


            ManagementClass ManagementClass = new ManagementClass("Win32_VideoController");
            string refreshRate = "";
            string bitsPerPixel = "";
            // Each controller overwrites both values, so with several adapters the last one
            // enumerated wins, and a missing property gives null.
            foreach (ManagementObject ManagementObject in ManagementClass.GetInstances())
            {

                refreshRate = ManagementObject["CurrentRefreshRate"]?.ToString();
                bitsPerPixel = ManagementObject["CurrentBitsPerPixel"]?.ToString();
            }
            this.CurrentRefreshRate = refreshRate;
            this.CurrentBitsPerPixel = bitsPerPixel;

        }

        /// <summary>
        /// 获取显示器即插即用设备ID
        /// </summary>
        /// <returns></returns>
        public virtual List<string> GetMonitorPnpDeviceId()
        {
            // Instances with a null PNPDeviceID are skipped, so the result may be empty but is
            // never null.
            List<string> results = new List<string>();
            using (ManagementClass mClass = new ManagementClass("Win32_DesktopMonitor"))
            using (ManagementObjectCollection moc = mClass.GetInstances())
            {
                foreach (ManagementObject mo in moc)
                {
                    object result = mo.Properties["PNPDeviceID"].Value;
                    if (result != null)
                    {
                        results.Add(result.ToString());
                    }
                }
            }
           

            return results;

        }

        /// <summary>
        /// 获取当前显示器EDID
        /// </summary>
        /// <returns></returns>
        public virtual byte[] GetMonitorEdid(string monitorPnpDevId)
        {
            // Reads the raw EDID blob from the monitor's Device Parameters key. The empty-array
            // default covers a missing value, while a missing key makes Registry.GetValue return
            // null.
            return
                (byte[])Registry.GetValue(
                    @"HKEY_LOCAL_MACHINE\SYSTEM\ControlSet001\Enum\" + monitorPnpDevId + @"\Device Parameters",
                    "EDID", new byte[] { });
        }
        /// <summary>
        /// 获取显示器大小
        /// </summary>
        /// <param name="monitorPnpDevId"></param>
        /// <returns></returns>
        public virtual SizeF GetMonitorPhysicalSize(string monitorPnpDevId)
        {
            // https://en.wikipedia.org/wiki/Extended_display_identification_data
            byte[] edid = GetMonitorEdid(monitorPnpDevId);
            // In EDID, bytes 21 and 22 hold the image width and height in centimetres, so at least
            // 23 bytes are needed. Otherwise SizeF.Empty is returned, and MonitorScaler turns that
            // into 0.
            if (edid == null || edid.Length < 23)
                return SizeF.Empty;
            return new SizeF(edid[21], edid[22]);
        }
        /// <summary>
        /// 显示器大小
        /// </summary>
        /// <param name="moniPhySize"></param>
        /// <returns></returns>
        public static float MonitorScaler(SizeF moniPhySize)
        {
            // Computes the diagonal in centimetres with Pythagoras and converts it to inches. For
            // example, 53 by 30 cm gives about 60.90 cm, and 60.90 / 2.54 rounds to 24.0.
            double Size = Math.Sqrt(Math.Pow(moniPhySize.Width, 2) + Math.Pow(moniPhySize.Height, 2));

            return (float)Math.Round((Size / 2.54), 1);
        }
        /// <summary>
        /// Prefers the caption of the disk with Index 0 as the single name and falls back to all
        /// drive models. Sizes are gathered separately from the logical volumes.
        /// </summary>
        public void LoadDisk()
        {
            string DiskName = GetSystemDisk();
            if (!string.IsNullOrEmpty(DiskName))
            {
                this.DiskNames = new List<string>() { DiskName };
            }
            else
            {
                this.DiskNames = GetPNPDeviceID(); ;
            }

            this.DiskSizes = HardDiskInfo(out List<double> FreeSpaces); ;

            this.FreeSpaces = FreeSpaces;
        }

        /// <summary>
        /// 获取硬盘型号集合
        /// </summary>
        /// <returns></returns>
        public virtual List<string> GetPNPDeviceID()
        {
            List<DiskDriveInfo> diskDriveInfos = new List<DiskDriveInfo>() ;

            ManagementClass ManagementClass = new ManagementClass("Win32_DiskDrive");
            foreach (ManagementObject ManagementObject in ManagementClass.GetInstances())
            {
                string model = ManagementObject.Properties["Model"].Value.ToString();
                string path = ManagementObject.Properties["Name"].Value.ToString();
                // Drives with an empty model string are left out of the result.
                if (!string.IsNullOrEmpty(model))
                {
                    DiskDriveInfo diskDriveInfo = new DiskDriveInfo() { Model = model, Path = path };
                    diskDriveInfos.Add(diskDriveInfo);
                }


            }
            List<string> result = new List<string>();

            // Zero drives return an empty list, and a single drive needs no sorting.
            if(diskDriveInfos.Count == 0)
            {
                return result;
            }
            else if(diskDriveInfos.Count > 1)
            {
                diskDriveInfos.Sort((DiskDriveInfo x, DiskDriveInfo y) =>
                {
                    // Path holds the WMI Name, such as \\.\PHYSICALDRIVE1. The comparison is
                    // textual, so PHYSICALDRIVE10 sorts before PHYSICALDRIVE2.
                    return x.Path.CompareTo(y.Path);
                });
            }
            foreach (var item in diskDriveInfos)
            {
                result.Add(item.Model );
            }

            return result; 
        }

        /// <summary>
        /// 获取系统盘硬盘的型号
        /// </summary>
        /// <returns></returns>
        public virtual string GetSystemDisk()
        {
            try
            {
                // Takes the Caption of the first disk whose Index is 0. It returns null when no
                // such disk exists or the query throws.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT *  FROM Win32_DiskDrive WHERE Index = 0");
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    return queryObj.Properties["Caption"].Value.ToString();
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }
        /// <summary>
        /// 获取硬盘大小和剩余大小集合
        /// </summary>
        /// <returns></returns>
        public virtual List<double> HardDiskInfo(out List<double> FreeSpaces)
        {
            // Both lists are created before the loop, so the out value is always assigned even
            // when no drive is ready.
            FreeSpaces = new List<double>();

            List<double> DiskSizes = new List<double>();

            DriveInfo[] drives = System.IO.DriveInfo.GetDrives();
            foreach (DriveInfo drive in drives)
            {
                // Drives that are not ready, such as an optical drive with no media, are skipped
                // and appear in neither list.
                if (drive.IsReady)
                {
                   
                    double TotalSize = drive.TotalSize;
                    double FreeSpace = drive.TotalFreeSpace;

                    // Converts bytes to MiB; for example, 1,073,741,824 bytes becomes 1024.
                    double DiskSpace = TotalSize / 1024 / 1024;
                    double DiskFreeSpace = FreeSpace / 1024 / 1024;

                   
                    DiskSizes.Add(DiskSpace);
                    FreeSpaces.Add(DiskFreeSpace);
                }
               
            }
            return DiskSizes;

        }

        public void LoadBaseboard()
        {

            System.Management.ManagementObjectSearcher mgsc = new System.Management.ManagementObjectSearcher(" SELECT * FROM Win32_baseboard");
            foreach (System.Management.ManagementObject reven in mgsc.Get())
            {
                string Manufacturere = reven.Properties["Manufacturer"].Value.ToString();
                if (!string.IsNullOrEmpty(Manufacturere))
                {
                    // Baseboard keeps the first space-separated word, so "Abc Computer Inc." gives
                    // "Abc". With several board instances, the last one wins.
                    string[] Name = Manufacturere.Split(' ');
                    if(Name.Length != 0)
                    {
                        this.Baseboard = Name.First();

                    }
                }
                // Manufacturer receives the board's WMI Product value.
                this.Manufacturer = reven.Properties["Product"].Value.ToString();
            }

            System.Management.ManagementObjectSearcher mgsbios = new System.Management.ManagementObjectSearcher(" SELECT * FROM Win32_bios");
            foreach (System.Management.ManagementObject reven in mgsbios.Get())
            {
                try
                {
                    string ReleaseDate = reven.Properties["ReleaseDate"].Value.ToString();
                    // WMI returns a DMTF datetime string that begins with yyyymmdd, and the first
                    // eight characters keep just the date. A shorter string makes Substring throw,
                    // and the catch stores the full value instead.
                    ReleaseDate = ReleaseDate.Substring(0, 8);

                    this.SMBIOSDate = ReleaseDate;
                }
                catch(Exception e)
                
                {
                    this.SMBIOSDate = reven.Properties["ReleaseDate"].Value.ToString();
                }

            }
        }

        /// <summary>
        /// Only the last processor instance enumerated is kept. With no instances, all three
        /// properties become empty strings.
        /// </summary>
        public void LoadProcessor()
        {
            String CPUName = "";
            String NumberOfCores = "";
            String ThreadCount = "";
            System.Management.ManagementObjectSearcher mgsc = new System.Management.ManagementObjectSearcher(" SELECT * FROM Win32_Processor");

            foreach (System.Management.ManagementObject mos in mgsc.Get())
            {
                CPUName = mos.Properties["Name"].Value.ToString();
                NumberOfCores = mos.Properties["NumberOfCores"].Value.ToString();
                ThreadCount = mos.Properties["ThreadCount"].Value.ToString();

            }
            
            this.CPUName = CPUName;
            this.CPUNumberOfCores = NumberOfCores;
            this.CPUThreadCount = ThreadCount;
        }

        /// <summary>
        /// Returns the ProcessorId of the last processor enumerated, or an empty string when none
        /// is found or the query fails.
        /// </summary>
        public static string GetCPUID()
        {
            String CPUID = "";
            try
            {

                System.Management.ManagementObjectSearcher mgsc = new System.Management.ManagementObjectSearcher(" SELECT * FROM Win32_Processor");

                foreach (System.Management.ManagementObject mos in mgsc.Get())
                {
                    CPUID = mos.Properties["ProcessorId"].Value.ToString();
                }
            }
            catch(Exception e)
            {

            }
            return CPUID;
        }

        /// <summary>
        /// Values come from the last memory module enumerated, so with mixed modules only one of
        /// them is reported.
        /// </summary>
        public void LoadMemory()
        {
            String Manufacturer = "";
            String ClockSpeedS = "";
            String MemorySpeed = "";

            System.Management.ManagementObjectSearcher mgsc = new System.Management.ManagementObjectSearcher(" SELECT * FROM Win32_PhysicalMemory ");
            foreach (System.Management.ManagementObject mos in mgsc.Get())
            {          
                 Manufacturer = mos.Properties["Manufacturer"].Value.ToString();
                ClockSpeedS = mos.Properties["ConfiguredClockSpeed"].Value.ToString();
                MemorySpeed = mos.Properties["Speed"].Value.ToString();


            }

            // GetRAMName shortens vendor strings it recognises, and unknown ones pass through
            // unchanged. An empty input, when no modules exist, stays empty.
            this.MemoryManufacturer = GetRAMName(Manufacturer);
            this.ConfiguredClockSpeed =  ClockSpeedS;
            this.MemorySpeed = MemorySpeed;
            // Each read of RamType runs its own separate WMI query.
            this.SMBIOSMemoryType = RamType;



        }
        /// <summary>
        /// Returns the PartNumber of the last module, or an empty string when no module exists.
        /// Exceptions are not caught here.
        /// </summary>
        public static string GetDRAMPartNumber()
        {
            String PartNumber = "";
         

            System.Management.ManagementObjectSearcher mgsc = new System.Management.ManagementObjectSearcher(" SELECT * FROM Win32_PhysicalMemory ");
            foreach (System.Management.ManagementObject mos in mgsc.Get())
            {
                
                PartNumber = mos.Properties["PartNumber"].Value.ToString();
               

            }

            return PartNumber;
        }


        /// <summary>
        /// Joins the BIOS major and minor numbers, so 5 and 17 give "5.17". With no BIOS instance,
        /// the result is just ".".
        /// </summary>
        public void LoadBios()
        {
            String SystemBiosMajorVersion = "";
            String SystemBiosMinorVersion = "";
            System.Management.ManagementObjectSearcher mgsc = new System.Management.ManagementObjectSearcher(" SELECT * FROM Win32_BIOS");

            foreach (System.Management.ManagementObject mos in mgsc.Get())
            {

                SystemBiosMajorVersion = mos.Properties["SystemBiosMajorVersion"].Value.ToString();
                SystemBiosMinorVersion = mos.Properties["SystemBiosMinorVersion"].Value.ToString();

            }


            this.SMBIOSBIOSVersion = SystemBiosMajorVersion + "." + SystemBiosMinorVersion;
        }

        private string RamType
        {
            get
            {
                int Value = 0;

                // Connects to the local root\CIMV2 namespace with impersonation before querying
                // the memory modules.
                ConnectionOptions Conn = new ConnectionOptions();
                Conn.Impersonation = ImpersonationLevel.Impersonate;
                ManagementScope Scope = new ManagementScope(@"\\.\root\CIMV2", Conn);
                Scope.Connect();

                ObjectQuery Query = new ObjectQuery(@"SELECT * FROM Win32_PhysicalMemory");

                ManagementObjectSearcher Searcher = new ManagementObjectSearcher(Scope, Query);

                foreach (ManagementObject WmiObject in Searcher.Get())
                {
                    // Convert.ToInt32 turns a null property into 0, which TypeString maps to
                    // "Unknown". The last module's code wins.
                    Value = Convert.ToInt32(WmiObject["SMBIOSMemoryType"]);
                }


                return TypeString(Value);


            }
        }
        /// <summary>
        /// Maps SMBIOS memory type codes to text. Codes 27 to 33, and any other code not listed,
        /// give "Undefined".
        /// </summary>
        private string TypeString(Int32 type)
        {
            String Type = String.Empty;
            switch (type)
            {

                case 0: Type = "Unknown"; break;
                case 1: Type = "Other"; break;
                case 2: Type = "DRAM"; break;
                case 3: Type = "Synchronous DRAM"; break;
                case 4: Type = "Cache DRAM"; break;
                case 5: Type = "EDO"; break;
                case 6: Type = "EDRAM"; break;
                case 7: Type = "VRAM"; break;
                case 8: Type = "SRAM"; break;
                case 9: Type = "RAM"; break;
                case 10: Type = "ROM"; break;
                case 11: Type = "Flash"; break;
                case 12: Type = "EEPROM"; break;
                case 13: Type = "FEPROM"; break;
                case 14: Type = "EPROM"; break;
                case 15: Type = "CDRAM"; break;
                case 16: Type = "3DRAM"; break;
                case 17: Type = "SDRAM"; break;
                case 18: Type = "SGRAM"; break;
                case 19: Type = "RDRAM"; break;
                case 20: Type = "DDR"; break;
                case 21: Type = "DDR2"; break;
                case 22: Type = "DDR2 FB-DIMM"; break;
                case 23: Type = "Undefined 23"; break;
                case 24: Type = "DDR3"; break;
                case 25: Type = "FBD2"; break;
                case 26: Type = "DDR4"; break;
                case 34: Type = "DDR5"; break;
                default: Type = "Undefined"; break;
            }

            return Type;

        }

        private string GetRAMName(String Name)
        {

            // Removes spaces and hyphens and uppercases the text before matching, so "ab-cd ef" is
            // compared as "ABCDEF".
            String name = Name.Replace(" ", "").Replace("-", "").ToUpper();
            // The checks run in this order and the first substring hit wins. The returned label is
            // fixed text, not the normalized input.
            if (name.Contains("Kingston".ToUpper()))
            {
                return "Kingston";
            }
            else if (name.Contains("Corsair".ToUpper()))
            {

                return "Corsair";
            }
            else if (name.Contains("ADATA".ToUpper()))
            {

                return "Adata";
            }
            else if (name.Contains("HEORIADY".ToUpper()))
            {

                return "Heoriady";
            }
            else if (name.Contains("GALAXY".ToUpper()))
            {

                return "Galaxy";
            }
            else if (name.Contains("Micron".ToUpper()))
            {

                return "Micron";
            }
            else if (name.Contains("Colorful".ToUpper()))
            {

                return "Colorful";
            }
            else if (name.Contains("Lenovo".ToUpper()))
            {

                return "Lenovo";
            }
            else if (name.Contains("GIGABYTE".ToUpper()))
            {

                return "Gigabyte";
            }
            else if (name.Contains("GoldenEmpire".ToUpper()))
            {

                return "GEIL";
            }
            else if (name.Contains("Hynix".ToUpper()))
            {

                return "Hynix";
            }
            else if (name.Contains("TEAM".ToUpper()))
            {

                return "Team";
            }
            else if (name.Contains("tigo".ToUpper()))
            {

                return "Tigo";
            }
            else if (name.Contains("GSkill".ToUpper()))
            {

                return "G Skill";
            }

            // With no match, the original argument is returned without normalization.
            return Name;
        }

        /// <summary>
        /// Result of HaveInstallVc: already present, installed by this call, or failed.
        /// </summary>
        public enum VCState
        {
            Installed = 0,      //原来已安装
            Success = 1,        //安装成功
            Fail=2,
        }
        /// <summary>
        /// 检测是否安装了VC库，未安装则下载并安装
        /// </summary>
        /// <returns></returns>
        public static VCState HaveInstallVc(String Path)
        {
            // Any exception, including one from the download helper's file setup or from the
            // installer launch, ends in Fail.
            try
            {
                string systemDrive = System.IO.Path.GetPathRoot(Environment.SystemDirectory);

                if (!string.IsNullOrEmpty(systemDrive))
                {
                    // The runtime counts as present only when both named files are found somewhere
                    // below the shared package cache. If either one is missing, the installer is
                    // fetched and run.
                    string allUserPkgsDir = systemDrive + "ProgramData\\Package Cache\\";

                    if (Directory.Exists(allUserPkgsDir) &&
                        FileExistsInFolder(allUserPkgsDir, "VC_redist.x64.exe") &&
                        FileExistsInFolder(allUserPkgsDir, "state.rsm"))
                    {
                        return SystemInfoEx.VCState.Installed;

                    }
                }


                //下载并安装VC++库
               
                string downURL = @"https://download.visualstudio.microsoft.com/download/pr/8b92f460-7e03-4c75-a139-e264a770758d/26C2C72FBA6438F5E29AF8EBC4826A1E424581B3C446F8C735361F1DB7BEFF72/VC_redist.x64.exe";
                // The destination is inside the caller's Path folder. An existing file there is
                // reused and run without downloading again.
                var DestinationPath = Path + "//vcredist_x64_2015_2022.exe";
                

                Console.WriteLine($"系统盘路径: {systemDrive}");
                if (!System.IO.File.Exists(DestinationPath))
                {
                    if (HttpDownload(downURL, DestinationPath))
                    {
                        // Installs silently with no reboot. Success is returned once the process
                        // exits, whatever its exit code.
                        string Arguments = "/install /quiet /norestart";
                        InstallVC(DestinationPath, Arguments);
                        return SystemInfoEx.VCState.Success;
                    }
                    return SystemInfoEx.VCState.Fail;
                }
                string Arguments1 = "/install /quiet /norestart";

                InstallVC(DestinationPath, Arguments1);

                return SystemInfoEx.VCState.Success;

            }
            catch(Exception e) { 
            
            
            }

            return SystemInfoEx.VCState.Fail;


        }

        /// <summary>
        /// Searches the folder and all its subfolders. Access errors thrown by the search propagate
        /// to the catch in HaveInstallVc.
        /// </summary>
        private static bool FileExistsInFolder(string folderPath, string fileName)
        {
            if (!Directory.Exists(folderPath))
            {
                return false;
            }

            string[] files = Directory.GetFiles(folderPath, fileName, SearchOption.AllDirectories);

            return files.Length > 0;
        }


        

/// <summary>
/// Starts the file directly, without the shell or a window, and blocks until it exits. The exit
/// code is not read.
/// </summary>
public static void InstallVC(String FilePath, String installArguments)
{
    string _filePath = FilePath;
    string _installArguments = installArguments;

    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo
    {
        FileName = _filePath,
        Arguments = _installArguments,
        UseShellExecute = false,
        CreateNoWindow = true,
    };

    System.Diagnostics.Process process = new System.Diagnostics.Process
    {
        StartInfo = startInfo,
    };

    process.Start();
    process.WaitForExit();
}

/// <summary>  
/// 文件下载  
/// </summary>  
/// <param name="url">文件资源地址</param>  
/// <param name="path">保存位置的文件物理路径</param>  
/// <returns></returns>  
public static bool HttpDownload(string url, string path)
{
    string tempPath = System.IO.Path.GetDirectoryName(path) + @"\temp";
    // Remembered so that the finally block deletes the temp folder only when this call created it.
    bool tempPathExisted = System.IO.Directory.Exists(tempPath);
    System.IO.Directory.CreateDirectory(tempPath);  //创建临时文件目录  
    string tempFile = tempPath + @"\" + System.IO.Path.GetFileName(path) + ".temp"; //临时文件  
    if (System.IO.File.Exists(tempFile))
        System.IO.File.Delete(tempFile);    //存在则删除  
    // Any existing target is deleted up front, so a failed download leaves no file at path.
    if (System.IO.File.Exists(path))
        System.IO.File.Delete(path);        //存在则删除  

    // Opened before the try block, so a failure here reaches the caller instead of returning
    // false.
    System.IO.FileStream fs = new System.IO.FileStream(tempFile, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);

    System.IO.Stream ns = null;
    try
    {
        System.Net.HttpWebRequest request = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
        //向服务器请求，获得服务器回应数据流  
        System.Net.HttpWebResponse response = request.GetResponse() as System.Net.HttpWebResponse;
        
        ns = response.GetResponseStream();

        long totalLength = response.ContentLength;  //http响应消息实体的长度,即文件总大小(B)

        long totalDownloadedByte = 0;
        byte[] by = new byte[1024];
        // Reads in 1 KB chunks until Read returns 0, writing each chunk before reading the next.
        int osize = ns.Read(by, 0, by.Length);
        //通过FileStream向临时文件中写入字节数据  
        while (osize > 0)
        {

            fs.Write(by, 0, osize);

            osize = ns.Read(by, 0, by.Length);

            totalDownloadedByte += osize;

            //下载进度  
            double downloadProgress = System.Convert.ToDouble(totalDownloadedByte) / System.Convert.ToDouble(totalLength);

        }
        // The streams are closed before File.Move because the open write handle would block moving
        // the temp file. The finally block closes them again, which streams allow.
        if (fs != null)
            fs.Close();
        if (ns != null)
            ns.Close();

        System.IO.File.Move(tempFile, path);    //临时文件替换为正式文件  
        return true;
    }
    catch (Exception ex)
    {
        return false;
    }
    finally
    {

        if (fs != null)
            fs.Close();
        if (ns != null)
            ns.Close();
        // After a success the temp file has already been moved, so this delete only takes effect
        // after a failure.
        if (System.IO.File.Exists(tempFile))
            System.IO.File.Delete(tempFile);
        if (!tempPathExisted)
            System.IO.Directory.Delete(tempPath, true); //删除临时文件目录  
    }

}
 
    }
}
