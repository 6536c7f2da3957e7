/*
 * LCD 3 page for the screen on the card with the given id, through the LCD3APIService it is given.
 * It sets the screen on or off, its brightness and background opacity, the switch time, one or two
 * display areas and the direction, a custom text with its size and colour, the readings shown in
 * each area, and up to six custom pictures (uploaded to the screen, shown as the picture page or
 * set as its background, deleted). Every change is saved in the card's LCD3Config first; the
 * sliders and text reach the screen a moment after the last change. The background opacity needs
 * firmware above 118.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Size = System.Drawing.Size;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Logging;
using dravoLia.Lite.Service.LCD;
using dravoLia.Lite.ViewModels.MessageBox;
using evreNia.Contracts.LCD;
using Stylet;
using torveNex;
using torveNex.ConfigManager;
using torveNex.Contracts.LCD;
using CheckedBindingModel = dravoLia.Lite.ViewModels.Hardware.LCD.LCD4ViewModel.CheckedBindingModel;
using MediaColor = System.Windows.Media.Color;

namespace dravoLia.Lite.ViewModels.Hardware.LCD
{
    public class LCD3ViewModel : Screen, IHandle<LanguageChangedEventMessage>
    {
        /// <summary>
        /// The screen's names for the uploaded pictures, which also cap them at six.
        /// </summary>
        private static readonly string[] _ImageNames = { "img1", "img2", "img3", "img4", "img5", "img6" };
        private const int LCDSingleDisplayImageWidth = 480;
        private const int LCDSingleDisplayImageHeight = 128;
        private const int LCDDoubleDislpayImageWidth = 240;
        private const int LCDDoubleDislpayImageHeight = 128;
        private const int LCDThumbnailWidth = 128;
        private const int LCDThumbnaileHeight = 32;

        private readonly string SAVIConverter_ImagePath = Directory.GetCurrentDirectory() + @"\SAVIConverter\input.gif";
        private readonly string SAVIConverter_OutPath = Directory.GetCurrentDirectory() + @"\SAVIConverter\Bin\input.savi";
        private readonly string UploadImagePath = SpecialPath.DataRootDir + "UploadImage.bmp";
        private readonly string ID;
        private readonly LCD3APIService LCD3APIService;
        private readonly IWindowManager windowManager;
        private readonly ILogger logger;
        private readonly IConfigManager<LCD3Config> configManager;
        private readonly Timer Timer;
        private Action LaterAction;
        /// <summary>
        /// The screen's language: 1 Chinese, 0 English.
        /// </summary>
        private int LCDLanguage;
        private bool IsInited;

        public LCD3ViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, ILoggerFactory loggerFactory, IConfigManagerFactory configManagerFactory, string id, LCD3APIService lcd3APIService)
        {
            this.windowManager = windowManager;
            eventAggregator.Subscribe(this);
            logger = loggerFactory.Create(GetType());
            ID = id;
            LCD3APIService = lcd3APIService;
            Timer = new Timer(state => { var action = Interlocked.Exchange(ref LaterAction, null); if (action != null) Execute.OnUIThread(action); });
            configManager = configManagerFactory.CreateConfigManager<LCD3Config>(SpecialPath.GetConfigPath<LCD3Config>(id));
            SingleDisplay.CollectionChanged += (s, e) => DisplayModesChanged();
            DoubleDisplayLeft.CollectionChanged += (s, e) => DisplayModesChanged();
            DoubleDisplayRight.CollectionChanged += (s, e) => DisplayModesChanged();
        }

        #region 绑定属性
        private bool isEnableLCD = true;
        public bool IsEnableLCD
        {
            get => isEnableLCD;
            set
            {
                if (isEnableLCD == value) return;
                isEnableLCD = value;
                OnPropertyChanged(nameof(IsEnableLCD));
            }
        }

        private int bri = 10;
        public int Bri
        {
            get => bri;
            set
            {
                if (bri == value) return;
                bri = value;
                OnPropertyChanged(nameof(Bri));
            }
        }

        private int backgroundOpacity = 50;
        public int BackgroundOpacity
        {
            get => backgroundOpacity;
            set
            {
                if (backgroundOpacity == value) return;
                backgroundOpacity = value;
                OnPropertyChanged(nameof(BackgroundOpacity));
            }
        }

        private bool isShowBackgroundOpacity;
        public bool IsShowBackgroundOpacity
        {
            get => isShowBackgroundOpacity;
            set
            {
                if (isShowBackgroundOpacity == value) return;
                isShowBackgroundOpacity = value;
                OnPropertyChanged(nameof(IsShowBackgroundOpacity));
            }
        }

        private int switchTime = 10;
        public int SwitchTime
        {
            get => switchTime;
            set
            {
                if (switchTime == value) return;
                switchTime = value;
                OnPropertyChanged(nameof(SwitchTime));
            }
        }

        private int screenDir;
        /// <summary>
        /// 0 landscape, else turned by 90 degrees (the combo box index; saved as the 0 or 90 sent to the
        /// screen, as 034's start sends any turned one)
        /// </summary>
        public int ScreenDir
        {
            get => screenDir;
            set
            {
                if (screenDir == value) return;
                screenDir = value;
                OnPropertyChanged(nameof(ScreenDir));
            }
        }

        private bool isSingleDisplay = true;
        public bool IsSingleDisplay
        {
            get => isSingleDisplay;
            set
            {
                if (isSingleDisplay == value) return;
                isSingleDisplay = value;
                OnPropertyChanged(nameof(IsSingleDisplay));
            }
        }

        private bool isShowCusText;
        public bool IsShowCusText
        {
            get => isShowCusText;
            set
            {
                if (isShowCusText == value) return;
                isShowCusText = value;
                OnPropertyChanged(nameof(IsShowCusText));
            }
        }

        private string cusText;
        public string CusText
        {
            get => cusText;
            set
            {
                if (string.Equals(cusText, value, StringComparison.Ordinal)) return;
                cusText = value;
                OnPropertyChanged(nameof(CusText));
            }
        }

        private int fontSize;
        public int FontSize
        {
            get => fontSize;
            set
            {
                if (fontSize == value) return;
                fontSize = value;
                OnPropertyChanged(nameof(FontSize));
            }
        }

        private MediaColor fontColor = MediaColor.FromRgb(255, 0, 0);
        public MediaColor FontColor
        {
            get => fontColor;
            set
            {
                if (MediaColor.Equals(fontColor, value)) return;
                fontColor = value;
                OnPropertyChanged(nameof(FontColor));
            }
        }

        /// <summary>
        /// Whether each reading (and the picture page, Movie) is shown.
        /// </summary>
        public Dictionary<LCD3DisplayMode, CheckedBindingModel> AllDisplayContent { get; } = new[]
        {
            LCD3DisplayMode.Movie, LCD3DisplayMode.CpuFrequency, LCD3DisplayMode.CpuUsage, LCD3DisplayMode.CpuTemperature,
            LCD3DisplayMode.GpuFrequency, LCD3DisplayMode.GpuUsage, LCD3DisplayMode.GpuTemperature, LCD3DisplayMode.GpuFanSpeed,
            LCD3DisplayMode.VRAMFrequency, LCD3DisplayMode.VRAMUsage, LCD3DisplayMode.RAMFrequency, LCD3DisplayMode.RAMUsage,
            LCD3DisplayMode.RAMTemperature, LCD3DisplayMode.Time
        }.ToDictionary(x => x, x => new CheckedBindingModel { IsChecked = x == LCD3DisplayMode.Time || x == LCD3DisplayMode.CpuUsage || x == LCD3DisplayMode.GpuUsage || x == LCD3DisplayMode.GpuTemperature });

        /// <summary>
        /// The readings in turn on one area, or on the left and right areas.
        /// </summary>
        public ObservableCollection<LCD3DisplayMode> SingleDisplay { get; } = new ObservableCollection<LCD3DisplayMode> { LCD3DisplayMode.Time, LCD3DisplayMode.GpuTemperature, LCD3DisplayMode.CpuUsage, LCD3DisplayMode.GpuUsage };
        public ObservableCollection<LCD3DisplayMode> DoubleDisplayLeft { get; } = new ObservableCollection<LCD3DisplayMode> { LCD3DisplayMode.Time, LCD3DisplayMode.GpuTemperature, LCD3DisplayMode.CpuUsage };
        public ObservableCollection<LCD3DisplayMode> DoubleDisplayRight { get; } = new ObservableCollection<LCD3DisplayMode> { LCD3DisplayMode.GpuUsage };

        public BindableCollection<CusImage> CusImages { get; } = new BindableCollection<CusImage>();

        private CusImage selectedCusImage;
        /// <summary>
        /// The picture the picture page shows.
        /// </summary>
        public CusImage SelectedCusImage
        {
            get => selectedCusImage;
            set
            {
                if (Equals(selectedCusImage, value)) return;
                selectedCusImage = value;
                OnPropertyChanged(nameof(SelectedCusImage));
            }
        }

        public ImageClipModel ImageClipModel { get; } = new ImageClipModel();

        private string selectImageName;
        /// <summary>
        /// The picture being placed before it is uploaded.
        /// </summary>
        public string SelectImageName
        {
            get => selectImageName;
            private set
            {
                if (string.Equals(selectImageName, value, StringComparison.Ordinal)) return;
                selectImageName = value;
                OnPropertyChanged(nameof(SelectImageName));
            }
        }

        private bool editImageing;
        public bool EditImageing
        {
            get => editImageing;
            set
            {
                if (editImageing == value) return;
                editImageing = value;
                OnPropertyChanged(nameof(EditImageing));
            }
        }

        private double uploadPercentage;
        public double UploadPercentage
        {
            get => uploadPercentage;
            set
            {
                if (uploadPercentage == value) return;
                uploadPercentage = value;
                OnPropertyChanged(nameof(UploadPercentage));
            }
        }

        private bool _IsUploading;
        public bool IsUploading
        {
            get => _IsUploading;
            set
            {
                if (_IsUploading == value) return;
                _IsUploading = value;
                OnPropertyChanged(nameof(IsUploading));
            }
        }
        #endregion

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            Loaded();
        }

        public void Loaded()
        {
            if (IsInited)
            {
                return;
            }
            InitConfig();
            IsInited = true;
            Task.Run(() =>
            {
                try
                {
                    IsShowBackgroundOpacity = int.Parse(LCD3APIService.LCD3Info().FWVersion) > 118;
                }
                catch (Exception)
                {
                }
            });
        }

        private void InitConfig()
        {
            var config = configManager.Config;
            IsEnableLCD = config.IsEnableLCD;
            Bri = config.Bri;
            BackgroundOpacity = config.BackgroundOpacity;
            SwitchTime = config.SwitchTime;
            ScreenDir = config.ScreenDir == 0 ? 0 : 1;
            IsSingleDisplay = config.IsSingleDisplay;
            IsShowCusText = config.IsShowCusText;
            CusText = config.CusText;
            FontSize = config.FontSize;
            FontColor = MediaColor.FromRgb(config.FontColor.R, config.FontColor.G, config.FontColor.B);
            CusImages.AddRange(config.CusImages ?? new List<CusImage>());
            SelectedCusImage = CusImages.FirstOrDefault(x => x.Name == config.SelectedCusImage?.Name);
            if (config.SingleDisplay != null)
            {
                foreach (var item in AllDisplayContent)
                {
                    item.Value.IsChecked = config.SingleDisplay.Contains(item.Key);
                }
                Fill(SingleDisplay, config.SingleDisplay);
                Fill(DoubleDisplayLeft, config.DoubleDisplayLeft);
                Fill(DoubleDisplayRight, config.DoubleDisplayRight);
            }
        }

        private static void Fill(ObservableCollection<LCD3DisplayMode> list, List<LCD3DisplayMode> saved)
        {
            list.Clear();
            foreach (var mode in saved ?? new List<LCD3DisplayMode>())
            {
                list.Add(mode);
            }
        }

        /// <summary>
        /// Saves the page in the card's LCD3Config.
        /// </summary>
        private void PageChanged()
        {
            var config = configManager.Config;
            config.IsEnableLCD = IsEnableLCD;
            config.Bri = Bri;
            config.BackgroundOpacity = BackgroundOpacity;
            config.SwitchTime = SwitchTime;
            config.ScreenDir = ScreenDir == 0 ? 0 : 90;
            config.IsSingleDisplay = IsSingleDisplay;
            config.IsShowCusText = IsShowCusText;
            config.CusText = CusText;
            config.FontSize = FontSize;
            config.FontColor = new evreNia.Contracts.LCD.Color { R = FontColor.R, G = FontColor.G, B = FontColor.B };
            config.CusImages = CusImages.ToList();
            config.SelectedCusImage = SelectedCusImage;
            config.SingleDisplay = SingleDisplay.ToList();
            config.DoubleDisplayLeft = DoubleDisplayLeft.ToList();
            config.DoubleDisplayRight = DoubleDisplayRight.ToList();
            configManager.SaveConfig();
        }

        /// <summary>
        /// Saves, then calls the screen; a failing call is logged.
        /// </summary>
        private void Send(Action call)
        {
            try
            {
                PageChanged();
                call();
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
        }

        private void Later(int milliseconds, Action action)
        {
            if (!IsInited) return;
            LaterAction -= action;
            LaterAction += action;
            Timer.Change(milliseconds, Timeout.Infinite);
        }

        public void LCDEnableChanged()
        {
            if (IsInited) Send(() => LCD3APIService.Enable(IsEnableLCD));
        }

        public void BrightnessChanged() => Later(800, () => Send(() => LCD3APIService.SetSetting(Bri, BackgroundOpacity)));

        public void BackgroundOpacityChanged() => BrightnessChanged();

        public void LCDSwitchTimeChanged()
        {
            if (IsInited) Send(() => LCD3APIService.SetSwicthSetting(true, SwitchTime));
        }

        /// <summary>
        /// One area or two; the pictures are cut to the area's size.
        /// </summary>
        public void IsSingleDisplayChanged()
        {
            if (IsInited) Send(() => LCD3APIService.SetDoubleDisplay(!IsSingleDisplay));
        }

        public void LCDDisplaySettingChanged()
        {
            if (IsInited) Send(() => LCD3APIService.SetDisplaySetting(ScreenDir == 0 ? 0 : 90, new evreNia.Contracts.LCD.Color { R = 255, G = 255, B = 255 }, LCDLanguage));
        }

        public void CusTextChanged() => Later(500, () => Send(() => LCD3APIService.SetDisplayCusText(IsShowCusText, FontSize, new evreNia.Contracts.LCD.Color { R = FontColor.R, G = FontColor.G, B = FontColor.B }, CusText)));

        public void ColorChanged(MediaColor color)
        {
            FontColor = color;
            CusTextChanged();
        }

        /// <summary>
        /// Brings the areas in line with the ticked readings: an unticked one leaves every area, a
        /// ticked one missing from them is added to the single and the left area.
        /// </summary>
        public void DisplayContentChanged()
        {
            foreach (var item in AllDisplayContent)
            {
                if (!item.Value.IsChecked)
                {
                    while (SingleDisplay.Remove(item.Key)) { }
                    while (DoubleDisplayLeft.Remove(item.Key)) { }
                    while (DoubleDisplayRight.Remove(item.Key)) { }
                }
                else
                {
                    if (!SingleDisplay.Contains(item.Key))
                    {
                        SingleDisplay.Add(item.Key);
                    }
                    if (!DoubleDisplayLeft.Contains(item.Key) && !DoubleDisplayRight.Contains(item.Key))
                    {
                        DoubleDisplayLeft.Add(item.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Moves a reading from one double area to the other.
        /// </summary>
        public void SwapArea(LCD3DisplayMode mode)
        {
            if (DoubleDisplayLeft.Remove(mode))
            {
                DoubleDisplayRight.Add(mode);
            }
            else if (DoubleDisplayRight.Remove(mode))
            {
                DoubleDisplayLeft.Add(mode);
            }
        }

        private void DisplayModesChanged() => Later(300, () => Send(() => LCD3APIService.SetDisplayModes(SingleDisplay.ToList(), DoubleDisplayLeft.ToList(), DoubleDisplayRight.ToList())));

        /// <summary>
        /// Shows the chosen picture on the picture page, which it adds when it is not shown yet.
        /// </summary>
        public void SelectedCusImageChanged()
        {
            if (!IsInited || SelectedCusImage == null) return;
            if (!AllDisplayContent[LCD3DisplayMode.Movie].IsChecked)
            {
                AllDisplayContent[LCD3DisplayMode.Movie].IsChecked = true;
                DisplayContentChanged();
            }
            Send(() => LCD3APIService.SetMovNmae(SelectedCusImage.Name));
        }

        public void SetToBackground(CusImage image)
        {
            if (image == null) return;
            configManager.Config.BackgroundImageName = image.Name;
            Send(() => LCD3APIService.SetBackground(image.Name));
        }

        public void DeleteImage(CusImage image)
        {
            if (image == null) return;
            CusImages.Remove(image);
            if (SelectedCusImage == image)
            {
                SelectedCusImage = null;
            }
            Send(() =>
            {
                if (image.Name == configManager.Config.BackgroundImageName || CusImages.Count == 0)
                {
                    configManager.Config.BackgroundImageName = "";
                    LCD3APIService.SetBackground("");
                }
                LCD3APIService.DeleteMov(image.Name);
            });
        }

        public void AddImageDialog()
        {
            var file = LCDImageUpload.PickImage();
            if (file != null)
            {
                SelectImageName = file;
                EditImageing = true;
            }
        }

        public void CancelEditImage()
        {
            SelectImageName = null;
            EditImageing = false;
        }

        /// <summary>
        /// Cuts the placed picture to the area's size, converts an animation, uploads it under the
        /// first free name and adds it to the pictures.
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
                    string name = _ImageNames.FirstOrDefault(n => CusImages.All(x => !x.Name.StartsWith(n + ".")));
                    if (name == null)
                    {
                        return;
                    }
                    bool isAnimation = LCDImageUpload.IsGif(source);
                    name += isAnimation ? ".savi" : ".bmp";
                    string clipped = isAnimation ? SpecialPath.TempDir + Path.GetFileNameWithoutExtension(name) + ".gif" : UploadImagePath;
                    string thumbnail = SpecialPath.ThumbnailPath + ID + @"\LCD\" + Guid.NewGuid().ToString().ToUpper() + (isAnimation ? ".gif" : ".png");
                    var size = IsSingleDisplay ? new Size(LCDSingleDisplayImageWidth, LCDSingleDisplayImageHeight) : new Size(LCDDoubleDislpayImageWidth, LCDDoubleDislpayImageHeight);
                    string error = LCDImageUpload.Clip(source, clipped, size, ImageClipModel, thumbnail, new Size(LCDThumbnailWidth, LCDThumbnaileHeight));
                    string upload = isAnimation ? LCDImageUpload.ToSavi(clipped, SAVIConverter_ImagePath, IsSingleDisplay ? "giftosavi_lcd3singledisplay.bat" : "giftosavi_lcd3doubledisplay.bat", SAVIConverter_OutPath) : clipped;
                    if (error != null || upload == null)
                    {
                        Tip(error ?? Language.LCD4_BS0036);
                        return;
                    }
                    LCD3APIService.UploadImage(name, upload);
                    int result = LCDImageUpload.Follow(LCD3APIService.GetUploadResultInfo, percent => UploadPercentage = percent);
                    if (result > 0)
                    {
                        Tip(LCDImageUpload.Failed(result));
                        return;
                    }
                    var image = new CusImage { Name = name, IsAnimation = isAnimation, ThumbnailPath = thumbnail };
                    CusImages.Add(image);
                    SelectedCusImage = image;
                    SelectedCusImageChanged();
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

        public void Handle(LanguageChangedEventMessage message)
        {
            LCDLanguage = message.CurrentLanguage == "zh-CN" ? 1 : 0;
            LCDDisplaySettingChanged();
        }

        private void Tip(string text) => windowManager.ShowMessageBoxEx(text);
    }
}
