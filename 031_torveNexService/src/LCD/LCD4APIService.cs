/*
 * Exposes an ILCD4 display device to the rest of the service as a thin façade. Most methods
 * forward a setting or a query straight to the device, and some first write an info line through
 * the Castle logger made in the constructor. DeleteMovWhiteList lists the device's images and
 * removes each one not named in the given list. UploadImage starts the transfer on a background
 * task and returns at once. The static ConstConfig.LCDUploading flag stays true while the transfer
 * runs, and callers poll GetUploadResultInfo for progress.
 */
using Castle.Core.Logging;
using evreNia.Contracts.LCD;
using evreNia.LCD.CSharp;
using torveNex.Contracts.LCD;
using NLog;
using ILogger = Castle.Core.Logging.ILogger;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace torveNex.Service.LCD
{
    public class LCD4APIService : ILCD4APIService
    {
        public static readonly Logger Logger = LogManager.GetLogger("LCD4");
        /// <summary>
        /// Device handle injected through the constructor; every device call in this class goes
        /// through it.
        /// </summary>
        private ILCD4 LCD4;
        private ILogger logger;

        public LCD4APIService(ILCD4 lcd4, ILoggerFactory loggerFactory)
        {
            logger = loggerFactory.Create(GetType());
            LCD4 = lcd4;
        }

        public void Enable(bool enable)
        {
            logger.Info("设置LCD开启状态：" + enable.ToString());
            LCD4.Enabled = enable;
        }

        public void SetMovNmae(string movName)
        {
            logger.Info("设置显示的MOV：" + movName);
            LCD4.MovName = movName;
        }

        /// <summary>
        /// Lowercases the caller's list in place, so the caller sees the change. It then deletes,
        /// through DeleteMov, every device image whose FileName is not in the list, pausing 50 ms
        /// after each delete. FileName is compared exactly as the device returns it, and an empty
        /// list deletes every image.
        /// </summary>
        public void DeleteMovWhiteList(List<string> list)
        {
            for (var i = 0; i < list.Count; i++)
            {
                list[i] = list[i].ToLower();
            }
            var images = LCD4.GetImages();
            for (var i = 0; i < images.Count; i++)
            {
                if (list.Contains(images[i].FileName) == false)
                {
                    DeleteMov(images[i].FileName);
                    Thread.Sleep(50);
                }
            }
        }

        public void DeleteMov(string lcdFileName)
        {
            LCD4.DeleteMov(lcdFileName);
        }

        public void SetSetting(int brightness, int backgroundOpacity)
        {
            logger.Info(string.Format("设置基本配置：亮度{0}，背景透明度{1}", brightness, backgroundOpacity));
            LCD4.Brightness = brightness;
            LCD4.BackgroundOpacity = backgroundOpacity;
        }

        /// <summary>
        /// switchTime is given in seconds, raised to at least 1 and stored in milliseconds. For
        /// example, 0 or -3 become 1000 and 5 becomes 5000.
        /// </summary>
        public void SetSwicthSetting(bool isAuto, int switchTime)
        {
            logger.Info("设置LCD切换配置：自动切换" + isAuto.ToString() + " 切换时间" + switchTime.ToString() + "s");
            if (switchTime < 1)
            {
                switchTime = 1;
            }
            LCD4.SwitchTime = switchTime * 1000;
        }

        public void SetDisplayModes(List<LCD4DisplayMode> lCD4DisplayModes)
        {
            LCD4.SetDisplayModes(lCD4DisplayModes);
        }

        /// <summary>
        /// Returns as soon as the task is queued. LCDUploading is set before Task.Run, so a poller
        /// sees it at once. A failed upload is logged here rather than thrown to the caller.
        /// </summary>
        public void UploadImage(string lcdFileName, string uploadFileName)
        {
            logger.Info("上传图片：图片路径：" + uploadFileName);
            ConstConfig.LCDUploading = true;
            Task.Run(async () =>
            {
                try
                {
                    await LCD4.UploadImage(lcdFileName, uploadFileName);
                }
                catch (System.Exception ex)
                {
                    logger.Error("上传图片失败：" + uploadFileName, ex);
                }
                finally
                {
                    // The flag is cleared whether or not the upload succeeds.
                    ConstConfig.LCDUploading = false;
                }
            });
        }

        /// <summary>
        /// Polled while a background upload runs. It copies the device's current percent and result
        /// into a new object, reading the two properties one after the other.
        /// </summary>
        public UploadResultInfo GetUploadResultInfo()
        {
            return new UploadResultInfo()
            {
                UploadPercent = LCD4.UploadPercent,
                UploadResult = LCD4.UploadResult
            };
        }

        public void SetDisplaySetting(int language)
        {
            logger.Info(string.Format("设置显示配置：语言{0}", language));
            LCD4.Language = language;
        }

        public void SetCPUName(string CPUName)
        {
            LCD4.SetCPUName(CPUName);
        }

        public void SetBootAnimation(int opType)
        {
            LCD4.SetBootAnimation(opType);
        }

        public List<LCD4AFileInfo> GetImages()
        {
            return LCD4.GetImages();
        }

        public double GetLCDSize()
        {
            return LCD4.GetLCDSize();
        }

        public void SetStartIMG(string lcdFileName)
        {
            LCD4.SetStartIMG(lcdFileName);
        }

        public LCD4ASetting GetSetting()
        {
            return LCD4.GetSetting();
        }

        /// <summary>
        /// Logs the query, then returns whatever the device reports about its connection.
        /// </summary>
        public bool IsCom()
        {
            logger.Info("获取LCD连接方式");
            return LCD4.IsCom();
        }
    }
}
