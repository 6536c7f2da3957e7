/*
 * Presents a motherboard as a lighting device and, where the SDK allows, as an overclocking
 * target. The constructor subscribes to the event aggregator and builds a display name from the
 * board's product and version strings. It creates the LED, LED order and RGB correction child view
 * models, publishes a resource message for the board image and falls back to a packaged default
 * image. A later ClientMBoardOutEventMessage swaps in a file from disk. Each system-info message
 * starts background probes of the Intel and AMD overclocking SDKs, which on success set
 * MBoardOverclockingViewModel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Logging;
using torveNex.ConfigManager;
using torveNex.Contracts;
using torveNex.Contracts.LED;
using torveNex.Web.nordeTiaServer;
using torveNex.App.EventMessages;
using Stylet;
using evreNia.Contracts;
using torveNex.App.Utils;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.App.BindingModels;

namespace torveNex.App.ViewModels.HardwareControl1.Device.MBoard
{
    public class MBoardViewModel : BaseDevice, IHandle<ClientMBoardOutEventMessage>, IHandle, IHandle<SystemInfoEventMessage>
    {
        private LEDViewModel leddata;
        private LEDOrderViewModel lEDOrderViewModel;
        private Screen mBoardOverclockingViewModel;
        private IWindowManager windowManager;
        private ILogger logger;
        private evreNia_LEDCalc_LightingDeviceInfo deviceInfo;
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Kept so the AMD overclocking view model can be built when a system-info message arrives,
        /// long after construction.
        /// </summary>
        private IConfigManagerFactory configManagerFactory;
        private RGBCorrectionViewModel rGBCorrectionViewModel;
        public LEDViewModel LEDViewModel
        {
            get => this.leddata;
            set
            {
                // Equals skips the notification when the same value is assigned again; the other
                // child view model setters follow the same rule.
                if (Equals(this.leddata, value)) return;
                this.leddata = value;
                this.OnPropertyChanged(nameof(LEDViewModel));
            }
        }
        public LEDOrderViewModel LEDOrderViewModel
        {
            get => this.lEDOrderViewModel;
            set
            {
                if (Equals(this.lEDOrderViewModel, value)) return;
                this.lEDOrderViewModel = value;
                this.OnPropertyChanged(nameof(LEDOrderViewModel));
            }
        }
        public Screen MBoardOverclockingViewModel
        {
            get => this.mBoardOverclockingViewModel;
            set
            {
                if (Equals(this.mBoardOverclockingViewModel, value)) return;
                this.mBoardOverclockingViewModel = value;
                this.OnPropertyChanged(nameof(MBoardOverclockingViewModel));
            }
        }
        public RGBCorrectionViewModel RGBCorrectionViewModel
        {
            get => this.rGBCorrectionViewModel;
            set
            {
                if (Equals(this.rGBCorrectionViewModel, value)) return;
                this.rGBCorrectionViewModel = value;
                this.OnPropertyChanged(nameof(RGBCorrectionViewModel));
            }
        }
        public MBoardViewModel(
          IWindowManager windowManager,
          ILoggerFactory logFactory,
          IConfigManagerFactory configManagerFactory,
          IServiceApi<ILEDAPIService> ledServiceApi,
          IEventAggregator eventAggregator,
          IiGameServerClient iiGameServerClient,
          evreNia_LEDCalc_LightingDeviceInfo deviceInfo)
        {
            this.deviceInfo = deviceInfo;
            this.windowManager = windowManager;
            this._eventAggregator = eventAggregator;
            this.configManagerFactory = configManagerFactory;
            // Registers both IHandle implementations, so the aggregator delivers the two message
            // types to the Handle methods below.
            eventAggregator.Subscribe(this);
            this.logger = logFactory.Create(GetType());
            this.DeviceType = BindingModels.DeviceType.MotherBoard;
            // A failure anywhere in this block is only logged, so later steps are skipped and
            // child view models after the failing step stay null; e.g. a throw from GetMBoardInfo
            // leaves LEDViewModel null.
            try
            {
                MBoardInfo mboardInfo = Utils.Utils.GetMBoardInfo();
                this.DisplayName = mboardInfo.Product;
                // The version is appended only when both strings are present and the name lacks
                // it: product "Board A" with version "1.0" becomes "Board A 1.0", while "Board A
                // 1.0" stays as is.
                if (!string.IsNullOrEmpty(this.DisplayName) && !string.IsNullOrEmpty(mboardInfo.BaseBoardVersion) && !this.DisplayName.Contains(mboardInfo.BaseBoardVersion))
                    this.DisplayName = this.DisplayName + " " + mboardInfo.BaseBoardVersion;
                // An empty product falls back to the lighting device name with no version suffix,
                // because the check above needs a non-empty name.
                if (string.IsNullOrEmpty(this.DisplayName))
                    this.DisplayName = deviceInfo.Name;
                this.LEDViewModel = new LEDViewModel(windowManager, logFactory, configManagerFactory, ledServiceApi, deviceInfo);
                this.LEDOrderViewModel = new LEDOrderViewModel(windowManager, eventAggregator, logFactory, configManagerFactory, ledServiceApi, this.DeviceType, deviceInfo.ID);
                List<evreNia_LEDCalc_LightingDeviceInfo> rgbDevices = new List<evreNia_LEDCalc_LightingDeviceInfo>();
                rgbDevices.Add(deviceInfo);
                this.RGBCorrectionViewModel = new RGBCorrectionViewModel(windowManager, logFactory, configManagerFactory, ledServiceApi, rgbDevices, iiGameServerClient, evreNia_DeviceType.MotherBoard, this.ProductIdentifyId, this.DisplayName);
                // Publishes the settled display name with the motherboard image resource kind, so
                // the name must be final before this point.
                this._eventAggregator.Publish(new ClientResInEventMessage()
                {
                    clientResourceEnum = ClientResourceEnum.MboardImage,
                    Name = this.DisplayName
                });
                this.InitDeviceImage();
            }
            catch (Exception ex)
            {
                this.logger.Error(ex.ToString());
            }
        }
        private void MBoardOverclocking_Intel()
        {
            // Upper-casing makes the token match case-insensitive; boards without it get no Intel
            // probe, while the AMD probe runs for every board.
            if (this.DisplayName.ToUpper().Contains("Z890"))
            {
                this.InitOverclockingSdkAsync("Intel", () => MBoardServices.Intel.Load(), () => MBoardServices.Intel.Init(), () => MBoardServices.Intel.GetInit(), () => this.MBoardOverclockingViewModel = new MBoardOverclockingViewModel());
            }
        }
        private void MBoardOverclocking_AMD()
        {
            this.InitOverclockingSdkAsync("AMD", () => MBoardServices.AMD.Load(), () => MBoardServices.AMD.Init(), () => MBoardServices.AMD.GetInit(), () => this.MBoardOverclockingViewModel = new AmdOverclockingViewModel(this.windowManager, this.configManagerFactory, this.logger));
        }
        // Loads the vendor overclocking library, starts its initialisation on a background
        // thread and polls for readiness; on timeout the init thread is aborted.
        private void InitOverclockingSdkAsync(
          string platform,
          Func<bool> loadFunc,
          Action initAction,
          Func<bool> checkInitFunc,
          Action onSuccess)
        {
            Task.Run(() =>
            {
                this.logger.Info(platform + "超频检测，主板名称：" + this.DisplayName);
                if (!loadFunc())
                {
                    this.logger.Warn(platform + "超频 SDK 加载失败（DLL 不存在或版本不匹配）");
                    return;
                }
                this.logger.Info(platform + "超频 SDK 已加载，开始执行初始化...");
                Thread thread = new Thread(() => initAction());
                // A background thread does not keep the process alive if initialisation hangs.
                thread.IsBackground = true;
                thread.Start();
                const int initTimeoutSeconds = 10;
                bool initReady = false;
                // Polls once a second for at most ten checks, so readiness is seen between one and
                // about ten seconds after the thread starts; even the first check waits a full
                // second.
                for (int i = 0; i < initTimeoutSeconds; i++)
                {
                    Thread.Sleep(1000);
                    if (checkInitFunc())
                    {
                        initReady = true;
                        break;
                    }
                }
                if (initReady)
                {
                    this.logger.Info(platform + "超频初始化完成，正在创建界面...");
                    // Runs on the pool thread started by Task.Run, so the overclocking view model
                    // is created and assigned off the calling thread.
                    onSuccess();
                    return;
                }
                if (thread.IsAlive)
                {
                    this.logger.Warn(string.Format("{0}超频初始化超时（{1}s），强行终止线程以防止卡死", platform, initTimeoutSeconds));
                    thread.Abort();
                    return;
                }
                // Reached when the init thread ended within the wait but never reported ready;
                // nothing is created and nothing is retried.
                this.logger.Warn(platform + "超频初始化线程已结束，但状态未显示 Ready（可能 SDK 拒绝了此设备）");
            });
        }
        private void InitDeviceImage()
        {
            // An image already set on the LED view model takes precedence over the packaged
            // default.
            if (!string.IsNullOrEmpty(this.LEDViewModel.DeviceImage))
                return;
            string path = "/torveNex.Resource;component/Images/Devices/MBoards/Normal.png";
            if (this.LEDViewModel != null)
            {
                this.Thumbnail = path;
                this.LEDViewModel.DeviceImage = path;
            }
        }

        public void Handle(ClientMBoardOutEventMessage message)
        {
            // Empty paths and files missing on disk are ignored, so the current thumbnail stays.
            if (string.IsNullOrEmpty(message.FileUri) || !File.Exists(message.FileUri))
                return;
            this.Thumbnail = message.FileUri;
            if (this.LEDViewModel != null)
                this.LEDViewModel.DeviceImage = message.FileUri;
        }

        public void Handle(SystemInfoEventMessage message)
        {
            // Both probes start on every system-info message; a repeat message runs them again,
            // and a new success replaces the existing overclocking view model.
            this.MBoardOverclocking_Intel();
            this.MBoardOverclocking_AMD();
        }
    }
}
