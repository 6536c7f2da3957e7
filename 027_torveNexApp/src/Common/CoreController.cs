/*
 * Forwards lighting, fan and OSD requests to two service proxies and a Stylet event aggregator,
 * and holds an application-wide closing flag. Lighting calls go straight to the LED service. Fan
 * and OSD requests are published as messages for whatever handlers subscribe to the aggregator.
 * EventHandlerMessage is one shared instance whose IsAppClosed setter raises the static
 * ApplicationExiting event when the flag turns true.
 */
using System;
using System.Windows;
using evreNia.Contracts.LED;
using torveNex.App.EventMessages;
using torveNex.Contracts.LED;
using torveNex.Contracts.MBFan;
using Stylet;

namespace torveNex.App.Common
{
    public class CoreController
    {
        public CoreController(IServiceApi<ILEDAPIService> ledApiService, IServiceApi<IMBFanAPIService> mbFanAPIService, IEventAggregator eventAggregator)
        {
            this._ledApiService = ledApiService;
            this._mbFanAPIService = mbFanAPIService;
            this._eventAggregator = eventAggregator;

            // GPU风扇部分配置初始化下。
            GPUFanSetSpeed(3);
        }
        #region 灯光区域
        /// <summary>
        /// 配置环氛灯效果
        /// </summary>
        public void LEDSetEffectGlobal(nordeTiaEasyCalc_LEDParameter param)
        {
            this._ledApiService.Service.SetAtmosSyncLightingEffect(param);
        }

        /// <summary>
        /// 关闭所有灯
        /// </summary>
        public void CloseEffectGlobal()
        {
            // Sends the invalid LED type with a default RGB colour and fixed speed, brightness,
            // sensitivity, direction and count through the same service call as
            // LEDSetEffectGlobal. The pgm flag IsTriggerAtmosSyncLightingEffect is set before that
            // call.
            var param = new nordeTiaEasyCalc_LEDParameter();
            RGB color = new RGB();
            nordeTiaEasyCalc_LEDType type = nordeTiaEasyCalc_LEDType.LEDTypeInvalid;
            param.Color = color;
            param.LEDType = type;
            param.Speed = 5;
            param.Brightness = 1f;
            param.Sensitivity = 10;
            param.Direction = 0;
            param.LEDCount = 100;
            PageManager.pgm.IsTriggerAtmosSyncLightingEffect = true;
            this._ledApiService.Service.SetAtmosSyncLightingEffect(param);
        }

        /// <summary>
        /// 让灯光不响应，但是不恢复效果
        /// </summary>
        public void InitEffectGlobal()
        {
            this._ledApiService.Service.InitLightingEffect();
        }

        #endregion


        #region 风扇区域

        /// <summary>
        /// 配置 CPU 风扇。
        /// </summary>
        /// <param name="mode"></param>
        public void MBFanSetSpeed(int mode)
        {
            // A CPU request is published only when the fan proxy exists and its service reports
            // loadable; otherwise nothing happens. GPUFanSetSpeed has no such check and publishes
            // every time.
            if (_mbFanAPIService != null && _mbFanAPIService.Service.GetLoadable())
            {
                this._eventAggregator.Publish(new CPUOCEventMessage()
                {
                    Mode = mode
                });
            }
        }

        /// <summary>
        /// 配置 GPU 风扇。
        /// </summary>
        /// <param name="mode">模式 静音：1 标准：2 猛劲：3 手动：4</param>
        public void GPUFanSetSpeed(int mode)
        {
            this._eventAggregator.Publish(new GPUOCEventMessage()
            {
                Mode = mode
            });
        }

        #endregion


        #region OSD 区域

        /// <summary>
        /// 设置 OSD 的显示。
        /// </summary>
        /// <param name="state"></param>
        public void OSDSwitch(bool state)
        {
            // OnUIThreadSync runs the publish on the UI thread and blocks the caller until it
            // completes, so handlers may touch UI elements.
            Execute.OnUIThreadSync(() =>
            {
                this._eventAggregator.Publish(new OSDChangedMessage()
                {
                    IsOpen = state
                });
            });
        }

        #endregion


        private IServiceApi<ILEDAPIService> _ledApiService;
        private IServiceApi<IMBFanAPIService> _mbFanAPIService;
        private IEventAggregator _eventAggregator;
    }
    public class EventHandlerMessage : PropertyChangedBase
    {
        public static event EventHandler ApplicationExiting;
        /// <summary>
        /// The constructor is private, so callers reach the shared instance through this static
        /// property.
        /// </summary>
        public static EventHandlerMessage Events { get; set; } = new EventHandlerMessage();

        private EventHandlerMessage()
        {
        }

        private bool isAppClosed;
        public bool IsAppClosed
        {
            get => isAppClosed;
            set
            {
                // Assigning the same value returns early, with no notification. ApplicationExiting
                // fires on each change from false to true, after the property change notification.
                if (isAppClosed == value)
                {
                    return;
                }

                isAppClosed = value;
                NotifyOfPropertyChange(nameof(IsAppClosed));

                if (isAppClosed)
                {
                    ApplicationExiting?.Invoke(this, new EventArgs());
                }
            }
        }
    }
}
