/*
 * Wraps an ILCD5A device for the service. It forwards settings, playback, start image, display
 * modes and operation type to the device, and returns its image list, size, settings and chip
 * version. DeleteMovWhiteList lowercases the given names and deletes every device image not among
 * them. UploadImage runs the transfer in the background under the shared ConstConfig.LCDUploading
 * flag. GetUploadResultInfo then gives the progress that callers poll.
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
    public class LCD5AAPIService : ILCD5AAPIService
    {
        public static readonly Logger Logger = LogManager.GetLogger("LCD5A");
        /// <summary>
        /// Injected device handle; every call in this class is forwarded to it.
        /// </summary>
        private ILCD5A _ilcd5a;
        private ILogger _ilogger;

        public LCD5AAPIService(ILCD5A lCD5A, ILoggerFactory loggerFactory)
        {
            _ilogger = loggerFactory.Create(GetType());
            _ilcd5a = lCD5A;
        }

        public void DeleteMov(string lcdFileName)
        {
            _ilcd5a.DeleteMov(lcdFileName);
        }

        /// <summary>
        /// Lowercases the caller's list in place. It then deletes, through DeleteMov, each device
        /// image whose FileName, as returned by the device, is not listed, with a 50 ms pause after
        /// each delete. An empty list deletes every image.
        /// </summary>
        public void DeleteMovWhiteList(List<string> list)
        {
            for (var i = 0; i < list.Count; i++)
            {
                list[i] = list[i].ToLower();
            }
            var images = _ilcd5a.GetImages();
            for (var i = 0; i < images.Count; i++)
            {
                if (list.Contains(images[i].FileName) == false)
                {
                    DeleteMov(images[i].FileName);
                    Thread.Sleep(50);
                }
            }
            _ilcd5a.GetImages();
        }

        public void Enable(bool enable)
        {
            _ilogger.Info("设置LCD开启状态：" + enable.ToString());
            _ilcd5a.Enabled = enable;
        }

        public List<LCD5AFileInfo> GetImages()
        {
            return _ilcd5a.GetImages();
        }

        public double GetLCDSize()
        {
            return _ilcd5a.GetLCDSize();
        }

        public LCD5ASetting GetSetting()
        {
            return _ilcd5a.GetSetting();
        }

        /// <summary>
        /// Builds a fresh snapshot from the device's UploadPercent and UploadResult for callers
        /// polling a running upload.
        /// </summary>
        public UploadResultInfo GetUploadResultInfo()
        {
            return new UploadResultInfo()
            {
                UploadPercent = _ilcd5a.UploadPercent,
                UploadResult = _ilcd5a.UploadResult
            };
        }

        public void SetLang(int language)
        {
            _ilcd5a.SetLang(language);
        }

        public void SetSetting(LCD5ASetting setting)
        {
            _ilcd5a.SetSetting(setting);
        }

        /// <summary>
        /// Playing the named file on the device is how this service sets the shown movie.
        /// </summary>
        public void SetMovNmae(string movName)
        {
            _ilcd5a.PlayMov(movName);
        }

        /// <summary>
        /// Converts seconds to milliseconds with no lower bound. For example, 3 becomes 3000 and 0
        /// is passed on as 0.
        /// </summary>
        public void SetSwicthTime(int switchTime)
        {
            _ilcd5a.SetSwitchTime(switchTime * 1000);
        }

        /// <summary>
        /// Runs in the background; LCDUploading is reset when the upload finishes, whether or not
        /// it throws.
        /// </summary>
        public void UploadImage(string lcdFileName, string uploadFileName)
        {
            // Set before the task is queued, so the flag is already true when this method returns.
            ConstConfig.LCDUploading = true;
            Task.Run(async () =>
            {
                try
                {
                    await _ilcd5a.UploadImage(lcdFileName, uploadFileName);
                }
                catch (System.Exception ex)
                {
                    _ilogger.Error("LCD upload failed", ex);
                }
                finally
                {
                    ConstConfig.LCDUploading = false;
                }
            });
        }

        public void SetDisplayModes(List<LCD5DisplayMode> lcd5DisplayMode)
        {
            _ilcd5a.SetDisplayModes(lcd5DisplayMode);
        }

        public void SetStartIMG(string name)
        {
            _ilcd5a.SetStartIMG(name);
        }

        /// <summary>
        /// The int is passed unchanged to the device's SetOpType.
        /// </summary>
        public void SetOP(int isVulcan)
        {
            _ilcd5a.SetOpType(isVulcan);
        }

        /// <summary>
        /// Reads the chip version the device object currently reports.
        /// </summary>
        public LCD_IC_VERSION GetVersion()
        {
            return _ilcd5a.Version;
        }
    }
}
