/*
 * Manages overclocking services for every card that NvCard enumerates. Loading initialises NVAPI,
 * and for each card it creates an OCAPIService and publishes it as IOCAPIService on a named-pipe
 * server named after the card ID. Start and Stop ignore repeat calls through isRunning and
 * delegate to Load and Unload, which guard themselves with IsLoaded. Unload stops and deregisters
 * every server, clears both maps and unloads NVAPI.
 */
using Castle.Core.Logging;
using EasyPipes;
using evreNia.NVAPI.CSharp;
using torveNex.Contracts.OC;
using torveNex.ConfigManager;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace torveNex.Service.OC
{
    public class OCService
    {

        bool IsLoaded;

        bool isRunning;

        ILogger logger = null;
        ILoggerFactory loggerFactory = null;
        IConfigManagerFactory configManagerFactory = null;

        public OCService(ILoggerFactory loggerFactory, IConfigManagerFactory configManagerFactory)
        {
            logger = loggerFactory.Create(GetType());
            this.loggerFactory = loggerFactory;
            this.configManagerFactory = configManagerFactory;
        }

        public void Start()
        {
            if (isRunning)
            {
                return;
            }
            logger.Info("OC服务开始");
            Load();
            isRunning = true;
        }

        public void Stop()
        {
            if (!isRunning)
            {
                return;
            }
            logger.Info("OC服务停止");
            Unload();
            isRunning = false;
        }

        /// <summary>
        /// Both maps are keyed by card ID, the server map with the prefixed pipe name. A duplicate
        /// ID makes Dictionary.Add throw, which ends Load before IsLoaded is set.
        /// </summary>
        Dictionary<string, NvCard> NvDevices = new Dictionary<string, NvCard>();
        Dictionary<string, Server> OCAPIService = new Dictionary<string, Server>();
        public void Load()
        {
            if (IsLoaded)
            {
                return;
            }

            logger.Info("加载OC API");
            NvCard.LoadNVAPI();

            logger.Info("获取OC设备列表");
            List<NvCard> cards = NvCard.EnumNvCard();

            // An empty or null list only logs a message; the service still counts as loaded, so
            // enumeration is not retried until Unload runs.
            if (cards == null || cards.Count <= 0)
            {
                logger.Info("未发现显卡设备");
            }
            if (null != cards)
            {
                foreach (NvCard card in cards)
                {
                    NvDevices.Add(card.ID, card);
                    string name = card.ID;
                    // Constructing OCAPIService already reads the card's config and may start its
                    // fan timer, before the pipe server for that card is started.
                    OCAPIService os = new OCAPIService(card, loggerFactory, configManagerFactory);
                    // Clients reach a card's service through the pipe "torveNex.OCAPIService."
                    // followed by its card ID.
                    string pipeName = @"torveNex.OCAPIService." + name;
                    Server svr = new Server(pipeName);
                    OCAPIService.Add(@"torveNex.OCAPIService." + name, svr);
                    svr.RegisterService<IOCAPIService>(os);
                    svr.Start();
                }
            }
            IsLoaded = true;
            InitConfig();
        }

        public void Unload()
        {
            if (!IsLoaded)
            {
                return;
            }
            logger.Info("卸载OC API");

            // Every server is stopped and its service deregistered before NVAPI is unloaded below,
            // since those services call into NVAPI through their cards.
            foreach (KeyValuePair<string, Server> svs in OCAPIService)
            {
                svs.Value.Stop();
                svs.Value.DeregisterService<IOCAPIService>();
            }
            NvDevices.Clear();
            OCAPIService.Clear();
            NvCard.UnloadNVAPI();
            IsLoaded = false;
            // GC.Collect(0) collects generation 0 only, which holds the recently allocated objects
            // that the cleared maps no longer reference.
            GC.Collect(0);
        }

        private void InitConfig()
        {
            logger.Info("初始化风扇配置");

        }



    }
}
