/*
 * Drives the settings page for a motherboard LCD and forwards every change to an LCD service
 * reached through an EasyPipes client proxy. The page holds an editable play queue of content
 * entries, a six-slot library of uploaded images, and the brightness, carousel time, enable and
 * screen-saver options. Clicking a queue entry loads its content type, two-screen data or image
 * into the editor lists, and SubmitContent writes the editor state back into the selected entry.
 * Most change paths end in SaveConfig, which persists settings and queue through the config
 * manager, plus a service call that pushes them to the device. Images are cropped, packed and
 * uploaded on a worker task whose progress is polled, and local thumbnails are kept in step with
 * the device's image list. Startup order matters: OnViewLoaded creates the image slots before
 * InitConfig reads them, and IsInited stays false until setup finishes.
 */
using EasyPipes;
using evreNia.Contracts.LCD;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.Contracts.LCD;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using Castle.Core.Logging;
using Stylet;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using System.Drawing;
using torveNex.Utils;
using Screen = Stylet.Screen;
using CusImage = torveNex.Contracts.LCD.CusImage;

namespace torveNex.App.ViewModels.HardwareControl1.Device.LCD {
    /// <summary>
    /// Subscribed to the event aggregator in its constructor, so the two Handle methods at the end
    /// receive system-info and language-change messages.
    /// </summary>
    public class LCDMboard1ViewModel : Screen, IHandle<SystemInfoEventMessage>, IHandle<LanguageChangedEventMessage>, IMovableQueue {

        #region constncy

        /// <summary>
        /// The thumbnail is a quarter of the 268 by 800 crop size that ImageWidth and ImageHeight
        /// start at: 268 / 4 = 67 and 800 / 4 = 200. UploadImage passes these two constants as
        /// ThumbnaiSize.
        /// </summary>
        private const int LCDThumbnailWidth = 67;

        private const int LCDThumbnaileHeight = 200;

        #endregion

        /// <summary>
        /// This field is static, so each new view model replaces it with its own client. The
        /// constructor takes the service proxy from that client immediately and keeps it in
        /// _lcdMboardAPIService.
        /// </summary>
        private static Client ClientLCDDevice;

        /// <summary>
        /// Every device call on this proxy is wrapped in ExceptionTool.ServiceFuncExcute together
        /// with the window manager and logger. UploadImage uses that wrapper's bool result to stop
        /// when a service call fails.
        /// </summary>
        private ILCDMboard1APIService _lcdMboardAPIService;

        private IWindowManager _windowManager;

        private IEventAggregator _eventAggregator;

        private ILogger _logger;

        private IConfigManager<LCDMboard1Config> _configManager;

        private ILoggerFactory _logFactory;

        /// <summary>
        /// Created on the first UploadImage and reused afterwards. It turns a cropped file into the
        /// packed file that gets uploaded.
        /// </summary>
        private LCDImgPakHelper LCDImgPakHelper;

        /// <summary>
        /// Selected slot of ImageList. It also indexes _ImageNames, so a slot's device file name
        /// follows from its position: slot 0 is img1, slot 5 is img6.
        /// </summary>
        private int _imageIndex;

        /// <summary>
        /// Free LCD space in whole megabytes, written only by GetLCDSize.
        /// </summary>
        private int _residueSize;

        public ObservableCollection<CusImage> ImageList {
            get => _imageList;
            set {
                if (Equals(_imageList, value)) return;
                _imageList = value;
                NotifyOfPropertyChange();
            }
        }

        public int ImageIndex {
            get => _imageIndex;
            set {
                if (_imageIndex == value) return;
                _imageIndex = value;
                NotifyOfPropertyChange();
            }
        }

        public int ResidueSize {
            get => _residueSize;
            set {
                if (_residueSize == value) return;
                _residueSize = value;
                NotifyOfPropertyChange();
            }
        }

        private ObservableCollection<CusImage> _imageList = new ObservableCollection<CusImage>();

        /// <summary>
        /// Play queue shown on the page. Entries are replaced in place (QueueDelete) or reordered
        /// (MoveQueueItem), never removed, and IndexNumber is renumbered from position after such
        /// changes.
        /// </summary>
        private ObservableCollection<LCDMboard1BindingModel> _queueList = new ObservableCollection<LCDMboard1BindingModel>();


        public ObservableCollection<LCDMboard1BindingModel> QueueList {
            get => _queueList;
            set {
                if (Equals(_queueList, value)) return;
                _queueList = value;
                NotifyOfPropertyChange();
            }
        }

        private int _queueIndex;

        /// <summary>
        /// Selected queue position. Most editing methods index QueueList with it directly once they
        /// have checked it is zero or more.
        /// </summary>
        public int QueueIndex {
            get => _queueIndex;
            set {
                if (_queueIndex == value) return;
                _queueIndex = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Starts true, and QueueClick sets it back to true whenever a queue entry is opened.
        /// </summary>
        private bool _isCheckContentPge = true;

        public bool IsCheckContentPge {
            get => _isCheckContentPge;
            set {
                if (_isCheckContentPge == value) return;
                _isCheckContentPge = value;
                NotifyOfPropertyChange();
            }
        }


        #region 两分屏内容

        /// <summary>
        /// One half of a two-screen layout. Type fixes which layout and half it belongs to,
        /// DataType holds the sensor shown there, and Text is the label derived from DataType.
        /// </summary>
        public class UITwoScreen : PropertyChangedBase {
            private LCDMboard1TwoScreenType type;
            private LCDMboard1DataType _dataType;
            private bool _isChecked;
            private string _text;

            public LCDMboard1DataType DataType {
                get => _dataType;
                set {
                    if (_dataType == value) return;
                    _dataType = value;
                    NotifyOfPropertyChange();
                }
            }

            public bool IsChecked {
                get => _isChecked;
                set {
                    if (_isChecked == value) return;
                    _isChecked = value;
                    NotifyOfPropertyChange();
                }
            }

            public string Text {
                get => _text;
                set {
                    if (string.Equals(_text, value, StringComparison.Ordinal)) return;
                    _text = value;
                    NotifyOfPropertyChange();
                }
            }

            public LCDMboard1TwoScreenType Type {
                get { return type; }
                set {
                    if (type == value) return;
                    type = value;
                    NotifyOfPropertyChange();
                    // 刷新字符
                    this.UpdateText();
                }
            }

            /// <summary>
            /// Maps DataType to the label in Text. Most cases read a localized string from
            /// Language, the last eight use fixed English fan names, and an unmatched value leaves
            /// Text as it was. Only the Type setter calls this automatically, so code that changes
            /// DataType calls UpdateTwoScrenText afterwards to refresh the labels.
            /// </summary>
            public void UpdateText() {

                switch (DataType) {
                    case LCDMboard1DataType.无:
                        Text = Language.LCDMboard1_BS0001;
                        break;
                    case LCDMboard1DataType.LINK12V:
                        Text = Language.LCDMboard1_BS0002;
                        break;
                    case LCDMboard1DataType.LINKAIN1:
                        Text = Language.LCDMboard1_BS0003;
                        break;
                    case LCDMboard1DataType.LINKAIN2:
                        Text = Language.LCDMboard1_BS0004;
                        break;
                    case LCDMboard1DataType.LINKAIN3:
                        Text = Language.LCDMboard1_BS0005;
                        break;
                    case LCDMboard1DataType.LINKAIN4:
                        Text = Language.LCDMboard1_BS0006;
                        break;
                    case LCDMboard1DataType.LINK5Vsb:
                        Text = Language.LCDMboard1_BS0007;
                        break;
                    case LCDMboard1DataType.LINK5V:
                        Text = Language.LCDMboard1_BS0008;
                        break;
                    case LCDMboard1DataType.LINK3_3V:
                        Text = Language.LCDMboard1_BS0009;
                        break;
                    case LCDMboard1DataType.GPU1:
                        Text = Language.LCDMboard1_BS0010;
                        break;
                    case LCDMboard1DataType.GPU2:
                        Text = Language.LCDMboard1_BS0011;
                        break;
                    case LCDMboard1DataType.GPU3:
                        Text = Language.LCDMboard1_BS0012;
                        break;
                    case LCDMboard1DataType.GPU4:
                        Text = Language.LCDMboard1_BS0013;
                        break;
                    case LCDMboard1DataType.GPU5:
                        Text = Language.LCDMboard1_BS0014;
                        break;
                    case LCDMboard1DataType.GPU6:
                        Text = Language.LCDMboard1_BS0015;
                        break;
                    case LCDMboard1DataType.GPU7:
                        Text = Language.LCDMboard1_BS0016;
                        break;
                    case LCDMboard1DataType.GPU8:
                        Text = Language.LCDMboard1_BS0017;
                        break;
                    case LCDMboard1DataType.CPU1:
                        Text = Language.LCDMboard1_BS0018;
                        break;
                    case LCDMboard1DataType.CPU2:
                        Text = Language.LCDMboard1_BS0019;
                        break;
                    case LCDMboard1DataType.CPU3:
                        Text = Language.LCDMboard1_BS0020;
                        break;
                    case LCDMboard1DataType.CPU4:
                        Text = Language.LCDMboard1_BS0021;
                        break;
                    case LCDMboard1DataType.CPU5:
                        Text = "CPU FAN1";
                        break;
                    case LCDMboard1DataType.CPU6:
                        Text = "CPU FAN2";
                        break;
                    case LCDMboard1DataType.CPU7:
                        Text = "PUMP FAN1";
                        break;
                    case LCDMboard1DataType.CPU8:
                        Text = "PUMP FAN2";
                        break;
                    case LCDMboard1DataType.SYS:
                        Text = "SYS FAN1";
                        break;
                    case LCDMboard1DataType.CPU_AIO:
                        Text = "SYS FAN2";
                        break;
                    case LCDMboard1DataType.SYS1:
                        Text = "SYS FAN3";
                        break;
                    case LCDMboard1DataType.SYS2:
                        Text = "SYS FAN4";
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Null is the default value. GameTwo_1/_2 and PixelTwo_1/_2 are the halves of the two
        /// two-screen layouts and sit at indexes 0 to 3 of UITwoScreenList in that order.
        /// </summary>
        public enum LCDMboard1TwoScreenType {
            Null,
            GameTwo_1,
            GameTwo_2,
            PixelTwo_1,
            PixelTwo_2,
        }

        #endregion

        #region 内容

        /// <summary>
        /// Entry in the content-type choice list. Flag marks the chosen type, which is read back
        /// through UIContentCheckItem.
        /// </summary>
        public class UIContentModel : PropertyChangedBase {
            private LCDMboard1ContentType _type;

            private bool _flag = false;

            public LCDMboard1ContentType Type {
                get => _type;
                set {
                    if (_type == value) return;
                    _type = value;
                    NotifyOfPropertyChange();
                }
            }

            public bool Flag {
                get => _flag;
                set {
                    if (_flag == value) return;
                    _flag = value;
                    NotifyOfPropertyChange();
                }
            }

        }

        #endregion

        #region 数据列表

        /// <summary>
        /// Entry in the sensor data list. Its flagged Type is read back through UIDataCheckItem and
        /// copied into the checked two-screen half.
        /// </summary>
        public class UIDataModel : PropertyChangedBase {

            private LCDMboard1DataType _type;

            private bool _flag;

            public LCDMboard1DataType Type {
                get => _type;
                set {
                    if (_type == value) return;
                    _type = value;
                    NotifyOfPropertyChange();
                }
            }

            // 是否选中
            public bool Flag {
                get => _flag;
                set {
                    if (_flag == value) return;
                    _flag = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        #endregion

        #region content_2screen_data xml
        /// <summary>
        /// Other methods rely on this fixed order by index: SubmitContent, ContentClick, DataClick,
        /// SetQueue2Screen and DefaultTwoSetting treat slots 0 and 1 as the game halves and slots 2
        /// and 3 as the pixel halves.
        /// </summary>
        private ObservableCollection<UITwoScreen> _uiTwoScreenList = new ObservableCollection<UITwoScreen> {
            new UITwoScreen {
                Type = LCDMboard1TwoScreenType.GameTwo_1,
                IsChecked = false
            },
            new UITwoScreen {
                Type = LCDMboard1TwoScreenType.GameTwo_2,
                IsChecked = false
            },
            new UITwoScreen {
                Type = LCDMboard1TwoScreenType.PixelTwo_1,
                IsChecked = false
            },
            new UITwoScreen {
                Type = LCDMboard1TwoScreenType.PixelTwo_2,
                IsChecked = false
            },
        };

        /// <summary>
        /// UITwoScreenItem is computed from this list, so replacing the list also raises a change
        /// for it.
        /// </summary>
        public ObservableCollection<UITwoScreen> UITwoScreenList {
            get => _uiTwoScreenList;
            set {
                if (Equals(_uiTwoScreenList, value)) return;
                _uiTwoScreenList = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(UITwoScreenItem));
            }
        }

        /// <summary>
        /// Index 0 is the entry that QueueClick flags for queue slots that are empty or hold 预设画面1.
        /// </summary>
        private ObservableCollection<UIContentModel> _uiContentCheckList = new ObservableCollection<UIContentModel>() {
            new UIContentModel {
                Type = LCDMboard1ContentType.像素主题,
                Flag = false,
            },
            new UIContentModel {
                Type = LCDMboard1ContentType.像素两分屏,
                Flag = false,
            },
            new UIContentModel {
                Type = LCDMboard1ContentType.系统信息,
                Flag = false,
            },
            new UIContentModel {
                Type = LCDMboard1ContentType.游戏两分屏,
                Flag = false,
            },
            new UIContentModel {
                Type = LCDMboard1ContentType.游戏主题,
                Flag = false,
            },
            new UIContentModel {
                Type = LCDMboard1ContentType.我的图片,
                Flag = false,
            }
        };

        /// <summary>
        /// Order matters here: ContentClick and DefaultTwoSetting pick positions 12 and 13 as
        /// defaults, which in this list are GPU5 and GPU6. The list has no 无 row, so a half whose
        /// DataType is 无 has no matching row.
        /// </summary>
        private ObservableCollection<UIDataModel> _uiContentDataCheckList = new ObservableCollection<UIDataModel>() {
            new UIDataModel {
                Type = LCDMboard1DataType.LINK12V,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.LINKAIN1,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.LINKAIN2,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.LINKAIN3,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.LINKAIN4,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.LINK5Vsb,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.LINK5V,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.LINK3_3V,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.GPU1,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.GPU2,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.GPU3,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.GPU4,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.GPU5,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.GPU6,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.GPU7,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.GPU8,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.CPU1,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.CPU2,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.CPU3,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.CPU4,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.CPU5,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.CPU6,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.CPU7,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.CPU8,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.SYS,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.CPU_AIO,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.SYS1,
                Flag = false
            },
            new UIDataModel {
                Type = LCDMboard1DataType.SYS2,
                Flag = false
            },
        };

        /// <summary>
        /// UIContentCheckItem and UITwoScreenItem are both derived from this list, so both are
        /// notified when it is replaced.
        /// </summary>
        public ObservableCollection<UIContentModel> UIContentCheckList {
            get => _uiContentCheckList;
            set {
                if (Equals(_uiContentCheckList, value)) return;
                _uiContentCheckList = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(UIContentCheckItem));
                NotifyOfPropertyChange(nameof(UITwoScreenItem));
            }
        }

        public ObservableCollection<UIDataModel> UIDataCheckList {
            get => _uiContentDataCheckList;
            set {
                if (Equals(_uiContentDataCheckList, value)) return;
                _uiContentDataCheckList = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(UIDataCheckItem));
            }
        }


        // 当前内容类型
        private LCDMboard1ContentType UIContentCheckItem {
            // Returns the first flagged entry in list order, so if several are flagged the earlier
            // one wins. With none flagged the result is 无.
            get {
                var f = UIContentCheckList.FirstOrDefault(p => p.Flag == true);
                if (f != null) return f.Type;
                else return LCDMboard1ContentType.无;
            }
        }

        // 当前数据类型
        private LCDMboard1DataType UIDataCheckItem {
            // Same rule for the data list: the first flagged Type, or 无 when nothing is flagged.
            get {
                var f = UIDataCheckList.FirstOrDefault(p => p.Flag == true);
                if (f != null) return f.Type;
                return LCDMboard1DataType.无;
            }
        }

        // 获取当前两分屏类型
        private UITwoScreen UITwoScreenItem {
            // Returns the checked half that belongs to the current content type: a pixel half for
            // 像素两分屏, a game half for 游戏两分屏. It is null for every other content type, or when no
            // matching half is checked. TwoSettingClick and DataClick then do nothing.
            get {
                if (UIContentCheckItem == LCDMboard1ContentType.像素两分屏) {
                    var p2 = this.UITwoScreenList.FirstOrDefault(p => p.IsChecked == true && ((p.Type == LCDMboard1TwoScreenType.PixelTwo_1 || p.Type == LCDMboard1TwoScreenType.PixelTwo_2)));
                    if (p2 != null) return p2;
                } else if (UIContentCheckItem == LCDMboard1ContentType.游戏两分屏) {
                    var p1 = this.UITwoScreenList.FirstOrDefault(p => p.IsChecked == true && ((p.Type == LCDMboard1TwoScreenType.GameTwo_1 || p.Type == LCDMboard1TwoScreenType.GameTwo_2)));
                    if (p1 != null) return p1;
                }
                return null;
            }
        }

        #endregion

        #region 取景相关


        /// <summary>
        /// Full path of the file picked in AddImage. UploadImage uses it as the crop source and
        /// checks it for GIF.
        /// </summary>
        private string _selectImageName;

        /// <summary>
        /// 当前选中的图片
        /// </summary>
        public string SelectImageName {
            get => _selectImageName;
            private set {
                if (string.Equals(_selectImageName, value, StringComparison.Ordinal)) return;
                _selectImageName = value;
                NotifyOfPropertyChange();
            }
        }

        private ImageSource _imageSource;

        public ImageSource ImageSource {
            get => _imageSource;
            private set {
                if (Equals(_imageSource, value)) return;
                _imageSource = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Holds scale, translation and rotation from the crop editor. UploadImage passes them
        /// unchanged to the crop.
        /// </summary>
        private ImageClipModel _imageClipModel = new ImageClipModel();


        public ImageClipModel ImageClipModel {
            get => _imageClipModel;
            set {
                if (Equals(_imageClipModel, value)) return;
                _imageClipModel = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Crop output size in pixels. UploadImage casts ImageWidth and ImageHeight to int for the
        /// destination size, and the packer it calls afterwards is the 268x800 one.
        /// </summary>
        private double _imageWidth = 268;

        public double ImageWidth {
            get => _imageWidth;
            set {
                if (_imageWidth == value) return;
                _imageWidth = value;
                NotifyOfPropertyChange();
            }
        }

        private double _imageHeight = 800;

        public double ImageHeight {
            get => _imageHeight;
            set {
                if (_imageHeight == value) return;
                _imageHeight = value;
                NotifyOfPropertyChange();
            }
        }

        private double _uploadPercentage;

        /// <summary>
        /// Set to 0 when an upload starts, then to each polled UploadPercent on the UI thread.
        /// </summary>
        public double UploadPercentage {
            get => _uploadPercentage;
            set {
                if (_uploadPercentage == value) return;
                _uploadPercentage = value;
                NotifyOfPropertyChange();
            }
        }

        private bool _isUploading;

        /// <summary>
        /// True from the moment the service accepts the upload until polling ends. The finally
        /// block in UploadImage clears it on every exit from its try.
        /// </summary>
        public bool IsUploading {
            get => _isUploading;
            set {
                if (_isUploading == value) return;
                _isUploading = value;
                NotifyOfPropertyChange();
            }
        }

        private bool _loading;


        /// <summary>
        /// 是否正在处理图片中
        /// </summary>
        public bool Loading {
            get => _loading;
            set {
                if (_loading == value) return;
                _loading = value;
                NotifyOfPropertyChange();
            }
        }

        private bool _editImg = false;

        /// <summary>
        /// 是否能够编辑图片
        /// </summary>
        public bool EditImg {
            get => _editImg;
            set {
                if (_editImg == value) return;
                _editImg = value;
                NotifyOfPropertyChange();
            }
        }

        private bool _showImg = false;

        /// <summary>
        /// 是否能够显示图片2
        /// </summary>
        public bool ShowImg {
            get => _showImg;
            set {
                if (_showImg == value) return;
                _showImg = value;
                NotifyOfPropertyChange();
            }
        }

        private int _bri = 10;

        /// <summary>
        /// 亮度
        /// </summary>
        public int Bri {
            // Holds its default only until InitConfig loads the stored value. Changes reach the
            // device through BrightnessChanged after an 800 ms pause.
            get => _bri;
            set {
                if (_bri == value) return;
                _bri = value;
                NotifyOfPropertyChange();
            }
        }

        private int _switchTime = 9;

        /// <summary>
        /// 轮播时间
        /// </summary>
        public int SwitchTime {
            get => _switchTime;
            set {
                if (_switchTime == value) return;
                _switchTime = value;
                NotifyOfPropertyChange();
            }
        }

        private bool _isEnableLCD = true;

        /// <summary>
        /// 是否启用LCD
        /// </summary>
        public bool IsEnableLCD {
            get => _isEnableLCD;
            set {
                if (_isEnableLCD == value) return;
                _isEnableLCD = value;
                NotifyOfPropertyChange();
            }
        }

        private bool _isOpenScreenProtection = false;

        /// <summary>
        /// 是否开启屏保
        /// </summary>
        public bool IsOpenScreenProtection {
            get => _isOpenScreenProtection;
            set {
                if (_isOpenScreenProtection == value) return;
                _isOpenScreenProtection = value;
                NotifyOfPropertyChange();
            }
        }

        // 上传图片文件
        private string uri = Directory.GetCurrentDirectory() + $"\\LCDResource";



        // 缩略图路径
        static string CommonDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);

        /// <summary>
        /// Thumbnails are kept in torveNex\LCDMboard1\ under the common documents folder.
        /// InitImgLib deletes all of them when the device reports no images, and
        /// DeleteCacheThumbnail deletes those that no image slot refers to.
        /// </summary>
        static string ThumbnailDir = CommonDocumentsPath + $"\\torveNex\\LCDMboard1\\";

        /// <summary>
        /// Device file base names for the six slots. UploadImage adds .pak for the device and uses
        /// an upper-cased copy for the thumbnail, so slot 2 gives img3.pak and IMG3.png.
        /// </summary>
        private static string[] _ImageNames = new string[]{
            "img1",
            "img2",
            "img3",
            "img4",
            "img5",
            "img6",
        };
        #endregion


        public ObservableCollection<LCDMboard1BindingModel> PlayQueue = new ObservableCollection<LCDMboard1BindingModel>();


        /// <summary>
        /// 当前选择的语言，
        /// 0为英文，
        /// 1为中文
        /// </summary>
        private int LCDLanguage = 1;
        /// <summary>
        /// Both the pipe client name and the config path are built from id, so each device id gets
        /// its own service endpoint and settings file. The timer is created without a due time and
        /// stays idle until BrightnessChanged arms it.
        /// </summary>
        public LCDMboard1ViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, string id) {
            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);
            _logFactory = logFactory;
            _logger = _logFactory.Create(GetType());
            _windowManager = windowManager;
            ClientLCDDevice = new Client($"torveNex.LCDService.{id}");
            _lcdMboardAPIService = ClientLCDDevice.GetServiceProxy<ILCDMboard1APIService>();
            _configManager = configManagerFactory.CreateConfigManager<LCDMboard1Config>(SpecialPath.GetConfigPath<LCDMboard1Config>(id));

            Timer = new System.Threading.Timer(DelayChangedTimerCallback);

        }


        #region 延迟更改改
        /// <summary>
        /// One-shot debounce: BrightnessChanged stores the work in LaterAction and calls
        /// Change(800, -1). Each call restarts the 800 ms countdown, so a burst of slider moves
        /// ends in a single LCDSettingChanged run 800 ms after the last one.
        /// </summary>
        private System.Threading.Timer Timer;
        private Action LaterAction;

        // 定时器事件
        void DelayChangedTimerCallback(object state) {
            // Runs on a thread-pool thread, which is why LCDSettingChanged moves its work onto the
            // UI thread. The null check covers a tick with no stored action.
            if (LaterAction != null)
                LaterAction();
        }

        #endregion


        #region 视图加载初始化

        /// <summary>
        /// The one-time setup runs on the first load only, and later loads keep the current state.
        /// The six empty slots must exist before InitConfig, because InitImgLib writes into
        /// ImageList by index. IsInited is set last, so the change handlers stay inert while the
        /// config is applied.
        /// </summary>
        protected override void OnViewLoaded() {
            base.OnViewLoaded();

            if (!IsInited) {
                for (int i = 0; i < 6; i++) {
                    ImageList.Add(
                         new CusImage {
                             Name = ""
                         }
                        );
                }
                InitConfig();
                QueueClick();
                SerialQueueIndex();
                IsInited = true;
            }
        }

        /// <summary>
        /// Guard read by every handler that saves or talks to the service.
        /// </summary>
        bool IsInited = false;
        #endregion

        #region 提交数据
        /// <summary>
        /// 提交数据
        /// </summary>
        public void SubmitContent() {
            // For the two-screen types, the data of the fixed halves is stored (game: slots 0 and
            // 1, pixel: slots 2 and 3) whichever half is checked. For 我的图片 the chosen slot must
            // already have a thumbnail, meaning it was uploaded; otherwise a message is shown and
            // nothing is saved. Example: slot 0 holds img1 with thumbnail ...IMG1.png, so
            // ImageName becomes img1 and BackgroundBitmap that path.
            if (QueueIndex >= 0) {
                if (UIContentCheckItem == LCDMboard1ContentType.游戏两分屏) {
                    // UITwoScreenList[0] 一直做游戏
                    // UITwoScreenList[1] 一直做游戏
                    QueueList[QueueIndex].LCDMboard1QueueItem.Data1 = UITwoScreenList[0].DataType;
                    QueueList[QueueIndex].LCDMboard1QueueItem.Data2 = UITwoScreenList[1].DataType;
                } else if (UIContentCheckItem == LCDMboard1ContentType.像素两分屏) {
                    // UITwoScreenList[2] 一直做像素
                    // UITwoScreenList[3] 一直做像素
                    QueueList[QueueIndex].LCDMboard1QueueItem.Data1 = UITwoScreenList[2].DataType;
                    QueueList[QueueIndex].LCDMboard1QueueItem.Data2 = UITwoScreenList[3].DataType;
                } else if (UIContentCheckItem == LCDMboard1ContentType.我的图片) {
                    if (this.ImageIndex >= 0) {
                        if (!string.IsNullOrEmpty(ImageList[this.ImageIndex].ThumbnailPath)) {
                            QueueList[QueueIndex].LCDModelType = LCDMboard1ContentType.我的图片;

                            QueueList[QueueIndex].LCDMboard1QueueItem.ImageName = ImageList[this.ImageIndex].Name;
                            QueueList[QueueIndex].BackgroundBitmap = ImageList[this.ImageIndex].ThumbnailPath;
                        } else {
                            WindowManagerEx.ShowMessageBoxEx(_windowManager, "未保存并上传取景内容", "", MessageBoxButton.OK);
                            return;
                        }
                    }
                }

                // The entry's type always follows the current content choice, including 无 when
                // nothing is flagged. For non-image types the stale image name is dropped.
                QueueList[QueueIndex].LCDModelType = UIContentCheckItem;
                // 如果当前不是选择图片，则清除
                if (UIContentCheckItem != LCDMboard1ContentType.我的图片) {
                    QueueList[QueueIndex].LCDMboard1QueueItem.ImageName = null;
                } else {
                    if (UIContentCheckItem == LCDMboard1ContentType.游戏两分屏 || UIContentCheckItem == LCDMboard1ContentType.游戏主题) {

                    } else {
                        // 否则清除游戏和像素主题的数据
                        QueueList[QueueIndex].LCDMboard1QueueItem.Data1 = 0;
                        QueueList[QueueIndex].LCDMboard1QueueItem.Data2 = 0;
                    }
                }
            }
            // Renumbers, sends the filtered queue to the device and persists, in that order. These
            // steps run even when QueueIndex is negative.
            SerialQueueIndex();
            QueueChangedToService();

            SaveConfig();
        }


        /// <summary>
        /// 点击队列
        /// </summary>
        public async void QueueClick() {
            // Empty and 预设画面1 entries only flag the first content type and stop. Otherwise the
            // matching content type is flagged. For 我的图片 the slot holding the entry's thumbnail is
            // selected and shown, then free space is refreshed after a short delay. For either
            // two-screen type, SetQueue2Screen puts the stored Data1 and Data2 into the halves.
            // Being async void, callers such as MoveQueueItem continue before the size refresh
            // finishes.
            if (QueueIndex >= 0) {
                if (IsCheckContentPge == false)
                    IsCheckContentPge = true;

                // 如果是预设画面或者空白画面
                if (QueueList[QueueIndex].LCDModelType == LCDMboard1ContentType.预设画面1

                || QueueList[QueueIndex].LCDModelType == LCDMboard1ContentType.无) {
                    UIContentCheckList[0].Flag = true;
                    return;
                }
                var type = QueueList[QueueIndex].LCDModelType;
                var p1 = UIContentCheckList.Where(p => p.Type == type).FirstOrDefault();
                if (p1 != null)
                    p1.Flag = true;
                //post group to screen
                if (QueueList[QueueIndex].LCDModelType == LCDMboard1ContentType.我的图片) {
                    //check if in lib
                    MatchImgLib();
                    ImageSource = QueueList[QueueIndex].BackgroundBitmapUI;
                    // ShowImg follows whether BackgroundBitmapUI returned an image.
                    ShowImg = ImageSource != null;
                    //update sizes
                    await InitLib();
                }
                if (QueueList[QueueIndex].LCDModelType == LCDMboard1ContentType.游戏两分屏) {
                    // 设置队列的两分屏
                    SetQueue2Screen();
                }

                if (QueueList[QueueIndex].LCDModelType == LCDMboard1ContentType.像素两分屏) {
                    // 设置队列的两分屏
                    SetQueue2Screen();
                }
            }
        }


        /// <summary>
        /// 删除某一个轮播队列
        /// </summary>
        /// <param name="model"></param>
        public void QueueDelete(LCDMboard1BindingModel model) {
            // The slot is replaced with a fresh empty model rather than removed, so the queue
            // keeps its length and the other entries keep their positions. The cleared slot
            // becomes the selection. A model that is not in the list changes no entry, but the
            // queue is still renumbered and resent.
            var i = QueueList.IndexOf(model);
            if (i >= 0) {
                QueueList[i] = new LCDMboard1BindingModel();
                QueueIndex = i;
            }
            SerialQueueIndex();
            QueueChangedToService();
        }

        public void MoveQueueItem(int fromIndex, int toIndex) {
            // Out-of-range or equal indexes are ignored. ObservableCollection.Move shifts the
            // entries in between, so moving 0 to 3 turns A B C D into B C D A. The moved entry
            // stays selected, numbers are reassigned from 1, the device gets the new order and the
            // editor reloads the entry.
            if (fromIndex < 0 || fromIndex >= this.QueueList.Count || toIndex < 0 || toIndex >= QueueList.Count || fromIndex == toIndex)
                return;
            this.QueueList.Move(fromIndex, toIndex);
            this.QueueIndex = toIndex;
            this.SerialQueueIndex();
            this.QueueChangedToService();
            this.QueueClick();
        }
        #endregion

        #region 选择内容的点击
        public void TwoSettingClick() {
            // Makes the data list reflect the checked half: the row whose Type equals that half's
            // DataType is flagged, and every other flagged row is cleared. If the half's DataType
            // has no row, for instance 无, the list is left alone.
            if (UITwoScreenItem != null) {
                // 设置选中的数据
                var p1 = UIDataCheckList.Where(p => p.Type == UITwoScreenItem.DataType).FirstOrDefault();
                if (p1 == null) return;
                for (var i = 0; i < UIDataCheckList.Count; i++) {
                    if (p1.Type == UIDataCheckList[i].Type) {
                        p1.Flag = true;
                    } else {
                        if (UIDataCheckList[i].Flag)
                            UIDataCheckList[i].Flag = false;
                    }
                }
            }
        }


        /// <summary>
        /// 从主页点击具体的内容进入此页面
        /// 进入此页面，会检查当前的内容类型
        /// 1. 如果是游戏和像素两分屏，需要检查对应的数据
        ///    如果没有的话，默认改为数据列表中的第13和第14项
        /// 2. 如果是我的图片，则匹配队列对应的显存图像，没有则默认选择第1张
        /// </summary>
        public async Task ContentClick() {
            // Stored data is reused only when the entry already is a two-screen entry and both
            // Data1 and Data2 are set. It goes to halves 0 and 1 or 2 and 3 according to the
            // content type chosen now, not the stored one, and the first half of that pair is
            // checked. Incomplete data falls back to rows 12 and 13 (GPU5 and GPU6). An entry of
            // another type goes through DefaultTwoSetting, which also flags row 12.
            if (QueueIndex >= 0) {
                if (UIContentCheckItem == LCDMboard1ContentType.像素两分屏 || this.UIContentCheckItem == LCDMboard1ContentType.游戏两分屏) {
                    // 当前队列已经有两分屏的数据了
                    if (QueueList[QueueIndex].LCDMboard1QueueItem.Type == LCDMboard1ContentType.游戏两分屏
                    ||
                      QueueList[QueueIndex].LCDMboard1QueueItem.Type == LCDMboard1ContentType.像素两分屏
                    ) {
                        // 判断是否设置了data1 和 data2
                        if (QueueList[QueueIndex].LCDMboard1QueueItem.Data1 != LCDMboard1DataType.无
                            && QueueList[QueueIndex].LCDMboard1QueueItem.Data2 != LCDMboard1DataType.无
                        ) {
                            // 有数据
                            if (UIContentCheckItem == LCDMboard1ContentType.游戏两分屏) {
                                UITwoScreenList[0].DataType = QueueList[QueueIndex].LCDMboard1QueueItem.Data1;
                                UITwoScreenList[1].DataType = QueueList[QueueIndex].LCDMboard1QueueItem.Data2;
                                UITwoScreenList[0].IsChecked = true;
                            } else {
                                UITwoScreenList[2].DataType = QueueList[QueueIndex].LCDMboard1QueueItem.Data1;
                                UITwoScreenList[3].DataType = QueueList[QueueIndex].LCDMboard1QueueItem.Data2;
                                UITwoScreenList[2].IsChecked = true;
                            }
                        } else {
                            // 更改为初始数据
                            if (UIContentCheckItem == LCDMboard1ContentType.游戏两分屏) {
                                UITwoScreenList[0].DataType = this.UIDataCheckList[12].Type;
                                UITwoScreenList[1].DataType = this.UIDataCheckList[13].Type;
                                UITwoScreenList[0].IsChecked = true;
                            } else {
                                UITwoScreenList[2].DataType = this.UIDataCheckList[12].Type;
                                UITwoScreenList[3].DataType = this.UIDataCheckList[13].Type;
                                UITwoScreenList[2].IsChecked = true;
                            }
                        }
                        this.UpdateTwoScrenText();
                    } else {
                        this.DefaultTwoSetting();
                    }
                } else if (UIContentCheckItem == LCDMboard1ContentType.我的图片) {
                    // Free space is refreshed after a 100 ms delay. Then the slot whose thumbnail
                    // matches the entry is selected. When none matches, or the entry is not an
                    // image entry, DefaultImgLib selects slot 0.
                    await Task.Delay(100);
                    GetLCDSize();
                    if (QueueList[QueueIndex].LCDMboard1QueueItem.Type == LCDMboard1ContentType.我的图片) {
                        // 如果选择了图像类型
                        //show img
                        if (!MatchImgLib()) {
                            DefaultImgLib();
                        }
                    } else {
                        DefaultImgLib();
                    }
                }
            }

        }
        #endregion

        #region 底下双通道选择

        /// <summary>
        /// 当前选中通道的内容选择
        /// </summary>
        public void DataClick() {
            // Assigns the flagged data row to the checked half, but refuses a value already shown
            // by the other half of the same pair. Example: the game halves show GPU5 (slot 0) and
            // GPU6 (slot 1), and slot 0 is checked. Choosing GPU6 shows the message and re-flags
            // GPU5, so the list matches the half again. Pairs are 0 with 1 and 2 with 3, so halves
            // from different pairs may repeat a value.
            if (UITwoScreenItem != null && UIDataCheckItem != LCDMboard1DataType.无) {
                // 检查是否相同
                if (
                   UITwoScreenItem == UITwoScreenList[0] && UIDataCheckItem == UITwoScreenList[1].DataType
                  || (UITwoScreenItem == UITwoScreenList[1] && UIDataCheckItem == UITwoScreenList[0].DataType)
                    ||
                    UITwoScreenItem == UITwoScreenList[2] && UIDataCheckItem == UITwoScreenList[3].DataType
                  || (UITwoScreenItem == UITwoScreenList[3] && UIDataCheckItem == UITwoScreenList[2].DataType)) {
                    WindowManagerEx.ShowMessageBoxEx(_windowManager, Language.LCDMboard1_BS0044, "", MessageBoxButton.OK);
                    // 如果当前两分屏对应的数据和当前数据选择的相同
                    var x = UIDataCheckList.Where(p => p.Type == UITwoScreenItem.DataType).FirstOrDefault();
                    if (x != null)
                        x.Flag = true;
                    return;
                }
                UITwoScreenItem.DataType = UIDataCheckItem;
                UpdateTwoScrenText();
            }
        }



        #endregion

        #region 底部设置改变事件有

        /// <summary>
        /// LCD设置发生改变
        /// </summary>
        void LCDSettingChanged() {
            // Moves onto the UI thread before reading Bri and saving. Only brightness is sent
            // through SetSetting.
            Execute.OnUIThread(() => {
                SaveConfig();
                ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () => _lcdMboardAPIService.SetSetting(new LCDMboard1Setting() { Bri = Bri }));
            });
        }

        /// <summary>
        /// 亮度值发生改变
        /// </summary>
        public void BrightnessChanged() {
            // Ignored before setup finishes; otherwise arms the debounce timer described at its
            // field.
            if (!IsInited) return;
            LaterAction = LCDSettingChanged;
            Timer.Change(800, -1);
        }

        /// <summary>
        /// Enable, switch-time and screen-saver changes are not debounced: each saves the config
        /// and calls the service at once.
        /// </summary>
        public void LCDEnableChanged() {
            if (!IsInited) return;
            SaveConfig();
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () => _lcdMboardAPIService.Enable(IsEnableLCD));
        }

        /// <summary>
        /// 轮播时间发生改变
        /// </summary>
        public void LCDSwitchTimeChanged() {
            if (!IsInited) return;
            SaveConfig();
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () => _lcdMboardAPIService.SetSwicthTime(SwitchTime));
        }

        public void ScreenProtectionChanged() {
            if (!IsInited) return;
            SaveConfig();
            // The screen saver is switched on by naming img1.pak as the start image and off by
            // passing an empty name.
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () => _lcdMboardAPIService.SetStartIMG(this.IsOpenScreenProtection ? "img1.pak" : ""));
        }
        #endregion

        #region 底部功能按钮的点击事件


        /// <summary>
        /// 点击清除显存
        /// </summary>
        public async void ClearMemory() {
            // Collects the device file names of every slot that has both a name and a thumbnail.
            // Slots holding img1 and img4 give img1.pak and img4.pak, which are passed to
            // DeleteMovWhiteList. After a 100 ms pause, free space is re-read and thumbnails that
            // no slot refers to are deleted. ImageList itself is not changed here.
            var imgItems = ImageList.Where(p => (!string.IsNullOrEmpty(p.Name) && !string.IsNullOrEmpty(p.ThumbnailPath)))
            .ToList();

            var _movNames = new List<string>();
            for (int i = 0; i < imgItems.Count; i++) {
                _movNames.Add(imgItems[i].Name + ".pak");

            }
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () => _lcdMboardAPIService.DeleteMovWhiteList(_movNames));
            await Task.Delay(100);
            GetLCDSize();
            DeleteCacheThumbnail();
        }

        /// <summary>
        /// 取消选择的内容图片
        /// </summary>
        public void CancelImage() {
            // Drops the preview and leaves edit mode. SelectImageName keeps the last picked file.
            ImageSource = null;
            ShowImg = false;
            EditImg = false;
        }

        /// <summary>
        /// 上传图片
        /// </summary>
        public void UploadImage() {
            // Crops the picked file, packs it, uploads it and waits for the device result, all on
            // a thread-pool task. Names come from the selected slot. With ImageIndex 2, the crop
            // goes to TempDir + img3.bmp (img3.gif for a GIF), the thumbnail to ThumbnailDir +
            // IMG3.png (or .gif), and the device file is img3.pak.
            if (LCDImgPakHelper == null) {
                LCDImgPakHelper = new LCDImgPakHelper(_windowManager, _logger);
            }
            Task.Run(async () => {
                var imgName = "";
                var imgThumbnailName = ThumbnailDir;
                try {
                    var isAnimation = false;
                    UploadPercentage = 0;
                    Loading = true;

                    // ImageIndex is read on the worker thread. A negative or out-of-range index
                    // throws here, and the catch below shows the message.
                    imgName = _ImageNames[ImageIndex];

                    if (!Directory.Exists(imgThumbnailName)) {
                        Directory.CreateDirectory(imgThumbnailName);
                    }


                    if (!Directory.Exists(SpecialPath.TempDir)) {
                        Directory.CreateDirectory(SpecialPath.TempDir);
                    }
                    //裁剪图像
                    imgThumbnailName = imgThumbnailName + imgName.ToUpper();
                    isAnimation = ImageHelper.IsGif(SelectImageName);
                    string clipPath;
                    if (isAnimation) {
                        //动图
                        clipPath = SpecialPath.TempDir + imgName + ".gif";
                        //上传显示图
                        imgName = imgName + ".pak";
                        imgThumbnailName = imgThumbnailName + ".gif";
                    } else {
                        clipPath = SpecialPath.TempDir + imgName + ".bmp";
                        imgName = imgName + ".pak";
                        imgThumbnailName = imgThumbnailName + ".png";
                    }
                    //保存图片
                    torveNex.App.Utils.Utils.ClipImage(new ClipParam {
                        SrcImagePath = SelectImageName,
                        DstImagePath = clipPath,
                        DstSize = new System.Drawing.Size((int)ImageWidth, (int)ImageHeight),
                        Scale = ImageClipModel.Scale,
                        TranslateX = ImageClipModel.TranslateX,
                        TranslateY = ImageClipModel.TranslateY,
                        Rotate = ImageClipModel.Rotate,
                        ThumbnailPath = imgThumbnailName,
                        ThumbnaiSize = new System.Drawing.Size(LCDThumbnailWidth, LCDThumbnaileHeight)
                    });
                    //打包
                    string Makefile = "";
                    // A packing failure or an empty output path ends the task quietly. The finally
                    // block still clears Loading.
                    if (!LCDImgPakHelper.ClipImage_PAK_268x800(clipPath, out Makefile)) {
                        return;
                    }
                    if (string.IsNullOrEmpty(Makefile)) {
                        return;
                    }
                    //上传
                    if (!ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () => {
                        _lcdMboardAPIService.UploadImage(imgName, Makefile);
                    }))
                        return;

                    // From here progress is tracked by IsUploading instead of Loading.
                    IsUploading = true;
                    Loading = false;

                    // 查询上传进度
                    UploadResultInfo ret;
                    // Polls every 300 ms and pushes UploadPercent to the UI thread synchronously
                    // on each pass. Polling continues while UploadResult is negative. A value of 0
                    // falls through to the success path, and a positive value is reported as a
                    // message. A failed service call stops polling and leaves the slot unchanged.
                    do {
                        Thread.Sleep(300);
                        ret = default(UploadResultInfo);
                        if (!ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () => {
                            ret = _lcdMboardAPIService.GetUploadResultInfo();
                        }))
                            return;

                        Execute.OnUIThreadSync(() => UploadPercentage = ret.UploadPercent);
                    } while (ret.UploadResult < 0);

                    if (ret.UploadResult > 0) {
                        Execute.OnUIThreadSync(() => {
                            string message;
                            // Codes 1 to 12 each map to their own localized message. Any other
                            // positive code gets a generic message with the code appended. The
                            // message is also logged, and the slot is not updated.
                            switch (ret.UploadResult) {
                                case 1:
                                    message = Language.LCD4A_MS0001;
                                    break;
                                case 2:
                                    message = Language.LCD4A_MS0002;
                                    break;
                                case 3:
                                    message = Language.LCD4A_MS0003;
                                    break;
                                case 4:
                                    message = Language.LCD4A_MS0004;
                                    break;
                                case 5:
                                    message = Language.LCD4A_MS0005;
                                    break;
                                case 6:
                                    message = Language.LCD4A_MS0006;
                                    break;
                                case 7:
                                    message = Language.LCD4A_MS0007;
                                    break;
                                case 8:
                                    message = Language.LCD4A_MS0008;
                                    break;
                                case 9:
                                    message = Language.LCD4A_MS0009;
                                    break;
                                case 10:
                                    message = Language.LCD4A_MS0010;
                                    break;
                                case 11:
                                    message = Language.LCD4A_MS0011;
                                    break;
                                case 12:
                                    message = Language.LCD4A_MS0012;
                                    break;
                                default:
                                    message = Language.LCD_MS0011 + "：Code:" + ret.UploadResult;
                                    break;
                            }
                            WindowManagerEx.ShowMessageBoxEx(_windowManager, message, "", MessageBoxButton.OK);
                            _logger.Info(message);
                        });
                        return;
                    }
                    // ImageIndex is captured before the slot is replaced and written back
                    // afterwards. The selection then ends on the same slot even if replacing the
                    // bound item moves it.
                    var _oldIndex = ImageIndex;

                    // The new slot item is built on the UI thread because ImageList and
                    // ImageSource are bound. Name is the first four characters of the device name,
                    // so img3.pak becomes img3, the form to which DeleteImage and ClearMemory add
                    // .pak again.
                    await Execute.OnUIThreadAsync(() => {
                        //添加缩略图到库

                        var item = new CusImage {
                            IsAnimation = isAnimation,
                            Name = imgName.Substring(0, 4),
                            ThumbnailPath = imgThumbnailName,
                            ThumbnailPathImgSource = torveNex.App.Utils.Utils.Path2Bitmap(imgThumbnailName)
                        };
                        ImageList[ImageIndex] = item;
                        ImageSource = (ImageSource)item.ThumbnailPathImgSource;

                        ImageIndex = _oldIndex;
                    });


                    // After success the preview shows the stored thumbnail, editing is closed, and
                    // free space is refreshed after 100 ms.
                    EditImg = false;
                    ShowImg = true;
                    await Task.Delay(100);
                    GetLCDSize();
                } catch (Exception ex) {
                    // Any exception, including file or crop errors, is shown on the UI thread and
                    // logged. The finally block then clears both busy flags.
                    Execute.OnUIThreadSync(() => WindowManagerEx.ShowMessageBoxEx(_windowManager, ex.Message, "", MessageBoxButton.OK));
                    _logger.Error(ex.ToString());
                } finally {
                    IsUploading = false;
                    Loading = false;
                }
            });
        }

        /// <summary>
        /// 添加图片
        /// 添加图片的时候，需要判断当前这个图片位置是否已经有添加过，
        /// 如果添加过， 则直接显示
        /// 否则，弹出选择框
        /// </summary>
        public void AddImage() {
            // 检查是否已经添加过图片
            if (ImageIndex >= 0) {
                // A slot that already has a thumbnail is only shown, without opening the picker. A
                // negative ImageIndex does nothing.
                if (!string.IsNullOrEmpty(ImageList[ImageIndex].ThumbnailPath)) {
                    //  如果图片的缩略图存在
                    ShowImg = true;

                    EditImg = false;

                    ImageSource = (ImageSource)ImageList[ImageIndex].ThumbnailPathImgSource;
                    return;
                }
            } else { //未选择
                return;
            }


            EditImg = false;
            ShowImg = false;
            ImageSource = null;


            // Otherwise the preview is cleared and a picker opens in the LCDResource folder under
            // the current directory, which is created if missing.
            var frm = new OpenFileDialog();
            //设置默认路径表
            if (!Directory.Exists(uri)) {
                Directory.CreateDirectory(uri);
            }
            frm.Title = torveNex.App.Language.Login_BS0047;
            frm.InitialDirectory = uri;
            frm.Filter = "Image|*.jpg;*.png;*.jpeg;*.gif;*.bmp";
            //如果在对话框中选择的文件名是为NULL将不会执行此选择分支
            if (DialogResult.OK == frm.ShowDialog()) {
                SelectImageName = frm.FileName;
                if (string.IsNullOrEmpty(SelectImageName))
                    return;

                // The GIF test is a case-insensitive check on the extension. Still images are
                // loaded through System.Drawing, set to 96 DPI and converted, and the Bitmap is
                // disposed once the copy exists. GIFs are loaded straight from their file URI.
                // EditImg then turns on the crop editor.
                if (!Path.GetExtension(SelectImageName).ToUpper().Contains(".gif".ToUpper())) {
                    var m = new Bitmap(SelectImageName);
                    m.SetResolution(96, 96);
                    ImageSource = BitmapConvert(m);
                    m.Dispose();
                } else {
                    ImageSource = new BitmapImage(new Uri(SelectImageName));
                }

                EditImg = true;
            }
        }

        /// <summary>
        /// Copies the bitmap into WPF form by saving it as BMP into a memory stream and decoding
        /// from that stream. The stream is rewound first because Save leaves its position at the
        /// end, and decoding from there would find no data.
        /// </summary>
        public BitmapImage BitmapConvert(Bitmap src) {
            MemoryStream stream = new MemoryStream();
            src.Save(stream, ImageFormat.Bmp);
            BitmapImage img = new BitmapImage();
            img.BeginInit();
            stream.Seek(0, SeekOrigin.Begin);
            img.StreamSource = stream; //返回的类型是BitmapImage
            img.EndInit();
            return img;
        }

        /// <summary>
        /// 删除某个图片
        /// </summary>
        /// <param name="model"></param>
        public async Task DeleteImage(CusImage model) {
            // 如果lcd当下正在播放，则无法删除
            for (var i = 0; i < QueueList.Count; i++) {
                // A slot whose thumbnail path is still used by a queue entry cannot be deleted;
                // the paths are compared exactly. Otherwise the slot is replaced by an empty item
                // that keeps the Name, and the device file Name + .pak is deleted. Free space is
                // then refreshed after 100 ms, and DeleteCacheThumbnail removes the thumbnail file
                // because no slot lists it any more.
                if (QueueList[i].BackgroundBitmap == model.ThumbnailPath) {
                    WindowManagerEx.ShowMessageBoxEx(_windowManager, "图片正在使用，请先在轮播中移除", "", MessageBoxButton.OK);
                    return;
                }
            }
            var index = ImageList.IndexOf(model);
            var item = new CusImage() { Name = model.Name, };
            ImageList[index] = item;

            ShowImg = false;
            EditImg = false;

            await ExceptionTool.ServiceFuncExcute(_windowManager, _logger, async () => {
                _lcdMboardAPIService.DeleteMov(model.Name + ".pak");
                await Task.Delay(100);
                GetLCDSize();
            });
            DeleteCacheThumbnail();

        }


        #endregion

        #region private functions

        /// <summary>
        /// 更新两分屏文本
        /// </summary>
        private void UpdateTwoScrenText() {
            // Refreshes the labels of all four halves. This is needed after any DataType change,
            // because that setter does not update Text.
            for (var i = 0; i < this.UITwoScreenList.Count; i++) {
                this.UITwoScreenList[i].UpdateText();
            }
        }

        /// <summary>
        /// 删除视图上没有的数据
        /// </summary>
        private void DeleteCacheThumbnail() {
            // Keeps a file only if its name without extension equals, ignoring case, the Name of a
            // slot that has a thumbnail. Example: slots named img1 and img2 keep IMG1.png and
            // IMG2.gif, and IMG3.png is deleted. The folder must exist; InitImgLib creates it at
            // startup.
            var imgItemNames = ImageList.Where(p => (!string.IsNullOrEmpty(p.Name) && !string.IsNullOrEmpty(p.ThumbnailPath)))
            .Select(p => p.Name).ToList();
            var files = Directory.GetFiles(ThumbnailDir);
            foreach (var item in files) {
                var fileName = Path.GetFileNameWithoutExtension(item);
                if (!imgItemNames.Any(x => x.Equals(fileName, StringComparison.OrdinalIgnoreCase))) {
                    File.Delete(item);
                }
            }
        }

        private async Task InitLib() {
            //update sizes
            await Task.Delay(100);
            GetLCDSize();
        }

        /// <summary>
        /// Reads the free size from the service and stores it in megabytes by dividing by 1024
        /// twice: 5,242,880 gives 5. Convert.ToInt32 rounds to the nearest whole number. If the
        /// service call throws, ResidueSize keeps its previous value.
        /// </summary>
        private void GetLCDSize() {
            double size = 0;
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () => {
                size = _lcdMboardAPIService.GetLCDSize();
                ResidueSize = Convert.ToInt32(size / 1024 / 1024);

            });
        }

        /// <summary>
        /// 设置队列的2分屏
        /// </summary>
        private void SetQueue2Screen() {
            // Puts the stored Data1 and Data2 into the pair chosen by the stored item's Type:
            // halves 0 and 1 for 游戏两分屏, 2 and 3 for 像素两分屏. Example: a game entry with Data1 GPU1
            // and Data2 CPU3 gives slot 0 GPU1 (checked) and slot 1 CPU3, and flags the GPU1 row.
            // A value with no row in the data list, such as 无, leaves that half unchanged.
            var queueItem = QueueList[QueueIndex].LCDMboard1QueueItem;
            var data1 = QueueList[QueueIndex].LCDMboard1QueueItem.Data1;
            var data2 = QueueList[QueueIndex].LCDMboard1QueueItem.Data2;

            // x stays -1 for any other type. Then no half is touched, but Data1's row is still
            // flagged.
            var x = -1;
            if (queueItem.Type == LCDMboard1ContentType.游戏两分屏)
                x = 0;
            else if (queueItem.Type == LCDMboard1ContentType.像素两分屏)
                x = 2;

            var k = UIDataCheckList.Where(p => p.Type == data2).FirstOrDefault();
            if (k != null && x >= 0) {
                UITwoScreenList[x + 1].DataType = k.Type;
            }
            var p1 = UIDataCheckList.Where(p => p.Type == data1).FirstOrDefault();
            if (p1 != null) {
                p1.Flag = true;
                if (x >= 0) {
                    UITwoScreenList[x].DataType = p1.Type;
                    UITwoScreenList[x].IsChecked = true;
                }
            }
            UpdateTwoScrenText();
        }

        /// <summary>
        /// Saves first, then sends the device only the real entries. Empty and 预设画面1 entries are
        /// filtered out, so eight slots with two filled send a list of two. ConvertClass is also
        /// what copies each binding model's type and image path into its stored item.
        /// </summary>
        private void QueueChangedToService() {
            if (!IsInited) return;
            SaveConfig();
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () => {
                var su = ConvertClass(QueueList)
                .Where(p => p.Type != LCDMboard1ContentType.无)
                .Where(p => p.Type != LCDMboard1ContentType.预设画面1).ToList();
                if (su != null)
                    _lcdMboardAPIService.SetItemList(su);
            });
        }


        /// <summary>
        /// Applies the stored settings and rebuilds the queue, with eight empty entries when none
        /// was stored. It selects the first entry that is neither empty nor 预设画面1, or position 0
        /// when there is none. InitImgLib then syncs the image slots with the device, and after
        /// that the selected image entry's thumbnail, if any, is shown.
        /// </summary>
        private void InitConfig() {
            IsEnableLCD = _configManager.Config.IsEnableLCD;
            SwitchTime = _configManager.Config.SwitchTime;
            Bri = _configManager.Config.Bri;
            IsOpenScreenProtection = _configManager.Config.IsOpenScreenProtection;

            QueueList = ConvertClass(_configManager.Config.QueueList);
            if (QueueList == null) {
                DefaultQueue();
            }
            var first_before_index = QueueList.Where(p => p.LCDModelType != LCDMboard1ContentType.无
            && p.LCDModelType != LCDMboard1ContentType.预设画面1).FirstOrDefault();

            int k = 0;
            if (first_before_index != null)
                k = QueueList.IndexOf(first_before_index);

            QueueIndex = k;

            InitImgLib();
            // 选择第一个图片渲染
            if (QueueList[k].LCDModelType == LCDMboard1ContentType.我的图片) {
                if (!string.IsNullOrEmpty(QueueList[k].BackgroundBitmap)) {
                    ShowImg = true;
                    EditImg = false;
                    ImageSource = QueueList[k].BackgroundBitmapUI;
                }
            }
        }


        /// <summary>
        /// Builds binding models from stored items. A null item becomes an empty entry, and only
        /// 我的图片 entries get a background path. The stored item object itself becomes the model's
        /// LCDMboard1QueueItem, so later edits change it directly. A null list returns null, which
        /// InitConfig treats as no stored queue.
        /// </summary>
        private ObservableCollection<LCDMboard1BindingModel> ConvertClass(List<LCDMboard1QueueItem> list) {
            if (list == null) return null;
            ObservableCollection<LCDMboard1BindingModel> model = new ObservableCollection<LCDMboard1BindingModel>();
            for (var i = 0; i < list.Count; i++) {
                var item = new LCDMboard1BindingModel();
                if (list[i] == null) {
                    item.LCDModelType = LCDMboard1ContentType.无;
                } else {
                    item.LCDModelType = list[i].Type;
                    item.ImageName = list[i].ImageName;
                    item.LCDMboard1QueueItem = list[i];
                    if (item.LCDModelType == LCDMboard1ContentType.我的图片) {
                        item.BackgroundBitmap = list[i].ImageSouce;
                    }
                }
                item.SetPresets();
                model.Add(item);
            }
            return model;
        }

        /// <summary>
        /// Rebuilds the slots from the device's image list. Each device file name loses .pak and is
        /// matched to a thumbnail starting with that name, with any extension; when several match,
        /// the last one found is used. Only images with a thumbnail file are placed, packed from
        /// slot 0 upward, so a device image without a local thumbnail gets no slot. A failed call
        /// (null list) changes nothing.
        /// </summary>
        private void InitImgLib() {
            List<LCDMboard1FileInfo> imgList = null;
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () => {
                imgList = _lcdMboardAPIService.GetImages();
            });
            if (!Directory.Exists(ThumbnailDir))
                Directory.CreateDirectory(ThumbnailDir);
            if (imgList == null)
                return;
            if (imgList.Count > 0) {
                var j = 0;
                for (var i = 0; i < imgList.Count; i++) {
                    var img = new CusImage();
                    var name = imgList[i].FileName.Replace(".pak", "");
                    img.Name = name;
                    //find file
                    string exsitingThumbnailPath = string.Empty;
                    var thumbnailDir = new DirectoryInfo(ThumbnailDir);
                    try {
                        foreach (var fi in thumbnailDir.GetFiles(name + "*.*", SearchOption.TopDirectoryOnly)) {
                            exsitingThumbnailPath = fi.FullName;
                        }
                    } catch (Exception) {

                    }
                    if (File.Exists(exsitingThumbnailPath)) {
                        img.ThumbnailPath = exsitingThumbnailPath;
                        var ext = Path.GetExtension(exsitingThumbnailPath).ToUpper();
                        img.IsAnimation = ext == ".gif".ToUpper() ? true : false;
                        img.ThumbnailPathImgSource = torveNex.App.Utils.Utils.Path2Bitmap(img.ThumbnailPath);
                        ImageList[j] = img;
                        j++;
                    }
                }




            } else { //重置

                // An empty device list resets every 我的图片 queue entry to 无 and deletes every
                // thumbnail file.
                for (var i = 0; i < QueueList.Count; i++) {
                    if (QueueList[i].LCDModelType == LCDMboard1ContentType.我的图片) {
                        QueueList[i].LCDModelType = LCDMboard1ContentType.无;
                        QueueList[i].BackgroundBitmap = null;
                    }
                }

                var files = Directory.GetFiles(ThumbnailDir);
                foreach (var item in files) {
                    File.Delete(item);
                }
            }
        }
        /// <summary>
        /// Produces the stored form of the queue and writes into the binding models along the way.
        /// Each item's Type is set from LCDModelType, and image entries copy BackgroundBitmap into
        /// ImageSouce. Every other entry has ImageName and ImageSouce cleared. A null model is
        /// stored as a new empty item.
        /// </summary>
        private List<LCDMboard1QueueItem> ConvertClass(ObservableCollection<LCDMboard1BindingModel> queue) {
            if (queue == null) return null;
            var list = new List<LCDMboard1QueueItem>();
            for (var i = 0; i < queue.Count; i++) {
                if (queue[i] == null) {
                    list.Add(new LCDMboard1QueueItem() { Type = LCDMboard1ContentType.无 });
                } else {
                    queue[i].LCDMboard1QueueItem.Type = queue[i].LCDModelType;
                    if (queue[i].LCDModelType == LCDMboard1ContentType.我的图片) {
                        queue[i].LCDMboard1QueueItem.ImageSouce = queue[i].BackgroundBitmap;
                    } else {
                        queue[i].ImageName = null;
                        queue[i].LCDMboard1QueueItem.ImageSouce = null;
                    }
                    list.Add(queue[i].LCDMboard1QueueItem);
                }
            }
            return list;
        }

        /// <summary>
        /// 默认的队列情况
        /// </summary>
        private void DefaultQueue() {
            // Eight empty entries, numbered 1 to 8.
            QueueList = new ObservableCollection<LCDMboard1BindingModel>();
            for (var i = 0; i < 8; i++) {
                QueueList.Add(new LCDMboard1BindingModel {
                    IndexNumber = i + 1
                });
            }
        }

        /// <summary>
        /// Copies the four settings and the converted queue into the config object and writes it.
        /// The conversion also normalizes the live queue entries, as ConvertClass does on each
        /// call.
        /// </summary>
        private void SaveConfig() {

            _configManager.Config.IsEnableLCD = IsEnableLCD;
            _configManager.Config.SwitchTime = SwitchTime;
            _configManager.Config.Bri = Bri;
            _configManager.Config.IsOpenScreenProtection = IsOpenScreenProtection;
            _configManager.Config.QueueList = ConvertClass(QueueList);
            _configManager.SaveConfig();
        }


        /// <summary>
        /// 默认使用第1张显存图像作为选择
        /// </summary>
        private void DefaultImgLib() {
            // Selects slot 0 and previews whatever thumbnail source that slot holds.
            ImageIndex = 0;
            ImageSource = (ImageSource)ImageList[0].ThumbnailPathImgSource;
        }


        /// <summary>
        /// 按缩略图路径匹配当前队列对应的显存图像
        /// </summary>
        /// <returns></returns>
        private bool MatchImgLib() {
            // Selects the first slot whose thumbnail path equals the entry's background path
            // exactly, and returns true. An entry without a path, or with a path no slot has,
            // returns false and leaves ImageIndex alone.
            if (string.IsNullOrEmpty(QueueList[QueueIndex].BackgroundBitmap)) return false;
            {
                for (var i = 0; i < ImageList.Count; i++) {
                    if (ImageList[i].ThumbnailPath == QueueList[QueueIndex].BackgroundBitmap) {
                        ImageIndex = i;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Display numbers are 1-based positions, so they stay consecutive after moves.
        /// </summary>
        private void SerialQueueIndex() {
            for (var i = 0; i < this.QueueList.Count; i++) {
                this.QueueList[i].IndexNumber = i + 1;
            }
        }

        /// <summary>
        /// Gives the current pair's halves rows 12 and 13 (GPU5 and GPU6), checks the first half
        /// and flags row 12 so the data list matches it. Other content types only get their labels
        /// refreshed.
        /// </summary>
        private void DefaultTwoSetting() {
            // 如果是两分屏,默认选择数据列表中的第13和第14项
            if (UIContentCheckItem == LCDMboard1ContentType.游戏两分屏) {
                UITwoScreenList[0].DataType = this.UIDataCheckList[12].Type;
                UITwoScreenList[1].DataType = this.UIDataCheckList[13].Type;
                UITwoScreenList[0].IsChecked = true;
                this.UIDataCheckList[12].Flag = true;
            } else if (UIContentCheckItem == LCDMboard1ContentType.像素两分屏) {
                UITwoScreenList[2].DataType = this.UIDataCheckList[12].Type;
                UITwoScreenList[3].DataType = this.UIDataCheckList[13].Type;
                UITwoScreenList[2].IsChecked = true;
                this.UIDataCheckList[12].Flag = true;
            }
            UpdateTwoScrenText();
        }
        #endregion

        #region 根据切换的语言进行不同页面的更改
        /// <summary>
        /// Saves, then sends the language code chosen in the handler below: 1 for zh-CN, 0
        /// otherwise. Skipped until setup finishes.
        /// </summary>
        void SetLang() {
            if (!IsInited) return;
            SaveConfig();
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () => _lcdMboardAPIService.SetLang(LCDLanguage));
        }
        #endregion
        public void Handle(SystemInfoEventMessage message) {

        }

        /// <summary>
        /// Only the exact tag zh-CN selects 1; any other tag, including other Chinese variants,
        /// selects 0. The half labels and the queue presets are refreshed before the code is sent.
        /// </summary>
        public void Handle(LanguageChangedEventMessage message) {
            if (message.CurrentLanguage == "zh-CN") {
                LCDLanguage = 1;
            } else {
                LCDLanguage = 0;
            }

            for (var i = 0; i < UITwoScreenList.Count; i++) {
                this.UITwoScreenList[i].UpdateText();
            }
            for (var i = 0; i < QueueList.Count; i++)
                QueueList[i].SetPresets();
            SetLang();
        }
    }
}
