/*
 * Keeps the settings of one LCD device in step across three places: the bound properties the view
 * edits, a per-device config file, and a device service proxy reached through a client whose name
 * ends in the device id. Load happens once: InitConfig copies the config into the properties, and
 * the IsInited and ViewLoad flags then let the change handlers act. Most handlers call PageChanged
 * to write every property back to the config and then send one setting to the service. Frequent
 * changes are batched in LaterAction and run on the UI thread after a one-shot timer delay.
 * UploadImage crops and converts the selected picture on a thread-pool thread, uploads it, polls
 * until the service reports a result, and then records the image in CusImages.
 */
using EasyPipes;
using evreNia.Contracts.LCD;
using torveNex.App.BindingModels;
using torveNex.App.Controls;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.ConfigManager;
using torveNex.Contracts.LCD;
using torveNex.Utils;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using Stylet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace torveNex.App.ViewModels.HardwareControl1.Device.LCD
{
    public class LCD3ViewModel : Screen, IHandle<LanguageChangedEventMessage>
    {
        /// <summary>
        /// Slot names for uploaded images, six in all. That count matches the limit of six used for
        /// CusImages in InitConfig, UploadImage and DeleteImage. UploadImage takes the first slot
        /// name that no current image name contains.
        /// </summary>
        private static string[] _ImageNames = new string[] { "img1", "img2", "img3", "img4", "img5", "img6" };
        /// <summary>
        /// Crop size used by UploadImage. IsSingleDisplayChanged switches ImageWidth and
        /// ImageHeight between 480x128 for a single display and 240x128 for a double display.
        /// </summary>
        private const int LCDSingleDisplayImageWidth = 480;
        private const int LCDSingleDisplayImageHeight = 128;
        private const int LCDDoubleDislpayImageWidth = 240;
        private const int LCDDoubleDislpayImageHeight = 128;
        /// <summary>
        /// Size of the preview that ClipImage writes next to each cropped image; display lists show
        /// these previews for the image mode.
        /// </summary>
        private const int LCDThumbnailWidth = 128;
        private const int LCDThumbnaileHeight = 32;

        public int BackgroundOpacity
        {
            get => backgroundOpacity;
            set
            {
                if (backgroundOpacity == value)
                {
                    return;
                }

                backgroundOpacity = value;
                OnPropertyChanged(nameof(BackgroundOpacity));
            }
        }

        public bool IsEnableLCD
        {
            get => isEnableLCD;
            set
            {
                if (isEnableLCD == value)
                {
                    return;
                }

                isEnableLCD = value;
                OnPropertyChanged(nameof(IsEnableLCD));
            }
        }

        public int ScreenDir
        {
            get => screenDir;
            set
            {
                if (screenDir == value)
                {
                    return;
                }

                screenDir = value;
                OnPropertyChanged(nameof(ScreenDir));
            }
        }


        public bool IsSingleDisplay
        {
            get => isSingleDisplay;
            set
            {
                if (isSingleDisplay == value)
                {
                    return;
                }

                isSingleDisplay = value;
                OnPropertyChanged(nameof(IsSingleDisplay));
            }
        }

        public double ImageWidth
        {
            get => imageWidth;
            set
            {
                if (imageWidth == value)
                {
                    return;
                }

                imageWidth = value;
                OnPropertyChanged(nameof(ImageWidth));
            }
        }

        public double ImageHeight
        {
            get => imageHeight;
            set
            {
                if (imageHeight == value)
                {
                    return;
                }

                imageHeight = value;
                OnPropertyChanged(nameof(ImageHeight));
            }
        }


        public int Bri
        {
            get => bri;
            set
            {
                if (bri == value)
                {
                    return;
                }

                bri = value;
                OnPropertyChanged(nameof(Bri));
            }
        }

        public int SwitchTime
        {
            get => switchTime;
            set
            {
                if (switchTime == value)
                {
                    return;
                }

                switchTime = value;
                OnPropertyChanged(nameof(SwitchTime));
            }
        }

        public bool IsShowCusText
        {
            get => isShowCusText;
            set
            {
                if (isShowCusText == value)
                {
                    return;
                }

                isShowCusText = value;
                OnPropertyChanged(nameof(IsShowCusText));
            }
        }

        public string CusText
        {
            get => cusText;
            set
            {
                if (string.Equals(cusText, value, StringComparison.Ordinal))
                {
                    return;
                }

                cusText = value;
                OnPropertyChanged(nameof(CusText));
            }
        }

        public int FontSize
        {
            get => fontSize;
            set
            {
                if (fontSize == value)
                {
                    return;
                }

                fontSize = value;
                OnPropertyChanged(nameof(FontSize));
            }
        }

        public System.Windows.Media.Color FontColor
        {
            get => fontColor;
            set
            {
                if (System.Windows.Media.Color.Equals(fontColor, value))
                {
                    return;
                }

                fontColor = value;
                OnPropertyChanged(nameof(FontColor));
            }
        }

        public double UploadPercentage
        {
            get => uploadPercentage;
            set
            {
                if (uploadPercentage == value)
                {
                    return;
                }

                uploadPercentage = value;
                OnPropertyChanged(nameof(UploadPercentage));
            }
        }

        public bool IsUploading
        {
            get => _IsUploading;
            set
            {
                if (_IsUploading == value)
                {
                    return;
                }

                _IsUploading = value;
                NotifyOfPropertyChange(() => IsUploading);
            }
        }


        /// <summary>
        /// Check state of every display mode. DisplayContentChanged makes the three display lists
        /// follow it: unchecked modes are removed from all three lists, and checked modes are added
        /// where missing.
        /// </summary>
        public Dictionary<LCD3DisplayMode, CheckedBindingModel> AllDisplayContent
        {
            get => allDisplayContent;
            set
            {
                if (Equals(allDisplayContent, value))
                {
                    return;
                }

                allDisplayContent = value;
                OnPropertyChanged(nameof(AllDisplayContent));
            }
        }

        /// <summary>
        /// Ordered list of modes for the single display. LCDSetDisplayModes and PageChanged send
        /// and store this order as it stands.
        /// </summary>
        public ObservableCollection<ListBox_DisplayContentModel> SingleDisplay
        {
            get => singleDisplay;
            set
            {
                if (Equals(singleDisplay, value))
                {
                    return;
                }

                singleDisplay = value;
                OnPropertyChanged(nameof(SingleDisplay));
            }
        }
        /// <summary>
        /// Left half of the double display. Together with DoubleDisplayRight it holds each checked
        /// mode once; DisplayContentChanged adds new modes to this side.
        /// </summary>
        public ObservableCollection<ListBox_DisplayContentModel> DoubleDisplayLeft
        {
            get => doubleDisplayLeft;
            set
            {
                if (Equals(doubleDisplayLeft, value))
                {
                    return;
                }

                doubleDisplayLeft = value;
                OnPropertyChanged(nameof(DoubleDisplayLeft));
            }
        }
        public ObservableCollection<ListBox_DisplayContentModel> DoubleDisplayRight
        {
            get => doubleDisplayRight;
            set
            {
                if (Equals(doubleDisplayRight, value))
                {
                    return;
                }

                doubleDisplayRight = value;
                OnPropertyChanged(nameof(DoubleDisplayRight));
            }
        }

        /// <summary>
        /// Stays unchanged when the image it holds is deleted. SelectedCusImageChanged is the
        /// handler that pushes a new selection to the device.
        /// </summary>
        public CusImage SelectedCusImage
        {
            get => selectedCusImage;
            set
            {
                if (Equals(selectedCusImage, value))
                {
                    return;
                }

                selectedCusImage = value;
                OnPropertyChanged(nameof(SelectedCusImage));
            }
        }


        /// <summary>
        /// Path of the file picked in AddImageDialog, used as the crop source in UploadImage.
        /// CancelEditImage sets it back to a packaged icon path.
        /// </summary>
        public string SelectImageName
        {
            get => selectImageName;
            private set
            {
                if (string.Equals(selectImageName, value, StringComparison.Ordinal))
                {
                    return;
                }

                selectImageName = value;
                OnPropertyChanged(nameof(SelectImageName));
            }
        }

        public bool EditImageing
        {
            get => editImageing;
            set
            {
                if (editImageing == value)
                {
                    return;
                }

                editImageing = value;
                OnPropertyChanged(nameof(EditImageing));
            }
        }

        public bool Loading
        {
            get => loading;
            set
            {
                if (loading == value)
                {
                    return;
                }

                loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }
        /// <summary>
        /// Scale, translation and rotation come from this model and are passed straight to
        /// ClipImage when uploading.
        /// </summary>
        public ImageClipModel ImageClipModel
        {
            get => imageClipModel;
            set
            {
                if (Equals(imageClipModel, value))
                {
                    return;
                }

                imageClipModel = value;
                OnPropertyChanged(nameof(ImageClipModel));
            }
        }

        /// <summary>
        /// Uploaded images, plus one trailing null placeholder while there are fewer than six. The
        /// placeholder is never stored in the config: PageChanged removes it before saving.
        /// </summary>
        public BindableCollection<CusImage> CusImages
        {
            get => cusImages;
            set
            {
                if (Equals(cusImages, value))
                {
                    return;
                }

                cusImages = value;
                OnPropertyChanged(nameof(CusImages));
            }
        }

        /// <summary>
        /// Set from a background task in OnViewLoaded and Loaded. It becomes true only when the
        /// device reports a firmware number above 118.
        /// </summary>
        public bool IsShowBackgroundOpacity
        {
            get => isShowBackgroundOpacity;
            set
            {
                if (isShowBackgroundOpacity == value)
                {
                    return;
                }

                isShowBackgroundOpacity = value;
                OnPropertyChanged(nameof(IsShowBackgroundOpacity));
            }
        }

        private int backgroundOpacity = 50;
        private bool isEnableLCD = true;
        private int screenDir;
        private bool isSingleDisplay = true;
        /// <summary>
        /// Starts at the single-display size to match the isSingleDisplay default of true.
        /// </summary>
        private double imageWidth = LCDSingleDisplayImageWidth;
        private double imageHeight = LCDSingleDisplayImageHeight;
        private int bri = 10;
        private int switchTime = 10;
        private bool isShowCusText;
        private string cusText;
        private int fontSize;
        /// <summary>
        /// Defaults to opaque pure red: A and R are 255, and G and B stay 0. Only the R, G and B
        /// values are ever sent or stored.
        /// </summary>
        private System.Windows.Media.Color fontColor = new System.Windows.Media.Color { A = 255, R = 255 };
        private string ID;
        private double uploadPercentage;
        bool _IsUploading;
        private CusImage selectedCusImage;
        private string selectImageName;
        private bool editImageing;
        private bool loading;
        private bool isShowBackgroundOpacity;
        private string fwVersion;
        /// <summary>
        /// Set true after the first InitConfig. Every guarded handler returns early while it is
        /// false, so the property writes made during loading don't send anything to the device.
        /// </summary>
        private bool IsInited;
        /// <summary>
        /// Set only by OnViewLoaded. Loaded alone initialises the data but leaves the guarded
        /// handlers inactive.
        /// </summary>
        private bool ViewLoad;
        /// <summary>
        /// Stays 0 until a language message arrives. Handle sets 1 for "zh-CN" and 0 for any other
        /// language, and LCDDisplaySettingChanged passes the value on.
        /// </summary>
        private int LCDLanguage;
        /// <summary>
        /// Static, so every constructed instance overwrites it with its own client. The instance
        /// field LCD3APIService keeps the proxy taken at construction.
        /// </summary>
        private static Client ClientLCDDevice;
        private ILCD3APIService LCD3APIService;
        private IWindowManager windowManager;
        private IEventAggregator eventAggregator;
        private Castle.Core.Logging.ILogger logger;
        private IConfigManager<LCD3Config> configManager;
        /// <summary>
        /// Each pending action is kept once, so every kind of change requested before the timer
        /// fires runs.
        /// </summary>
        private Action LaterAction;
        /// <summary>
        /// One-shot timer that runs the batched LaterAction. It stays idle until a handler calls
        /// Change, and each Change call restarts the delay.
        /// </summary>
        private System.Threading.Timer Timer;
        /// <summary>
        /// Defaults hold five checked modes, and they are the same five placed in singleDisplay and
        /// split across doubleDisplayLeft and doubleDisplayRight. The check state and the lists
        /// therefore agree before any config is loaded.
        /// </summary>
        private Dictionary<LCD3DisplayMode, CheckedBindingModel> allDisplayContent =
            new Dictionary<LCD3DisplayMode, CheckedBindingModel>()
            {
               [LCD3DisplayMode.ImageSequencePlayback] = new CheckedBindingModel() { IsChecked = false },
               [LCD3DisplayMode.VramUsageRate]= new CheckedBindingModel() { IsChecked = false },
               [LCD3DisplayMode.MemoryUsageRate]= new CheckedBindingModel() { IsChecked = false },
               [LCD3DisplayMode.VirtualMemoryUsageRate]= new CheckedBindingModel() { IsChecked = false },
               [LCD3DisplayMode.CurrentTime] = new CheckedBindingModel() { IsChecked = true },
               [LCD3DisplayMode.Temperature] = new CheckedBindingModel() { IsChecked = true },
               [LCD3DisplayMode.CpuUsageRate] = new CheckedBindingModel() { IsChecked = true },
               [LCD3DisplayMode.GpuUsageRate] = new CheckedBindingModel() { IsChecked = true },
               [LCD3DisplayMode.NetSpeed]= new CheckedBindingModel() { IsChecked = false },
               [LCD3DisplayMode.CpuTemperature]= new CheckedBindingModel() { IsChecked = false },
               [LCD3DisplayMode.GpuTemperature]= new CheckedBindingModel() { IsChecked = false },
               [LCD3DisplayMode.TFanSpeed]= new CheckedBindingModel() { IsChecked = false },
               [LCD3DisplayMode.BFanSpeed]= new CheckedBindingModel() { IsChecked = false },
               [LCD3DisplayMode.DateShowAndMemoryUsage] = new CheckedBindingModel(){IsChecked = true },
            };
        private ObservableCollection<ListBox_DisplayContentModel> singleDisplay = new ObservableCollection<ListBox_DisplayContentModel>()
        {
            new ListBox_DisplayContentModel(LCD3DisplayMode.CurrentTime),
            new ListBox_DisplayContentModel(LCD3DisplayMode.Temperature),
            new ListBox_DisplayContentModel(LCD3DisplayMode.CpuUsageRate),
            new ListBox_DisplayContentModel(LCD3DisplayMode.GpuUsageRate),
            new ListBox_DisplayContentModel(LCD3DisplayMode.DateShowAndMemoryUsage),
        };
        private ObservableCollection<ListBox_DisplayContentModel> doubleDisplayLeft = new ObservableCollection<ListBox_DisplayContentModel>()
        {
            new ListBox_DisplayContentModel(LCD3DisplayMode.CurrentTime),
            new ListBox_DisplayContentModel(LCD3DisplayMode.Temperature),
            new ListBox_DisplayContentModel(LCD3DisplayMode.CpuUsageRate),
            new ListBox_DisplayContentModel(LCD3DisplayMode.GpuUsageRate),
        };
        private ObservableCollection<ListBox_DisplayContentModel> doubleDisplayRight = new ObservableCollection<ListBox_DisplayContentModel>()
        {
            new ListBox_DisplayContentModel(LCD3DisplayMode.DateShowAndMemoryUsage),
        };
        private ImageClipModel imageClipModel = new ImageClipModel();
        /// <summary>
        /// Folder under the current working directory that the open-file dialog starts in.
        /// AddImageDialog creates it if it is missing.
        /// </summary>
        private string uri = Directory.GetCurrentDirectory() + "\\LCDResource";
        private readonly IDialogService DialogService = new DialogService();
        private BindableCollection<CusImage> cusImages = new BindableCollection<CusImage>();
        /// <summary>
        /// Fixed file names in the converter folder, so each animated upload overwrites the
        /// previous input and output.
        /// </summary>
        private readonly string SAVIConverter_ImagePath = Directory.GetCurrentDirectory() + "\\SAVIConverter\\input.gif";
        private readonly string SAVIConverter_OutPath = Directory.GetCurrentDirectory() + "\\SAVIConverter\\Bin\\input.savi";
        /// <summary>
        /// Fixed output of the static-image conversion in Calc, overwritten on every non-GIF
        /// upload.
        /// </summary>
        readonly string UploadImagePath = SpecialPath.DataRootDir + "UploadImage.bmp";
        /// <summary>
        /// The id selects both the service endpoint name and the config file path, so each device
        /// gets its own client and its own saved settings.
        /// </summary>
        public LCD3ViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, Castle.Core.Logging.ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, string id)
        {
            this.eventAggregator = eventAggregator;
            eventAggregator.Subscribe(this);
            logger = logFactory.Create(GetType());
            this.windowManager = windowManager;
            // Created with infinite due time and period, so it never fires until a handler
            // schedules it.
            Timer = new System.Threading.Timer(PageChangedTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            ID = id;
            ClientLCDDevice = new Client("torveNex.LCDService." + id);
            LCD3APIService = ClientLCDDevice.GetServiceProxy<ILCD3APIService>();
            // Only the two double-display lists are watched, so only their changes schedule
            // LCDSetDisplayModes. Changes to SingleDisplay alone reach the config through the
            // other handlers' PageChanged calls.
            DoubleDisplayLeft.CollectionChanged += DisplayCollectionChangedEventHandler;
            DoubleDisplayRight.CollectionChanged += DisplayCollectionChangedEventHandler;
            configManager = configManagerFactory.CreateConfigManager<LCD3Config>
                (SpecialPath.GetConfigPath<LCD3Config>(id));
            // IsShowCusText is read here, when the object is built; InitConfig loads the other
            // settings later.
            IsShowCusText = configManager.Config.IsShowCusText;
        }
        /// <summary>
        /// On the first load this loads the config and the firmware version, and then marks the
        /// view loaded so the change handlers start acting.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (IsInited == false)
            {
                InitConfig();
                GetFWVersion();
                IsInited = true;
                Task.Run(() =>
                {
                    try
                    {
                        // Runs on a thread-pool thread. Any failure is swallowed and leaves the
                        // control hidden, whether the service call fails or the version text
                        // doesn't parse as an int. Example: "119" shows the control, while "118"
                        // or "1.2" leaves it hidden.
                        if (IsShowBackgroundOpacity == false && int.Parse(LCD3APIService.LCD3Info().FWVersion) > 118)
                        {
                            IsShowBackgroundOpacity = true;
                        }
                    }
                    catch (Exception)
                    { }
                });
            }
            ViewLoad = true;
        }
        /// <summary>
        /// Does the same one-time setup as OnViewLoaded but leaves ViewLoad false. If only this
        /// runs, the data loads but every guarded handler stays inactive.
        /// </summary>
        public void Loaded()
        {
            if (IsInited == false)
            {
                InitConfig();
                GetFWVersion();
                IsInited = true;
                Task.Run(() =>
                {
                    try
                    {
                        if (IsShowBackgroundOpacity == false && int.Parse(LCD3APIService.LCD3Info().FWVersion) > 118)
                        {
                            IsShowBackgroundOpacity = true;
                        }
                    }
                    catch (Exception)
                    { }
                });
            }
        }
        /// <summary>
        /// Debounces reordering and moving items between the double lists. A burst of changes sends
        /// a single display-mode update 300 ms after the last change.
        /// </summary>
        private void DisplayCollectionChangedEventHandler(object sender, System.Collections.Specialized
            .NotifyCollectionChangedEventArgs e)
        {
            if (IsInited == false || ViewLoad == false)
            {
                return;
            }
            // Removing the handler before adding it keeps it in the delegate once, however many
            // events arrive before the timer fires.
            LaterAction -= LCDSetDisplayModes;
            LaterAction += LCDSetDisplayModes;
            // The last Change call sets the delay for every action pending in LaterAction.
            // Example: a text change at 0 ms asks for 500 ms, then a list change at 100 ms asks
            // for 300 ms, so both actions run at about 400 ms.
            Timer.Change(300, Timeout.Infinite);
        }
        /// <summary>
        /// Makes the three lists match AllDisplayContent. Removals from the double lists raise
        /// CollectionChanged and so schedule a display-mode update. Example: checking NetSpeed
        /// appends it to the end of SingleDisplay and DoubleDisplayLeft; unchecking it removes
        /// every NetSpeed entry from all three lists.
        /// </summary>
        public void DisplayContentChanged()
        {
            if (IsInited == false || ViewLoad == false)
            {
                return;
            }

            foreach (var item in AllDisplayContent)
            {
                if (item.Value.IsChecked == false)
                {
                    // The matches are copied with ToList first, because removing from a collection
                    // while enumerating it would throw.
                    var deletedItems = SingleDisplay.Where(x => x.DisplayContent == item.Key).ToList();
                    if (deletedItems.Count() > 0)
                    {
                        foreach (var del in deletedItems)
                        {
                            SingleDisplay.Remove(del);
                        }
                    }

                    var deletedLeftItems = DoubleDisplayLeft.Where(x => x.DisplayContent == item.Key).ToList();
                    if (deletedLeftItems.Count() > 0)
                    {
                        foreach (var del in deletedLeftItems)
                        {
                            DoubleDisplayLeft.Remove(del);
                        }
                    }

                    var deletedRightItems = DoubleDisplayRight.Where(x => x.DisplayContent == item.Key).ToList();
                    if (deletedRightItems.Count() > 0)
                    {
                        foreach (var del in deletedRightItems)
                        {
                            DoubleDisplayRight.Remove(del);
                        }
                    }
                }
                else
                {
                    // Each mode appears at most once in SingleDisplay. Only the image mode gets a
                    // preview path, taken from the current selection; it is null when nothing is
                    // selected.
                    if (SingleDisplay.Where(x => x.DisplayContent == item.Key).ToList().Count() <= 0)
                    {
                        var model = new ListBox_DisplayContentModel(item.Key);
                        if (item.Key == LCD3DisplayMode.ImageSequencePlayback)
                        {
                            model.ImagePath = SelectedCusImage?.ThumbnailPath;
                        }

                        SingleDisplay.Add(model);
                    }
                    // Both double lists are searched, so a mode the user moved to the right side
                    // is not added again on the left.
                    var doubleItems = DoubleDisplayLeft.Where(x => x.DisplayContent == item.Key).ToList();
                    doubleItems.AddRange(DoubleDisplayRight.Where(x => x.DisplayContent == item.Key).ToList());
                    if (doubleItems.Count() <= 0)
                    {
                        var model = new ListBox_DisplayContentModel(item.Key);
                        if (item.Key == LCD3DisplayMode.ImageSequencePlayback)
                        {
                            model.ImagePath = SelectedCusImage?.ThumbnailPath;
                        }

                        DoubleDisplayLeft.Add(model);
                    }
                }
            }
        }
        /// <summary>
        /// Runs after the image selection changes. It saves the config first, then keeps the image
        /// mode's check state in line with whether an image is selected, then points every image
        /// entry at the new preview, and finally tells the device which image to play.
        /// </summary>
        public void SelectedCusImageChanged()
        {
            if (IsInited == false || ViewLoad == false)
            {
                return;
            }
            PageChanged();

            if (SelectedCusImage != null)
            {
                // Selecting an image turns the image mode on if it was off, and
                // DisplayContentChanged then inserts it into the lists.
                if (AllDisplayContent[LCD3DisplayMode.ImageSequencePlayback].IsChecked == false)
                {
                    AllDisplayContent[LCD3DisplayMode.ImageSequencePlayback].IsChecked = true;
                    DisplayContentChanged();
                }
                foreach (var item in SingleDisplay)
                {
                    if (item.DisplayContent == LCD3DisplayMode.ImageSequencePlayback)
                    {
                        item.ImagePath = SelectedCusImage.ThumbnailPath;
                    }
                }

                foreach (var item in DoubleDisplayLeft)
                {
                    if (item.DisplayContent == LCD3DisplayMode.ImageSequencePlayback)
                    {
                        item.ImagePath = SelectedCusImage.ThumbnailPath;
                    }
                }

                foreach (var item in DoubleDisplayRight)
                {
                    if (item.DisplayContent == LCD3DisplayMode.ImageSequencePlayback)
                    {
                        item.ImagePath = SelectedCusImage.ThumbnailPath;
                    }
                }
            }
            else
            {
                // Clearing the selection turns the image mode off, and DisplayContentChanged
                // removes it from all three lists.
                if (AllDisplayContent[LCD3DisplayMode.ImageSequencePlayback].IsChecked == true)
                {
                    AllDisplayContent[LCD3DisplayMode.ImageSequencePlayback].IsChecked = false;
                    DisplayContentChanged();
                }
            }

            LCDCusImageChanged();

        }

        /// <summary>
        /// Text, size and colour changes share one batched action and a 500 ms delay, so typing
        /// sends one update after the user pauses.
        /// </summary>
        public void CusTextChanged()
        {
            if (IsInited == false || ViewLoad == false)
            {
                return;
            }

            LaterAction -= LCDCusTextInfoChanged;
            LaterAction += LCDCusTextInfoChanged;
            Timer.Change(500, Timeout.Infinite);
        }
        /// <summary>
        /// Uses the same batched action as CusTextChanged, so a colour change and a text change
        /// made close together produce a single call.
        /// </summary>
        public void ColorChanged(object sender, torveNex.App.Controls.ColorEventArgs eventArgs)
        {
            if (IsInited == false || ViewLoad == false)
            {
                return;
            }

            LaterAction -= LCDCusTextInfoChanged;
            LaterAction += LCDCusTextInfoChanged;
            Timer.Change(500, Timeout.Infinite);
        }
        /// <summary>
        /// Bri and BackgroundOpacity are sent together by LCDSettingChanged, so both slider
        /// handlers schedule that one action with an 800 ms delay.
        /// </summary>
        public void BackgroundOpacityChanged()
        {
            if (IsInited == false || ViewLoad == false)
            {
                return;
            }

            LaterAction -= LCDSettingChanged;
            LaterAction += LCDSettingChanged;
            Timer.Change(800, Timeout.Infinite);
        }
        public void BrightnessChanged()
        {
            if (IsInited == false || ViewLoad == false)
            {
                return;
            }

            LaterAction -= LCDSettingChanged;
            LaterAction += LCDSettingChanged;
            Timer.Change(800, Timeout.Infinite);
        }
        /// <summary>
        /// Lets the user pick one image file and enters edit mode for cropping. On a link where
        /// IsCom returns false, files over 1,048,576 bytes only produce a warning, and editing
        /// still goes ahead.
        /// </summary>
        public void AddImageDialog()
        {
            if (!Directory.Exists(uri))
            {
                Directory.CreateDirectory(uri);
            }

            var settings = new OpenFileDialogSettings
            {
                Filter = "Image|*.jpg;*.png;*.gif;*.jpeg;*.bmp",
                Multiselect = false,
                InitialDirectory = uri
            };

            var success = DialogService.ShowOpenFileDialog(this, settings);
            if (success == true)
            {
                SelectImageName = settings.FileName;
                EditImageing = true;
                if (LCD3APIService.IsCom() == false &&
                    new System.IO.FileInfo(SelectImageName).Length > 1024 * 1024)
                {
                    windowManager.ShowMessageBoxEx(Language.LCD3_BS0023);
                }

                GC.Collect();
            }
        }
        /// <summary>
        /// Leaves edit mode and swaps the picked file for a packaged icon path. UploadImage calls
        /// it after a successful upload.
        /// </summary>
        public void CancelEditImage()
        {
            SelectImageName = "/Resource/Images/logo.ico";
            EditImageing = false;
            GC.Collect();
        }

        /// <summary>
        /// Turns the cropped file into the format the device takes, writing either
        /// SAVIConverter_OutPath or UploadImagePath. Any exception is shown in full and gives
        /// false; otherwise it returns true.
        /// </summary>
        private bool Calc(string filePath, bool isAnimate)
        {
            try
            {
                if (isAnimate)
                {
                    // The converter batch reads a fixed input name, so the cropped GIF is copied
                    // over it with overwrite enabled.
                    File.Copy(filePath, SAVIConverter_ImagePath, true);

                    string bat;
                    // The batch file is chosen by the display mode at the moment of conversion,
                    // matching the crop size picked by IsSingleDisplayChanged.
                    if (IsSingleDisplay)
                    {
                        bat = Directory.GetCurrentDirectory() + "\\SAVIConverter\\giftosavi_lcd3singledisplay.bat";
                    }
                    else
                    { bat = Directory.GetCurrentDirectory() + "\\SAVIConverter\\giftosavi_lcd3doubledisplay.bat"; }
                    Process proc = new Process()
                    {
                        StartInfo = new ProcessStartInfo()
                        {
                            FileName = bat,
                            WorkingDirectory = Directory.GetCurrentDirectory() + "\\SAVIConverter\\",
                            UseShellExecute = false,
                            CreateNoWindow = true
                        }
                    };
                    proc.Start();
                    // Blocks the calling upload thread until the batch exits, so the output file
                    // is complete before it is uploaded.
                    proc.WaitForExit();
                    proc.Dispose();
                }
                else
                {
                    // The source image is disposed before returning, which releases its lock on
                    // the cropped file.
                    using (var srcImage = Image.FromFile(filePath))
                    {
                        ImageHelper.ToBMP565(srcImage, UploadImagePath);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                windowManager.ShowMessageBoxEx(ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// The whole upload runs on a thread-pool thread. It picks a free slot name, crops the
        /// image and writes a preview, converts the image, uploads it, polls the service, and then
        /// records the new image. The finally block resets the busy flags and publishes status 0 on
        /// every path, including the early returns.
        /// </summary>
        public void UploadImage()
        {
            Task.Run(() =>
            {
                UploadPercentage = 0;
                Thread.Sleep(250);
                Loading = true;
                string imgName = "";
                string movPath = "";
                string thumnPath = SpecialPath.ThumbnailPath + ID + "\\LCD\\";
                string _uploadImagePath;
                try
                {
                    eventAggregator.Publish(new EventMessages.LCDUploadImageEventMessage() { UploadStatus = 1 });
                    var isAnime = false;
                    // Matching uses Contains on stored names such as "img2.bmp". Example: if img1
                    // and img3 exist, img2 is chosen.
                    foreach (var name in _ImageNames)
                    {
                        if (CusImages.Where(x => x != null && x.Name.Contains(name)).Count() <= 0)
                        {
                            imgName = name;
                            break;
                        }
                    }
                    // All six slot names are taken, so the upload stops after showing a message;
                    // the finally block still clears the busy state.
                    if (string.IsNullOrEmpty(imgName))
                    {
                        windowManager.ShowMessageBoxEx(Language.LCD_MS0019);
                        return;
                    }
                    if (!Directory.Exists(thumnPath))
                    {
                        Directory.CreateDirectory(thumnPath);
                    }
                    if (!Directory.Exists(SpecialPath.TempDir))
                    {
                        Directory.CreateDirectory(SpecialPath.TempDir);
                    }
                    // Previews no longer used by any image of this device are deleted before a
                    // new one is written. A fresh GUID name prevents the image control from
                    // showing a cached old file.
                    DeleteUnusedThumbnails(thumnPath);
                    thumnPath = thumnPath + Guid.NewGuid().ToString().ToUpper();
                    // Only a GIF takes the animated path. Example with slot img2: a GIF is cropped
                    // to img2.gif in the temp folder, uploaded as img2.savi, and gets a .gif
                    // preview; any other image becomes img2.bmp with a .png preview.
                    isAnime = ImageHelper.IsGif(SelectImageName);
                    if (isAnime)
                    {
                        isAnime = true;
                        movPath = SpecialPath.TempDir+imgName +".gif";
                        imgName = imgName + ".savi";
                        thumnPath += ".gif";
                    }
                    else
                    {
                        movPath = SpecialPath.TempDir + imgName + ".bmp";
                        imgName = imgName + ".bmp";
                        thumnPath += ".png";
                    }
                    // Crops and scales to the current ImageWidth by ImageHeight using the user's
                    // clip settings, and writes the 128x32 preview to the GUID path.
                    Utils.Utils.ClipImage(new ClipParam()
                    {
                        SrcImagePath = SelectImageName,
                        DstImagePath = movPath,
                        DstSize = new System.Drawing.Size((int)ImageWidth, (int)ImageHeight),
                        Scale = ImageClipModel.Scale,
                        TranslateX = ImageClipModel.TranslateX,
                        TranslateY = ImageClipModel.TranslateY,
                        Rotate = ImageClipModel.Rotate,
                        ThumbnailPath = thumnPath,
                        ThumbnaiSize = new System.Drawing.Size(LCDThumbnailWidth, LCDThumbnaileHeight)
                    });
                    GC.Collect();
                    if (isAnime)
                    {
                        _uploadImagePath = SAVIConverter_OutPath;
                    }
                    else
                    {
                        _uploadImagePath = UploadImagePath;
                    }
                    // Calc has already shown the error, so a failed conversion simply ends the
                    // upload.
                    if (!Calc(movPath, isAnime))
                    {
                        return;
                    }

                    // ServiceFuncExcute returns false when the call fails; a failed start or poll
                    // ends the upload with no image recorded.
                    if (!ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                    {
                        LCD3APIService.UploadImage(imgName, _uploadImagePath);
                    }))
                    {
                        return;
                    }

                    IsUploading = true;
                    Loading = false;
                    UploadResultInfo ret;
                    // Polls every 300 ms. A negative result means still in progress, 0 means
                    // success and a positive value is a failure code. The progress value is set on
                    // the UI thread on each pass.
                    do
                    {
                        Thread.Sleep(300);
                        ret = default(UploadResultInfo);
                        if (!ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                        {
                            ret = LCD3APIService.GetUploadResultInfo();
                        }))
                        {
                            return;
                        }
                        Execute.OnUIThreadSync(() => { UploadPercentage = ret.UploadPercent; });
                    }
                    while (ret.UploadResult < 0);
                    // Each failure code from 1 to 10, plus 12 and 20, maps to its own message. Any
                    // other positive code, such as 11, falls to the default message with the
                    // number appended. The message is shown and logged, and no image is recorded.
                    if (ret.UploadResult > 0)//upload failed
                    {
                        Execute.OnUIThreadSync(() =>
                        {
                            string msg;
                            switch (ret.UploadResult)
                            {
                                case 1:
                                    msg = Language.LCD_MS0001;
                                    break;
                                case 2:
                                    msg = Language.LCD_MS0002;
                                    break;
                                case 3:
                                    msg = Language.LCD_MS0003;
                                    break;
                                case 4:
                                    msg = Language.LCD_MS0004;
                                    break;
                                case 5:
                                    msg = Language.LCD_MS0005;
                                    break;
                                case 6:
                                    msg = Language.LCD_MS0006;
                                    break;
                                case 7:
                                    msg = Language.LCD_MS0007;
                                    break;
                                case 8:
                                    msg = Language.LCD_MS0008;
                                    break;
                                case 9:
                                    msg = Language.LCD_MS0009;
                                    break;
                                case 10:
                                    msg = Language.LCD_MS0010;
                                    break;
                                case 12:
                                    msg = Language.LCD_MS0010 + "Code:12";
                                    break;
                                case 20:
                                    msg = Language.LCD_MS0020 + "Code:20";
                                    break;
                                default:
                                    msg = Language.LCD_MS0011 + "：Code:" + ret.UploadResult.ToString();
                                    break;
                            }

                            windowManager.ShowMessageBoxEx(msg);
                            logger.Info(msg);
                        });
                        return;
                    }

                    // The last entry is the null placeholder while there are fewer than six
                    // images. Example: three images plus the placeholder become four images, and a
                    // new placeholder is then added, giving five entries.
                    this.CusImages[CusImages.Count - 1] = new CusImage()
                    {
                        IsAnimation = isAnime,
                        Name = imgName,
                        ThumbnailPath = thumnPath
                    };
                    // When the new image is the sixth, the list stays at six entries with no
                    // placeholder, so no further slot is offered.
                    if (CusImages.Count < 6)
                    {
                        this.CusImages.Add(null);
                    }
                    // Saves the new image list (without the placeholder) before leaving edit mode.
                    PageChanged();
                    CancelEditImage();
                }
                catch (Exception ex)
                {
                    windowManager.ShowMessageBoxEx(ex.Message);
                    logger.Error(ex.ToString());
                }
                finally
                {
                    eventAggregator.Publish(new EventMessages.LCDUploadImageEventMessage() { UploadStatus = 0 });
                    IsUploading = false;
                    Loading = false;
                }
            });
        }
        /// <summary>
        /// Deletes every file in the preview folder whose path, compared without case, is not the
        /// preview of a current image. A file that can't be deleted, for example because it is
        /// still open, is skipped and stays on disk.
        /// </summary>
        private void DeleteUnusedThumbnails(string dir)
        {
            foreach (var file in Directory.GetFiles(dir))
            {
                if (!CusImages.Any(x => x != null && string.Equals(x.ThumbnailPath, file, StringComparison.OrdinalIgnoreCase)))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Removes the image from the list and from the device, then saves.
        /// </summary>
        public void DeleteImage(object o)
        {
            if (!(o is CusImage cusimg))
            {
                return;
            }

            CusImages.Remove(cusimg);
            // When the list was full, removing an image leaves no placeholder, so one is added
            // back. Example: six images become five plus a null. A list that already ended in a
            // null keeps its single null.
            if (CusImages.Count > 0)
            {
                var NullImg = CusImages.Last();
                if (NullImg != null)
                {
                    CusImages.Add(null);
                }
            }
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                // The device background is cleared when the deleted image was the background, or
                // when no images remain and the first entry is the placeholder.
                if (cusimg.Name == configManager.Config.BackgroundImageName || CusImages.FirstOrDefault() == null)
                {
                    configManager.Config.BackgroundImageName = "";
                    LCD3APIService.SetBackground("");
                }

                Thread.Sleep(100);
                LCD3APIService.DeleteMov(cusimg.Name);
            });
            PageChanged();
        }

        /// <summary>
        /// Saves and then sends the switch time, always with the switch flag set to true.
        /// </summary>
        public void LCDSwitchTimeChanged()
        {
            if (IsInited == false || ViewLoad == false)
            {
                return;
            }
            PageChanged();
            ExceptionTool.ServiceFuncExcute(windowManager, logger,
                       () => { LCD3APIService.SetSwicthSetting(true, SwitchTime); });
        }
        /// <summary>
        /// Not guarded by IsInited or ViewLoad. The config is saved first, then the background name
        /// is sent and saved again; a non-image argument sends nothing.
        /// </summary>
        public void SetToBackground(object o)
        {
            PageChanged();
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                if (!(o is CusImage cusimg))
                {
                    return;
                }

                LCD3APIService.SetBackground(cusimg.Name);
                configManager.Config.BackgroundImageName = cusimg.Name;
                configManager.SaveConfig();
            });
        }
        /// <summary>
        /// Runs on a thread-pool thread and hands the actions to the UI thread, where the lists
        /// are edited.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            // Taking the delegate and clearing the field in one atomic step means any request
            // added after this point waits for the next timer run instead of being lost or run
            // twice.
            Action action = Interlocked.Exchange(ref LaterAction, null);
            if (action != null)
            {
                Execute.OnUIThread(action);
            }
        }

        /// <summary>
        /// Sends the selected image's name with SetMovNmae; with no selection nothing is sent.
        /// </summary>
        private void LCDCusImageChanged()
        {
            if (SelectedCusImage != null)
            {
                ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                {
                    LCD3APIService.SetMovNmae(SelectedCusImage.Name);
                });
            }
        }
        /// <summary>
        /// Saves, then converts the three lists to plain mode lists in their current order and
        /// sends them in one call. The lists are copied before the call because they are bound to
        /// the view and may change.
        /// </summary>
        private void LCDSetDisplayModes()
        {
            PageChanged();
            var _sd = SingleDisplay.Select(x => x.DisplayContent).ToList();
            var _ddl = DoubleDisplayLeft.Select(x => x.DisplayContent).ToList();
            var _ddr = DoubleDisplayRight.Select(x => x.DisplayContent).ToList();
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD3APIService.SetDisplayModes(_sd, _ddl, _ddr);
            });
        }

        /// <summary>
        /// Saves the new mode, switches the crop size used by later uploads, and tells the device
        /// whether to use double display, the inverse of IsSingleDisplay.
        /// </summary>
        public void IsSingleDisplayChanged()
        {
            if (IsInited == false || ViewLoad == false)
            {
                return;
            }

            PageChanged();
            if (IsSingleDisplay)
            {
                ImageWidth = LCDSingleDisplayImageWidth;
                ImageHeight = LCDSingleDisplayImageHeight;
            }
            else
            {
                ImageWidth = LCDDoubleDislpayImageWidth;
                ImageHeight = LCDDoubleDislpayImageHeight;
            }

            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD3APIService.SetDoubleDisplay(!IsSingleDisplay);
            });
        }
        public void LCDDisplaySettingChanged()
        {
            if (IsInited == false || ViewLoad == false)
            {
                return;
            }

            PageChanged();
            int dir = 0;
            // Only two orientations are sent: ScreenDir 0 gives 0, and any other value, such as 1,
            // gives 90.
            if (ScreenDir == 0)
            {
                dir = 0;
            }
            else
            {
                dir = 90;
            }

            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                // The colour argument is always white, and the language is whatever Handle last
                // stored.
                LCD3APIService.SetDisplaySetting(dir, new evreNia.Contracts.LCD.Color { R = 255, B = 255, G = 255 }, LCDLanguage);
            });
        }
        /// <summary>
        /// Saves, then sends the on/off state.
        /// </summary>
        public void LCDEnableChanged()
        {
            if (IsInited == false || ViewLoad == false)
            {
                return;
            }

            PageChanged();
            ExceptionTool.ServiceFuncExcute(windowManager, logger,
                () =>
                {
                    LCD3APIService.Enable(IsEnableLCD);
                });
        }
        /// <summary>
        /// Also runs from the timer through LaterAction. The guard is checked again at that point,
        /// so a batch that comes due while Handle has IsInited cleared sends nothing.
        /// </summary>
        public void LCDSettingChanged()
        {
            if (IsInited == false || ViewLoad == false)
            {
                return;
            }

            PageChanged();
            ExceptionTool.ServiceFuncExcute(windowManager, logger,
                    () =>
                    {
                        LCD3APIService.SetSetting(Bri, BackgroundOpacity);
                    });
        }
        /// <summary>
        /// Saves, then sends visibility, size, colour and text together in one call, so a change to
        /// any one of them resends all four.
        /// </summary>
        public void LCDCusTextInfoChanged()
        {
            if (IsInited == false || ViewLoad == false)
            {
                return;
            }

            PageChanged();
            ExceptionTool.ServiceFuncExcute(windowManager, logger,
                    () =>
                    {
                        // Alpha is dropped: only R, G and B of FontColor are sent.
                        LCD3APIService.SetDisplayCusText(IsShowCusText,
                            FontSize, new evreNia.Contracts.LCD.Color
                            {
                                R = FontColor.R,
                                G = FontColor.G,
                                B = FontColor.B
                            }, CusText);
                    });
        }
        /// <summary>
        /// Copies the saved config into the properties and rebuilds the image list and the display
        /// lists. Any exception is logged and stops the load at that step, leaving the later values
        /// at their defaults.
        /// </summary>
        private void InitConfig()
        {
            try
            {
                Bri = configManager.Config.Bri;
                IsEnableLCD = configManager.Config.IsEnableLCD;
                SwitchTime = configManager.Config.SwitchTime;
                BackgroundOpacity = configManager.Config.BackgroundOpacity;
                CusText = configManager.Config.CusText;
                FontColor = new System.Windows.Media.Color
                {
                    A = 255,
                    R = configManager.Config.FontColor.R,
                    G = configManager.Config.FontColor.G,
                    B = configManager.Config.FontColor.B
                };
                FontSize = configManager.Config.FontSize;
                IsSingleDisplay = configManager.Config.IsSingleDisplay;
                ScreenDir = configManager.Config.ScreenDir;
                CusImages.Clear();
                if (configManager.Config.CusImages != null)
                {
                    CusImages.AddRange(configManager.Config.CusImages);
                }
                // Removes the first null from the loaded list so that exactly one placeholder is
                // added back below when there is room.
                this.CusImages.Remove(null);
                if (CusImages.Count < 6)
                {
                    this.CusImages.Add(null);
                }
                // The selection is matched by Name, so the entry in CusImages becomes the selected
                // object rather than the separate copy read from the config.
                foreach (var cusImage in CusImages)
                {
                    if (cusImage != null && cusImage.Name == configManager.Config.SelectedCusImage?.Name)
                    {
                        SelectedCusImage = cusImage;
                    }
                }


                // Check state is rebuilt from the single-display list only. Every mode is cleared,
                // then each mode listed there is checked; the double lists are rebuilt below
                // without changing any checks. A null list in the config keeps the defaults.
                if (configManager.Config.SingleDisplay != null)
                {
                    SingleDisplay.Clear();
                    foreach (var item in AllDisplayContent)
                    {
                        item.Value.IsChecked = false;
                    }
                    foreach (var item in configManager.Config.SingleDisplay)
                    {
                        if (AllDisplayContent.ContainsKey(item))
                        {
                            AllDisplayContent[item].IsChecked = true;
                        }
                        var model = new ListBox_DisplayContentModel(item);
                        if (model.IsImage)
                        {
                            model.ImagePath = SelectedCusImage?.ThumbnailPath;
                        }
                        SingleDisplay.Add(model);
                    }
                }
                if (configManager.Config.DoubleDisplayLeft != null)
                {
                    DoubleDisplayLeft.Clear();
                    foreach (var item in configManager.Config.DoubleDisplayLeft)
                    {
                        var model = new ListBox_DisplayContentModel(item);
                        if (model.IsImage)
                        {
                            model.ImagePath = SelectedCusImage?.ThumbnailPath;
                        }
                        DoubleDisplayLeft.Add(model);
                    }
                }
                if (configManager.Config.DoubleDisplayRight != null)
                {
                    DoubleDisplayRight.Clear();
                    foreach (var item in configManager.Config.DoubleDisplayRight)
                    {
                        var model = new ListBox_DisplayContentModel(item);
                        if (model.IsImage)
                        {
                            model.ImagePath = SelectedCusImage?.ThumbnailPath;
                        }
                        DoubleDisplayRight.Add(model);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }
        /// <summary>
        /// Writes every bound setting into the config and saves it. Failures are logged, not shown.
        /// Most handlers call it before the device call, so the config matches the UI even when the
        /// device call then fails.
        /// </summary>
        private void PageChanged()
        {
            try
            {
                configManager.Config.Bri = Bri;
                configManager.Config.IsShowCusText = IsShowCusText;
                configManager.Config.IsEnableLCD = IsEnableLCD;
                configManager.Config.SwitchTime = SwitchTime;
                configManager.Config.BackgroundOpacity = BackgroundOpacity;
                configManager.Config.CusText = CusText;
                configManager.Config.FontColor = new evreNia.Contracts.LCD.Color
                {
                    R = FontColor.R,
                    G = FontColor.G,
                    B = FontColor.B
                };
                configManager.Config.FontSize = FontSize;
                configManager.Config.IsSingleDisplay = IsSingleDisplay;
                configManager.Config.ScreenDir = ScreenDir;
                configManager.Config.SelectedCusImage = SelectedCusImage;
                // Stored without the placeholder. Remove(null) takes out the first null only,
                // which is enough while the list holds a single placeholder.
                configManager.Config.CusImages = CusImages.ToList();
                configManager.Config.CusImages.Remove(null);
                configManager.Config.SingleDisplay = this.SingleDisplay.Select(x => x.DisplayContent).ToList();
                configManager.Config.DoubleDisplayLeft = DoubleDisplayLeft.Select(x => x.DisplayContent).ToList();
                configManager.Config.DoubleDisplayRight = DoubleDisplayRight.Select(x => x.DisplayContent).ToList();
                configManager.SaveConfig();
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// One entry in a display list: a mode, whether it is the image mode, and the preview path
        /// shown for it.
        /// </summary>
        public class ListBox_DisplayContentModel : PropertyChangedBase
        {
            private LCD3DisplayMode displayContent;
            public ListBox_DisplayContentModel(LCD3DisplayMode displayContent)
            {
                // IsImage is decided once from the constructor argument; setting DisplayContent
                // later leaves it unchanged.
                if (displayContent == LCD3DisplayMode.ImageSequencePlayback)
                {
                    IsImage = true;
                }
                DisplayContent = displayContent;
            }
            public LCD3DisplayMode DisplayContent
            {
                get => displayContent;
                set
                {
                    if (displayContent == value)
                    {
                        return;
                    }

                    displayContent = value;
                    NotifyOfPropertyChange(() => DisplayContent);
                }
            }

            bool isImage;

            public bool IsImage
            {
                get => isImage;
                set
                {
                    if (isImage == value)
                    {
                        return;
                    }

                    isImage = value;
                    NotifyOfPropertyChange(() => IsImage);
                }
            }
            string imagePath;
            public string ImagePath
            {
                get => imagePath;
                set
                {
                    if (string.Equals(imagePath, value, StringComparison.Ordinal))
                    {
                        return;
                    }

                    imagePath = value;
                    NotifyOfPropertyChange(() => ImagePath);
                }
            }
        }
        public string FWVersion
        {
            get => fwVersion;
            set
            {
                if (string.Equals(fwVersion, value, StringComparison.Ordinal))
                {
                    return;
                }

                fwVersion = value;
                OnPropertyChanged(nameof(FWVersion));
            }
        }
        /// <summary>
        /// Shows the version with a "Ver:" prefix; a failing call is logged and leaves the previous
        /// text.
        /// </summary>
        public void GetFWVersion()
        {
            try
            {
                FWVersion = "Ver:" + LCD3APIService.GetFWVersion();
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Handles a language change. It makes the view re-read the three lists, stores the
        /// language code for the device, and resends the display setting.
        /// </summary>
        public void Handle(LanguageChangedEventMessage message)
        {
            var isInit = IsInited;
            // While IsInited is false, guarded handlers that the view triggers during the
            // rebinding return at once and send nothing.
            IsInited = false;
            try
            {
                var singleDisplay = SingleDisplay;
                var doubleDisplayLeft = DoubleDisplayLeft;
                var doubleDisplayRight = DoubleDisplayRight;
                // The setters ignore an equal value, so assigning the same list back would raise
                // nothing. Going through null raises two notifications, which makes bound views
                // re-read the lists.
                SingleDisplay = null;
                DoubleDisplayLeft = null;
                DoubleDisplayRight = null;
                SingleDisplay = singleDisplay;
                DoubleDisplayLeft = doubleDisplayLeft;
                DoubleDisplayRight = doubleDisplayRight;
                if (message.CurrentLanguage == "zh-CN")
                {
                    LCDLanguage = 1;
                }
                else
                {
                    LCDLanguage = 0;
                }

            }
            finally
            {
                // The old flag is restored before the call, so LCDDisplaySettingChanged runs only
                // if the view had already been initialised and loaded; before that, only
                // LCDLanguage is updated.
                IsInited = isInit;
                LCDDisplaySettingChanged();
            }
        }
    }
}
