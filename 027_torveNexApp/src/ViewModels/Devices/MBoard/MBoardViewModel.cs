/*
 * Represents the motherboard as a device entry. The constructor reads the board's product and
 * version to build DisplayName, falling back to the LED device name, and creates the LED page.
 * InitDeviceImage then uses DisplayName to choose one picture, which is used as both Thumbnail and
 * the LED page's DeviceImage.
 */
using Castle.Core.Logging;
using torveNex.App.BindingModels;
using torveNex.App.Utils;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using DeviceType = torveNex.App.BindingModels.DeviceType;
using Stylet;
using System;

namespace torveNex.App.ViewModels.Devices.MBoard
{
    /// <summary>
    /// MBoard依赖模块管理
    /// </summary>
    public class MBoardViewModel : BaseDevice
    {
        private LEDViewModel ledViewModel;
        private IWindowManager windowManager;
        private ILogger logger;
        private evreNia_LEDCalc_LightingDeviceInfo deviceInfo;

        public LEDViewModel LEDViewModel
        {
            get { return ledViewModel; }
            set
            {
                if (Equals(LEDViewModel, value))
                {
                    return;
                }
                ledViewModel = value;
                OnPropertyChanged("LEDViewModel");
            }
        }

        public MBoardViewModel(IWindowManager windowManager, ILoggerFactory logFactory
          , IConfigManagerFactory configManagerFactory
          , IServiceApi<ILEDAPIService> ledServiceApi
          , evreNia_LEDCalc_LightingDeviceInfo deviceInfo)
        {
            this.deviceInfo = deviceInfo;
            this.windowManager = windowManager;
            this.logger = logFactory.Create(GetType());
            this.DeviceType = DeviceType.MotherBoard;
            // If reading board info or creating the LED page throws, the error is only logged.
            // LEDViewModel stays null, and InitDeviceImage still runs.
            try
            {
                var mboardInfo = Utils.Utils.GetMBoardInfo();
                this.DisplayName = mboardInfo.Product;
                // Example: product "CVN B560M GAMING PRO" with version "V20" gives "CVN B560M
                // GAMING PRO V20"; an empty version leaves the product as it is.
                if (!string.IsNullOrEmpty(mboardInfo.BaseBoardVersion))
                {
                    this.DisplayName += " " + mboardInfo.BaseBoardVersion;
                }
                // Falls back only when both parts are empty. An empty product with version "V20"
                // leaves " V20" as the name.
                if (string.IsNullOrEmpty(this.DisplayName))
                {
                    this.DisplayName = deviceInfo.Name;
                }
                this.LEDViewModel = new LEDViewModel(windowManager, logFactory, configManagerFactory, ledServiceApi, deviceInfo);
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }

            InitDeviceImage();
        }

        private void InitDeviceImage()
        {
            // WPF pack paths into the torveNex.Resource assembly. Normal.png is kept when no
            // entry matches.
            string defaultThumbnail = "/torveNex.Resource;component/Images/Devices/MBoards/Normal.png";
            string defaultImage = defaultThumbnail;
            string imagePrefix = "/torveNex.Resource;component/Images/Devices/MBoards/";
            // 按顺序匹配主板名称，取第一个匹配项的图片
            var boardImages = new[]
            {
                new[] { "nordeTia Z490 Vulcan X V20", "nordeTia Z490 Vulcan X V20.png" },
                new[] { "nordeTia Z390 Vulcan X V20", "nordeTia Z390 Vulcan X V20.png" },
                new[] { "CVN X570M GAMING PRO V14", "CVN X570M GAMING PRO V14.png" },
                new[] { "CVN Z490 GAMING PRO V20", "CVN Z490 GAMING PRO V20.png" },
                new[] { "CVN X570M GAMING FROZEN V14", "CVN X570M GAMING FROZEN V14.png" },
                new[] { "CVN B550M GAMING PRO V14", "CVN B550M GAMING PRO V14.png" },
                new[] { "CVN B550M GAMING FROZEN V14", "CVN B550M GAMING FROZEN V14.png" },
                new[] { "CVN B460M GAMING PRO V20", "CVN B460M GAMING PRO V20.png" },
                new[] { "BATTLE-AX Z490AK GAMING V20", "BATTLE-AX Z490AK GAMING V20.png" },
                new[] { "BATTLE-AX Z370M GAMING V20", "BATTLE-AX Z370M GAMING V20.png" },
                new[] { "CVN Z490 GAMING FROZEN", "CVN Z490 GAMING FROZEN.png" },
                new[] { "BATTLE-AX B460AK GAMING", "BATTLE-AX B460AK GAMING V20.png" },
                new[] { "BATTLE-AX B460M-PLUS", "BATTLE-AX B460M-PLUS V20.png" },
                new[] { "CVN B460M GAMING FROZEN", "CVN B460M GAMING FROZEN V20.png" },
                new[] { "CVN B560M GAMING FROZEN", "CVN B560M GAMING FROZEN.png" },
                new[] { "CVN B560M GAMING PRO", "CVN B560M GAMING PRO.png" },
                new[] { "CVN Z590M GAMING FROZEN", "CVN Z590M GAMING FROZEN.png" },
                new[] { "CVN Z590M GAMING PRO", "CVN Z590M GAMING PRO.png" },
                new[] { "nordeTia Z590 Vulcan W", "nordeTia Z590 Vulcan W.png" },
                new[] { "nordeTia Z590 Vulcan X", "nordeTia Z590 Vulcan X.png" },
                new[] { "CVN B560I GAMING FROZEN", "CVN B560I GAMING FROZEN.png" },
                new[] { "CVN B560I GAMING", "CVN B560I GAMING V20.png" },
                new[] { "CVN H510I GAMING", "CVN H510I GAMING V20.png" },
                new[] { "CVN B560 GAMING FROZEN", "CVN B560 GAMING FROZEN V20.png" },
                new[] { "CVN B560 GAMING PRO", "CVN B560 GAMING PRO V20.png" },
                new[] { "CVN Z590 GAMING PRO", "CVN Z590 GAMING PRO V20.png" },
                new[] { "CVN Z690 GAMING FROZEN V20", "CVN Z690 GAMING FROZEN V20.png" },
                new[] { "CVN Z690 GAMING PRO V20", "CVN Z690 GAMING PRO V20.png" },
            };
            // Contains is an ordinal, case-sensitive substring test and the first hit wins, so
            // longer names must come before names they contain. For example, "CVN B560I GAMING
            // FROZEN V20" matches its FROZEN entry before reaching "CVN B560I GAMING". The picture
            // name need not equal the key.
            foreach (var boardImage in boardImages)
            {
                if (this.DisplayName.Contains(boardImage[0]))
                {
                    defaultThumbnail = imagePrefix + boardImage[1];
                    defaultImage = defaultThumbnail;
                    break;
                }
            }

            // Thumbnail is always set; the LED page picture is set only when the LED page was
            // created.
            Thumbnail = defaultThumbnail;
            if (LEDViewModel != null)
            {
                LEDViewModel.DeviceImage = defaultImage;

            }
        }
    }
}
