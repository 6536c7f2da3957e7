using Castle.Core.Logging;
using Castle.Services.Logging.NLogIntegration;
using Microsoft.Win32;
using NLog.Config;
using NLog.Targets;
using torveNex.ConfigManager;
using torveNex.Contracts.Hardware;
using torveNex.Hardware;
using torveNex.Lite.Service.LED;
using torveNex.Service.LCD;
using torveNex.Service.LED;
using torveNex.Service.MBFan;
using torveNex.Service.OC;
using torveNex.Service.Util;
using torveNex.Share;
using System.Threading;
using Topshelf;

namespace torveNex.Service
{
    public class Program
    {
        /// <summary>
        /// Installed, it runs as the Windows service torveNexService; started directly, Topshelf runs
        /// it as a console program until Ctrl+C.
        /// </summary>
        public static int Main()
        {
            return (int)HostFactory.Run(x =>
            {
                x.Service<TorveNexService>(s =>
                {
                    s.ConstructUsing(() => new TorveNexService());
                    s.WhenStarted(p => p.Start());
                    s.WhenStopped(p => p.Stop());
                });
                x.RunAsLocalSystem();
                x.StartAutomatically();
                x.SetServiceName(Other.ServiceName);
                x.SetDisplayName(Other.ServiceName);
            });
        }
    }

    /// <summary>
    /// Holds the running mutex while it runs and the init mutex while it starts the device services,
    /// which the app waits on (an abandoned init mutex tells it that init crashed).
    /// </summary>
    public class TorveNexService
    {
        private Mutex serviceMutex;
        private ILogger logger;
        private IHardwareMonitor hardwareMonitor;
        private LEDService ledService;
        private LCDService lcdService;
        private MBFanService mbFanService;
        private OCService ocService;

        public void Start()
        {
            serviceMutex = new Mutex(true, Other.ServiceMutexName);
            using (var initedMutex = new Mutex(true, Other.ServiceInitedMutexName))
            {
                var logConfig = new LoggingConfiguration();
                logConfig.AddRuleForAllLevels(new FileTarget { FileName = SpecialPath.ServiceLogPath });
                ILoggerFactory loggerFactory = new NLogFactory(logConfig);
                logger = loggerFactory.Create(GetType());
                logger.Info("服务启动");
                IConfigManagerFactory configManagerFactory = new ConfigManagerFactory(loggerFactory);

                hardwareMonitor = new Hardware.HardwareMonitor(new HardwareMonitorConfig { FanControllerEnabled = false });
                hardwareMonitor.Load();

                ledService = new LEDService(loggerFactory, new LEDAPIService(loggerFactory,
                    configManagerFactory.CreateConfigManager<NormalConfig>(SpecialPath.GetConfigPath<NormalConfig>()),
                    configManagerFactory.CreateConfigManager<GlobalLightingConfig>(SpecialPath.GetConfigPath<GlobalLightingConfig>()),
                    configManagerFactory), hardwareMonitor);
                lcdService = new LCDService(loggerFactory, new LCDAPIService(loggerFactory, configManagerFactory,
                    configManagerFactory.CreateRegConfigManager<RegConfig>(SpecialPath.GetRegConfigPath<RegConfig>())), hardwareMonitor);
                mbFanService = new MBFanService(loggerFactory, new MBFanAPIService(loggerFactory, hardwareMonitor,
                    configManagerFactory.CreateConfigManager<MBFanConfing>(SpecialPath.GetConfigPath<MBFanConfing>())));
                ocService = new OCService(loggerFactory, configManagerFactory);

                ledService.Start();
                lcdService.Start();
                mbFanService.Start();
                ocService.Start();

                Util.HardwareMonitor.Start(hardwareMonitor);
                UDPHelper.Start();
                SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
                logger.Info("服务初始化完成");
                initedMutex.ReleaseMutex();
            }
        }

        public void Stop()
        {
            logger.Info("服务停止");
            SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
            UDPHelper.Stop();
            ocService.Stop();
            mbFanService.Stop();
            lcdService.Stop();
            ledService.Stop();
            hardwareMonitor.Unload();
            serviceMutex.Dispose();
        }

        /// <summary>
        /// Sleep and wake reach the services as the power events they take.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.StatusChange)
            {
                return;
            }
            var code = e.Mode == PowerModes.Suspend ? PowerEventCode.Suspend : PowerEventCode.ResumeAutomatic;
            ledService.PowerChanged(code);
            lcdService.PowerChanged(code);
            mbFanService.PowerChanged(code);
        }
    }
}
