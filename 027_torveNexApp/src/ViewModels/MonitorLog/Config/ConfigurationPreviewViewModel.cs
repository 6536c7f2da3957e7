/*
 * Builds a one-off preview of a computer configuration and saves it as an image. Both Load
 * overloads rebuild DeviceConfigModels with a fixed label per device type. They also set title,
 * price and image path, copy the non-null FPS rows, choose a resolution label from Index and raise
 * IsVulcan or IsNeptune from the GPU's product name. FilePath must already be set, for example
 * through SaveFileDialog, before the view's grid loads. GridLoaded renders the grid to a PNG at
 * that path at once, shows Loading for about 1.5 seconds on a background task and then closes the
 * dialog.
 */
using torveNex.App.BindingModels;
using torveNex.Web.nordeTiaServer.Dtos;
using torveNex.Web.nordeTiaServer.GanePP;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Scree = Stylet.Screen;
namespace torveNex.App.ViewModels.MonitorLog.Config
{
    public class ConfigurationPreviewViewModel : Scree
    {
        private decimal money;
        private bool isEN;
        private bool isVulcan;
        private bool isNeptune;
        /// <summary>
        /// Set only by Load when FPS rows are present and Index is 0, 1 or 2; otherwise it keeps
        /// whatever an earlier Load left.
        /// </summary>
        private string resolution;//分辨率
        private bool loading;
        /// <summary>
        /// Written by SaveFileDialog and read by CreateImage as the output path.
        /// </summary>
        private string filePath;
        /// <summary>
        /// 设备信息列表
        /// </summary>
        public Stylet.BindableCollection<DeviceConfigModel> DeviceConfigModels
        {
            get { return deviceConfigModels; }
            set
            {
                if (Equals(deviceConfigModels, value)) return;
                deviceConfigModels = value;
                OnPropertyChanged(nameof(DeviceConfigModels));
            }
        }
        /// <summary>
        /// Starts non-null. Load clears it in place rather than replacing it, so bindings keep the
        /// same collection.
        /// </summary>
        private Stylet.BindableCollection<DeviceConfigModel> deviceConfigModels = new Stylet.BindableCollection<DeviceConfigModel>();

        /// <summary>
        /// GanePP分辨率帧率信息
        /// </summary>
        public Stylet.BindableCollection<GameFPSInfo> GameFPSInfos
        {
            get { return gameFPSInfos; }
            set
            {
                if (Equals(gameFPSInfos, value)) return;
                gameFPSInfos = value;
                OnPropertyChanged(nameof(GameFPSInfos));
            }
        }
        /// <summary>
        /// Unlike the device list, Load may set this to null, and the view then gets null when
        /// there are no FPS rows.
        /// </summary>
        private Stylet.BindableCollection<GameFPSInfo> gameFPSInfos = new Stylet.BindableCollection<GameFPSInfo>();
        /// <summary>
        /// 电脑名称
        /// </summary>
        public string Title
        {
            get => title;
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal)) return;
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        private string title = "";
        /// <summary>
        /// 金额
        /// </summary>
        public decimal Money
        {
            get { return money; }
            set
            {
                if (Equals(money, value)) return;
                money = value;
                OnPropertyChanged(nameof(Money));
            }
        }
        /// <summary>
        ///  是否是国际版
        /// </summary>
        public bool IsEN
        {
            get { return isEN; }
            set
            {
                if (isEN == value) return;
                isEN = value;
                OnPropertyChanged(nameof(IsEN));
            }
        }
        /// <summary>
        ///  是否是火神暴击
        /// </summary>
        public bool IsVulcan
        {
            get { return isVulcan; }
            set
            {
                if (isVulcan == value) return;
                isVulcan = value;
                OnPropertyChanged(nameof(IsVulcan));
            }
        }
        /// <summary>
        ///  是否是水神暴击
        /// </summary>
        public bool IsNeptune
        {
            get { return isNeptune; }
            set
            {
                if (isNeptune == value) return;
                isNeptune = value;
                OnPropertyChanged(nameof(IsNeptune));
            }
        }
        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImageSoucre
        {
            get => imageSoucre;
            set
            {
                if (string.Equals(imageSoucre, value, StringComparison.Ordinal)) return;
                imageSoucre = value;
                OnPropertyChanged(nameof(ImageSoucre));
            }
        }
        private string imageSoucre = "";

        /// <summary>
        /// Fills the preview from an anchor configuration, keeping only rows that have a selected
        /// product, plus an optional extra product. AnchorComputerConfigModel must not be null.
        /// </summary>
        public void Load(AnchorComputerConfigModel AnchorComputerConfigModel, string Title, bool IsEN, Stylet.BindableCollection<GameFPSInfo> GameFPSInfos1, int Index, LiveProductModel OtherLiveProductModel, decimal Money, string ImageSoucre)
        {
            this.ImageSoucre = ImageSoucre;
            DeviceConfigModels.Clear();
            this.Title = Title;
            string productName = "";//显卡名称
            foreach (var deviceConfig in AnchorComputerConfigModel.DeviceConfigModels)
            {
                // A row is kept only if SelectedIndex is non-negative and the product at that
                // index is non-null. SelectedIndex must also be below the LiveProductModels count
                // for the indexer to succeed.
                if (deviceConfig.SelectedIndex >= 0 && deviceConfig.LiveProductModels[deviceConfig.SelectedIndex] != null)
                {
                    // The GPU name comes from SelectedLiveProductModel, not from the indexed item.
                    // If several GPU rows are kept, the last one wins.
                    if (deviceConfig.DeviceType == DeviceConfigType.GPU && deviceConfig.SelectedLiveProductModel != null)
                    {
                        productName = deviceConfig.SelectedLiveProductModel.ProductName;//取到显卡名称
                    }
                    // A new row object is built, but its LiveProductModels collection and selected
                    // product are the same instances as in the source row.
                    DeviceConfigModel model = new DeviceConfigModel()
                    {
                        DeviceName = deviceConfig.DeviceName,
                        DeviceType = deviceConfig.DeviceType,
                        LiveProductModels = deviceConfig.LiveProductModels,
                        SelectedIndex = deviceConfig.SelectedIndex,
                        SelectedLiveProductModel = deviceConfig.SelectedLiveProductModel,
                    };
                    // The source DeviceName is replaced by a fixed label for each listed type; a
                    // type not listed keeps its source name.
                    switch (model.DeviceType)
                    {
                        case DeviceConfigType.CPU:
                            model.DeviceName = "处理器";
                            break;
                        case DeviceConfigType.MainBoard:
                            model.DeviceName = "主板";
                            break;
                        case DeviceConfigType.HeatDissipation:
                            model.DeviceName = "散热";
                            break;
                        case DeviceConfigType.GPU:
                            model.DeviceName = "显卡";
                            break;
                        case DeviceConfigType.Dram:
                            model.DeviceName = "内存";
                            break;
                        case DeviceConfigType.Disk:
                            model.DeviceName = "硬盘";
                            break;
                        case DeviceConfigType.PowerSupply:
                            model.DeviceName = "电源";
                            break;
                        case DeviceConfigType.Crate:
                            model.DeviceName = "机箱";
                            break;
                        case DeviceConfigType.Fan:
                            model.DeviceName = "风扇";
                            break;
                        case DeviceConfigType.Monitor:
                            model.DeviceName = "显示器";
                            break;
                        case DeviceConfigType.Other:
                            model.DeviceName = "其他";
                            break;
                    }
                    DeviceConfigModels.Add(model);
                }
            }
            // The extra product becomes an Other row labelled by Language.Config_BS0009, added
            // only when it has a non-empty product name.
            if (OtherLiveProductModel != null&&!string.IsNullOrEmpty(OtherLiveProductModel.ProductName))
            {
                DeviceConfigModels.Add(new DeviceConfigModel
                {
                    DeviceName = Language.Config_BS0009,
                    DeviceType = DeviceConfigType.Other,
                    LiveProductModels = new Stylet.BindableCollection<LiveProductModel>() { OtherLiveProductModel },
                    SelectedIndex = 0,
                    SelectedLiveProductModel = OtherLiveProductModel,
                });
            }
            this.Money = Money;
            this.IsEN = IsEN;
            // Both flags are reset on every load so that a match from an earlier configuration
            // does not carry over.
            this.IsVulcan = false;
            this.IsNeptune = false;
            // An earlier Load may have left this null, so it is recreated rather than cleared.
            if (this.GameFPSInfos == null)
            {
                this.GameFPSInfos = new Stylet.BindableCollection<GameFPSInfo>();
            }
            else
            {
                this.GameFPSInfos.Clear();
            }
            // Null or empty input goes straight to the else branch, which sets the collection to
            // null.
            if (GameFPSInfos1 != null && GameFPSInfos1.Count > 0)
            {
                foreach (var GameFPSInfo in GameFPSInfos1)
                {
                    if (GameFPSInfo != null)
                    {
                        this.GameFPSInfos.Add(GameFPSInfo);
                    }
                }
                // If every incoming row was null, the result matches the empty case: a null
                // collection.
                if (this.GameFPSInfos.Count == 0)
                {
                    this.GameFPSInfos = null;
                }
                // An Index outside 0 to 2 leaves Resolution unchanged from before.
                switch (Index)
                {
                    case 0:
                        this.Resolution = "1080分辨率";
                        break;
                    case 1:
                        this.Resolution = "2K分辨率";
                        break;
                    case 2:
                        this.Resolution = "4K分辨率";
                        break;
                }
                if (!string.IsNullOrEmpty(productName))
                {
                    // Matching lowercases the name and checks Vulcan first, so a name matching
                    // both sets only IsVulcan. Because this sits inside the FPS branch, a matching
                    // GPU raises no flag when there are no FPS rows.
                    if (productName.ToLower().Contains("vulcan") || productName.ToLower().Contains("火神"))
                    {
                        this.IsVulcan = true;
                    }
                    else if (productName.ToLower().Contains("neptune") || productName.ToLower().Contains("水神"))
                    {
                        this.IsNeptune = true;
                    }
                }
            }
            else
            {
                this.GameFPSInfos = null;
            }
        }
        /// <summary>
        /// 分辨率
        /// </summary>
        public string Resolution
        {
            get => resolution;
            set
            {
                if (string.Equals(resolution, value, StringComparison.Ordinal)) return;
                resolution = value;
                OnPropertyChanged(nameof(Resolution));
            }
        }

        /// <summary>
        /// Fills the preview from custom rows. Each row is wrapped as a single-product
        /// DeviceConfigModel, and none is skipped; CustomDeviceConfigModels must not be null.
        /// </summary>
        public void Load(List<CustomDeviceConfigModel> CustomDeviceConfigModels, string Title, bool IsEN, Stylet.BindableCollection<GameFPSInfo> GameFPSInfos1, int Index, decimal Money, string ImageSoucre)
        {
            this.ImageSoucre = ImageSoucre;
            DeviceConfigModels.Clear();
            this.Title = Title;
            string productName = "";//显卡名称
            foreach (var customDeviceConfig in CustomDeviceConfigModels)
            {
                if (customDeviceConfig.DeviceType == DeviceConfigType.GPU)
                {
                    // The last GPU row wins. A null ProductName is handled by the IsNullOrEmpty
                    // check further down.
                    productName = customDeviceConfig.ProductName;
                }
                LiveProductModel LiveProductModel = new LiveProductModel()
                {
                    Id = (DeviceConfigModels.Count + 1).ToString(),
                    ProductClass = "",
                    ProductName = customDeviceConfig.ProductName,
                    SalesPrice = customDeviceConfig.SalesPrice,
                    Source = customDeviceConfig.Source
                };
                DeviceConfigModel deviceConfigModel = new DeviceConfigModel()
                {
                    DeviceName = customDeviceConfig.DeviceName,
                    DeviceType = customDeviceConfig.DeviceType,
                    LiveProductModels = new Stylet.BindableCollection<LiveProductModel>() { LiveProductModel },
                    SelectedIndex = 0,
                    SelectedLiveProductModel = LiveProductModel,
                };
                switch (deviceConfigModel.DeviceType)
                {
                    case DeviceConfigType.CPU:
                        deviceConfigModel.DeviceName = "处理器";
                        break;
                    case DeviceConfigType.MainBoard:
                        deviceConfigModel.DeviceName = "主板";
                        break;
                    case DeviceConfigType.HeatDissipation:
                        deviceConfigModel.DeviceName = "散热";
                        break;
                    case DeviceConfigType.GPU:
                        deviceConfigModel.DeviceName = "显卡";
                        break;
                    case DeviceConfigType.Dram:
                        deviceConfigModel.DeviceName = "内存";
                        break;
                    case DeviceConfigType.Disk:
                        deviceConfigModel.DeviceName = "硬盘";
                        break;
                    case DeviceConfigType.PowerSupply:
                        deviceConfigModel.DeviceName = "电源";
                        break;
                    case DeviceConfigType.Crate:
                        deviceConfigModel.DeviceName = "机箱";
                        break;
                    case DeviceConfigType.Fan:
                        deviceConfigModel.DeviceName = "风扇";
                        break;
                    case DeviceConfigType.Monitor:
                        deviceConfigModel.DeviceName = "显示器";
                        break;
                    case DeviceConfigType.Other:
                        deviceConfigModel.DeviceName = "其他";
                        break;
                }
                DeviceConfigModels.Add(deviceConfigModel);
            }
            // From here on the price, flag, FPS and resolution handling is the same as in the
            // first overload.
            this.Money = Money;
            this.IsEN = IsEN;
            this.IsVulcan = false;
            this.IsNeptune = false;
            if (this.GameFPSInfos == null)
            {
                this.GameFPSInfos = new Stylet.BindableCollection<GameFPSInfo>();
            }
            else
            {
                this.GameFPSInfos.Clear();
            }
            if (GameFPSInfos1 != null && GameFPSInfos1.Count > 0)
            {
                foreach (var GameFPSInfo in GameFPSInfos1)
                {
                    if (GameFPSInfo != null)
                    {
                        this.GameFPSInfos.Add(GameFPSInfo);
                    }
                }
                if (this.GameFPSInfos.Count == 0)
                {
                    this.GameFPSInfos = null;
                }
                switch (Index)
                {
                    case 0:
                        this.Resolution = "1080分辨率";
                        break;
                    case 1:
                        this.Resolution = "2K分辨率";
                        break;
                    case 2:
                        this.Resolution = "4K分辨率";
                        break;
                }
                if (!string.IsNullOrEmpty(productName))
                {
                    if (productName.ToLower().Contains("vulcan") || productName.ToLower().Contains("火神"))
                    {
                        this.IsVulcan = true;
                    }
                    else if (productName.ToLower().Contains("neptune") || productName.ToLower().Contains("水神"))
                    {
                        this.IsNeptune = true;
                    }
                }
            }
            else
            {
                this.GameFPSInfos = null;
            }
        }
        /// <summary>
        /// 是否正在生成
        /// </summary>
        public bool Loading
        {
            get => loading;
            set
            {
                if (loading == value) return;
                loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }
        /// <summary>
        /// 生成图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void GridLoaded(object sender, RoutedEventArgs e)
        {
            // The sender must be a Grid or the cast throws. CreateImage runs synchronously on the
            // UI thread before the background task starts.
            Grid grid = (Grid)sender;
            CreateImage(grid);
            // Loading is raised from a worker thread. After the 1500 ms sleep, closing is
            // dispatched back to the view's thread.
            Task.Run(() =>
            {
                Loading = true;
                System.Threading.Thread.Sleep(1500);
                Loading = false;
                View.Dispatcher.Invoke(() =>
                {
                    this.RequestClose();
                });
            });
        }

        public string FilePath
        {
            get => filePath; set
            {
                if (string.Equals(filePath, value, StringComparison.Ordinal)) return;
                filePath = value;
                OnPropertyChanged(nameof(FilePath));
            }
        }
        /// <summary>
        /// 选择图片
        /// </summary>
        /// <returns></returns>
        public bool SaveFileDialog()
        {
            // The default name is the prefix followed by the time as HHmmssffff; at
            // 14:05:09.1234567 this gives "1405091234".
            var dlg = new SaveFileDialog { Filter = "Image Files (*.png;*.jpg;*.gif)|*.png;*.jpg;*.gif|All Files (*.*)|*.*", DefaultExt = ".png", FileName = "配置单" + DateTime.Now.ToString("HHmmssffff") };
            bool? result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool and only true counts. On cancel, FilePath keeps
            // its previous value and the method returns false.
            if (result == true)
            {
                FilePath = dlg.FileName;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 截图保存本地
        /// </summary>
        /// <param name="grid"></param>
        public void CreateImage(Grid grid)
        {
            // Uses whatever FilePath holds when the grid loads. File.Create overwrites an existing
            // file, and the data is always PNG-encoded whatever extension was chosen.
            string isFile = FilePath;
            // ActualWidth and ActualHeight are truncated to int at 96 DPI, so one
            // device-independent unit becomes one pixel; e.g. a width of 420.7 gives 420 pixels.
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)grid.ActualWidth, (int)grid.ActualHeight, 96d, 96d, PixelFormats.Pbgra32);
            bmp.Render(grid);
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bmp));
            using (Stream stm = File.Create(isFile))
            {
                encoder.Save(stm);
            }
        }
    }
}
