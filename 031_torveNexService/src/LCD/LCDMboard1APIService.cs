/*
 * Wraps an ILCDMBoard1 device behind the service interface, forwarding settings, queue items,
 * language, playback and start image to it, and returning its images, size and settings.
 * DeleteMovWhiteList lowercases the given names and deletes every device image not listed.
 * UploadImage runs the transfer in the background, and GetUploadResultInfo reports its progress.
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
    public class LCDMboard1APIService : ILCDMboard1APIService
    {
        public static readonly Logger Logger = LogManager.GetLogger("LCD5A");
        /// <summary>
        /// Injected device handle; every method here forwards to it.
        /// </summary>
        private ILCDMBoard1 _ilcdmboard1;
        private ILogger _ilogger;

        public LCDMboard1APIService(ILCDMBoard1 lCDMBoard1, ILoggerFactory loggerFactory)
        {
            _ilcdmboard1 = lCDMBoard1;
            _ilogger = loggerFactory.Create(GetType());
        }

        public void DeleteMov(string lcdFileName)
        {
            _ilcdmboard1.DeleteMov(lcdFileName);
        }

        /// <summary>
        /// Lowercases the caller's list in place. It then deletes, through DeleteMov, each device
        /// image whose FileName, as returned, is not listed, pausing 50 ms after each delete. An
        /// empty list removes every image.
        /// </summary>
        public void DeleteMovWhiteList(List<string> list)
        {
            for (var i = 0; i < list.Count; i++)
            {
                list[i] = list[i].ToLower();
            }
            var images = _ilcdmboard1.GetImages();
            for (var i = 0; i < images.Count; i++)
            {
                if (list.Contains(images[i].FileName) == false)
                {
                    DeleteMov(images[i].FileName);
                    Thread.Sleep(50);
                }
            }
        }

        public void Enable(bool enable)
        {
            _ilogger.Info("设置LCD开启状态：" + enable.ToString());
            _ilcdmboard1.Enabled = enable;
        }

        public List<LCDMboard1FileInfo> GetImages()
        {
            return _ilcdmboard1.GetImages();
        }

        public double GetLCDSize()
        {
            return _ilcdmboard1.GetLCDSize();
        }

        public LCDMboard1Setting GetSetting()
        {
            return _ilcdmboard1.GetSetting();
        }

        /// <summary>
        /// Copies the device's current upload percent and result into a new object for polling
        /// callers.
        /// </summary>
        public UploadResultInfo GetUploadResultInfo()
        {
            return new UploadResultInfo()
            {
                UploadPercent = _ilcdmboard1.UploadPercent,
                UploadResult = _ilcdmboard1.UploadResult
            };
        }

        /// <summary>
        /// Hands the list to the device unchanged.
        /// </summary>
        public void SetItemList(List<LCDMboard1QueueItem> itemList)
        {
            _ilcdmboard1.SetItemList(itemList);
        }

        public void SetLang(int language)
        {
            _ilcdmboard1.SetLang(language);
        }

        /// <summary>
        /// Setting the shown movie is done by telling the device to play it.
        /// </summary>
        public void SetMovNmae(string movName)
        {
            _ilcdmboard1.PlayMov(movName);
        }

        public void SetSetting(LCDMboard1Setting setting)
        {
            _ilcdmboard1.SetSetting(setting);
        }

        public void SetStartIMG(string name)
        {
            _ilcdmboard1.SetStartIMG(name);
        }

        /// <summary>
        /// Seconds to milliseconds with no clamp. For example, 4 becomes 4000.
        /// </summary>
        public void SetSwicthTime(int switchTime)
        {
            _ilcdmboard1.SetSwitchTime(switchTime * 1000);
        }

        /// <summary>
        /// Queues the upload on the thread pool and returns immediately. Unlike the two other LCD
        /// services, this one does not touch ConstConfig.LCDUploading, so progress is only visible
        /// through GetUploadResultInfo.
        /// </summary>
        public void UploadImage(string lcdFileName, string uploadFileName)
        {
            Task.Run(async () =>
            {
                await _ilcdmboard1.UploadImage(lcdFileName, uploadFileName);
            });
        }
    }
}
