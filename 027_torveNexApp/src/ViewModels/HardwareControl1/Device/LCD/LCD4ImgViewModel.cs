/*
 * The LCD4A's picture dialog: lists the pictures stored on the panel (up to six, with a trailing
 * null slot while there is room), crops and uploads a new one as a .pak, deletes and clears. It is
 * LCD5ImgViewModel's flow over the LCD4 service; thumbnails are kept under
 * Public Documents\torveNex\LCD4.
 */
using evreNia.Contracts.LCD;
using torveNex.App.EventMessages;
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
    public class LCD4ImgViewModel : Screen
    {
        private static readonly string[] _ImageNames = { "img1", "img2", "img3", "img4", "img5", "img6" };
        private const int LCDThumbnailWidth = 200;
        private const int LCDThumbnaileHeight = 54;
        private readonly string CommonDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
        private readonly string uri = Environment.CurrentDirectory + "\\LCDResource";
        private readonly IEventAggregator _eventAggregator;
        private readonly IWindowManager _windowManager;
        private readonly Castle.Core.Logging.ILogger _logger;
        private readonly ILCD4APIService _lCD4APIService;
        private readonly IConfigManager<LCD4Config> _configManager;
        private LCDImgPakHelper LCDImgPakHelper;
        private string[] CurrentImgArray;
        private bool Inited;
        private bool IsOpenScreenProtection;

        public LCD4ImgViewModel(IEventAggregator eventAggregator, IWindowManager windowManager,
            Castle.Core.Logging.ILoggerFactory logFactory, ILCD4APIService lCD4APIService, IConfigManager<LCD4Config> configManager)
        {
            _logger = logFactory.Create(GetType());
            _eventAggregator = eventAggregator;
            _windowManager = windowManager;
            _lCD4APIService = lCD4APIService;
            _configManager = configManager;
        }

        private double _UploadPercentage;
        public double UploadPercentage
        {
            get { return _UploadPercentage; }
            set { SetAndNotify(ref _UploadPercentage, value); }
        }

        private bool _Loading;
        public bool Loading
        {
            get { return _Loading; }
            set { SetAndNotify(ref _Loading, value); }
        }

        private int _ResidueSize;
        public int ResidueSize
        {
            get { return _ResidueSize; }
            set { SetAndNotify(ref _ResidueSize, value); }
        }

        private string _SelectImageName;
        public string SelectImageName
        {
            get { return _SelectImageName; }
            private set { SetAndNotify(ref _SelectImageName, value); }
        }

        private ImageSource _ImageSource;
        public ImageSource ImageSource
        {
            get { return _ImageSource; }
            private set { SetAndNotify(ref _ImageSource, value); }
        }

        private bool _EditImageing;
        public bool EditImageing
        {
            get { return _EditImageing; }
            set { SetAndNotify(ref _EditImageing, value); }
        }

        private ImageClipModel _ImageClipModel = new ImageClipModel();
        public ImageClipModel ImageClipModel
        {
            get { return _ImageClipModel; }
            set { SetAndNotify(ref _ImageClipModel, value); }
        }

        private BindableCollection<CusImage> _CusImages = new BindableCollection<CusImage>();
        public BindableCollection<CusImage> CusImages
        {
            get { return _CusImages; }
            set { SetAndNotify(ref _CusImages, value); }
        }

        private double _ImageWidth = 799;
        public double ImageWidth
        {
            get { return _ImageWidth; }
            set { SetAndNotify(ref _ImageWidth, value); }
        }

        private double _ImageHeight = 216;
        public double ImageHeight
        {
            get { return _ImageHeight; }
            set { SetAndNotify(ref _ImageHeight, value); }
        }

        private bool _IsUploading;
        public bool IsUploading
        {
            get { return _IsUploading; }
            set { SetAndNotify(ref _IsUploading, value); }
        }

        private CusImage selectedCusImage;
        public CusImage SelectedCusImage
        {
            get { return selectedCusImage; }
            set
            {
                if (Equals(selectedCusImage, value))
                    return;
                selectedCusImage = value;
                NotifyOfPropertyChange(() => SelectedCusImage);
                IsUpload = true;
            }
        }

        private bool isUpload;
        public bool IsUpload
        {
            get { return isUpload; }
            set { SetAndNotify(ref isUpload, value); }
        }

        private string ThumbnailDir
        {
            get { return CommonDocumentsPath + "\\torveNex\\LCD4\\"; }
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            CusImages.CollectionChanged -= CusImages_CollectionChanged;
            IsOpenScreenProtection = _configManager.Config.IsOpenScreenProtection;
            GetImages();
            System.Threading.Thread.Sleep(100);
            GetLCDSize();
            if (!Inited)
            {
                Inited = true;
            }
            CusImages.CollectionChanged += CusImages_CollectionChanged;
        }

        /// <summary>
        /// While screen protection is on, the first listed picture is the panel's start image.
        /// </summary>
        private void CusImages_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!IsOpenScreenProtection || CusImages.Count == 0)
                return;
            var first = CusImages.First();
            if (first != null && !string.IsNullOrEmpty(first.Name))
            {
                ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () => _lCD4APIService.SetStartIMG(first.Name));
            }
        }

        /// <summary>
        /// Lists the panel's files that have a local thumbnail, then a null slot while fewer than
        /// six are listed.
        /// </summary>
        private void GetImages()
        {
            CusImages.Clear();
            List<LCD4AFileInfo> files = null;
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () => { files = _lCD4APIService.GetImages(); });
            if (files != null)
            {
                if (!Directory.Exists(ThumbnailDir))
                    Directory.CreateDirectory(ThumbnailDir);
                foreach (var item in files)
                {
                    var name = item.FileName.Replace(".pak", "");
                    string thumbnail = "";
                    try
                    {
                        foreach (FileInfo file in new DirectoryInfo(ThumbnailDir).GetFiles(name + "*.*", SearchOption.TopDirectoryOnly))
                            thumbnail = file.FullName;
                    }
                    catch (Exception)
                    {
                    }
                    if (!File.Exists(thumbnail))
                        continue;
                    CusImages.Add(new CusImage
                    {
                        Name = name,
                        ThumbnailPath = thumbnail,
                        IsAnimation = Path.GetExtension(thumbnail).ToUpper() == ".GIF",
                        ThumbnailPathImgSource = Utils.Utils.Path2Bitmap(thumbnail)
                    });
                }
            }
            if (CusImages.Count < 6)
                CusImages.Add(null);
        }

        private void GetLCDSize()
        {
            double size = 0;
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () => { size = _lCD4APIService.GetLCDSize(); });
            ResidueSize = Convert.ToInt32(size / 1024 / 1024);
        }

        public void AddImageDialog()
        {
            var dialog = new System.Windows.Forms.OpenFileDialog();
            if (!Directory.Exists(uri))
                Directory.CreateDirectory(uri);
            dialog.Title = Language.Login_BS0047;
            dialog.InitialDirectory = uri;
            dialog.Filter = "Image|*.jpg;*.png;*.jpeg;*.gif;*.bmp";
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK || string.IsNullOrEmpty(dialog.FileName))
                return;
            SelectImageName = dialog.FileName;
            if (!Path.GetExtension(SelectImageName).ToUpper().Contains(".GIF"))
            {
                using (var bitmap = new System.Drawing.Bitmap(SelectImageName))
                {
                    bitmap.SetResolution(96, 96);
                    var stream = new MemoryStream();
                    bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
                    stream.Seek(0, SeekOrigin.Begin);
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = stream;
                    image.EndInit();
                    ImageSource = image;
                }
            }
            else
            {
                ImageSource = new BitmapImage(new Uri(SelectImageName));
            }
            EditImageing = true;
            IsUpload = false;
        }

        /// <summary>
        /// Crops the chosen picture, packs it as the first free imgN.pak, uploads it and polls the
        /// service until the upload ends; the new picture fills the trailing null slot.
        /// </summary>
        public void UploadImage()
        {
            if (LCDImgPakHelper == null)
                LCDImgPakHelper = new LCDImgPakHelper(_windowManager, _logger);
            Task.Run(async () =>
            {
                UploadPercentage = 0;
                Loading = true;
                try
                {
                    _eventAggregator.Publish(new LCDUploadImageEventMessage { UploadStatus = 1 });
                    string imgName = _ImageNames.FirstOrDefault(n => !CusImages.Any(x => x != null && x.Name.Contains(n)));
                    if (string.IsNullOrEmpty(imgName))
                    {
                        Execute.OnUIThreadSync(() => _windowManager.ShowMessageBoxEx(Language.LCD_MS0019));
                        return;
                    }
                    if (!Directory.Exists(ThumbnailDir))
                        Directory.CreateDirectory(ThumbnailDir);
                    if (!Directory.Exists(SpecialPath.TempDir))
                        Directory.CreateDirectory(SpecialPath.TempDir);
                    bool isAnimation = ImageHelper.IsGif(SelectImageName);
                    string savePath = SpecialPath.TempDir + imgName + (isAnimation ? ".gif" : ".bmp");
                    string thumbnail = ThumbnailDir + imgName.ToUpper() + (isAnimation ? ".gif" : ".png");
                    Utils.Utils.ClipImage(new ClipParam
                    {
                        SrcImagePath = SelectImageName,
                        DstImagePath = savePath,
                        DstSize = new System.Drawing.Size((int)ImageWidth, (int)ImageHeight),
                        Scale = ImageClipModel.Scale,
                        TranslateX = ImageClipModel.TranslateX,
                        TranslateY = ImageClipModel.TranslateY,
                        Rotate = ImageClipModel.Rotate,
                        ThumbnailPath = thumbnail,
                        ThumbnaiSize = new System.Drawing.Size(LCDThumbnailWidth, LCDThumbnaileHeight)
                    });
                    string makeFile;
                    if (!LCDImgPakHelper.ClipImage(savePath, out makeFile))
                        return;
                    if (!ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () => _lCD4APIService.UploadImage(imgName + ".pak", makeFile)))
                        return;
                    IsUploading = true;
                    Loading = false;
                    UploadResultInfo ret;
                    do
                    {
                        System.Threading.Thread.Sleep(300);
                        ret = new UploadResultInfo();
                        if (!ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () => { ret = _lCD4APIService.GetUploadResultInfo(); }))
                            return;
                        Execute.OnUIThreadSync(() => UploadPercentage = ret.UploadPercent);
                    } while (ret.UploadResult < 0);
                    if (ret.UploadResult > 0)
                    {
                        string msg = UploadMessage(ret.UploadResult);
                        _logger.Info(msg);
                        Execute.OnUIThreadSync(() => _windowManager.ShowMessageBoxEx(msg));
                        return;
                    }
                    await Execute.OnUIThreadAsync(() =>
                    {
                        var cusImage = new CusImage
                        {
                            IsAnimation = isAnimation,
                            Name = imgName,
                            ThumbnailPath = thumbnail,
                            ThumbnailPathImgSource = Utils.Utils.Path2Bitmap(thumbnail)
                        };
                        CusImages[CusImages.Count - 1] = cusImage;
                        SelectedCusImage = cusImage;
                        if (CusImages.Count < 6)
                            CusImages.Add(null);
                    });
                    System.Threading.Thread.Sleep(300);
                    GetLCDSize();
                    Execute.OnUIThreadSync(CancelEditImage);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex.ToString());
                    Execute.OnUIThreadSync(() => _windowManager.ShowMessageBoxEx(ex.Message));
                }
                finally
                {
                    _eventAggregator.Publish(new LCDUploadImageEventMessage { UploadStatus = 0 });
                    IsUploading = false;
                    Loading = false;
                }
            });
        }

        private static string UploadMessage(int result)
        {
            switch (result)
            {
                case 1: return Language.LCD4A_MS0001;
                case 2: return Language.LCD4A_MS0002;
                case 3: return Language.LCD4A_MS0003;
                case 4: return Language.LCD4A_MS0004;
                case 5: return Language.LCD4A_MS0005;
                case 6: return Language.LCD4A_MS0006;
                case 7: return Language.LCD4A_MS0007;
                case 8: return Language.LCD4A_MS0008;
                case 9: return Language.LCD4A_MS0009;
                case 10: return Language.LCD4A_MS0010;
                case 11: return Language.LCD4A_MS0011;
                case 12: return Language.LCD4A_MS0012;
                default: return Language.LCD_MS0011 + "：Code:" + result;
            }
        }

        public void CancelEditImage()
        {
            ImageSource = null;
            SelectImageName = "/Resource/Images/logo.ico";
            EditImageing = false;
        }

        public void SetNotDeleteImage(string[] imgArray)
        {
            CurrentImgArray = imgArray;
        }

        /// <summary>
        /// Keeps the listed pictures on the panel and removes the rest, after the user confirms.
        /// </summary>
        public void ClearMemory()
        {
            if (_windowManager.ShowMessageBoxEx(Language.LCD5_BS0018) != MessageBoxResult.OK)
                return;
            var list = CusImages.Where(x => x != null).Select(x => x.Name + ".pak").ToList();
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () => _lCD4APIService.DeleteMovWhiteList(list));
            GetLCDSize();
        }

        /// <summary>
        /// Deletes a picture from the panel and its thumbnail, unless a display slot still shows it.
        /// </summary>
        public void DeleteImage(object o)
        {
            var cusimg = o as CusImage;
            if (cusimg == null)
                return;
            if (CurrentImgArray != null && CurrentImgArray.Contains(cusimg.ThumbnailPath))
            {
                _windowManager.ShowMessageBoxEx(Language.LCD4_BS0039);
                return;
            }
            CusImages.Remove(cusimg);
            if (CusImages.Count > 0 && CusImages.Last() != null)
                CusImages.Add(null);
            if (CusImages.Count == 0 || CusImages.Last() == null)
            {
                SelectedCusImage = null;
                IsUpload = false;
            }
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger, () =>
            {
                _lCD4APIService.DeleteMov(cusimg.Name + ".pak");
                GetLCDSize();
            });
            if (File.Exists(cusimg.ThumbnailPath))
                File.Delete(cusimg.ThumbnailPath);
        }

        public void SelectedCusImageChanged()
        {
            SelectImageName = "/Resource/Images/logo.ico";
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
