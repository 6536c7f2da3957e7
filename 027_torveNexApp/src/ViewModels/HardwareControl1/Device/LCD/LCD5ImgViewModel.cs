using evreNia.Contracts.LCD;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.LCD;
using torveNex.Utils;
using Stylet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CusImage = torveNex.Contracts.LCD.CusImage;

namespace torveNex.App.ViewModels.HardwareControl1.Device.LCD
{
    /// <summary>
    /// View model for the device picture list, the crop editor and the upload flow; CusImages holds
    /// up to six pictures and, while there is room, one trailing null entry.
    /// </summary>
    public class LCD5ImgViewModel : Screen
    {
        private double _UploadPercentage;
        /// <summary>
        /// 更新进度
        /// </summary>
        public double UploadPercentage
        {
            get { return _UploadPercentage; }
            set
            {
                if (_UploadPercentage == value)
                    return;
                _UploadPercentage = value;
                NotifyOfPropertyChange(() => UploadPercentage);
            }
        }


        private bool _Loading;
        /// <summary>
        /// 加载状态
        /// </summary>
        public bool Loading
        {
            get { return _Loading; }
            set
            {
                if (_Loading == value)
                    return;
                _Loading = value;
                NotifyOfPropertyChange(() => Loading);
            }
        }

        private int _ImgQuality = 6;
        /// <summary>
        /// 图片质量
        /// </summary>
        public int ImgQuality
        {
            get { return _ImgQuality; }
            set
            {
                if (_ImgQuality == value)
                    return;
                _ImgQuality = value;
                NotifyOfPropertyChange(() => ImgQuality);
            }
        }

        private int _ResidueSize;
        public int ResidueSize
        {
            get { return _ResidueSize; }
            set
            {
                if (_ResidueSize == value)
                    return;
                _ResidueSize = value;
                NotifyOfPropertyChange(() => ResidueSize);
            }
        }
        /// <summary>
        /// These six names are the only device slots; UploadImage takes the first name that no
        /// listed picture's Name contains, and shows a message when all six are taken.
        /// </summary>
        private static string[] _ImageNames = { "img1", "img2", "img3", "img4", "img5", "img6" };
        private string CommonDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
        /// <summary>
        /// 缩略图宽度
        /// </summary>
        private const int LCDThumbnailWidth = 200;
        /// <summary>
        /// 缩略图高度
        /// </summary>
        private const int LCDThumbnaileHeight = 54;




        private string[] CurrentImgArray;

        private LCDImgPakHelper LCDImgPakHelper;



        private string _SelectImageName;

        public string SelectImageName
        {
            get
            {
                return _SelectImageName;
            }
            private set
            {
                if (string.Equals(_SelectImageName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _SelectImageName = value;
                NotifyOfPropertyChange(() => SelectImageName);
            }
        }

        ImageSource _ImageSource;
        public ImageSource ImageSource
        {
            get { return _ImageSource; }
            private set
            {
                if (object.Equals(_ImageSource, value))
                    return;

                _ImageSource = value;
                NotifyOfPropertyChange(() => ImageSource);
            }
        }

        private bool _EditImageing;
        public bool EditImageing
        {
            get { return _EditImageing; }
            set
            {
                if (_EditImageing == value)
                    return;
                _EditImageing = value;
                NotifyOfPropertyChange(() => EditImageing);
            }
        }

        private ImageClipModel _ImageClipModel = new ImageClipModel();

        public ImageClipModel ImageClipModel
        {
            get { return _ImageClipModel; }
            set
            {
                if (object.Equals(_ImageClipModel, value))
                    return;
                _ImageClipModel = value;
                NotifyOfPropertyChange(() => ImageClipModel);

            }
        }

        private BindableCollection<CusImage> _CusImages = new BindableCollection<CusImage>();

        public BindableCollection<CusImage> CusImages
        {
            get { return _CusImages; }
            set
            {
                if (object.Equals(_CusImages, value))
                    return;
                _CusImages = value;
                NotifyOfPropertyChange(() => CusImages);
            }
        }

        private double _ImageWidth = 799;
        public double ImageWidth
        {
            get { return _ImageWidth; }
            set
            {
                if (_ImageWidth == value)
                    return;
                _ImageWidth = value;
                NotifyOfPropertyChange(() => ImageWidth);
            }
        }

        private double _ImageHeight = 216;
        public double ImageHeight
        {
            get { return _ImageHeight; }
            set
            {
                if (_ImageHeight == value)
                    return;
                _ImageHeight = value;
                NotifyOfPropertyChange(() => ImageHeight);
            }
        }

        bool _IsUploading = false;
        public bool IsUploading
        {
            get { return _IsUploading; }
            set
            {
                if (_IsUploading == value)
                    return;
                _IsUploading = value;
                NotifyOfPropertyChange(nameof(IsUploading));
            }
        }

        CusImage selectedCusImage;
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
                NotifyOfPropertyChange(() => SelectedCusImage);
                IsUpload = true;
            }
        }

        bool isUpload;
        public bool IsUpload
        {
            get
            {
                return isUpload;
            }
            set
            {
                if (isUpload == value)
                {
                    return;
                }

                isUpload = value;
                NotifyOfPropertyChange(() => IsUpload);
            }
        }


        bool Inited;
        readonly IEventAggregator _eventAggregator;
        readonly IWindowManager _windowManager;
        private string uri = Environment.CurrentDirectory + "\\LCDResource";
        readonly Castle.Core.Logging.ILogger _logger;
        private IConfigManager<LCD5Config> _configManager;
        private readonly ILCD5AAPIService _lCD5AApiSerivce;
        bool IsOpenScreenProtection;
        private string _id;

        public LCD5ImgViewModel(IEventAggregator eventAggregator, IWindowManager windowManager
            , Castle.Core.Logging.ILoggerFactory logFactory
            ,ILCD5AAPIService lCD5AAPIService
            , IConfigManager<LCD5Config> configManager
            ,string id)
        {
            _logger = logFactory.Create(GetType());
            this._eventAggregator = eventAggregator;
            this._windowManager = windowManager;
            this._lCD5AApiSerivce = lCD5AAPIService;
            this._configManager = configManager;
            this._id = id;
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // The handler is detached before GetImages clears and refills the list, so reloading
            // does not push a start image for each intermediate change. It is attached again after
            // every load.
            CusImages.CollectionChanged -= CusImages_CollectionChanged;
            InitConfig();
            GetImages();
            // This short pause separates the image listing from the size query to the device.
            System.Threading.Thread.Sleep(100);

            GetLCDSize();

            if (!Inited)
            {
                Inited = true;
            }
            CusImages.CollectionChanged += CusImages_CollectionChanged;
        }

        /// <summary>
        /// While screen protection is on, every change to the list makes its first picture the
        /// start image on the device.
        /// </summary>
        private void CusImages_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!IsOpenScreenProtection)
            {
                return;
            }
            // The first entry can be the null placeholder when no pictures are stored; the null
            // check skips it.
            if (CusImages.Count > 0)
            {
                var CusImage = CusImages.First();

                if (CusImage!=null && !string.IsNullOrEmpty(CusImage.Name))
                {
                    ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () =>
                    {
                        _lCD5AApiSerivce.SetStartIMG(CusImage.Name);
                    });
                }
            }
        }

        private void InitConfig()
        {
            IsOpenScreenProtection = _configManager.Config.IsOpenScreenProtection;
        }

        /// <summary>
        /// Rebuilds the list from the device. A device file appears only when a local thumbnail
        /// whose name starts with the picture name exists; files without one are skipped. A null
        /// placeholder is always appended while the list holds fewer than six entries, including
        /// when the device returns nothing or fails.
        /// </summary>
        private void GetImages()
        {
            CusImages.Clear();
            List<LCD5AFileInfo> LCD5AFileInfos = null;

            ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () =>
            {
                LCD5AFileInfos = _lCD5AApiSerivce.GetImages();
            });

            if (LCD5AFileInfos == null || LCD5AFileInfos.Count == 0)
            {
                if (CusImages.Count < 6)
                {
                    CusImages.Add(null);
                }
                return;
            }


            foreach (var item in LCD5AFileInfos)
            {

                var model = new CusImage();
                // Device names are stored without extension, e.g. "img2.pak" becomes "img2".
                var name = item.FileName.Replace(".pak", "").Replace(".h264", "");
                model.Name = name;
                var PakPath = CommonDocumentsPath + "\\torveNex\\LCD5\\" + _id + "\\";
                if (!Directory.Exists(PakPath))
                {
                    Directory.CreateDirectory(PakPath);
                }

                var pakThumbnailimgName = "";
                DirectoryInfo fodler = new DirectoryInfo(PakPath);

                try
                {
                    // If several files match the name, the last file enumerated becomes the
                    // thumbnail; search errors leave the path empty, and the picture is then
                    // skipped.
                    foreach (FileInfo file in fodler.GetFiles(name + "*.*", SearchOption.TopDirectoryOnly))
                    {
                        pakThumbnailimgName = file.FullName;
                    }
                }
                catch (Exception)
                {

                }


                if (File.Exists(pakThumbnailimgName))
                {
                    model.ThumbnailPath = pakThumbnailimgName;


                    string lowerFileExtionsion = Path.GetExtension(pakThumbnailimgName).ToUpper();
                    // A GIF thumbnail marks the picture as animated; uploads store the thumbnail
                    // of an animated picture as .gif and that of a still one as .png.
                    model.IsAnimation = lowerFileExtionsion == ".gif".ToUpper() ? true : false;
                    model.ThumbnailPathImgSource = Utils.Utils.Path2Bitmap(model.ThumbnailPath);
                    CusImages.Add(model);
                }

            }


            if (CusImages.Count < 6)
            {
                CusImages.Add(null);
            }
        }

        private void GetLCDSize()
        {

            double Size = 0;
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () =>
            {

                Size = _lCD5AApiSerivce.GetLCDSize();
            });

            // The device size is reported in bytes and shown in whole megabytes, e.g. 5,767,168
            // bytes becomes 5.5 MB, which rounds to 6.
            ResidueSize =Convert.ToInt32( Size / 1024 / 1024);

        }


        public void AddImageDialog()
        {
            System.Windows.Forms.OpenFileDialog o = new System.Windows.Forms.OpenFileDialog();

            if (!Directory.Exists(uri))
            {
                Directory.CreateDirectory(uri);
            }
            o.Title = Language.Login_BS0047;
            o.InitialDirectory = uri;

            o.Filter = "Image|*.jpg;*.png;*.jpeg;*.gif;*.bmp";
            if (o.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            SelectImageName = o.FileName;
            if (string.IsNullOrEmpty(SelectImageName))
            {
                return;
            }
            long fileLength = new FileInfo(SelectImageName).Length;
            string extension = Path.GetExtension(SelectImageName).ToUpper();
            // Still images are re-encoded at 96 DPI through a BMP stream, so the preview is not
            // scaled by the file's own DPI. GIFs are loaded directly, so the preview can keep its
            // animation.
            if (!extension.Contains(".gif".ToUpper()))
            {
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(SelectImageName);
                bitmap.SetResolution(96, 96);
                ImageSource = BitmapConvert(bitmap);
                bitmap.Dispose();
            }
            else
            {
                ImageSource = new BitmapImage(new Uri(SelectImageName));
            }
            EditImageing = true;
            IsUpload = false;
            GC.Collect();
        }

        /// <summary>
        /// The MemoryStream is handed to the BitmapImage as its source and is not disposed here.
        /// </summary>
        public BitmapImage BitmapConvert(System.Drawing.Bitmap src)
        {
            MemoryStream ms = new MemoryStream();
            src.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            ms.Seek(0, SeekOrigin.Begin);
            image.StreamSource = ms;
            image.EndInit();
            return image;
        }
        public void UploadImage()
        {
            if (LCDImgPakHelper == null)
            {
                LCDImgPakHelper = new LCDImgPakHelper(_windowManager, _logger);
            }

            // The upload runs off the UI thread; property changes to the list are marshalled
            // through Execute, while the progress flags are set directly.
            Task.Run(async () =>
            {
                UploadPercentage = 0;
                System.Threading.Thread.Sleep(250);
                Loading = true;
                string imgName = "";
                string SaveImgPath = "";
                string imgThumbnailName = CommonDocumentsPath + "\\torveNex\\LCD5\\" + _id + "\\";

                bool isAnimation = false;
                try
                {
                    // UploadStatus 1 announces the start of an upload; the finally block always
                    // publishes 0, even when the method returns early.
                    _eventAggregator.Publish(new LCDUploadImageEventMessage { UploadStatus = 1 });

                    foreach (var item in _ImageNames)
                    {
                        if ((from x in CusImages where x != null && x.Name.Contains(item) select x).Count() > 0)
                        {
                            continue;
                        }
                        imgName = item;
                        break;
                    }

                    if (string.IsNullOrEmpty(imgName))
                    {
                        _windowManager.ShowMessageBoxEx(Language.LCD_MS0019);
                        return;
                    }

                    if (!Directory.Exists(imgThumbnailName))
                    {
                        Directory.CreateDirectory(imgThumbnailName);
                    }
                    if (!Directory.Exists(SpecialPath.TempDir))
                    {
                        Directory.CreateDirectory(SpecialPath.TempDir);
                    }
                    // The thumbnail uses the upper-cased slot name; GetImages finds it later by
                    // the lower-case prefix, which works because Windows file search is
                    // case-insensitive.
                    imgThumbnailName =imgThumbnailName+ imgName.ToUpper();

                    isAnimation = ImageHelper.IsGif(SelectImageName);

                    // The V5 (LCD5A) chip stores .pak files and other versions store .h264 files. The
                    // temporary crop is .gif for animations and .bmp otherwise.
                    if (_lCD5AApiSerivce.GetVersion() == LCD_IC_VERSION.V5)
                    {
                        if (isAnimation)
                        {
                            SaveImgPath = SpecialPath.TempDir + imgName + ".gif";
                            imgName = imgName + ".pak";
                            imgThumbnailName = imgThumbnailName + ".gif";
                        }
                        else
                        {
                            SaveImgPath = SpecialPath.TempDir + imgName + ".bmp";
                            imgName = imgName + ".pak";
                            imgThumbnailName = imgThumbnailName + ".png";
                        }

                    }
                    else
                    {
                        if (isAnimation)
                        {
                            SaveImgPath = SpecialPath.TempDir + imgName + ".gif";
                            imgName = imgName + ".h264";
                            imgThumbnailName = imgThumbnailName + ".gif";
                        }
                        else
                        {
                            SaveImgPath = SpecialPath.TempDir + imgName + ".bmp";
                            imgName = imgName + ".h264";
                            imgThumbnailName = imgThumbnailName + ".png";
                        }
                    }
                 
                    System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
                    stopwatch.Restart();
                    //剪裁原始图片
                    Utils.Utils.ClipImage(new ClipParam
                    {
                        SrcImagePath = SelectImageName,
                        DstImagePath = SaveImgPath,
                        DstSize = new System.Drawing.Size((int)ImageWidth, (int)ImageHeight),
                        Scale = ImageClipModel.Scale,
                        TranslateX = ImageClipModel.TranslateX,
                        TranslateY = ImageClipModel.TranslateY,
                        Rotate = ImageClipModel.Rotate,
                        ThumbnailPath =imgThumbnailName,
                        ThumbnaiSize = new System.Drawing.Size(LCDThumbnailWidth, LCDThumbnaileHeight)


                    });
                    GC.Collect();

                    string Makefile = "";
                    bool isClip = false;
                    // Only the V5 and V6 chips are converted; for any other version isClip stays false
                    // and the upload stops here.
                    if (_lCD5AApiSerivce.GetVersion() == LCD_IC_VERSION.V5)
                    {
                         isClip = LCDImgPakHelper.ClipImage(SaveImgPath, out Makefile);
                    }
                    else if (_lCD5AApiSerivce.GetVersion() == LCD_IC_VERSION.V6)
                    {
                         isClip = LCDImgPakHelper.ClipImage_H264_800x216(SaveImgPath, out Makefile);
                    }

                   
                    if (!isClip)
                    {
                        return;
                    }

                    // ServiceFuncExcute returns false when the service call failed; the upload is
                    // then abandoned, and the finally block still clears the busy flags.
                    if (ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () =>
                    {
                        _lCD5AApiSerivce.UploadImage(imgName, Makefile);
                    }) == false)
                    {
                        return;
                    }


                    IsUploading = true;
                    Loading = false;
                    UploadResultInfo ret;
                    // The device reports UploadResult below zero while the transfer is still
                    // running; the loop polls every 300 ms until the result is 0 (success) or
                    // positive (an error code).
                    do
                    {
                        System.Threading.Thread.Sleep(300);
                        ret = new UploadResultInfo();
                        if (ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () =>
                        {
                            ret = _lCD5AApiSerivce.GetUploadResultInfo();
                        }) == false)
                        {
                            return;
                        }

                        Execute.OnUIThreadSync(() =>
                        {
                            UploadPercentage = ret.UploadPercent;
                        });

                    } while (ret.UploadResult < 0);

                    // Positive codes 1 to 12 have their own messages; any other code is shown as
                    // the generic message followed by its number.
                    if (ret.UploadResult > 0)
                    {
                        Execute.OnUIThreadSync(() =>
                        {
                            string msg;

                            switch (ret.UploadResult)
                            {
                                case 1:
                                    msg = Language.LCD4A_MS0001;
                                    break;
                                case 2:
                                    msg = Language.LCD4A_MS0002;
                                    break;
                                case 3:
                                    msg = Language.LCD4A_MS0003;
                                    break;
                                case 4:
                                    msg = Language.LCD4A_MS0004;
                                    break;
                                case 5:
                                    msg = Language.LCD4A_MS0005;
                                    break;
                                case 6:
                                    msg = Language.LCD4A_MS0006;
                                    break;
                                case 7:
                                    msg = Language.LCD4A_MS0007;
                                    break;
                                case 8:
                                    msg = Language.LCD4A_MS0008;
                                    break;
                                case 9:
                                    msg = Language.LCD4A_MS0009;
                                    break;
                                case 10:
                                    msg = Language.LCD4A_MS0010;
                                    break;
                                case 11:
                                    msg = Language.LCD4A_MS0011;
                                    break;
                                case 12:
                                    msg = Language.LCD4A_MS0012;
                                    break;
                                default:
                                    msg = Language.LCD_MS0011+"："+"Code:"+ret.UploadResult.ToString();
                                    break;
                            }
                            _windowManager.ShowMessageBoxEx(msg);
                            _logger.Info(msg);
                        });
                        return;

                    }

                    await Execute.OnUIThreadAsync(() =>
                    {
                        var cusImage = new CusImage
                        {
                            IsAnimation = isAnimation,
                            Name = imgName.Substring(0, 4),
                            ThumbnailPath = imgThumbnailName,
                        };

                        cusImage.ThumbnailPathImgSource = Utils.Utils.Path2Bitmap(cusImage.ThumbnailPath);
                        // This overwrites the trailing null placeholder with the new picture, so
                        // the list must end in null before an upload; GetImages and DeleteImage
                        // keep that true.
                        CusImages[CusImages.Count - 1] = cusImage;
                        SelectedCusImage = cusImage;
                    });
                    // Once the placeholder has been filled, a new one is added only while fewer
                    // than six entries exist.
                    if (CusImages.Count < 6)
                    {
                        CusImages.Add(null);
                    }
                    System.Threading.Thread.Sleep(300);
                    GetLCDSize();

                    CancelEditImage();
                }
                catch (Exception ex)
                {
                    _windowManager.ShowMessageBoxEx(ex.Message);
                    _logger.Error(ex.ToString());
                }
                finally
                {

                    _eventAggregator.Publish(new LCDUploadImageEventMessage { UploadStatus = 0 });
                    IsUploading = false;
                    Loading = false;
                }
            });
        }

        public void CancelEditImage()
        {
            ImageSource = null;
            // Resets the selection to the default logo resource path, not to an empty string.
            SelectImageName = "/Resource/Images/logo.ico";
            EditImageing = false;
            GC.Collect();
        }

        public void SetNotDeleteImage(string[] imgArray)
        {
            CurrentImgArray = imgArray;
        }

        /// <summary>
        /// Sends the names of all listed pictures, with the extension that the device version uses
        /// for uploads, to DeleteMovWhiteList after the user
        /// confirms; the name suggests these are kept while other files are removed. The free space
        /// is refreshed afterwards.
        /// </summary>
        public void ClearMemory()
        {
            if (_windowManager.ShowMessageBoxEx(Language.LCD5_BS0018) != MessageBoxResult.OK)
            {
                return;
            }
            List<string> List = new List<string>();
            foreach (var item in CusImages)
            {
                if(item != null)
                {
                    var name = Path.GetFileNameWithoutExtension(item.Name);
                    List.Add(name);

                }
            }
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () =>
            {
                var ext = _lCD5AApiSerivce.GetVersion() == LCD_IC_VERSION.V5 ? ".pak" : ".h264";
                _lCD5AApiSerivce.DeleteMovWhiteList(List.Select(x => x + ext).ToList());
            });
            GetLCDSize();
        }

        public void DeleteImage(object o)
        {
            CusImage cusimg = o as CusImage;

            if (cusimg == null)
                return;
            // Pictures whose thumbnail path appears in the array set by SetNotDeleteImage are
            // refused with a message. That array must be set before this method runs.
            if (CurrentImgArray.Contains(cusimg.ThumbnailPath))
            {
                _windowManager.ShowMessageBoxEx(Language.LCD4_BS0039);
                return;
            }
            string thumbnailpath = cusimg.ThumbnailPath;
            CusImages.Remove(cusimg);
            // Removing an entry from a full list leaves no placeholder, so one is added back to
            // keep a trailing null.
            if (CusImages.Count > 0 && CusImages.Last() != null)
            {
                CusImages.Add(null);
            }
            if (CusImages.Count == 0)
            {
                SelectedCusImage = null;
                IsUpload = false;
            }
            // When the list ends in the placeholder, the selection is cleared and the upload state
            // is reset.
            if (CusImages.Last() == null)
            {
                SelectedCusImage = null;
                IsUpload = false;
            }
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () =>
            {
                // The device file is deleted with the extension that the device version uses for
                // uploads.
                var ext = _lCD5AApiSerivce.GetVersion() == LCD_IC_VERSION.V5 ? ".pak" : ".h264";
                _lCD5AApiSerivce.DeleteMov(cusimg.Name + ext);
                GetLCDSize();
            });
            o = null;
            if (File.Exists(thumbnailpath))
            {
                File.Delete(thumbnailpath);
            }
        }

        public void SelectedCusImageChanged()
        {
            SelectImageName = "/Resource/Images/logo.ico";
        }

        public void Close()
        {
            SelectedCusImage = null;
            IsUpload = false;
            CancelEditImage();
            RequestClose();
        }

        public void Cancel()
        {
            SelectedCusImage = null;
            IsUpload = false;
            CancelEditImage();
            RequestClose();
        }

        public void Confirm()
        {
            CancelEditImage();
            RequestClose();
        }

    }
}
