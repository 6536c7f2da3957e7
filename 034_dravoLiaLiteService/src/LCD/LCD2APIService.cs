/*
 * Adapts the second LCD model's service interface onto an injected ILCD2 device: each method logs
 * its arguments, then writes device properties or calls device methods. Display-mode lists are
 * copied before being handed over. Upload progress is not tracked here; GetUploadResultInfo reads
 * it from the device whenever it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.Core.Logging;
using evreNia.Contracts.LCD;
using evreNia.LCD.CSharp;
using torveNex.Contracts.LCD;

namespace dravoLia.Lite.Service.LCD
{
    public class LCD2APIService : ILCD2APIService
    {
        private ILCD2 LCD2;
        private ILogger logger;

        public LCD2APIService(ILCD2 lcd2, ILoggerFactory loggerFactory)
        {
            this.logger = loggerFactory.Create(this.GetType());
            this.LCD2 = lcd2;
        }

        public void Enable(bool enable)
        {
            this.logger.Info("设置LCD开启状态：" + enable.ToString());
            this.LCD2.Enabled = enable;
        }


        /// <summary>
        /// No range check happens here; the values go straight to the device in the order
        /// brightness, language, overclock flag, frame rate, after the log line is written.
        /// </summary>
        public void SetSetting(bool isOneKeyOverClock, int language, int brightness, int gameFPS )
        {
            this.logger.Info(String.Format("设置LCD配置：一键超频状态{0},语言{1},亮度{2},游戏帧率{3}", isOneKeyOverClock, language, brightness, gameFPS));
            this.LCD2.Brightness = brightness;
            this.LCD2.Language = language;
            this.LCD2.IsOneKeyOverClock = isOneKeyOverClock;
            this.LCD2.GameFPS = gameFPS;
        }
        public void SetCurrentDisplayMode(LCD2DisplayMode displayMode)
        {
            this.logger.Info(String.Format("设置LCD显示模式：{0}", displayMode));
            this.LCD2.CurrentDisplayMode = displayMode;
        }
        /// <summary>
        /// A null list skips both the device update and the ChangedDisplayMode call, but the log
        /// line is still written, with an empty mode text.
        /// </summary>
        public void SetDisplayModes(List<LCD2DisplayMode> displayModes)
        {
            String res = "";
            if (displayModes != null)
            {
                foreach (LCD2DisplayMode mode in displayModes)
                {
                    res = res + mode.ToString() + " ";
                }
                // ToList gives the device its own copy, so later changes to the caller's list do
                // not reach it; ChangedDisplayMode is called only once the new list is in place.
                this.LCD2.DisplayModes = displayModes.ToList();
                this.LCD2.ChangedDisplayMode();
            }

            this.logger.Info("设置显示的内容：单屏显示 " + res);

        }

        public void SetSwitchSetting(bool isAuto, int switchTime)
        {
            this.logger.Info(String.Format("设置LCD切换配置：自动：{0},切换时间{1}", isAuto, switchTime));
            // Same clamp as the other models: 0 becomes 1 and is stored as 1000, and 3 is stored
            // as 3000; the log line above shows the value before clamping.
            if (switchTime < 1)
            {
                switchTime = 1;
            }
            this.LCD2.SwitchTime = switchTime * 1000;
            this.LCD2.AutoSwitching = isAuto;
        }

        public void UploadImage(String uploadFileName, bool isAnimation)
        {
            this.logger.Info(String.Format("上传图片：图片路径：{0},是否是动画{1}", uploadFileName,isAnimation));
            this.LCD2.UploadImage(uploadFileName, isAnimation);
        }
        /// <summary>
        /// Reads the device's current upload result and percent into a new object on each call;
        /// nothing is cached in this class.
        /// </summary>
        public UploadResultInfo GetUploadResultInfo()
        {
            return new UploadResultInfo() { UploadResult = this.LCD2.UploadResult, UploadPercent = this.LCD2.UploadPercent };
        }
    }



}
