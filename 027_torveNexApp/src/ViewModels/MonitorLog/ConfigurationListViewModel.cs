using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using torveNex.App.BindingModels;
using torveNex.App.ViewModels.GameField;
using torveNex.App.ViewModels.MonitorLog.Config;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.GanePP;
using Stylet;

namespace torveNex.App.ViewModels.MonitorLog
{
    /// <summary>
    /// The game field's configuration-list tab: the user fills in a PC's parts (by hand or from a
    /// pasted list), picks up to six games and a resolution, and saves it all as a picture card.
    /// </summary>
    public class ConfigurationListViewModel : Screen
    {
        private readonly IWindowManager windowManager;
        private readonly IiGameServerClient iiGameServerClient;
        private readonly ILanguageManager languageManager;
        private List<GameFPSInfo> allGameFPSInfos;

        /// <summary>
        /// The part names a pasted list may use before its separator, by the row they fill.
        /// </summary>
        private static readonly Dictionary<DeviceConfigType, string[]> DeviceNames = new Dictionary<DeviceConfigType, string[]>
        {
            { DeviceConfigType.CPU, new[] { "处理器", "CPU" } },
            { DeviceConfigType.MainBoard, new[] { "主板", "MainBoard", "Motherboard" } },
            { DeviceConfigType.HeatDissipation, new[] { "散热", "Cooler" } },
            { DeviceConfigType.GPU, new[] { "显卡", "GPU" } },
            { DeviceConfigType.Dram, new[] { "内存", "RAM", "Memory" } },
            { DeviceConfigType.Disk, new[] { "硬盘", "Disk", "SSD" } },
            { DeviceConfigType.PowerSupply, new[] { "电源", "Power", "PSU" } },
            { DeviceConfigType.Crate, new[] { "机箱", "Case" } },
            { DeviceConfigType.Fan, new[] { "风扇", "Fan" } },
            { DeviceConfigType.Monitor, new[] { "显示器", "Monitor" } },
            { DeviceConfigType.Other, new[] { "其他", "Other" } },
        };

        public ConfigurationListViewModel(IWindowManager windowManager, IiGameServerClient iiGameServerClient, ILanguageManager languageManager,
            ConfigSetFPSViewModel configSetFPSViewModel, ConfigTextRecognitionViewModel configTextRecognitionViewModel,
            ConfigurationPreviewViewModel configurationPreviewViewModel)
        {
            this.windowManager = windowManager;
            this.iiGameServerClient = iiGameServerClient;
            this.languageManager = languageManager;
            ConfigSetFPSViewModel = configSetFPSViewModel;
            ConfigTextRecognitionViewModel = configTextRecognitionViewModel;
            ConfigurationPreviewViewModel = configurationPreviewViewModel;
            ConfigSetFPSViewModel.ExitEdit = () => GameFPSInfos = new BindableCollection<GameFPSInfo>(ConfigSetFPSViewModel.GameFPSInfos);
            ConfigTextRecognitionViewModel.ConfigChanged += (sender, e) => Recognize(ConfigTextRecognitionViewModel.ComputerConfig);
            foreach (var item in DeviceNames)
            {
                var row = new CustomDeviceConfigModel { DeviceType = item.Key, DeviceName = item.Value[0], Source = "" };
                row.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(CustomDeviceConfigModel.SalesPrice))
                    {
                        OnPropertyChanged(nameof(Money));
                    }
                };
                CustomDeviceConfigModels.Add(row);
            }
        }

        public ConfigSetFPSViewModel ConfigSetFPSViewModel { get; }

        public ConfigTextRecognitionViewModel ConfigTextRecognitionViewModel { get; }

        public ConfigurationPreviewViewModel ConfigurationPreviewViewModel { get; }

        /// <summary>
        /// One row a part.
        /// </summary>
        public BindableCollection<CustomDeviceConfigModel> CustomDeviceConfigModels { get; } = new BindableCollection<CustomDeviceConfigModel>();

        private string _Title = "";
        /// <summary>
        /// 电脑名称
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set
            {
                if (string.Equals(_Title, value, StringComparison.Ordinal)) return;
                _Title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        private int _ResolutionIndex;
        /// <summary>
        /// 0 1080p, 1 2K, 2 4K
        /// </summary>
        public int ResolutionIndex
        {
            get { return _ResolutionIndex; }
            set
            {
                if (_ResolutionIndex == value) return;
                _ResolutionIndex = value;
                OnPropertyChanged(nameof(ResolutionIndex));
            }
        }

        private BindableCollection<GameFPSInfo> _GameFPSInfos = new BindableCollection<GameFPSInfo>();
        /// <summary>
        /// The games chosen for the card.
        /// </summary>
        public BindableCollection<GameFPSInfo> GameFPSInfos
        {
            get { return _GameFPSInfos; }
            set
            {
                if (Equals(_GameFPSInfos, value)) return;
                _GameFPSInfos = value;
                OnPropertyChanged(nameof(GameFPSInfos));
            }
        }

        /// <summary>
        /// 总价
        /// </summary>
        public decimal Money => CustomDeviceConfigModels.Sum(d => d.SalesPrice);

        /// <summary>
        /// Opens the game picker with the chosen games; it hands them back on Confirm.
        /// </summary>
        public async void SetFPS()
        {
            if (allGameFPSInfos == null)
            {
                allGameFPSInfos = await GameFPSViewModel.LoadGameFPSInfos(iiGameServerClient, false);
            }
            ConfigSetFPSViewModel.SetFPSList(allGameFPSInfos ?? new List<GameFPSInfo>(), GameFPSInfos, languageManager.CurrentLanguage == "en");
            windowManager.ShowWindow(ConfigSetFPSViewModel);
        }

        public void ShowTextRecognition()
        {
            ConfigTextRecognitionViewModel.Show();
        }

        /// <summary>
        /// Fills the rows from a pasted list, one part a line: the part's name, a separator
        /// (：, : or a tab), the product, and a price at the end if any (after ¥ or before 元), e.g.
        /// "显卡：RTX 4060 ￥2399".
        /// Lines naming no part are skipped.
        /// </summary>
        public void Recognize(string text)
        {
            foreach (string line in (text ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Match match = Regex.Match(line.Trim(), @"^(?<name>[^：:\t]+)[：:\t]\s*(?<product>.*?)\s*(?:[￥¥]\s*(?<price>\d+(?:\.\d+)?)|(?<price>\d+(?:\.\d+)?)\s*元)?$");
                if (!match.Success)
                {
                    continue;
                }
                string name = match.Groups["name"].Value.Trim();
                var type = DeviceNames.Where(d => d.Value.Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase))).Select(d => (DeviceConfigType?)d.Key).FirstOrDefault();
                CustomDeviceConfigModel row = type == null ? null : CustomDeviceConfigModels.FirstOrDefault(d => d.DeviceType == type);
                if (row == null)
                {
                    continue;
                }
                row.ProductName = match.Groups["product"].Value;
                row.SalesPrice = match.Groups["price"].Success ? decimal.Parse(match.Groups["price"].Value, System.Globalization.CultureInfo.InvariantCulture) : 0;
            }
        }

        /// <summary>
        /// Asks where to save the card, then shows the preview, which saves it as a picture and
        /// closes; rows without a product stay off the card.
        /// </summary>
        public void CreateImage()
        {
            if (!ConfigurationPreviewViewModel.SaveFileDialog())
            {
                return;
            }
            List<CustomDeviceConfigModel> rows = CustomDeviceConfigModels.Where(d => !string.IsNullOrWhiteSpace(d.ProductName)).ToList();
            ConfigurationPreviewViewModel.Load(rows, Title, languageManager.CurrentLanguage == "en", GameFPSInfos, ResolutionIndex, Money, "");
            windowManager.ShowDialog(ConfigurationPreviewViewModel);
        }
    }
}
