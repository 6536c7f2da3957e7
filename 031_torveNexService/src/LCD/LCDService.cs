using Castle.Core.Logging;
using EasyPipes;
using evreNia.LCD.CSharp;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LCD;
using System;
using System.Collections.Generic;
using Topshelf;
using dravoLia.Lite.Service.LCD;

namespace torveNex.Service.LCD
{
    /// <summary>
    /// Hosts the LCD API on the torveNex.LCDService pipe and each panel found by it on
    /// torveNex.LCDService.{id}, with the API of its kind; hardware readings are passed on to the panels.
    /// </summary>
    public class LCDService
    {
        private LCDAPIService LCDAPIService;
        private Server service;
        private Dictionary<string, Server> deviceServices = new Dictionary<string, Server>();
        private List<IDisposable> readings = new List<IDisposable>();
        private IHardwareMonitor hardwareMonitor;
        private ILoggerFactory loggerFactory;
        bool isRunning;
        ILogger logger;

        public LCDService(ILoggerFactory loggerFactory, LCDAPIService lcdAPIService, IHardwareMonitor hardwareMonitor)
        {
            this.loggerFactory = loggerFactory;
            logger = loggerFactory.Create(GetType());
            LCDAPIService = lcdAPIService;
            this.hardwareMonitor = hardwareMonitor;
            service = new Server("torveNex.LCDService");
            lcdAPIService.DevicesLoaded += ServeDevices;
        }

        public void Start()
        {
            if (isRunning)
            {
                return;
            }
            logger.Info("初始化 LCD 服务");
            LCDAPIService.Load();
            readings.Add(hardwareMonitor.CPULoadInfoObservable?.Subscribe(LCDAPIService.SetCpuInfo));
            readings.Add(hardwareMonitor.DRAMLoadInfoObservable?.Subscribe(LCDAPIService.SetDramInfo));
            readings.Add(hardwareMonitor.SystemFanInfoObservable?.Subscribe(LCDAPIService.SetSystemFanInfo));
            service.RegisterService<ILCDAPIService>(LCDAPIService);
            service.Start();
            logger.Info("开始 LCD 服务");
            isRunning = true;
        }

        /// <summary>
        /// Each panel the API has loaded gets its own pipe. A reload (the app unloads and loads the
        /// API over its pipe at start) closes the panels, so their pipes are made again for the new ones.
        /// </summary>
        private void ServeDevices()
        {
            foreach (var server in deviceServices.Values)
            {
                server.Stop();
            }
            deviceServices.Clear();
            foreach (var device in LCDAPIService.GetLCDMessageInfos())
            {
                var server = new Server("torveNex.LCDService." + device.Key);
                switch (device.Value)
                {
                    case ILCD1 lcd1: server.RegisterService<ILCD1APIService>(new LCD1APIService(lcd1, loggerFactory)); break;
                    case ILCD2 lcd2: server.RegisterService<ILCD2APIService>(new LCD2APIService(lcd2, loggerFactory)); break;
                    case ILCD3 lcd3: server.RegisterService<ILCD3APIService>(new LCD3APIService(lcd3, loggerFactory)); break;
                    case ILCD4 lcd4: server.RegisterService<ILCD4APIService>(new LCD4APIService(lcd4, loggerFactory)); break;
                    case ILCD5A lcd5A: server.RegisterService<ILCD5AAPIService>(new LCD5AAPIService(lcd5A, loggerFactory)); break;
                    case ILCDMBoard1 lcdMBoard1: server.RegisterService<ILCDMboard1APIService>(new LCDMboard1APIService(lcdMBoard1, loggerFactory)); break;
                }
                server.Start();
                deviceServices.Add(device.Key, server);
            }
        }

        public void Stop()
        {
            if (!isRunning)
            {
                return;
            }
            logger.Info("LCD 服务停止");
            readings.ForEach(p => p?.Dispose());
            readings.Clear();
            foreach (var server in deviceServices.Values)
            {
                server.Stop();
            }
            deviceServices.Clear();
            service.Stop();
            service.DeregisterService<ILCDAPIService>();
            LCDAPIService.Unload();
            isRunning = false;
        }

        public void PowerChanged(PowerEventCode e)
        {
            LCDAPIService.PowerChanged(e);
        }
    }
}
