/*
 * Builds and owns the LCD, LED, motherboard fan and taskbar-monitor services plus one OCAPIService
 * per NvCard, and hands them out through getters. The constructor creates the config managers and
 * subscribes to the hardware monitor, while Load creates the services. Until Load runs, sensor
 * readings reach null services and are dropped by the null-conditional calls. LoadLEDLCD restarts
 * LCD and LED in place, and UnLoad stops LCD, LED and, when present, the fan service.
 */
using torveNex;
using Castle.Core.Logging;
using evreNia.NVAPI.CSharp;
using torveNex.ConfigManager;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LCD;
using torveNex.Contracts.LED;
using torveNex.Contracts.MBFan;
using torveNex.Web.nordeTiaServer;
using dravoLia.Lite.Service.LCD;
using dravoLia.Lite.Service.LED;
using dravoLia.Lite.Service.Monitor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace dravoLia.Lite.Service
{
    public class LiteService : ILiteService
    {
        private ILCDAPIService LCDAPIService;
        private ILEDAPIService LEDAPIService;
        private IMBFanAPIService MBFanAPIService;

        private ITaskbarAPIService TaskbarAPIService;

        private ILoggerFactory loggerFactory;

        private IConfigManagerFactory configManagerFactory;
        /// <summary>
        /// Registry-backed manager, passed only to the LCD service.
        /// </summary>
        private IConfigManager<RegConfig> regConfigManager;
        private IConfigManager<NormalConfig> normalConfigManager;
        private IConfigManager<LiteRGBEffectConfig> globalLightingConfigManager;
        /// <summary>
        /// Used only when Load finds a matching motherboard manufacturer.
        /// </summary>
        private IConfigManager<MBFanConfing> _mbFanConfigManager;
        private IConfigManager<TaskbarMonitorConfig> _taskbarMonitorConfig;

        private ILogger logger;

        /// <summary>
        /// Kept so Load can hand it to the TaskbarAPIService.
        /// </summary>
        private IHardwareMonitor _hardwareMonitor;

        #region
        public ILCDAPIService GetLCDAPIService()
        {
            return LCDAPIService;
        }

        public ILEDAPIService GetLEDAPIService()
        {
            return LEDAPIService;
        }
        public IMBFanAPIService GetMBFanAPIService()
        {
            return MBFanAPIService;
        }

        public ITaskbarAPIService GetTaskbarAPIService()
        {
            return TaskbarAPIService;
        }
        #endregion

        /// <summary>
        /// Filled by Load with one OCAPIService per NvCard. GetIOCAPIService returns this same
        /// list, so callers holding it see later reloads.
        /// </summary>
        private List<IOCAPIService> IOCAPIService = new List<IOCAPIService>();

        public List<IOCAPIService> GetIOCAPIService()
        {
            return IOCAPIService;
        }

        public LiteService(ILoggerFactory loggerFactory, IConfigManagerFactory configManagerFactory, IHardwareMonitor hardwareMonitor)
        {
            this.loggerFactory = loggerFactory;
            this.configManagerFactory = configManagerFactory;
            _hardwareMonitor = hardwareMonitor;
            normalConfigManager = configManagerFactory.CreateConfigManager<NormalConfig>(SpecialPath.GetConfigPath<NormalConfig>(""));
            regConfigManager = configManagerFactory.CreateRegConfigManager<RegConfig>(SpecialPath.GetRegConfigPath<RegConfig>(""));
            globalLightingConfigManager = configManagerFactory.CreateConfigManager<LiteRGBEffectConfig>(SpecialPath.GetConfigPath<LiteRGBEffectConfig>(""));
            _mbFanConfigManager = configManagerFactory.CreateConfigManager<MBFanConfing>(SpecialPath.GetConfigPath<MBFanConfing>(""));

            _mbFanConfigManager = configManagerFactory.CreateConfigManager<MBFanConfing>(SpecialPath.GetConfigPath<MBFanConfing>(""));

            _taskbarMonitorConfig = configManagerFactory.CreateConfigManager<TaskbarMonitorConfig>(SpecialPath.GetConfigPath<TaskbarMonitorConfig>(""));

            logger = loggerFactory.Create(GetType());

            // These handlers are subscribed before Load creates the services, which is why each
            // handler uses null-conditional calls.
            hardwareMonitor.SystemFanInfoObservable.Subscribe(SystemFanInfoObservable);
            hardwareMonitor.CPULoadInfoObservable.Subscribe(CPULoadInfoObservable);
            hardwareMonitor.DRAMLoadInfoObservable.Subscribe(DRAMLoadInfoObservable);
            hardwareMonitor.GPULoadInfosObservable.Subscribe(GPULoadInfosObservable);
        }

        /// <summary>
        /// Order: LCD, then LED, then the fan service only for a matching board, then one
        /// OCAPIService per card, and the taskbar monitor last.
        /// </summary>
        public void Load()
        {
            logger.Info("初始化LCD");
            LCDAPIService = new LCDAPIService(loggerFactory, configManagerFactory, regConfigManager);
            LCDAPIService.Load();

            logger.Info("初始化LED");
            LEDAPIService = new LEDAPIService(loggerFactory, normalConfigManager, globalLightingConfigManager, configManagerFactory);
            LEDAPIService.Init();

            string baseboardManufacturer = LoadBaseboardManufacturer();
            // The manufacturer is only the first word of the WMI value and is upper-cased before
            // Contains, so the match ignores case. On other boards MBFanAPIService stays null,
            // which its getter returns and UnLoad skips.
            if (!string.IsNullOrEmpty(baseboardManufacturer) && baseboardManufacturer.ToUpper().Contains("COLORFUL"))
            {
                logger.Info("初始化MBFan服务");
                MBFanAPIService = new MBFanAPIService(loggerFactory, _mbFanConfigManager);
                MBFanAPIService.Load();
            }
            else
            {
                logger.Info($"{baseboardManufacturer}，不是七彩虹主板，未初始化MBFan");
            }

            // When no card list comes back, LoadNVAPI is not called and the OC list keeps whatever
            // it held.
            var cards = NvCard.EnumNvCard();
            if (cards != null)
            {
                logger.Info("加载OC API");
                NvCard.LoadNVAPI();
                logger.Info("获取OC设备列表");
                // Cleared first so a repeated Load does not duplicate entries.
                this.IOCAPIService.Clear();
                foreach (NvCard nvCard in cards)
                {
                    var id = nvCard.ID;
                    var oC = new OCAPIService(nvCard,loggerFactory,configManagerFactory);
                    this.IOCAPIService.Add(oC);
                
                }
            }

            logger.Info("初始化Taskbar监控");
            TaskbarAPIService =new TaskbarAPIService(_hardwareMonitor, _taskbarMonitorConfig);
        }

        /// <summary>
        /// Restarts LCD and LED with a 100 ms pause between stop and start; services that Load has
        /// not yet created are skipped.
        /// </summary>
        public void LoadLEDLCD()
        {
            if (LCDAPIService != null)
            {
                LCDAPIService.Unload();
                System.Threading.Thread.Sleep(100);
                LCDAPIService.Load();
            }
            if (LEDAPIService != null)
            {
                // StopLEDService runs before Uninit here, whereas UnLoad calls Uninit alone.
                LEDAPIService.StopLEDService();
                LEDAPIService.Uninit();
                System.Threading.Thread.Sleep(100);
                LEDAPIService.Init();
            }

        }

        /// <summary>
        /// The null checks let UnLoad run before Load or on boards without the fan service. Fields
        /// are not reset, so the getters keep returning the unloaded instances.
        /// </summary>
        public void UnLoad()
        {
            if (LCDAPIService != null)
            {
                LCDAPIService.Unload();
            }

            if (LEDAPIService != null)
            {
                LEDAPIService.Uninit();
            }

            if (MBFanAPIService != null)
            {
                MBFanAPIService.Unload();
            }
        }

        public void SystemFanInfoObservable(SystemFanInfo loadInfo)
        {
            LCDAPIService?.SetSystemFanInfo(loadInfo);
        }

        /// <summary>
        /// CPU load is the only reading sent to both LCD and LED; GPU goes to LED only, while fan
        /// and DRAM go to LCD only.
        /// </summary>
        public void CPULoadInfoObservable(CPULoadInfo loadInfo)
        {
            LCDAPIService?.SetCpuInfo(loadInfo);
            LEDAPIService?.SetCPULoadInfoObservable(loadInfo);
        }

        public void GPULoadInfosObservable(IEnumerable<GPULoadInfo> loadInfo)
        {
            LEDAPIService?.SetGPULoadInfoObservable(loadInfo);
        }

        public void DRAMLoadInfoObservable(DRAMLoadInfo loadInfo)
        {
            LCDAPIService?.SetDramInfo(loadInfo);
        }


        /// <summary>
        /// 获取主板制造商
        /// </summary>
        /// <returns></returns>
        public string LoadBaseboardManufacturer()
        {
            // Stays empty when WMI returns no board or no non-empty Manufacturer.
            var res = "";
            using (ManagementObjectSearcher bios = new ManagementObjectSearcher(" SELECT * FROM Win32_baseboard"))
            using (ManagementObjectCollection moc = bios.Get())
            foreach (ManagementObject mo in moc)
            using (mo)
            {
                // Every board object is visited, so with several the last non-empty value wins.
                var value = mo.Properties["Manufacturer"].Value?.ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    // Split(' ') always returns at least one element, so the length check always
                    // passes. A value starting with a space yields an empty first word, so " X Y"
                    // gives "".
                    var values = value.Split(' ');
                    if (values.Length > 0)
                    {
                        res = values.First();
                    }
                }
            }
            return res;
        }

      
    }
}
