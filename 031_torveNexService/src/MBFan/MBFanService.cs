/*
 * Hosts the fan API over a named pipe: Start loads the hardware and then registers and starts the
 * pipe server, while Stop unloads and tears it down. isRunning turns repeated Start or Stop calls
 * into no-ops, and power events pass straight to the API service.
 */
using Castle.Core.Logging;
using EasyPipes;
using torveNex.Contracts.MBFan;
using System.Diagnostics;
using System.Windows;
using Topshelf;

namespace torveNex.Service.MBFan
{
    public class MBFanService
    {
        private MBFanAPIService MBFanAPIService;
        private EasyPipes.Server service;
        bool isRunning;
        ILogger logger;

        public MBFanService(ILoggerFactory loggerFactory, MBFanAPIService mbFanAPIService)
        {
            logger = loggerFactory.Create(GetType());

            this.MBFanAPIService = mbFanAPIService;
            service = new EasyPipes.Server("torveNex.MBFanService");
        }

        public void Start()
        {
            if (!isRunning)
            {
                logger.Info("初始化 MBFan 服务");
                var tmpTimer = new Stopwatch();
                tmpTimer.Start();
                // Load runs before registration, so clients connect only after fan detection and
                // mode setup; its duration is logged.
                this.MBFanAPIService.Load();
                tmpTimer.Stop();
                logger.Info($"MBFan 初始化时间{tmpTimer.ElapsedMilliseconds}ms");
                service.RegisterService<IMBFanAPIService>(this.MBFanAPIService);
                service.Start();
                logger.Info("开始 MBFan 服务");
                isRunning = true;
            }
        }

        public void Stop()
        {
            if (isRunning)
            {
                logger.Info("MBFan 服务停止");
                // The hardware is released first, and the service stays registered until the
                // server has stopped.
                this.MBFanAPIService.Unload();
                service.Stop();
                service.DeregisterService<IMBFanAPIService>();
                isRunning = false;
            }
        }


        public void PowerChanged(PowerEventCode e)
        {
            this.MBFanAPIService.PowerChanged(e);
        }
    }
}
