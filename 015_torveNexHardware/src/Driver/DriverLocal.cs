/*
 * Collects the installed Windows device drivers and installed programs into two in-memory lists,
 * then answers queries that each return a driver version string or a flag. One further query
 * builds a driver download address from the case type, the OS version and the current culture.
 * InitDriver must run first: it rebuilds both lists, and every query only filters those cached
 * lists, so before it runs the queries see empty lists and return "" or false. Device queries
 * filter DriverInfo rows by setup class GUID and then by substrings of hardware ID, device name or
 * provider. GetDriverInfo maps an integer code to one of these queries.
 */
using torveNex.Contracts.Driver;
using Castle.Core.Logging;
using torveNex.Contracts.Hardware;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;

namespace torveNex.Hardware.Driver
{
    /// <summary>
    /// Implements IDriverLocal; the instance state that matters is the two snapshot lists, which
    /// InitDriver fills and the query methods read.
    /// </summary>
    public class DriverLocal : torveNex.Contracts.Driver.IDriverLocal
    {
        /// <summary>
        /// Lookup table for the OS number placed in the download address. GetNVIDIADriverInfoUrl
        /// takes the first row whose Code equals "major.minor" and whose Name contains "64" or
        /// "32", so row order matters: on 64-bit "10.0" the "Windows 10 64-bit" row (57) wins. A
        /// row whose Code has a suffix such as "-NT" can never equal a plain "major.minor" string,
        /// and "Windows 11" contains neither "64" nor "32", so those rows are never chosen. IDs are
        /// strings, converted with Convert.ToInt32 when matched.
        /// </summary>
        private readonly List<OSData> OSDataList = new List<OSData>
        {
            new OSData{ID="57",Code="10.0",Name="Windows 10 64-bit"},
            new OSData{ID="135",Code="10.0",Name="Windows 11"},
            new OSData{ID="19",Code="6.1",Name="Windows 7 64-bit"},
            new OSData{ID="41",Code="6.3",Name="Windows 8.1 64-bit"},
            new OSData{ID="28",Code="6.2",Name="Windows 8 64-bit"},
            new OSData{ID="7",Code="5.2",Name="Windows XP 64-bit"},
            new OSData{ID="17",Code="6.1-64",Name="Windows Server 2008 x64"},
            new OSData{ID="44",Code="6.2-R2",Name="Windows Server 2012 R2 64"},
            new OSData{ID="74",Code="10.0-NT",Name="Windows Server 2016"},
            new OSData{ID="119",Code="10.0-NT",Name="Windows Server 2019"},
            new OSData{ID="134",Code="10.0-NT",Name="Windows Server 2022"},
        };

        /// <summary>
        /// Device driver rows from the last InitDriver run. Query methods filter this list, and
        /// GetNVIDIAGCardInfo also rewrites DriverVersion on the rows it matches.
        /// </summary>
        List<DriverInfo> listInfo;

        /// <summary>
        /// Installed-program entries from the last InitDriver run. GetIntelChipSet and
        /// GetNVIDIAGCardDriverSoftwareInfo search them by a DriverName substring.
        /// </summary>
        List<DriverSoftwareInfo> listSoftInfo;

        private readonly ILogger _logger;

        private readonly torveNex.Contracts.Hardware.IHardwareMonitor _hardwareMonitor;

        /// <summary>
        /// Only stores dependencies and starts both lists empty, so queries called before
        /// InitDriver return "" or false rather than failing on null lists.
        /// </summary>
        public DriverLocal(ILoggerFactory logFactory, torveNex.Contracts.Hardware.IHardwareMonitor hardwareMonitor)
        {
            _logger = logFactory.Create(GetType());

            _hardwareMonitor = hardwareMonitor;

            listInfo = new List<DriverInfo>();
            listSoftInfo = new List<DriverSoftwareInfo>();
        }

        /// <summary>
        /// Rebuilds both snapshots from scratch, so repeated calls replace the data rather than
        /// append to it. Device rows come from a PowerShell query of Win32_PnPSignedDriver, and
        /// installed programs come from GetSoftware. The whole run is timed and logged in
        /// milliseconds.
        /// </summary>
        public void InitDriver()
        {
            // New lists rather than Clear, so each call starts from empty even if an earlier call
            // stopped partway.
            listInfo = new List<DriverInfo>();
            listSoftInfo = new List<DriverSoftwareInfo>();

            Stopwatch sw = new Stopwatch();
            sw.Start();

            // 设备
            var powerShellInstance = System.Management.Automation.PowerShell.Create();

            // The select keeps only the six properties that DriverInfo is filled from. Invoke
            // below runs the script synchronously and yields one result per signed driver.
            powerShellInstance.AddScript("Get-WmiObject -Class Win32_PnPSignedDriver | select DriverProviderName, HardWareID, DriverVersion,ClassGuid,DeviceClass,DeviceName");

            foreach (var result in powerShellInstance.Invoke())
            {
                // Each result's properties become a name-to-value dictionary, which is serialized
                // to JSON and then deserialized into DriverInfo. Properties therefore bind to
                // DriverInfo members by matching name, and under default Json.NET settings a
                // property with no matching member is ignored.
                string Json = JsonConvert.SerializeObject(result.Properties.ToDictionary(k => k.Name, v => v.Value));

                listInfo.Add(JsonConvert.DeserializeObject<DriverInfo>(Json));
            }

            // The PowerShell instance is disposed only after every result has been converted.
            powerShellInstance.Dispose();

            // Installed programs are read after the device scan, within the same timed span.
            GetSoftware();

            sw.Stop();

            _logger.Info("驱动遍历耗时:  "+sw.ElapsedMilliseconds.ToString()+" ms");
        }

        private void GetSoftware()
        {
            // Replaces the software snapshot with whatever InstalledPrograms returns; no filtering
            // happens here.
            listSoftInfo = InstalledPrograms.GetInstalledPrograms();
        }

        // 获取显卡信息

        public string GetNVIDIAGCardInfo()
        {
            // Keeps rows of one setup class GUID, the same one used by GetIntelGCardInfo and both
            // Check*GPU methods. Among rows whose hardware ID contains "VEN_10DE" and whose
            // provider contains "NVIDIA", the last one's reformatted version is returned. If there
            // is no such row, the method returns "".
            var listNVIDIAs = listInfo.Where(p=>p.ClassGuid == "{4d36e968-e325-11ce-bfc1-08002be10318}").ToList();

            string drvVer = "";

            foreach (var item in listNVIDIAs)
            {
                if (item.HardWareID.Contains("VEN_10DE"))
                {
                    StringBuilder sbInfo = new StringBuilder();
                    sbInfo.Append("ID:  " + item.HardWareID);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Name:  " + item.DeviceName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Provider:  " + item.DriverProviderName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Version:  " + item.DriverVersion);
                    sbInfo.Append("\r\n");

                    var check = false;

                    // A matching device whose provider lacks "NVIDIA" leaves drvVer unchanged, so
                    // an earlier match's value survives.
                    if (item.DriverProviderName.Contains("NVIDIA"))
                    {
                        check = true;
                    }

                    if (check)
                    {
                        // Worked example: "31.0.15.3623" loses its dots to become "310153623". The
                        // last five digits, "53623", are kept, and a dot after the third digit
                        // gives "536.23". This needs at least five digits once the dots are gone.
                        var tmV = item.DriverVersion.Replace(".",string.Empty);
                        // The shortened value is written back into the cached row. A later call
                        // therefore starts from "536.23": stripping the dot gives "53623", and the
                        // same steps again give "536.23".
                        item.DriverVersion = tmV.Substring(tmV.Length - 5,5);
                        item.DriverVersion = item.DriverVersion.Substring(0,3)+"."+ item.DriverVersion.Substring(3);
                        sbInfo.Append("驱动版本为:  " + item.DriverVersion);
                        // With several matching devices, the version from the last one in list
                        // order is returned.
                        drvVer = item.DriverVersion;
                    }
                    else
                    {
                        sbInfo.Append("未安装NVIDIA驱动");
                    }
                }
            }

            return drvVer;
        }


        /// <summary>
        /// Builds a download query address from four numbers: a pair picked by case type, an OS
        /// number from OSDataList, and a language number from the current culture. The remaining
        /// query values are fixed. The same address is logged and returned.
        /// </summary>
        public string GetNVIDIADriverInfoUrl()
        {

            // LoadBaseboard supplies PCCaseType. Only the exact string "Notebook" selects the
            // first pair of numbers.
            var MainboardInfo = _hardwareMonitor.LoadBaseboard();

            string videoDriverVersion = "";

            //  获取显卡驱动
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController"))
            using (ManagementObjectCollection moc1 = searcher.Get())
            foreach (ManagementObject mo in moc1)
            using (mo)
            {
                // Scans video controllers until the first one whose Description contains "nvidia"
                // in any letter case. That controller's DriverVersion, with its dots removed, is
                // kept and the scan stops. Each ManagementObject is disposed by its using block,
                // including the one left by break.
                if (mo["Description"].ToString().ToLower().Contains("nvidia"))
                {
                    string caption = mo["Description"].ToString().Trim();
                    // 显卡驱动版本
                    videoDriverVersion = mo["DriverVersion"].ToString().Replace(".", string.Empty);

                    break;
                }
            }

            _logger.Info("电脑类型：" + MainboardInfo.PCCaseType);

            int initParam0 = 0, initParam1 = 0;
            // The case type decides the first two query numbers: "Notebook" gives 129 and 1007,
            // and any other value gives 127 and 1023.
            if (MainboardInfo.PCCaseType == "Notebook")
            {
                // 笔记本
                initParam0 = 129;
                initParam1 = 1007;
            }
            else
            {
                // 台式机
                initParam0 = 127;
                initParam1 = 1023;
            }

            var os = Environment.OSVersion;
            var os2 = Environment.Is64BitOperatingSystem;

            int initParam2 = 0;
            // 操作系统  windows 10 初始值为 57
            string os_str = $"{Environment.OSVersion.Version.Major}.{Environment.OSVersion.Version.Minor}";
            string os_str2 = Environment.Is64BitOperatingSystem ? "64" : "32";
            // No Name in the table contains "32", so on a 32-bit system, or when no row matches,
            // initParam2 stays 0 and 0 goes into the address.
            foreach (var item in OSDataList)
            {
                if (item.Code == os_str && Regex.IsMatch(item.Name, os_str2))
                {
                    initParam2 = Convert.ToInt32(item.ID);
                    _logger.Info("操作系统：" + item.Name);
                    break;
                }
            }

            int initParam3 = 0;
            // 语言  中文简体： 5
            var localExt = System.Globalization.CultureInfo.CurrentCulture.ToString();
            switch (localExt)
            {
                case "en-US":
                    initParam3 = 1;
                    break;
                case "en-GB":
                    initParam3 = 2;
                    break;
                case "zh-CN":
                    initParam3 = 5;
                    break;
                case "zh-TW":
                    initParam3 = 6;
                    break;
                case "ja-JP":
                    initParam3 = 7;
                    break;
                case "ko-KR":
                    initParam3 = 8;
                    break;
                case "de-DE":
                    initParam3 = 9;
                    break;
                case "es-ES":
                    initParam3 = 10;
                    break;
                case "fr-FR":
                    initParam3 = 12;
                    break;
                case "it-IT":
                    initParam3 = 13;
                    break;
                case "pl-PL":
                    initParam3 = 14;
                    break;
                case "pt-BR":
                    initParam3 = 15;
                    break;
                case "ru-RU":
                    initParam3 = 16;
                    break;
                default:
                    initParam3 = 17;
                    break;
            }




            // Logs the same address that the next line returns, so any change to the query must be
            // made in both strings.
            _logger.Info($"显卡驱动 https://www.nvidia.com/Download/processDriver.aspx?psid={initParam0}&pfid={initParam1}&osid={initParam2}&lid={initParam3}&dtcid=1&ctk=0");
            return $"https://www.nvidia.com/Download/processDriver.aspx?psid={initParam0}&pfid={initParam1}&osid={initParam2}&lid={initParam3}&dtcid=1&ctk=0";
        }

        // 判断gpu 类型
        public bool CheckNVIDIAGPU()
        {
            // Returns true as soon as any row of this class GUID has "VEN_10DE" in its hardware
            // ID. Unlike GetNVIDIAGCardInfo, it ignores the provider name, so it can return true
            // while that method returns "".
            var listNVIDIAs = listInfo.Where(p => p.ClassGuid == "{4d36e968-e325-11ce-bfc1-08002be10318}").ToList();

            foreach (var item in listNVIDIAs)
            {
                if (item.HardWareID.Contains("VEN_10DE"))
                {
                    return true;
                }
            }

            return false;
        }

        public string GetNVIDIAGCardDriverSoftwareInfo()
        {
            StringBuilder sbInfo = new StringBuilder();

            // Takes the first installed-program entry whose DriverName contains this key string.
            // FirstOrDefault gives null when nothing matches, and the method then returns "".
            var driverSoftInfo = listSoftInfo.Where(p => p.DriverName.Contains("{B2FE1952-0186-46C3-BAEC-A80AA35AC5B8}_Display.Driver"))?.FirstOrDefault();

            if (driverSoftInfo == null)
            {
                return "";
            }

            sbInfo.Append("Name:  NVIDIA Graphics driver");
            sbInfo.Append(' ', 5);
            sbInfo.Append("Version:  " + driverSoftInfo.DriverVersion);
            sbInfo.Append("\r\n");

            // Returns the version exactly as recorded for the program, without the reformatting
            // GetNVIDIAGCardInfo applies.
            return driverSoftInfo.DriverVersion;
        }

        public string GetIntelGCardInfo()
        {
            // Matches display-class rows whose hardware ID contains "VEN_8086" and whose provider
            // contains "Intel". The loop has no break, so the last matching row's version is
            // returned, unchanged.
            var listIntels = listInfo.Where(p => p.ClassGuid == "{4d36e968-e325-11ce-bfc1-08002be10318}").ToList();

            string drvVer = "";

            foreach (var item in listIntels)
            {
                if (item.HardWareID.Contains("VEN_8086") && item.DriverProviderName.Contains("Intel"))
                {
                    StringBuilder sbInfo = new StringBuilder();
                    sbInfo.Append("ID:  " + item.HardWareID);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Name:  " + item.DeviceName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Provider:  " + item.DriverProviderName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Version:  " + item.DriverVersion);
                    sbInfo.Append("\r\n");


                    sbInfo.Append("是Intel显卡设备");
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("驱动版本为:  " + item.DriverVersion);

                    drvVer = item.DriverVersion;
                }
            }

            return drvVer;
        }

        public string GetRealtekAudio()
        {
            // Uses an audio-side class GUID that GetSenaryAudio also uses. A row needs "VEN_10EC"
            // in its hardware ID and "Realtek" in its provider, and the last matching row wins.
            var listInfos = listInfo.Where(p => p.ClassGuid == "{4d36e96c-e325-11ce-bfc1-08002be10318}").ToList();
            string drvVer = "";
            foreach (var item in listInfos)
            {
                if (item.HardWareID.Contains("VEN_10EC") && item.DriverProviderName.Contains("Realtek"))
                {
                    StringBuilder sbInfo = new StringBuilder();
                    sbInfo.Append("ID:  " + item.HardWareID);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Name:  " + item.DeviceName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Provider:  " + item.DriverProviderName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Version:  " + item.DriverVersion);
                    sbInfo.Append("\r\n");


                    sbInfo.Append("是Realtek声卡设备");
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("驱动版本为:  " + item.DriverVersion);

                    drvVer = item.DriverVersion;
                }
            }

            return drvVer;
        }

        public string GetRealtekNet()
        {
            // Same rules as GetRealtekAudio, but over the class GUID also used by GetIntelNet and
            // GetIntelWiFi.
            var listInfos = listInfo.Where(p => p.ClassGuid == "{4d36e972-e325-11ce-bfc1-08002be10318}").ToList();
            string drvVer = "";
            foreach (var item in listInfos)
            {
                if (item.HardWareID.Contains("VEN_10EC") && item.DriverProviderName.Contains("Realtek"))
                {
                    StringBuilder sbInfo = new StringBuilder();
                    sbInfo.Append("ID:  " + item.HardWareID);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Name:  " + item.DeviceName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Provider:  " + item.DriverProviderName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Version:  " + item.DriverVersion);
                    sbInfo.Append("\r\n");


                    sbInfo.Append("是Realtek网卡设备");
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("驱动版本为:  " + item.DriverVersion);

                    drvVer = item.DriverVersion;
                }
            }

            return drvVer;
        }

        public string GetIntelNet()
        {
            var listInfos = listInfo.Where(p => p.ClassGuid == "{4d36e972-e325-11ce-bfc1-08002be10318}").ToList();
            string drvVer = "";
            foreach (var item in listInfos)
            {
                // The "Ethernet" device-name test is what separates these rows from the "Wi-Fi"
                // rows that GetIntelWiFi picks from the same class. String.Contains is
                // case-sensitive here, so "ethernet" would not match.
                if (item.HardWareID.Contains("VEN_8086") && item.DeviceName.Contains("Ethernet") && item.DriverProviderName.Contains("Intel"))
                {
                    StringBuilder sbInfo = new StringBuilder();
                    sbInfo.Append("ID:  " + item.HardWareID);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Name:  " + item.DeviceName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Provider:  " + item.DriverProviderName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Version:  " + item.DriverVersion);
                    sbInfo.Append("\r\n");


                    sbInfo.Append("是Intel网卡设备");
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("驱动版本为:  " + item.DriverVersion);

                    drvVer = item.DriverVersion;
                }
            }

            return drvVer;
        }

        public string GetIntelSerialIO()
        {
            // Shares this class GUID with GetIntelME, GetIntelIPF and GetIntelGNA. It differs from
            // GetIntelME only in the device-name substring, and the last matching row wins.
            var listInfos = listInfo.Where(p => p.ClassGuid == "{4d36e97d-e325-11ce-bfc1-08002be10318}").ToList();
            string drvVer = "";
            foreach (var item in listInfos)
            {
                if (item.HardWareID.Contains("VEN_8086") && item.DeviceName.Contains("Intel(R) Serial IO I2C") && item.DriverProviderName.Contains("Intel"))
                {
                    StringBuilder sbInfo = new StringBuilder();
                    sbInfo.Append("ID:  " + item.HardWareID);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Name:  " + item.DeviceName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Provider:  " + item.DriverProviderName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Version:  " + item.DriverVersion);
                    sbInfo.Append("\r\n");


                    sbInfo.Append("是IntelSerialIO设备");
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("驱动版本为:  " + item.DriverVersion);

                    drvVer = item.DriverVersion;
                }
            }

            return drvVer;
        }

        public string GetIntelME()
        {
            // Picks rows whose device name contains "Management Engine", with the same vendor and
            // provider checks as GetIntelSerialIO; the last match wins.
            var listInfos = listInfo.Where(p => p.ClassGuid == "{4d36e97d-e325-11ce-bfc1-08002be10318}").ToList();
            string drvVer = "";
            foreach (var item in listInfos)
            {
                if (item.HardWareID.Contains("VEN_8086") && item.DeviceName.Contains("Management Engine") && item.DriverProviderName.Contains("Intel"))
                {
                    StringBuilder sbInfo = new StringBuilder();
                    sbInfo.Append("ID:  " + item.HardWareID);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Name:  " + item.DeviceName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Provider:  " + item.DriverProviderName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Version:  " + item.DriverVersion);
                    sbInfo.Append("\r\n");


                    sbInfo.Append("是Intel ME设备");
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("驱动版本为:  " + item.DriverVersion);

                    drvVer = item.DriverVersion;
                }
            }

            return drvVer;
        }

        public string GetIntelChipSet()
        {
            StringBuilder sbInfo = new StringBuilder();

            // Follows the same pattern as GetNVIDIAGCardDriverSoftwareInfo but matches on the
            // program name text. It returns the first match's recorded version, or "" if nothing
            // matches.
            var driverSoftInfo = listSoftInfo.Where(p => p.DriverName.Contains("Intel(R) Chipset Device Software"))?.FirstOrDefault();

            if (driverSoftInfo == null)
            {
                return "";
            }

            sbInfo.Append("Name:  " + driverSoftInfo.DriverName);
            sbInfo.Append(' ', 5);
            sbInfo.Append("Version:  " + driverSoftInfo.DriverVersion);
            var drvVer = driverSoftInfo.DriverVersion;
            sbInfo.Append("\r\n");

            return drvVer;
        }

        public bool CheckIntelGPU()
        {
            // Returns true if any display-class row has "VEN_8086" in its hardware ID. Unlike
            // GetIntelGCardInfo, it does not check the provider.
            var listIntels = listInfo.Where(p => p.ClassGuid == "{4d36e968-e325-11ce-bfc1-08002be10318}").ToList();

            foreach (var item in listIntels)
            {
                if (item.HardWareID.Contains("VEN_8086"))
                {
                    return true;
                }
            }

            return false;
        }

        public string GetIntelBluetooth()
        {
            // Writes a banner to the console on every call, separately from the logger.
            Console.WriteLine("\n==============Intel蓝牙设备驱动检测==============");

            // Bluetooth rows use their own class GUID and are matched on a "VID_8087" marker
            // rather than a "VEN_" one.
            var listInfos = listInfo.Where(p => p.ClassGuid == "{e0cbf06c-cd8b-4647-bb8a-263b43f0f974}").ToList();

            string drvVer = "";

            foreach (var item in listInfos)
            {
                if (item.HardWareID.Contains("VID_8087") && item.DriverProviderName.Contains("Intel"))
                {
                    StringBuilder sbInfo = new StringBuilder();
                    sbInfo.Append("ID:  " + item.HardWareID);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Name:  " + item.DeviceName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Provider:  " + item.DriverProviderName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Version:  " + item.DriverVersion);
                    sbInfo.Append("\r\n");


                    sbInfo.Append("是Intel蓝牙设备");
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("驱动版本为:  " + item.DriverVersion);

                    drvVer = item.DriverVersion;
                }
            }

            return drvVer;
        }


        public string GetIntelWiFi()
        {
            // Console banner, as in GetIntelBluetooth.
            Console.WriteLine("\n==============IntelWiFi设备驱动检测==============");

            var listInfos = listInfo.Where(p => p.ClassGuid == "{4d36e972-e325-11ce-bfc1-08002be10318}").ToList();

            string drvVer = "";

            foreach (var item in listInfos)
            {
                // Shares its class GUID with GetIntelNet and GetRealtekNet; the "Wi-Fi"
                // device-name test keeps Ethernet rows out.
                if (item.HardWareID.Contains("VEN_8086") && item.DeviceName.Contains("Wi-Fi") && item.DriverProviderName.Contains("Intel"))
                {
                    StringBuilder sbInfo = new StringBuilder();
                    sbInfo.Append("ID:  " + item.HardWareID);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Name:  " + item.DeviceName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Provider:  " + item.DriverProviderName);
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("Version:  " + item.DriverVersion);
                    sbInfo.Append("\r\n");


                    sbInfo.Append("是Intel网卡设备");
                    sbInfo.Append(' ', 5);
                    sbInfo.Append("驱动版本为:  " + item.DriverVersion);

                    drvVer = item.DriverVersion;
                }
            }

            return drvVer;
        }

        public string GetIntelIPF()
        {
            // This method and the four after it match on device name only, with no vendor or
            // provider check. They break at the first hit, so the first matching row in list order
            // is returned, whereas the earlier methods return the last.
            var listInfos = listInfo.Where(p => p.ClassGuid == "{4d36e97d-e325-11ce-bfc1-08002be10318}").ToList();

            string drvVer = "";

            foreach (var item in listInfos)
            {
                if (item.DeviceName.Contains("Innovation Platform Framework Manager"))
                {
                    drvVer = item.DriverVersion;

                    break;
                }
            }

            return drvVer;
        }

        public string GetIntelGNA()
        {
            // Same class GUID as GetIntelIPF; returns the first row whose name contains "Intel(R)
            // GNA".
            var listInfos = listInfo.Where(p => p.ClassGuid == "{4d36e97d-e325-11ce-bfc1-08002be10318}").ToList();

            string drvVer = "";

            foreach (var item in listInfos)
            {
                if (item.DeviceName.Contains("Intel(R) GNA"))
                {
                    drvVer = item.DriverVersion;

                    break;
                }
            }

            return drvVer;
        }

        public string GetIntelDTT()
        {
            // Uses its own class GUID and returns the first row whose name contains the
            // tuning-technology text.
            var listInfos = listInfo.Where(p => p.ClassGuid == "{5c4c3332-344d-483c-8739-259e934c9cc8}").ToList();

            string drvVer = "";

            foreach (var item in listInfos)
            {
                if (item.DeviceName.Contains("Intel(R) Dynamic Tuning Technology"))
                {
                    drvVer = item.DriverVersion;

                    break;
                }
            }

            return drvVer;
        }

        public string GetIntelHID()
        {
            // Searches a separate class GUID for the first name containing "Intel(R) HID".
            var listInfos = listInfo.Where(p => p.ClassGuid == "{745a17a0-74d3-11d0-b6fe-00a0c90f57da}").ToList();

            string drvVer = "";

            foreach (var item in listInfos)
            {
                if (item.DeviceName.Contains("Intel(R) HID"))
                {
                    drvVer = item.DriverVersion;

                    break;
                }
            }

            return drvVer;
        }

        public string GetSenaryAudio()
        {
            // Reuses the audio class GUID from GetRealtekAudio, but matches by device name alone
            // and stops at the first hit.
            var listInfos = listInfo.Where(p => p.ClassGuid == "{4d36e96c-e325-11ce-bfc1-08002be10318}").ToList();

            string drvVer = "";

            foreach (var item in listInfos)
            {
                if (item.DeviceName.Contains("Senary Audio"))
                {
                    drvVer = item.DriverVersion;

                    break;
                }
            }

            return drvVer;
        }

        /// <summary>
        /// Maps a code to a query; results depend on InitDriver having filled the lists. Codes 5
        /// and 1 differ in source: code 5 reads the installed-program list, while code 1 returns
        /// the reformatted device version, for example "536.23".
        /// </summary>
        public string GetDriverInfo(int type)
        {
            if (type == 1)
            {
                return GetNVIDIAGCardInfo();
            }
            else if (type == 2)
            {
                return GetIntelGCardInfo();
            }
            else if (type == 3)
            {
                return GetIntelME();
            }
            else if (type == 4)
            {
                return GetIntelWiFi();
            }
            else if (type == 5)
            {
                return GetIntelChipSet();
            }
            else if (type == 6)
            {
                return GetIntelNet();
            }
            else if (type == 7)
            {
                return GetIntelSerialIO();
            }
            else if (type == 9)
            {
                return GetRealtekAudio();
            }
            else if (type == 10)
            {
                return GetRealtekNet();
            }
            else if (type == 11)
            {
                return GetIntelBluetooth();
            }
            else if (type == 12)
            {
                return GetIntelIPF();
            }
            else if (type == 13)
            {
                return GetIntelGNA();
            }
            else if (type == 14)
            {
                return GetIntelDTT();
            }
            else if (type == 15)
            {
                return GetIntelHID();
            }
            else if (type == 16)
            {
                return GetSenaryAudio();
            }
            // Code 8 has no branch, so it returns "" here, as do 0, negative codes and codes above
            // 16.
            return "";
        }
    }
}
