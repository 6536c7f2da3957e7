/*
 * Adapts the third LCD model's service interface onto an injected ILCD3 device, logging each
 * request and then setting device properties or calling device methods. Display contents are held
 * as three mode lists: single screen, and the left and right sides of double display. After those
 * lists are set, RefeshDisplayMode is called on the device. Image upload runs on a background task
 * and raises the shared ConstConfig.LCDUploading flag around the device call. GetUploadResultInfo,
 * LCD3Info and GetFWVersion read progress, firmware and connection details back from the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Castle.Core.Logging;
using evreNia.Contracts.LCD;
using evreNia.LCD.CSharp;
using torveNex.Contracts.LCD;

namespace dravoLia.Lite.Service.LCD
{
    public class LCD3APIService : ILCD3APIService
    {
        private ILCD3 LCD3;
        private ILogger logger;

        public static readonly NLog.Logger Logger = NLog.LogManager.GetLogger("LCD3");

        public LCD3APIService(ILCD3 lcd3, ILoggerFactory loggerFactory)
        {
            this.logger = loggerFactory.Create(this.GetType());
            this.LCD3 = lcd3;
        }

        public void Enable(bool enable)
        {
            this.logger.Info("设置LCD开启状态：" + enable.ToString());
            this.LCD3.Enabled = enable;
        }

        public void SetSetting(int brightness, int backgroundOpacity)
        {
            this.logger.Info(String.Format("设置基本配置：亮度{0}，背景透明度{1}", brightness, backgroundOpacity));
            // The current Enabled value is read and passed back in, so this call leaves the on/off
            // state as it is. The device method takes opacity first and brightness second, the
            // reverse of this method's parameters.
            this.LCD3.SetLCD3Setting(backgroundOpacity, brightness, this.LCD3.Enabled);
        }
        public void SetSwicthSetting(bool isAuto, int switchTime)
        {
            this.logger.Info("设置LCD切换配置：自动切换" + isAuto.ToString() + " 切换时间" + switchTime.ToString() + "s");
            // Values under 1 are raised to 1 and then converted by multiplying by 1000: 0 becomes
            // 1000, and 10 becomes 10000.
            if (switchTime < 1)
            {
                switchTime = 1;
            }
            this.LCD3.SwitchTime = switchTime * 1000;
            this.LCD3.AutoSwitching = isAuto;
        }

        public void SetDisplaySetting(int dir, Color fontColor, int language)
        {
            this.logger.Info(String.Format("设置显示配置：方向：{0}，字体颜色R:{1} G:{2}B:{3},语言{4}", dir, fontColor.R, fontColor.G, fontColor.B, language));
            this.LCD3.Dir = dir;
            this.LCD3.FontColor = fontColor;
            this.LCD3.Language = language;
        }
        public void SetMovNmae(string movName)
        {
            this.logger.Info("设置显示的MOV：" + movName);
            this.LCD3.MovName = movName;
        }
        public void SetDoubleDisplay(bool b)
        {
            this.logger.Info(String.Format("设置LCD双屏显示：{0}", b));
            this.LCD3.IsDoubleDisplay = b;
        }

        /// <summary>
        /// Each list is optional: a null list leaves that part of the device unchanged, and its
        /// part of the log text stays empty. RefeshDisplayMode is called even when all three lists
        /// are null.
        /// </summary>
        public void SetDisplayModes(List<LCD3DisplayMode> singleDisplayModes, List<LCD3DisplayMode> doubleLeftDisplayModes, List<LCD3DisplayMode> doubleRightDisplayModes)
        {
            String a = "";
            String b = "";
            String c = "";
            if (singleDisplayModes != null)
            {
                foreach (LCD3DisplayMode mode in singleDisplayModes)
                {
                    a = a + mode.ToString() + " ";
                }
                // ToList hands the device a separate copy, so the caller can keep changing its own
                // list without affecting the device.
                this.LCD3.SingleDisplayModes = singleDisplayModes.ToList();
            }
            if (doubleLeftDisplayModes != null)
            {
                foreach (LCD3DisplayMode mode in doubleLeftDisplayModes)
                {
                    b = b + mode.ToString() + " ";
                }
                this.LCD3.DoubleLeftDisplayModes = doubleLeftDisplayModes.ToList();
            }
            if (doubleRightDisplayModes != null)
            {
                foreach (LCD3DisplayMode mode in doubleRightDisplayModes)
                {
                    c = c + mode.ToString() + " ";
                }

                this.LCD3.DoubleRightDisplayModes = doubleRightDisplayModes.ToList();
            }
            this.logger.Info("设置显示的内容：单屏显示：" + a + "，双屏左：" + b + " 双屏右：" + c);
            this.LCD3.RefeshDisplayMode();
        }

        /// <summary>
        /// The visibility flag is set before the text details. Size, color and text then go to the
        /// device together in one SetCusTextInfo call.
        /// </summary>
        public void SetDisplayCusText(bool isDisplay, int fontSize, Color fontColor, String text)
        {
            this.logger.Info(String.Format("设置LCD显示自定义文字：是否显示：{0}，字体大小{1},字体颜色R:{2} G:{3}B:{4},文字{5}", isDisplay, fontSize, fontColor.R, fontColor.G, fontColor.B, text));
            this.LCD3.IsDisplayCustomText = isDisplay;
            this.LCD3.SetCusTextInfo(fontSize, fontColor, text);


        }

        /// <summary>
        /// Returns at once, while the device upload runs on a thread-pool task. LCDUploading is set
        /// to true before the task starts and set back to false after LCD3.UploadImage returns
        /// inside that task.
        /// </summary>
        public void UploadImage(String lcdFileName, String uploadFileName)
        {
            this.logger.Info("上传图片：图片路径：" + uploadFileName);
            ConstConfig.LCDUploading = true;
            Task.Run(async () =>
            {
                LCD3.UploadImage(lcdFileName, uploadFileName);
                ConstConfig.LCDUploading = false;
            });

        }
        /// <summary>
        /// Builds a fresh snapshot of the device's upload percent and result on every call.
        /// </summary>
        public UploadResultInfo GetUploadResultInfo()
        {
            return new UploadResultInfo()
            {
                 UploadPercent=this.LCD3.UploadPercent,
                  UploadResult=this.LCD3.UploadResult
            };
        }

        public void DeleteMov(String lcdFileName)
        {
            this.logger.Info("删除动画：" + lcdFileName);
            this.LCD3.DeleteMov(lcdFileName);

        }

        public void SetBackground(String lcdFileName)
        {
            this.logger.Info("设置LCD背景图片：" + lcdFileName);
            this.LCD3.SetBackground(lcdFileName);
        }
        public void RefeshDisplayMode()
        {
            logger.Info("刷新显示");
            this.LCD3.RefeshDisplayMode();
        }
        /// <summary>
        /// Version is read through the ILCD interface and fills LCD_IC_VERSION. FWType, COMName and
        /// FWVersion come straight from ILCD3.
        /// </summary>
        public LCD3Info LCD3Info()
        {
            return new LCD3Info()
            {
                FWType = this.LCD3.FWType,
                LCD_IC_VERSION = ((ILCD)this.LCD3).Version,
                COMName = this.LCD3.COMName,
                FWVersion = this.LCD3.FWVersion
            };
        }

        public String GetFWVersion()
        {
            String ver = this.LCD3.FWVersion;
            logger.Info("获取固件版本：" + ver);
            return ver;
        }
        /// <summary>
        /// Logs the query and returns whatever the device reports about its connection; nothing is
        /// stored here.
        /// </summary>
        public bool IsCom()
        {
            logger.Info("获取LCD连接方式");
            return LCD3.IsCom();
          
        }


    }


}
