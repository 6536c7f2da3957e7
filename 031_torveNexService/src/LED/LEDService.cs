using Castle.Core.Logging;
using EasyPipes;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LED;
using torveNex.Lite.Service.LED;
using System;
using Topshelf;

namespace torveNex.Service.LED
{
    /// <summary>
    /// Hosts the LED API on the torveNex.LEDService pipe; CPU and GPU readings feed its status display.
    /// </summary>
    public class LEDService
    {
        private LEDAPIService LEDAPIService;
        private Server service;
        private IHardwareMonitor hardwareMonitor;
        private IDisposable cpuInfo, gpuInfo;
        bool isRunning;
        ILogger logger;

        public LEDService(ILoggerFactory loggerFactory, LEDAPIService ledAPIService, IHardwareMonitor hardwareMonitor)
        {
            logger = loggerFactory.Create(GetType());
            LEDAPIService = ledAPIService;
            this.hardwareMonitor = hardwareMonitor;
            service = new Server("torveNex.LEDService");
        }

        public void Start()
        {
            if (!isRunning)
            {
                logger.Info("初始化 LED 服务");
                LEDAPIService.Init();
                cpuInfo = hardwareMonitor.CPULoadInfoObservable?.Subscribe(LEDAPIService.SetCPULoadInfoObservable);
                gpuInfo = hardwareMonitor.GPULoadInfosObservable?.Subscribe(LEDAPIService.SetGPULoadInfoObservable);
                service.RegisterService<ILEDAPIService>(LEDAPIService);
                service.RegisterService<ILEDAppAPIService>(LEDAPIService);
                service.Start();
                logger.Info("开始 LED 服务");
                isRunning = true;
            }
        }

        public void Stop()
        {
            if (isRunning)
            {
                logger.Info("LED 服务停止");
                cpuInfo?.Dispose();
                gpuInfo?.Dispose();
                service.Stop();
                service.DeregisterService<ILEDAPIService>();
                service.DeregisterService<ILEDAppAPIService>();
                LEDAPIService.StopLEDService();
                LEDAPIService.Uninit();
                isRunning = false;
            }
        }

        public void PowerChanged(PowerEventCode e)
        {
            LEDAPIService.PowerChanged(e);
        }
    }
}
