/*
 * Motherboard device view model. It builds the display name from board info, creates the
 * LEDViewModel for the lighting device, and keeps its own Thumbnail and the LED view's DeviceImage
 * pointing at the same file. The constructor subscribes to the event aggregator and then publishes
 * a resource request carrying the board name. A ClientMBoardOutEventMessage with an existing file
 * later replaces the default image that InitDeviceImage sets. Errors while reading board info or
 * building the LED view are only logged.
 */
using Castle.Core.Logging;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.Contracts.LED;
using Stylet;
using System;
using System.IO;

namespace torveNex.App.ViewModels.HardwareControl.MBoard
{
    /// <summary>
    /// 主板界面
    /// </summary>
    public  class MBoardViewModel : BaseDevice, IHandle<ClientMBoardOutEventMessage>
    {
        #region 属性
        /// <summary>
        /// 灯光视图实体
        /// </summary>
        private LEDViewModel lEDViewModel;
        /// <summary>
        /// 灯光视图实体
        /// </summary>
        public LEDViewModel LEDViewModel
        {
            get { return this.lEDViewModel; }
            set
            {
                // object.Equals skips the notification when the same instance, or an equal one, is
                // assigned again.
                if (object.Equals(lEDViewModel, value))
                    return;
                lEDViewModel = value;
                OnPropertyChanged(nameof(LEDViewModel));
            }
        }

        #endregion

        #region 字段
        /// <summary>
        /// 窗体管理器
        /// </summary>
        private IWindowManager windowManager;
        /// <summary>
        /// nlog日志
        /// </summary>
        private ILogger logger;
        /// <summary>
        /// 灯光设备信息
        /// </summary>
        private evreNia_LEDCalc_LightingDeviceInfo deviceInfo;
        /// <summary>
        /// 事件聚合器
        /// </summary>
        private IEventAggregator _eventAggregator;
        #endregion

        #region 构造方法

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="windowManager"></param>
        /// <param name="logFactory"></param>
        public MBoardViewModel(IWindowManager windowManager,
            ILoggerFactory logFactory,
            torveNex.ConfigManager.IConfigManagerFactory configManagerFactory,
            IServiceApi<ILEDAPIService> ledServiceApi,
            IEventAggregator eventAggregator,
            
            evreNia_LEDCalc_LightingDeviceInfo deviceInfo
            ) 
        {
            this.deviceInfo = deviceInfo;
            this.windowManager = windowManager;
            this._eventAggregator = eventAggregator;
            // Subscribing happens before the resource request is published below, so any
            // ClientMBoardOutEventMessage published afterwards reaches Handle.
            eventAggregator.Subscribe(this);
            this.logger = logFactory.Create(this.GetType());

            DeviceType = BindingModels.DeviceType.MotherBoard;



            try
            {


                // If reading board info throws, everything after it in this block is skipped,
                // leaving DisplayName unset and LEDViewModel null.
                MBoardInfo MBoard = Utils.Utils.GetMBoardInfo();
                DisplayName = MBoard.Product;
                //当型号中没有包含后缀名时增加后缀名
                if (!string.IsNullOrEmpty(DisplayName) && !string.IsNullOrEmpty(MBoard.BaseBoardVersion) && !DisplayName.Contains(MBoard.BaseBoardVersion))
                {
                    // The version is appended only when both parts are non-empty and the product
                    // lacks it. For example, product "ABC" with version "1.0" becomes "ABC 1.0",
                    // while "ABC 1.0" stays unchanged.
                    DisplayName += " " + MBoard.BaseBoardVersion;
                }

                if (string.IsNullOrEmpty(DisplayName))
                {
                    // When board info gives no product name, the lighting device's own name is
                    // used instead.
                    DisplayName = deviceInfo.Name;
                }

                // The LED view is created after the name is settled and before InitDeviceImage,
                // which reads it.
                this.LEDViewModel = new LEDViewModel( windowManager,
                      logFactory,
                      configManagerFactory,
                      ledServiceApi,
                      deviceInfo);

            

     
                //加载的沙漏动画开始执行
                eventAggregator.Publish(new ClientResInEventMessage { clientResourceEnum = ClientResourceEnum.MboardImage, Name = DisplayName });
                //执行完成后，及时更新组件图片
                InitDeviceImage();
            }
            catch (Exception ex)
            {
                // Logging is the only handling, so the model keeps whatever name and LED view were
                // set before the failure.
                logger.Error(ex.ToString());
            }
        }

        public void Handle(ClientMBoardOutEventMessage message)
        {
            // Messages whose path is empty or missing on disk are ignored, and the current image
            // is kept.
            if (!string.IsNullOrEmpty(message.FileUri) && File.Exists(message.FileUri))
            {
                this.Thumbnail = message.FileUri;
                // LEDViewModel is null when construction failed before it was created, so only the
                // thumbnail is updated then.
                if (this.LEDViewModel != null)
                    this.LEDViewModel.DeviceImage = message.FileUri;
            }
        }

        /// <summary>
        /// 初始化设备图片
        /// </summary>
        private void InitDeviceImage()
        {

            // This expects LEDViewModel to be set, which holds because the constructor calls it
            // right after creating the LED view. The default applies only while no image has been
            // assigned yet.
            if (string.IsNullOrEmpty(LEDViewModel.DeviceImage))
            {
                // The pack URI points at an image in the torveNex.Resource assembly. string.Format
                // without arguments returns it unchanged.
                var path = string.Format("/torveNex.Resource;component/Images/Devices/MBoards/Normal.png");
                if (this.LEDViewModel != null)
                {
                    // Thumbnail and the LED view's DeviceImage get the same path, so both show the
                    // same default image.
                    this.Thumbnail =  path;
                    this.LEDViewModel.DeviceImage = path;                

                }
            }

           

        }
        #endregion
    }
}
