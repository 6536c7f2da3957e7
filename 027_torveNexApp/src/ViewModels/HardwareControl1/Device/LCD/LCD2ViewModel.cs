/*
 * Drives one LCD device's settings and custom image from a WPF view: the enable switch,
 * brightness, the page switch time, the ordered list of display pages, and an uploaded picture or
 * GIF. InitConfig loads the saved per-device config once, when the view first loads. After that,
 * each user change is sent to an ILCD2APIService proxy. Most handlers then call PageChanged, which
 * writes the current state back to the config file. Display-list and brightness edits are
 * debounced: one shared Timer fires a queued LaterAction delegate on the UI thread. IsInited stops
 * all of this from running until the config has been loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using System.IO;

using torveNex.App.Utils;
using torveNex.Utils;
using torveNex.Contracts.LCD;
using torveNex.ConfigManager;
using EasyPipes;

namespace torveNex.App.ViewModels.HardwareControl1.Device.LCD
{
    using torveNex.App.BindingModels;
    using torveNex.App.EventMessages;
    using evreNia.Contracts.LCD;
    using MvvmDialogs;
    using Stylet;

    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Drawing;

    using Castle.Core.Logging;
    using MvvmDialogs.FrameworkDialogs.OpenFile;
    using System.Collections.Specialized;

    /// <summary>
    /// A Stylet screen that also receives LanguageChangedEventMessage, because the constructor
    /// subscribes it to the event aggregator.
    /// </summary>
    public class LCD2ViewModel : Screen, IHandle<LanguageChangedEventMessage>
    {
        /// <summary>
        /// LCD图片宽度
        /// </summary>
        private const int LCDImageWidth = 480;
        /// <summary>
        /// LCD图片高度
        /// </summary>
        private const int LCDImageHeight = 80;

        /// <summary>
        /// The thumbnail is half the LCD image size in each direction (240×40 against 480×80), so
        /// both keep the same 6:1 ratio. UploadImage passes this size to ClipImage.
        /// </summary>
        private const int LCDThumbnailWidth = 240;

        private const int LCDThumbnaileHeight = 40;

        /// <summary>
        /// The device id. It picks the config file, names the service Client, and names the
        /// thumbnail folder under SpecialPath.ThumbnailPath.
        /// </summary>
        private string ID;

        private bool _IsEnableLCD = true;

        public bool IsEnableLCD
        {
            get
            {
                return _IsEnableLCD;
            }

            set
            {
                if (_IsEnableLCD == value)
                    return;
                _IsEnableLCD = value;
                base.OnPropertyChanged(nameof(IsEnableLCD));
            }
        }

        /// <summary>
        /// Starts at the LCD width. UploadImage casts it to int to give the size of the clipped
        /// image.
        /// </summary>
        private double _ImageWidth = LCD2ViewModel.LCDImageWidth;

        public double ImageWidth
        {
            get
            {
                return _ImageWidth;
            }

            set
            {
                if (_ImageWidth == value)
                    return;
                _ImageWidth = value;
                base.OnPropertyChanged(nameof(ImageWidth));
            }
        }

        private double _ImageHeight = LCD2ViewModel.LCDImageHeight;

        public double ImageHeight
        {
            get
            {
                return _ImageHeight;
            }

            set
            {
                if (_ImageHeight == value)
                    return;
                _ImageHeight = value;
                base.OnPropertyChanged(nameof(ImageHeight));
            }
        }

        /// <summary>
        /// 切换时间：秒
        /// </summary>
        private int _SwitchTime = 10;

        /// <summary>
        /// Sent as the second argument of SetSwitchSetting and saved by PageChanged.
        /// </summary>
        public int SwitchTime
        {
            get
            {
                return _SwitchTime;
            }

            set
            {
                if (_SwitchTime == value)
                    return;
                _SwitchTime = value;
                base.OnPropertyChanged(nameof(SwitchTime));
            }
        }

        /// <summary>
        /// Created with only a callback, so it stays idle until Change is called. Each Change call
        /// restarts the countdown, so a burst of edits results in one callback after the last edit.
        /// </summary>
        private Timer Timer;

        /// <summary>
        /// Pending work for the timer callback. Callers remove and then re-add a handler, so each
        /// handler is queued at most once however many edits arrive before the timer fires.
        /// </summary>
        private Action LaterAction;

        #region LCD设置项
        /// <summary>
        /// 语言
        /// </summary>
        public int LCDLanguage = 0;

        /// <summary>
        /// 亮度
        /// </summary>
        private int _Bri = 16;
        /// <summary>
        /// Defaults to 16. It reaches the device only through LCDSettingChanged, which runs 500 ms
        /// after the last BrightnessChanged call.
        /// </summary>
        public int Bri
        {
            get
            {
                return _Bri;
            }

            set
            {
                if (_Bri == value)
                    return;
                _Bri = value;
                base.OnPropertyChanged(nameof(Bri));
            }
        }
        #endregion

        #region 显示内容 
        /// <summary>
        /// 存储全部的显示内容(不排序)
        /// </summary>
        private Dictionary<LCD2DisplayMode, CheckedBindingModel> _AllDisplayContent = new Dictionary<LCD2DisplayMode, CheckedBindingModel>
        {
            {LCD2DisplayMode.Time, new CheckedBindingModel(){IsChecked = true } },
            {LCD2DisplayMode.CpuTemperature, new CheckedBindingModel(){IsChecked = true } },
            {LCD2DisplayMode.GpuTemperature, new CheckedBindingModel(){IsChecked = true } },
            {LCD2DisplayMode.GpuFrequency, new CheckedBindingModel(){IsChecked = true } },
            {LCD2DisplayMode.CustomContent, new CheckedBindingModel(){IsChecked = true } },
            {LCD2DisplayMode.CpuFrequency, new CheckedBindingModel(){IsChecked = true } },
            {LCD2DisplayMode.Image, new CheckedBindingModel(){IsChecked = false } },
        };
        /// <summary>
        /// The checkbox state for each display mode. DisplayContentChanged compares it with
        /// SingleDisplay. Image is the only mode that starts unchecked, which matches its absence
        /// from the initial SingleDisplay.
        /// </summary>
        public Dictionary<LCD2DisplayMode, CheckedBindingModel> AllDisplayContent
        {
            get
            {
                return _AllDisplayContent;
            }

            set
            {
                if (Equals(_AllDisplayContent, value))
                    return;
                _AllDisplayContent = value;
                base.OnPropertyChanged(nameof(AllDisplayContent));
            }
        }
        /// <summary>
        /// The order of this collection is the page order sent to SetDisplayModes and saved as
        /// SingleDisplay in the config. The six default entries are the six modes checked by
        /// default.
        /// </summary>
        private BindableCollection<ListBox_DisplayContentModel> _SingleDisplay = new BindableCollection<ListBox_DisplayContentModel>
        {
            new ListBox_DisplayContentModel{DisplayContent = LCD2DisplayMode.Time },
            new ListBox_DisplayContentModel{DisplayContent = LCD2DisplayMode.CpuTemperature },
            new ListBox_DisplayContentModel{DisplayContent = LCD2DisplayMode.GpuTemperature },
            new ListBox_DisplayContentModel{DisplayContent = LCD2DisplayMode.GpuFrequency },
            new ListBox_DisplayContentModel{DisplayContent = LCD2DisplayMode.CustomContent },
            new ListBox_DisplayContentModel{DisplayContent = LCD2DisplayMode.CpuFrequency },
        };
        /// <summary>
        /// 自定义显示内容
        /// </summary>
        public BindableCollection<ListBox_DisplayContentModel> SingleDisplay
        {
            get
            {
                return _SingleDisplay;
            }

            set
            {
                if (Equals(_SingleDisplay, value))
                    return;
                _SingleDisplay = value;
                base.OnPropertyChanged(nameof(SingleDisplay));
            }
        }

        /// <summary>
        /// Its ThumbnailPath is copied into every Image entry of SingleDisplay, and PageChanged
        /// saves it with the config.
        /// </summary>
        private CusImage _SelectedCusImage;

        /// <summary>
        /// 选中的自定义图片
        /// </summary>
        public CusImage SelectedCusImage
        {
            get
            {
                return _SelectedCusImage;
            }

            set
            {
                if (Equals(_SelectedCusImage, value))
                    return;
                _SelectedCusImage = value;
                base.OnPropertyChanged(nameof(SelectedCusImage));
            }
        }
        #endregion

        #region 自定义图片设置
        private string _SelectImageName;
        /// <summary>
        /// The full path chosen in the open-file dialog, or a packaged resource path after
        /// CancelEditImage. UploadImage reads it as the clip source and to decide whether the image
        /// is a GIF.
        /// </summary>
        public string SelectImageName
        {
            get
            {
                return _SelectImageName;
            }

            private set
            {
                if (string.Equals(_SelectImageName, value, StringComparison.Ordinal))
                    return;
                _SelectImageName = value;
                base.OnPropertyChanged(nameof(SelectImageName));
            }
        }

        /// <summary>
        /// Set to true once a file has been picked, and back to false by CancelEditImage.
        /// </summary>
        private bool _EditImageing = false;

        /// <summary>
        /// 正在剪裁图片
        /// </summary>
        public bool EditImageing
        {
            get
            {
                return _EditImageing;
            }

            set
            {
                if (_EditImageing == value)
                    return;
                _EditImageing = value;
                base.OnPropertyChanged(nameof(EditImageing));
            }
        }

        /// <summary>
        /// 上传百分比
        /// </summary>
        private double _UploadPercentage;

        /// <summary>
        /// During upload it is written on the UI thread, from the percent reported by each poll.
        /// </summary>
        public double UploadPercentage
        {
            get
            {
                return _UploadPercentage;
            }

            set
            {
                if (_UploadPercentage == value)
                    return;
                _UploadPercentage = value;
                base.OnPropertyChanged(nameof(UploadPercentage));
            }
        }

        /// <summary>
        /// 是否正在上传
        /// </summary>
        private bool _IsUploading;
        public bool IsUploading
        {
            get
            {
                return _IsUploading;
            }

            set
            {
                if (_IsUploading == value)
                    return;
                _IsUploading = value;
                this.NotifyOfPropertyChange(nameof(IsUploading));
            }
        }

        /// <summary>
        /// 正在加载并转换
        /// </summary>
        private bool _Loading = false;

        /// <summary>
        /// 正在加载并转换
        /// </summary>
        public bool Loading
        {
            get
            {
                return _Loading;
            }

            set
            {
                if (_Loading == value)
                    return;
                _Loading = value;
                base.OnPropertyChanged(nameof(Loading));
            }
        }

        /// <summary>
        /// Supplies the scale, translation and rotation that UploadImage passes to ClipImage.
        /// </summary>
        private ImageClipModel _ImageClipModel = new ImageClipModel();

        public ImageClipModel ImageClipModel
        {
            get
            {
                return _ImageClipModel;
            }

            set
            {
                if (Equals(_ImageClipModel, value))
                    return;
                _ImageClipModel = value;
                base.OnPropertyChanged(nameof(ImageClipModel));
            }
        }
        #endregion // 自定义图片设置

        /// <summary>
        /// Holds the display mode of the most recently added SingleDisplay entry.
        /// </summary>
        private LCD2DisplayMode NewAddDisplayMode;

        /// <summary>
        /// False until InitConfig has run. Every handler that talks to the device returns early
        /// while it is false.
        /// </summary>
        private bool IsInited = false;

        private readonly IDialogService DialogService = new DialogService();

        /// <summary>
        /// LCD驱动API服务
        /// </summary>
        private static Client ClientLCDDevice;
        /// <summary>
        /// A proxy obtained from the Client built in the constructor. Every device command goes
        /// through it, wrapped in ExceptionTool.ServiceFuncExcute.
        /// </summary>
        private ILCD2APIService LCD2APIService;
        private IWindowManager windowManager;
        private IEventAggregator eventAggregator;

        /// <summary>
        /// Fixed input location for animated images. Calc overwrites this file and then runs the
        /// batch file. The result is uploaded from SAVIConverter_OutPath.
        /// </summary>
        private readonly string SAVIConverter_ImagePath = Directory.GetCurrentDirectory() + @"\SAVIConverter\input.gif";

        private readonly string SAVIConverter_OutPath = Directory.GetCurrentDirectory() + @"\SAVIConverter\Bin\input.savi";

        /// <summary>
        /// Calc writes still images here, in the format produced by ImageHelper.ToBMP565, and
        /// UploadImagePath is the path handed to UploadImage for them.
        /// </summary>
        private readonly string UploadImagePath = SpecialPath.DataRootDir + "UploadImage.bmp";

        private ILogger logger;
        private IConfigManager<LCD2Config> configManager;
        /// <summary>
        /// The Client name joins a fixed prefix with the device id, so each device gets its own
        /// service endpoint.
        /// </summary>
        public LCD2ViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, string id)
        {
            this.eventAggregator = eventAggregator;
            configManager = configManagerFactory.CreateConfigManager<LCD2Config>(SpecialPath.GetConfigPath<LCD2Config>(id));
            eventAggregator.Subscribe(this);
            this.windowManager = windowManager;
            logger = logFactory.Create(GetType());
            Timer = new Timer(this.PageChangedTimerCallback);
            ID = id;
            ClientLCDDevice = new Client("torveNex.LCDService." + id);
            LCD2APIService = ClientLCDDevice.GetServiceProxy<ILCD2APIService>();

            // The handler is attached after the default items exist, so building the collection
            // does not trigger it. Later edits made by InitConfig reach it while IsInited is still
            // false and are ignored.
            SingleDisplay.CollectionChanged += DisplayCollectionChangedEventHandler;
        }

        /// <summary>
        /// OnViewLoaded and Loaded both guard on IsInited. Whichever runs first loads the config,
        /// and the other does nothing.
        /// </summary>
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
        /// 显示内容改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisplayCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes made while loading or refreshing the language are not sent to the device.
            if (!IsInited)
            {
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first item of an Add is recorded.
                var item = e.NewItems[0] as ListBox_DisplayContentModel;
                if (item != null)
                {
                    NewAddDisplayMode = item.DisplayContent;
                }
            }
            LaterAction -= LCDSetDisplayModes;
            LaterAction += LCDSetDisplayModes;
            // A due time of 200 ms with period -1 makes the timer fire once. Each further change
            // within 200 ms pushes the send back, so several adds and removes become one
            // SetDisplayModes call.
            Timer.Change(200, -1);
        }

        /// <summary>
        /// 显示内容改变
        /// </summary>
        public void DisplayContentChanged()
        {
            if (!IsInited)
            {
                return;
            }

            // Brings SingleDisplay in line with the checkboxes. Unchecked modes are removed,
            // checked modes that are missing are appended at the end, and entries already present
            // keep their order. For example, unchecking GpuTemperature removes that entry; the
            // CollectionChanged handler then schedules SetDisplayModes with the remaining five
            // modes.
            foreach (var item in AllDisplayContent)
            {
                var Key = item.Key;
                if (!item.Value.IsChecked)
                {
                    var deletedItems = SingleDisplay.Where(x => x.DisplayContent == Key).ToList();
                    if (deletedItems.Count() > 0)
                    {
                        foreach (var del in deletedItems)
                            SingleDisplay.Remove(del);
                    }
                }
                else
                {
                    if (SingleDisplay.Where(x => x.DisplayContent == Key).ToList().Count() <= 0)
                    {
                        ListBox_DisplayContentModel addDisplay = new ListBox_DisplayContentModel(Key);

                        if (Key == LCD2DisplayMode.Image)
                        {
                            // With no image selected yet, the new Image entry gets a null path.
                            addDisplay.ImagePath = SelectedCusImage?.ThumbnailPath;
                        }

                        SingleDisplay.Add(addDisplay);
                    }
                }
            }
        }


        /// <summary>
        /// Saves the config first, so the new SelectedCusImage is stored, then points every Image
        /// entry at the new thumbnail.
        /// </summary>
        private void ImageChanged ()
        {
            if (!IsInited)
            {
                return;
            }

            PageChanged();
            foreach (var item in SingleDisplay)
            {
                if (item.DisplayContent == LCD2DisplayMode.Image)
                {
                    item.ImagePath = SelectedCusImage?.ThumbnailPath;
                }
            }
        }

        /// <summary>
        /// 添加图片对话框
        /// </summary>
        public void AddImageDialog()
        {
            OpenFileDialogSettings openFileDialogSettings = new OpenFileDialogSettings
            {
                Filter = @"Image|*.jpg;*.png;*.gif;*.jpeg;*.bmp",
                Multiselect = false
            };

            // The dialog returns a nullable bool, so both false and null count as cancelled.
            if (DialogService.ShowOpenFileDialog(this, openFileDialogSettings) == true)
            {
                SelectImageName = openFileDialogSettings.FileName;
                EditImageing = true;
            }
        }

        /// <summary>
        /// 取消编辑图片
        /// </summary>
        public void CancelEditImage()
        {
            // Resets the editor source to a packaged resource path and leaves edit mode.
            // UploadImage calls this after a successful upload.
            SelectImageName = "/Resource/Images/logo.ico";
            EditImageing = false;
            GC.Collect ();
        }

        /// <summary>
        /// Converts the clipped image into the format the device receives and returns false after
        /// showing the exception text. On false, UploadImage stops before calling the service. The
        /// animated branch blocks until the batch process exits. The still branch disposes the
        /// loaded Image once ToBMP565 has written UploadImagePath.
        /// </summary>
        private bool Calc(string filePath, bool isAnimate)
        {
            try
            {
                if (isAnimate)
                {
                    File.Copy(filePath, SAVIConverter_ImagePath, true);
                    string file = Directory.GetCurrentDirectory() + @"\SAVIConverter\giftosavi.bat";
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = file,
                        WorkingDirectory = Directory.GetCurrentDirectory() + @"\SAVIConverter\",
                        UseShellExecute = false,
                        CreateNoWindow = true
                    };
                    using (System.Diagnostics.Process myprocess = System.Diagnostics.Process.Start(startInfo))
                    {
                        myprocess.WaitForExit();
                    }
                }
                else
                {
                    using (var uploadImage = System.Drawing.Image.FromFile(filePath))
                    {
                        ImageHelper.ToBMP565(uploadImage, UploadImagePath);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                WindowManagerEx.ShowMessageBoxEx(windowManager, e.ToString(), "", MessageBoxButton.OK);
                return false;
            }
        }

        /// <summary>
        /// 上传图片
        /// </summary>
        public async void UploadImage()
        {
            // The whole upload runs on a thread-pool thread. Property changes are raised from
            // there, except progress and error messages, which are marshalled with
            // Execute.OnUIThreadSync.
            await Task.Run(() =>
            {
                bool isAnimation;
                //开始上传，重置进度条
                this.UploadPercentage = 0;
                System.Threading.Thread.Sleep(250);
                Loading = true;

                // One uppercase GUID names three files. For a GIF they are Temp\<GUID>.gif (the
                // clip), the recorded name <GUID>.savi, and the thumbnail <GUID>.gif. For anything
                // else they are Temp\<GUID>.bmp, <GUID>.bmp, and a <GUID>.png thumbnail.
                string fileName = Guid.NewGuid().ToString().ToUpper();
                string revamp = "";
                string dec = SpecialPath.ThumbnailPath + ID + "\\LCD\\";
                try
                {
                    // Status 1 announces the upload to other subscribers. The finally block
                    // publishes 0 on every exit, including the early returns.
                    eventAggregator.Publish(new LCDUploadImageEventMessage { UploadStatus = 1 });

                    isAnimation = false;
                    if (!Directory.Exists(dec))
                    {
                        Directory.CreateDirectory(dec);
                    }
                    if (!Directory.Exists(SpecialPath.TempDir))
                    {
                        Directory.CreateDirectory(SpecialPath.TempDir);
                    }
                    dec += fileName;

                    isAnimation = ImageHelper.IsGif(SelectImageName);
                    string _uploadImagePath = "";
                    if (isAnimation)
                    {
                        isAnimation = true;
                        revamp = SpecialPath.TempDir + fileName + ".gif";
                        fileName += ".savi";
                        dec += ".gif";
                    }
                    else
                    {
                        revamp = SpecialPath.TempDir + fileName + ".bmp";
                        fileName += ".bmp";
                        dec += ".png";
                    }

                    System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                    sw.Restart();

                    // Writes the clipped image to revamp at ImageWidth×ImageHeight (480×80 by
                    // default) and a 240×40 thumbnail to dec, using the user's scale, offset and
                    // rotation.
                    Utils.Utils.ClipImage(new ClipParam
                    {
                        SrcImagePath = SelectImageName,
                        DstImagePath = revamp,
                        DstSize = new Size((int)ImageWidth, (int)ImageHeight),
                        Scale = ImageClipModel.Scale,
                        TranslateX = ImageClipModel.TranslateX,
                        TranslateY = ImageClipModel.TranslateY,
                        Rotate = ImageClipModel.Rotate,
                        ThumbnailPath = dec,
                        ThumbnaiSize = new Size(LCDThumbnailWidth, LCDThumbnaileHeight)
                    });
                    GC.Collect();
                    if (isAnimation)
                    {
                        _uploadImagePath = SAVIConverter_OutPath;
                    }
                    else
                    {
                        _uploadImagePath = UploadImagePath;
                    }
                    if (!Calc(revamp, isAnimation))
                    {
                        return;
                    }

                    // ServiceFuncExcute returns false when the call throws. The method then
                    // returns, and finally still resets the flags and deletes the temp file.
                    if (!ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                    {
                        LCD2APIService.UploadImage(_uploadImagePath, isAnimation);
                    }))
                    {
                        return;
                    }

                    // Switches the view from the loading state to the progress state before
                    // polling starts.
                    IsUploading = true;
                    Loading = false;
                    UploadResultInfo ret;
                    // Polls every 300 ms. A negative UploadResult keeps the loop going, zero falls
                    // through to success, and a positive value is an error code. ret is reset
                    // before each call, and a failed call ends the upload.
                    do
                    {
                        Thread.Sleep(300);
                        ret = default;
                        if (!ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                        {
                            ret = LCD2APIService.GetUploadResultInfo();
                        }))
                        {
                            return;
                        }
                        Execute.OnUIThreadSync(() =>
                        {
                            UploadPercentage = ret.UploadPercent;
                        });

                    } while (ret.UploadResult < 0);

                    // Codes 1 to 9 map to specific localized messages. Any other positive code
                    // shows the generic message with the number appended: code 12 gives LCD_MS0011
                    // followed by "：Code:12".
                    if (ret.UploadResult > 0)
                    {
                        Execute.OnUIThreadSync(() =>
                        {
                            string errMessage;
                            switch (ret.UploadResult)
                            {
                                case 1:
                                    errMessage = Language.LCD_MS0012;
                                    break;
                                case 2:
                                    errMessage = Language.LCD_MS0013;
                                    break;
                                case 3:
                                    errMessage = Language.LCD_MS0004;
                                    break;
                                case 4:
                                    errMessage = Language.LCD_MS0014;
                                    break;
                                case 5:
                                    errMessage = Language.LCD_MS0015;
                                    break;
                                case 6:
                                    errMessage = Language.LCD_MS0006;
                                    break;
                                case 7:
                                    errMessage = Language.LCD_MS0016;
                                    break;
                                case 8:
                                    errMessage = Language.LCD_MS0017;
                                    break;
                                case 9:
                                    errMessage = Language.LCD_MS0018;
                                    break;
                                default:
                                    errMessage = Language.LCD_MS0011 + "：Code:" + ret.UploadResult.ToString();
                                    break;
                            }
                            WindowManagerEx.ShowMessageBoxEx(windowManager, errMessage, "", MessageBoxButton.OK);
                            logger.Info(errMessage);
                        });

                        return;
                    }
                    // Deletes every other file in this device's thumbnail folder, compared without
                    // regard to case, and ignores files that cannot be deleted. Usually only the
                    // new thumbnail remains.
                    foreach (var oldThumbnail in Directory.GetFiles(Path.GetDirectoryName(dec)))
                    {
                        if (string.Equals(oldThumbnail, dec, StringComparison.OrdinalIgnoreCase))
                            continue;
                        try
                        {
                            File.Delete(oldThumbnail);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Name carries the .savi or .bmp name, while ThumbnailPath carries the .gif or
                    // .png thumbnail.
                    SelectedCusImage = new CusImage
                    {
                        IsAnimation = isAnimation,
                        Name = fileName,
                        ThumbnailPath = dec
                    };
                    // ImageChanged saves the config with the new image, and CancelEditImage then
                    // closes the editor.
                    ImageChanged();
                    CancelEditImage();
                }
                catch (Exception e)
                {
                    logger.Error(e.ToString());
                    WindowManagerEx.ShowMessageBoxEx(windowManager, e.ToString(), "", MessageBoxButton.OK);
                    return;
                }
                finally
                {
                    Loading = false;
                    IsUploading = false;

                    eventAggregator.Publish(new LCDUploadImageEventMessage { UploadStatus = 0 });

                    try
                    {
                        // Removes the clipped temp file whatever the outcome. Failures are
                        // swallowed, so cleanup can never replace the original error.
                        System.IO.File.Delete(revamp);
                    }
                    catch (Exception)
                    {
                    }
                }

            });
        }

        /// <summary>
        /// 亮度改变
        /// </summary>
        public void BrightnessChanged()
        {
            if (!IsInited)
            {
                return;
            }
            // Shares the timer with the display-list handler. A brightness change 100 ms after a
            // list edit moves both to 500 ms after the brightness change, and the callback then
            // runs both handlers in one batch.
            LaterAction -= LCDSettingChanged;
            LaterAction += LCDSettingChanged;
            Timer.Change(500, -1);
        }

        /// <summary>
        /// Runs on a thread-pool thread when the timer fires.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            // Takes and clears the queued delegate in one atomic step. A handler queued after this
            // point waits for the next firing and is neither lost nor run twice. The batch is then
            // run on the UI thread.
            Action action = Interlocked.Exchange(ref LaterAction, null);
            if (action != null)
                Execute.OnUIThread(action);
        }

        /// <summary>
        /// 设置切屏时间
        /// </summary>
        public void LCDSwitchTimeChanged()
        {
            if (!IsInited)
            {
                return;
            }
            // Sent at once, without the debounce. PageChanged is inside the wrapped call, so a
            // SetSwitchSetting that throws skips the save.
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD2APIService.SetSwitchSetting(true, SwitchTime);
                PageChanged();
            });
        }

        /// <summary>
        /// 设置自定义显示选项方法
        /// </summary>
        private void LCDSetDisplayModes()
        {
            // The mode list is copied before the service call so the device receives the current
            // page order.
            List<LCD2DisplayMode> _sd = SingleDisplay.Select(x => x.DisplayContent).ToList();

            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD2APIService.SetDisplayModes(_sd);
                PageChanged();

            });
        }

        /// <summary>
        /// LCD开关改变
        /// </summary>
        public void LCDEnableChanged()
        {
            if (!IsInited)
            {
                return;
            }
            // Sent at once. The config is saved only if Enable does not throw.
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD2APIService.Enable(IsEnableLCD);
                PageChanged();
            });
        }

        /// <summary>
        /// LCD设置改变
        /// </summary>
        public void LCDSettingChanged()
        {
            if (!IsInited)
            {
                return;
            }
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                // Sends the language and brightness. Both flags come from fields that are not part
                // of the config written by PageChanged.
                LCD2APIService.SetSetting(false, LCDLanguage, Bri, 0);
                PageChanged();
            });
        }

        /// <summary>
        /// 读取配置文件
        /// </summary>
        private void InitConfig()
        {
            try
            {
                IsEnableLCD = configManager.Config.IsEnableLCD;
                SwitchTime = configManager.Config.SwitchTime;
                SelectedCusImage = configManager.Config.SelectedCusImage;
                // The saved page list replaces the defaults only when the config has one;
                // otherwise the initial six entries and checkboxes stay. Every checkbox is cleared
                // first, then each saved mode is re-checked and re-added in saved order. A mode
                // without a checkbox is still added to the list.
                if (configManager.Config.SingleDisplay != null)
                {
                    SingleDisplay.Clear();
                    foreach (var item in AllDisplayContent)
                    {
                        item.Value.IsChecked = false;
                    }
                    foreach (var display in configManager.Config.SingleDisplay)
                    {
                        if (AllDisplayContent.ContainsKey(display))
                        {
                            AllDisplayContent[display].IsChecked = true;
                        }
                        ListBox_DisplayContentModel listBox_Display = new ListBox_DisplayContentModel(display);

                        if (listBox_Display.IsImage)
                        {
                            listBox_Display.ImagePath = SelectedCusImage?.ThumbnailPath;
                        }

                        SingleDisplay.Add(listBox_Display);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
        }

        /// <summary>
        /// 状态改变 存储配置文件
        /// </summary>
        private void PageChanged()
        {
            // Writes the enable flag, switch time, selected image and page order into the config
            // and saves it. Errors are logged only, so the last saved file stays on disk.
            try
            {
                configManager.Config.IsEnableLCD = IsEnableLCD;
                configManager.Config.SwitchTime = SwitchTime;
                configManager.Config.SelectedCusImage = SelectedCusImage;
                configManager.Config.SingleDisplay = this.SingleDisplay.Select(x => x.DisplayContent).ToList();
                configManager.SaveConfig();
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
        }

        /// <summary>
        /// 显示项
        /// </summary>
        public class ListBox_DisplayContentModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Raised by NotifyPropertyChanged so list items update in the view one at a time.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            private LCD2DisplayMode _DisplayContent;

            public LCD2DisplayMode DisplayContent
            {
                get
                {
                    return _DisplayContent;
                }

                set
                {
                    if (_DisplayContent == value)
                        return;
                    _DisplayContent = value;
                    NotifyPropertyChanged();
                }
            }

            /// <summary>
            /// Only the Image mode is flagged as an image entry. This lets InitConfig and the view
            /// tell it apart from the text pages.
            /// </summary>
            public ListBox_DisplayContentModel(LCD2DisplayMode displayContent)
            {
                if (displayContent == LCD2DisplayMode.Image)
                {
                    this.IsImage = true;
                }

                this.DisplayContent = displayContent;
            }

            /// <summary>
            /// Used by the collection initializers, which set DisplayContent afterwards, so IsImage
            /// stays false there.
            /// </summary>
            public ListBox_DisplayContentModel()
            {
            }

            private bool _IsImage;

            public bool IsImage
            {
                get
                {
                    return _IsImage;
                }

                set
                {
                    if (_IsImage == value)
                        return;
                    _IsImage = value;
                    NotifyPropertyChanged();
                }
            }

            private string _ImagePath;

            public string ImagePath
            {
                get
                {
                    return _ImagePath;
                }

                set
                {
                    if (string.Equals(_ImagePath, value, StringComparison.Ordinal))
                        return;
                    _ImagePath = value;
                    NotifyPropertyChanged();
                }
            }

            /// <summary>
            /// CallerMemberName fills in the calling property's name when no argument is given.
            /// </summary>
            protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Clears IsInited for the duration so the refresh sends nothing to the device. Setting
        /// SingleDisplay to null and back to the same collection raises two change notifications,
        /// which makes bound views read the list again. The finally block restores the flag and
        /// calls LCDSettingChanged. That call sends the new language only if the view had already
        /// been initialised.
        /// </summary>
        public void Handle(LanguageChangedEventMessage message)
        {
            var isInit = this.IsInited;
            this.IsInited = false;
            try
            {
                var dis = SingleDisplay;
                this.SingleDisplay = null;
                this.SingleDisplay = dis;

                // The simplified Chinese culture gives language 1, and every other culture gives
                // 0.
                if (message.CurrentLanguage == "zh-CN")
                {
                    this.LCDLanguage = 1;//简体中文
                }
                else
                {
                    this.LCDLanguage = 0;//英文
                }
            }
            finally
            {
                this.IsInited = isInit;
                this.LCDSettingChanged();
            }
        }
    }
}
