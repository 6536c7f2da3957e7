/*
 * Drives one status screen: on or off, page dwell time, brightness, the language sent to the
 * device, and which readings appear in what order. AllDisplayContent holds a checkbox per reading
 * and SingleDisplay holds the ordered carousel. DisplayContentChanged keeps the carousel in step
 * with the checkboxes, and each edit of SingleDisplay is debounced through a one-shot timer before
 * the order goes to ILCD2APIService. After each service call PageChanged saves the state to the
 * per-device config, which InitConfig reads back once on first load. Language change messages
 * re-send the device settings.
 */
using evreNia.Contracts.LCD;
using torveNex;
using torveNex.Contracts.LCD;
using torveNex.ConfigManager;
using Castle.Core.Logging;
using Stylet;
using System;
using System.Threading;
using System.Threading.Tasks;
using dravoLia.Lite.ViewModels.MessageBox;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using dravoLia.Lite.BindingModels;
using System.ComponentModel;
using CheckedBindingModel = dravoLia.Lite.ViewModels.Hardware.LCD.LCD4ViewModel.CheckedBindingModel;

namespace dravoLia.Lite.ViewModels.Hardware.LCD
{
    public class LCD2ViewModel : Screen, IHandle<LanguageChangedEventMessage>
    {
        #region 总览设置
        /// <summary>
        /// 启用LCD
        /// </summary>
        private bool isEnableLCD = true;

        public bool IsEnableLCD
        {
            get { return isEnableLCD; }
            set
            {
                if (isEnableLCD == value)
                {
                    return;
                }
                isEnableLCD = value;
                OnPropertyChanged("IsEnableLCD");
            }
        }
        /// <summary>
        /// Full image size in pixels; the thumbnail constants below are exactly half on each side
        /// (240x40).
        /// </summary>
        private const int LCDImageWidth = 480;
        private const int LCDImageHeight = 80;

        private const int LCDThumbnailWidth = 240;
        private const int LCDThumbnaileHeight = 40;

        /// <summary>
        /// 这个没有写入到Config中，只在内存中存在
        /// </summary>
        private double imageWidth = LCDImageWidth;
        /// <summary>
        /// 图片宽度
        /// </summary>
        public double ImageWidth
        {
            get { return imageWidth; }
            set
            {
                if (imageWidth == value)
                {
                    return;
                }
                imageWidth = value;
                OnPropertyChanged("ImageWidth");
            }
        }
        /// <summary>
        /// 这个没有写入到Config中，只在内存中存在
        /// </summary>
        private double imageHeight = LCDImageHeight;
        /// <summary>
        /// 图片高度
        /// </summary>
        public double ImageHeight
        {
            get { return imageHeight; }
            set
            {
                if (imageHeight == value)
                {
                    return;
                }
                imageHeight = value;
                OnPropertyChanged("ImageHeight");
            }
        }

        /// <summary>
        /// One-shot debounce timer shared by list edits and brightness changes. It calls
        /// PageChangedTimerCallback, which runs LaterAction.
        /// </summary>
        private System.Threading.Timer Timer;

        /// <summary>
        /// 每帧驻留时间
        /// </summary>
        private int switchTime = 10;

        public int SwitchTime
        {
            get
            {
                return switchTime;
            }

            set
            {
                if (switchTime == value)
                {
                    return;
                }

                switchTime = value;
                OnPropertyChanged("SwitchTime");
            }
        }
        /// <summary>
        /// 语言
        /// </summary>
        public int LCDLanguage;

        /// <summary>
        /// 灰度 (0-16)
        /// </summary>
        private int bri = 16;

        /// <summary>
        /// Kept only in memory: PageChanged and InitConfig don't touch it, so every new instance
        /// starts at 16 and LCDSettingChanged sends whatever value it holds.
        /// </summary>
        public int Bri
        {
            get { return bri; }
            set
            {
                if (bri == value)
                {
                    return;
                }
                bri = value;
                OnPropertyChanged("Bri");
            }
        }


        #endregion
        #region LCD 显示
        /// <summary>
        /// 显示列表
        /// </summary>
        private Dictionary<LCD2DisplayMode, CheckedBindingModel> allDisplayContent =
                new Dictionary<LCD2DisplayMode, CheckedBindingModel>()
                {
                    {LCD2DisplayMode.CPUTemperature,new CheckedBindingModel(){IsChecked=true} },
                    {LCD2DisplayMode.GPUTemperature,new CheckedBindingModel(){IsChecked=true} },
                    {LCD2DisplayMode.CPUUsage,new CheckedBindingModel(){IsChecked=true} },
                    {LCD2DisplayMode.RAM,new CheckedBindingModel(){IsChecked=true} },
                    {LCD2DisplayMode.GPUUsage,new CheckedBindingModel(){IsChecked=true} },
                    {LCD2DisplayMode.GraphicsMemory,new CheckedBindingModel(){IsChecked=true} },
                    {LCD2DisplayMode.Image,new CheckedBindingModel(){IsChecked=false} }
                };

        /// <summary>
        /// One entry per reading mode, keyed by the mode. IsChecked decides whether
        /// DisplayContentChanged keeps that mode in SingleDisplay, and every entry starts checked
        /// except Image.
        /// </summary>
        public Dictionary<LCD2DisplayMode, CheckedBindingModel> AllDisplayContent
        {
            get { return allDisplayContent; }
            set
            {
                if (Equals(allDisplayContent, value))
                {
                    return;
                }
                allDisplayContent = value;
                OnPropertyChanged("AllDisplayContent");
            }
        }

        /// <summary>
        /// 轮播显示目录
        /// </summary>
        private BindableCollection<ListBox_DisplayContentModel> singleDisplay =
            new BindableCollection<ListBox_DisplayContentModel>()
            {
                new ListBox_DisplayContentModel(LCD2DisplayMode.CPUTemperature),
                new ListBox_DisplayContentModel(LCD2DisplayMode.GPUTemperature),
                new ListBox_DisplayContentModel(LCD2DisplayMode.CPUUsage),
                new ListBox_DisplayContentModel(LCD2DisplayMode.RAM),
                new ListBox_DisplayContentModel(LCD2DisplayMode.GPUUsage),
                new ListBox_DisplayContentModel(LCD2DisplayMode.GraphicsMemory),
            };

        /// <summary>
        /// The carousel order, which is the order sent to the device. By default it holds the six
        /// readings that start checked, in dictionary order and without Image, so it agrees with
        /// AllDisplayContent before any config is read.
        /// </summary>
        public BindableCollection<ListBox_DisplayContentModel> SingleDisplay
        {
            get { return singleDisplay; }
            set
            {
                if (Equals(singleDisplay, value))
                {
                    return;
                }
                singleDisplay = value;
                OnPropertyChanged("SingleDisplay");
            }
        }
        /// <summary>
        /// One carousel row: the reading mode, whether it is the image page, and the thumbnail path
        /// shown for an image row. It implements INotifyPropertyChanged itself instead of deriving
        /// from a Stylet base.
        /// </summary>
        public class ListBox_DisplayContentModel : INotifyPropertyChanged
        {
            /// <summary>
            /// 显示内容
            /// </summary>
            private LCD2DisplayMode _displayContent;

            public LCD2DisplayMode DisplayContent
            {
                get { return _displayContent; }
                set
                {
                    if (_displayContent == value)
                    {
                        return;
                    }
                    _displayContent = value;
                    OnPropertyChanged(nameof(DisplayContent));
                }
            }

            public ListBox_DisplayContentModel(LCD2DisplayMode displayContent)
            {
                // IsImage is set only here, from the mode given; changing DisplayContent later
                // leaves IsImage as it was.
                if (displayContent == LCD2DisplayMode.Image)
                    IsImage = true;
                DisplayContent = displayContent;
            }

            /// <summary>
            /// Leaves DisplayContent at the enum's default value and IsImage false.
            /// </summary>
            public ListBox_DisplayContentModel()
            {
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// 是否是图片显示
            /// </summary>
            private bool _isImage;

            public bool IsImage
            {
                get { return _isImage; }
                set
                {
                    if (_isImage == value)
                    {
                        return;
                    }
                    _isImage = value;
                    OnPropertyChanged(nameof(IsImage));
                }
            }

            /// <summary>
            /// 预览图片路径
            /// </summary>
            private string _imagePath;

            public string ImagePath
            {
                get { return _imagePath; }
                set
                {
                    if (string.Equals(_imagePath, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    _imagePath = value;
                    OnPropertyChanged(nameof(ImagePath));
                }
            }

            protected void OnPropertyChanged(string propertyName)
            {
                // The handler is copied to a local first, so a subscriber removed on another
                // thread between the null check and the call can't cause a null reference.
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>
        /// 选择的图片
        /// </summary>
        private CusImage selectedCusImage;

        /// <summary>
        /// Image rows show this selection's ThumbnailPath; with no selection, the ?. operator gives
        /// those rows a null path.
        /// </summary>
        public CusImage SelectedCusImage
        {
            get { return selectedCusImage; }
            set
            {
                if (Equals(selectedCusImage, value))
                {
                    return;
                }
                selectedCusImage = value;
                OnPropertyChanged("SelectedCusImage");
            }
        }

        private string selectImageName;

        public string SelectImageName
        {
            get { return selectImageName; }
            private set
            {
                if (string.Equals(selectImageName, value, StringComparison.Ordinal))
                {
                    return;
                }
                selectImageName = value;
                OnPropertyChanged("SelectImageName");
            }
        }
        #endregion

        /// <summary>
        /// 图片编辑中
        /// </summary>
        private bool editImageing;

        public bool EditImageing
        {
            get { return editImageing; }
            set
            {
                if (editImageing == value)
                {
                    return;
                }
                editImageing = value;
                OnPropertyChanged("EditImageing");
            }
        }

        /// <summary>
        /// 上传进度
        /// </summary>
        private double uploadPercentage;

        public double UploadPercentage
        {
            get { return uploadPercentage; }
            set
            {
                if (uploadPercentage == value)
                {
                    return;
                }
                uploadPercentage = value;
                OnPropertyChanged("UploadPercentage");
            }
        }

        /// <summary>
        /// Built from the process working directory, not the executable's folder, so these paths
        /// change if the working directory changes.
        /// </summary>
        private readonly string SAVIConverter_ImagePath = Directory.GetCurrentDirectory() + @"\SAVIConverter\input.gif";
        private readonly string SAVIConverter_OutPath = Directory.GetCurrentDirectory() + @"\SAVIConverter\Bin\input.savi";

        private readonly string UploadImagePath = SpecialPath.DataRootDir + @"UploadImage.bmp";

        #region Field

        private ILCD2APIService LCD2APIService;

        private string ID;
        private IWindowManager windowManager;

        private bool _IsUploading;

        public bool IsUploading
        {
            get { return _IsUploading; }
            set
            {
                if (_IsUploading == value) return;
                else
                {
                    _IsUploading = value;
                    this.NotifyOfPropertyChange(nameof(IsUploading));
                }
            }
        }

        private bool loading;

        public bool Loading
        {
            get { return loading; }
            set
            {
                if (loading == value)
                {
                    return;
                }
                loading = value;
                OnPropertyChanged("Loading");
            }
        }

        public ImageClipModel ImageClipModel { get; } = new ImageClipModel();

        /// <summary>
        /// 添加图片对话框
        /// </summary>
        public void AddImageDialog()
        {
            var file = LCDImageUpload.PickImage();
            if (file != null)
            {
                SelectImageName = file;
                EditImageing = true;
            }
        }

        /// <summary>
        /// 取消编辑图片
        /// </summary>
        public void CancelEditImage()
        {
            SelectImageName = null;
            EditImageing = false;
        }

        /// <summary>
        /// 上传图片: cuts the placed picture to the screen's size, converts an animation, uploads
        /// it and makes it the picture page's image.
        /// </summary>
        public void UploadImage()
        {
            string source = SelectImageName;
            if (string.IsNullOrEmpty(source) || IsUploading) return;
            Task.Run(() =>
            {
                IsUploading = true;
                UploadPercentage = 0;
                try
                {
                    bool isAnimation = LCDImageUpload.IsGif(source);
                    string fileName = Guid.NewGuid().ToString().ToUpper();
                    string clipped = isAnimation ? SpecialPath.TempDir + fileName + ".gif" : UploadImagePath;
                    string thumbnail = SpecialPath.ThumbnailPath + ID + @"\LCD\" + fileName + (isAnimation ? ".gif" : ".png");
                    string error = LCDImageUpload.Clip(source, clipped, new System.Drawing.Size((int)ImageWidth, (int)ImageHeight), ImageClipModel, thumbnail, new System.Drawing.Size(LCDThumbnailWidth, LCDThumbnaileHeight));
                    string upload = isAnimation ? LCDImageUpload.ToSavi(clipped, SAVIConverter_ImagePath, "giftosavi.bat", SAVIConverter_OutPath) : clipped;
                    if (error != null || upload == null)
                    {
                        windowManager.ShowMessageBoxEx(error ?? Language.LCD4_BS0036);
                        return;
                    }
                    LCD2APIService.UploadImage(upload, isAnimation);
                    int result = LCDImageUpload.Follow(LCD2APIService.GetUploadResultInfo, percent => UploadPercentage = percent);
                    if (result > 0)
                    {
                        windowManager.ShowMessageBoxEx(LCDImageUpload.Failed(result));
                        return;
                    }
                    SelectedCusImage = new CusImage { IsAnimation = isAnimation, Name = fileName + (isAnimation ? ".savi" : ".bmp"), ThumbnailPath = thumbnail };
                    ImageChanged();
                    CancelEditImage();
                }
                catch (Exception e)
                {
                    logger.Error(e.ToString());
                }
                finally
                {
                    IsUploading = false;
                }
            });
        }

        private LCD2DisplayMode NewAddDisplayMode;

        /// <summary>
        /// False until InitConfig has run once. While it is false the change handlers return at
        /// once, so building the list from config sends nothing to the device; Handle also clears
        /// it briefly.
        /// </summary>
        private bool IsInited;

        private IEventAggregator eventAggregator;

        private ILogger logger;

        private IConfigManager<LCD2Config> configManager;
        #endregion

        public LCD2ViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory,
            string id,
            ILCD2APIService LCD2APIService)
        {
            this.eventAggregator = eventAggregator;
            configManager = configManagerFactory.CreateConfigManager<LCD2Config>(SpecialPath.GetConfigPath<LCD2Config>(id));
            // This subscription is what routes LanguageChangedEventMessage to Handle.
            eventAggregator.Subscribe(this);
            this.windowManager = windowManager;
            logger = logFactory.Create(GetType());
            Timer = new System.Threading.Timer(PageChangedTimerCallback);

            ID = id;
            this.LCD2APIService = LCD2APIService;

            // Subscribed once, to the collection that exists now. Every add, remove, move or clear
            // on it schedules a display-mode upload.
            SingleDisplay.CollectionChanged += DisplayCollectionChangedEventHandler;
        }
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!IsInited)
            {
                InitConfig();
                IsInited = true;
            }
        }
        public void Loaded()
        {
            if (!IsInited)
            {
                InitConfig();
                IsInited = true;
            }
        }

        /// <summary>
        /// Debounces list edits. Each event adds LCDSetDisplayModes to LaterAction once and restarts a
        /// 200 ms one-shot countdown. A burst, such as DisplayContentChanged removing three rows,
        /// therefore sends one SetDisplayModes call, 200 ms after the last edit.
        /// </summary>
        private void DisplayCollectionChangedEventHandler(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!IsInited) return;
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                //防止添加以后，没有选中新内容
                ListBox_DisplayContentModel startPulseMode = e.NewItems[0] as ListBox_DisplayContentModel;
                // Only the first new item is read; if it isn't a ListBox_DisplayContentModel, the
                // previous NewAddDisplayMode is kept.
                NewAddDisplayMode = startPulseMode == null ? NewAddDisplayMode : startPulseMode.DisplayContent;
            }
            LaterAction -= LCDSetDisplayModes;
            LaterAction += LCDSetDisplayModes;
            Timer.Change(200, Timeout.Infinite);
        }
        /// <summary>
        /// Brings SingleDisplay in line with the checkboxes. Every row of an unchecked mode is
        /// removed, and a checked mode with no row gets one appended at the end. Existing rows keep
        /// their positions, so unchecking then re-checking RAM turns CPUTemperature,
        /// GPUTemperature, CPUUsage, RAM, GPUUsage, GraphicsMemory into CPUTemperature,
        /// GPUTemperature, CPUUsage, GPUUsage, GraphicsMemory, RAM.
        /// </summary>
        public void DisplayContentChanged()
        {
            if (!IsInited) return;
            foreach (var item in AllDisplayContent)
            {
                if (!item.Value.IsChecked)
                {
                    // ToList takes a snapshot, so rows can be removed from SingleDisplay while the
                    // matches are iterated.
                    var source = SingleDisplay.Where(x => x.DisplayContent == item.Key).ToList();
                    if (source.Count() > 0)
                    {
                        foreach (var it in source)
                        {
                            SingleDisplay.Remove(it);
                        }
                    }
                }
                else
                {
                    var source = SingleDisplay.Where(x => x.DisplayContent == item.Key).ToList();
                    if (source.Count() <= 0)
                    {
                        var source2 = AllDisplayContent.Where(x => x.Key == item.Key).First();
                        var vm = new ListBox_DisplayContentModel(source2.Key);
                        // A new image row copies the current selection's thumbnail path, or null
                        // if nothing is selected.
                        if (source2.Key == LCD2DisplayMode.Image) vm.ImagePath = SelectedCusImage?.ThumbnailPath;
                        SingleDisplay.Add(vm);
                    }
                }
            }
        }


        /// <summary>
        /// Saves the config first, then points every image row at the current selection's
        /// thumbnail.
        /// </summary>
        private void ImageChanged()
        {
            if (!IsInited) return;
            PageChanged();
            foreach (var singleDisplay in SingleDisplay)
            {
                if (singleDisplay.DisplayContent == LCD2DisplayMode.Image)
                {
                    singleDisplay.ImagePath = SelectedCusImage?.ThumbnailPath;
                }
            }
        }
        #region Method
        /// <summary>
        /// Debounced with a longer 500 ms delay. LaterAction keeps each pending action once, so a
        /// list edit inside that window runs alongside the pending brightness update.
        /// </summary>
        public void BrightnessChanged()
        {
            if (!IsInited) return;
            LaterAction -= LCDSettingChanged;
            LaterAction += LCDSettingChanged;
            Timer.Change(500, Timeout.Infinite);
        }
        //计时器回调
        public void PageChangedTimerCallback(object state)
        {
            // This runs on a thread-pool thread, so the delegate it invokes is run on the UI
            // thread, where the list is edited.
            var action = Interlocked.Exchange(ref LaterAction, null);
            if (action != null)
            {
                Execute.OnUIThread(action);
            }
        }

        private System.Action LaterAction;

        public void LCDSwitchTimeChanged()
        {
            // The switch time is sent at once, without going through the timer.
            if (!IsInited) return;
            dravoLia.Lite.Utils.ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD2APIService.SetSwitchSetting(true, SwitchTime);
                PageChanged();
            });
        }

        #region 类库直接调用
        /// <summary>
        /// Has no IsInited check of its own; in this class it is only scheduled by
        /// DisplayCollectionChangedEventHandler, which checks first. The ordered modes are copied
        /// to a list before the service call, so the device gets the order the carousel had when
        /// the timer fired.
        /// </summary>
        private void LCDSetDisplayModes()
        {
            var _sd = SingleDisplay.Select(x => x.DisplayContent).ToList();
            dravoLia.Lite.Utils.ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD2APIService.SetDisplayModes(_sd);
                PageChanged();
            });
        }
        public void LCDEnableChanged()
        {
            if (!IsInited) return;
            dravoLia.Lite.Utils.ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD2APIService.Enable(IsEnableLCD);
                PageChanged();
            });
        }
        public void LCDSettingChanged()
        {
            if (!IsInited) return;
            dravoLia.Lite.Utils.ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                // Sends the language set in Handle together with the current brightness. The
                // following PageChanged saves the enable flag, switch time, image and order, but
                // not these two values.
                LCD2APIService.SetSetting(false, LCDLanguage, Bri, 0);
                PageChanged();
            });
        }
        #endregion
        #endregion

        #region InitConfig
        /// <summary>
        /// Copies saved values in a fixed order: enable flag, switch time, image, then the list, so
        /// image rows built below can already take the selected thumbnail. The list is rebuilt only
        /// when the saved one isn't null; otherwise the defaults stay.
        /// </summary>
        private void InitConfig()
        {
            try
            {
                IsEnableLCD = configManager.Config.IsEnableLCD;

                SwitchTime = configManager.Config.SwitchTime;

                SelectedCusImage = configManager.Config.SelectedCusImage;

                if (configManager.Config.SingleDisplay != null)
                {
                    // Every checkbox is cleared first and then set again only for modes in the
                    // saved list, so checkboxes and rows end up agreeing.
                    SingleDisplay.Clear();
                    foreach (var item in AllDisplayContent)
                    {
                        item.Value.IsChecked = false;
                    }
                    foreach (var item in configManager.Config.SingleDisplay)
                    {
                        // A saved mode missing from the dictionary still gets a row but no
                        // checkbox, and duplicates in the saved list become duplicate rows.
                        if (AllDisplayContent.ContainsKey(item))
                        {
                            AllDisplayContent[item].IsChecked = true;
                        }
                        var vm = new ListBox_DisplayContentModel(item);
                        if (vm.IsImage) vm.ImagePath = SelectedCusImage?.ThumbnailPath;
                        SingleDisplay.Add(vm);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception part-way through is only logged, and whatever was already copied
                // stays in place.
                logger.Error(e.ToString());
            }
        }

        /// <summary>
        /// Writes the enable flag, switch time, image and ordered mode list back to the config and
        /// saves it. Errors are caught and logged, so the caller's delegate still finishes
        /// normally.
        /// </summary>
        private void PageChanged()
        {
            try
            {
                configManager.Config.IsEnableLCD = IsEnableLCD;
                configManager.Config.SwitchTime = SwitchTime;
                configManager.Config.SelectedCusImage = SelectedCusImage;

                configManager.Config.SingleDisplay = SingleDisplay.Select(x => x.DisplayContent).ToList();

                configManager.SaveConfig();
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
        }

        #endregion
        /// <summary>
        /// Handles language switches published through the event aggregator. On the UI thread it
        /// sets SingleDisplay to null and back to the same instance, which raises two change
        /// notifications so bound views re-read the list. It also sets LCDLanguage to 1 for "zh-CN"
        /// and 0 for any other language. IsInited is cleared around this and restored in finally,
        /// after which LCDSettingChanged sends the settings. The task returned by
        /// Execute.OnUIThreadAsync is not awaited here.
        /// </summary>
        public void Handle(LanguageChangedEventMessage message)
        {
            var sss = IsInited;
            IsInited = false;
            try
            {
                Execute.OnUIThreadAsync(() =>
                {
                    var loss = SingleDisplay;
                    SingleDisplay = null;
                    SingleDisplay = loss;
                    if (message.CurrentLanguage == "zh-CN")
                    {
                        LCDLanguage = 1;
                    }
                    else
                    {
                        LCDLanguage = 0;
                    }
                });
            }
            finally
            {
                IsInited = sss;
                LCDSettingChanged();
            }
        }
    }
}
