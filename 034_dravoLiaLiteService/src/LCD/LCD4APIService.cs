/*
 * Adapts the fourth LCD model's service interface onto an injected ILCD4 device. Many methods pass
 * straight through to the device, and some log first. Upload runs in a background task that awaits
 * the device, logs any exception, and clears the shared ConstConfig.LCDUploading flag in a finally
 * block. DeleteMovWhiteList combines GetImages and DeleteMov to remove each stored file whose name
 * is not on a given list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Castle.Core.Logging;
using evreNia.Contracts.LCD;
using evreNia.LCD.CSharp;
using torveNex.Contracts.LCD;

namespace dravoLia.Lite.Service.LCD
{
    public class LCD4APIService : ILCD4APIService
    {
        private ILCD4 LCD4;
        private ILogger logger;

        public static readonly NLog.Logger Logger = NLog.LogManager.GetLogger("LCD4");

        public LCD4APIService(ILCD4 lcd4, ILoggerFactory loggerFactory)
        {
            this.logger = loggerFactory.Create(this.GetType());
            this.LCD4 = lcd4;
        }

        public void Enable(bool enable)
        {
            this.logger.Info("设置LCD开启状态：" + enable.ToString());
            this.LCD4.Enabled = enable;
        }
        public void SetMovNmae(string movName)
        {
            this.logger.Info("设置显示的MOV：" + movName);
            this.LCD4.MovName = movName;
        }
        /// <summary>
        /// Unlike most setters here, this does not log. DeleteMovWhiteList calls it once for each
        /// file it removes.
        /// </summary>
        public void DeleteMov(String lcdFileName)
        {
            LCD4.DeleteMov(lcdFileName);
        }

        public void SetSetting(int brightness, int backgroundOpacity)
        {
            this.logger.Info(String.Format("设置基本配置：亮度{0}，背景透明度{1}", brightness, backgroundOpacity));
            this.LCD4.Brightness = brightness;
            this.LCD4.BackgroundOpacity = backgroundOpacity;

        }

        public void SetSwicthSetting(bool isAuto, int switchTime)
        {
            this.logger.Info("设置LCD切换配置：自动切换" + isAuto.ToString() + " 切换时间" + switchTime.ToString() + "s");
            if (switchTime < 1)
            {
                // Values under 1 become 1 before being multiplied by 1000 for SwitchTime: 0 stores
                // 1000, and 4 stores 4000.
                switchTime = 1;
            }
            this.LCD4.SwitchTime = switchTime * 1000;
        }

        public void SetDisplayModes(List<LCD4DisplayMode> lCD4DisplayModes)
        {
            LCD4.SetDisplayModes(lCD4DisplayModes);
        }

        public void UploadImage(String lcdFileName, String uploadFileName)
        {
            this.logger.Info("上传图片：图片路径：" + uploadFileName);
            ConstConfig.LCDUploading = true;
            // Because the reset sits in finally, a failed upload still clears LCDUploading. Its
            // exception is written to the error log rather than leaving the task.
            Task.Run(async () =>
            {
                try
                {
                    await LCD4.UploadImage(lcdFileName, uploadFileName);
                }
                catch (Exception ex)
                {
                    this.logger.Error("上传图片失败：" + uploadFileName, ex);
                }
                finally
                {
                    ConstConfig.LCDUploading = false;
                }
            });

        }
        /// <summary>
        /// Builds a fresh snapshot of the device's upload percent and result on every call; nothing
        /// is cached.
        /// </summary>
        public UploadResultInfo GetUploadResultInfo()
        {
            return new UploadResultInfo()
            {
                UploadPercent = this.LCD4.UploadPercent,
                UploadResult = this.LCD4.UploadResult
            };
        }

        public void SetDisplaySetting(int language)
        {
            this.logger.Info(String.Format("设置显示配置：语言{0}", language));
            this.LCD4.Language = language;

        }
        public void SetCPUName(string CPUName)
        {
         
            LCD4.SetCPUName(CPUName);
        }
        public void SetBootAnimation(bool IsVulcan)
        {
  
            LCD4.SetBootAnimation(IsVulcan);
        }
        public void SetBootAnimation(int opType)
        {
            LCD4.SetBootAnimation(opType);
        }
        /// <summary>
        /// First lowercases the caller's list in place, so an entry such as "Intro.MOV" is compared
        /// as "intro.mov". Each image from GetImages whose FileName is not found in the list by
        /// exact match is then deleted.
        /// </summary>
        public void DeleteMovWhiteList(List<string> list)
        {
            for (var i = 0; i < list.Count; i++)
            {
                list[i] = list[i].ToLower();
            }
            foreach (var image in LCD4.GetImages())
            {
                if (!list.Contains(image.FileName))
                {
                    DeleteMov(image.FileName);
                    // Adds a 50 ms pause after each deletion, so consecutive DeleteMov calls reach
                    // the device spaced apart.
                    System.Threading.Thread.Sleep(50);
                }
            }
        }
        public List<LCD4AFileInfo> GetImages()
        {
 
           return LCD4.GetImages();
        }
        public double GetLCDSize()
        {
  
            return LCD4.GetLCDSize();
        }
        public void SetStartIMG(String lcdFileName)
        {
          
            LCD4.SetStartIMG(lcdFileName);
        }

        public LCD4ASetting GetSetting()
        {
  
            return LCD4.GetSetting();
        }
      
        /// <summary>
        /// Logs the query and returns the device's own report of its connection; nothing is stored
        /// here.
        /// </summary>
        public bool IsCom()
        {
            logger.Info("获取LCD连接方式");
            return LCD4.IsCom();

        }

    }

}
