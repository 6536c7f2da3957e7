/*
 * Bindable settings for one LCD screen layout. Choosing LCDModelType sets the title and a
 * background path; for CPU and GPU layouts, the vendor in ConcentrationType decides which
 * background is used. BackgroundImageSource is computed from BackgroundBitmap and LCDModelType on
 * each read, so both setters announce it. Setting LCDModelType runs SetTitle, and setting
 * ConcentrationType runs SetBackgroundBitmap. The Custom case of SetTitle also resets the check
 * types, the vendor and the image name, so one assignment can trigger a chain of notifications.
 */
using System.Windows.Media.Imaging;
using evreNia.Contracts.LCD;
using torveNex.Share;
using Stylet;

namespace torveNex.App.BindingModels
{
    public class LCDBindingModel : PropertyChangedBase
    {
        private int _Index;
        public int Index
        {
            get { return _Index; }
            set
            {
                if (_Index == value) return;
                _Index = value;
                NotifyOfPropertyChange(() => Index);
            }
        }
        private string _Title;
        public string Title
        {
            get { return _Title; }

            set
            {
                if (string.Equals(_Title, value)) return;
                _Title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }
        /// <summary>
        /// Holds either a relative resource path or, for the 自定义 type, a file path on disk.
        /// BackgroundImageSource tells the two apart by LCDModelType, not by the text.
        /// </summary>
        private string _BackgroundBitmap;
        public string BackgroundBitmap
        {
            get { return _BackgroundBitmap; }
            set
            {
                if (string.Equals(_BackgroundBitmap, value)) return;
                _BackgroundBitmap = value;
                // BackgroundImageSource has no field of its own, so it is announced here to make
                // the view read the image again.
                NotifyOfPropertyChange(() => BackgroundImageSource);
                NotifyOfPropertyChange(() => BackgroundBitmap);
            }
        }
        /// <summary>
        /// Never cached: each read builds a new BitmapImage, so every notification for it makes the
        /// view load the image afresh.
        /// </summary>
        public BitmapImage BackgroundImageSource
        {
            get
            {
                // Four cases are checked in order. First, 自定义 with an existing file hands the path
                // to Utils.Utils.Path2Bitmap. Second, 自定义 without the file shows the NotFound
                // image. Third, any other type with a non-empty path other than Custom.png loads
                // that path as a relative resource. Fourth, everything else, including an empty
                // path, shows Custom.png. Example: CPU参数 with CPU_AMD.png falls into the third
                // case.
                if (System.IO.File.Exists(BackgroundBitmap) && LCDModelType == LCDModelType.自定义)
                {
                    return Utils.Utils.Path2Bitmap(BackgroundBitmap);
                }
                else if (LCDModelType == LCDModelType.自定义)
                {
                    return new BitmapImage(new System.Uri(@"\Resource\Images\HardwareControl\LCD4\NotFound .png", System.UriKind.Relative));
                }
                else if (LCDModelType != LCDModelType.自定义 && !string.IsNullOrEmpty(BackgroundBitmap) && BackgroundBitmap != @"\Resource\Images\HardwareControl\LCD4\Custom.png")
                {
                    return new BitmapImage(new System.Uri(BackgroundBitmap, System.UriKind.Relative));
                }
                else
                {
                    return new BitmapImage(new System.Uri(@"\Resource\Images\HardwareControl\LCD4\Custom.png", System.UriKind.Relative));
                }
            }
        }

        private LCDModelType lCDModelType;
        public LCDModelType LCDModelType
        {
            get { return lCDModelType; }
            set
            {
                if (lCDModelType == value) return;
                lCDModelType = value;
                // The image is announced before SetTitle runs. SetTitle may then change
                // BackgroundBitmap, which announces it again with the final path.
                NotifyOfPropertyChange(() => BackgroundImageSource);
                NotifyOfPropertyChange(() => LCDModelType);
                // Because of the early return above, this runs only when the type really changes.
                // Reassigning the same type does not reset the title or the background.
                SetTitle();
            }
        }

        /// <summary>
        /// Sets Title from Language resources and, for most types, a fixed background. 自定义 changes
        /// only the title, so a user-chosen BackgroundBitmap survives, and a type with no case
        /// leaves both untouched.
        /// </summary>
        public void SetTitle()
        {
            switch (LCDModelType)
            {
                case LCDModelType.Custom:
                    Title = Language.LCD4_BS0031;
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD4\Custom.png";
                    CPULCDCheckType = LCDCheckType.None;
                    CPULCDCheckDataType = LCDCheckDataType.无;
                    GPULCDCheckType = LCDCheckType.None;
                    GPULCDCheckDataType = LCDCheckDataType.无;
                    // If ConcentrationType changes to 自动, SetBackgroundBitmap runs, but it has no
                    // case for 自动. The Custom.png path set just above therefore stays in either
                    // case.
                    ConcentrationType = ConcentrationType.自动;
                    ImageName = "";
                    break;
                case LCDModelType.CPU参数:
                    Title = Language.LCD4_BS0019;
                    // The default CPU background applies only while the vendor is 自动; a chosen
                    // vendor takes its background from SetBackgroundBitmap.
                    if (ConcentrationType == ConcentrationType.自动)
                    {
                        BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD4\CPU_Inter.png";
                    }
                    else
                    {
                        SetBackgroundBitmap();
                    }
                    break;
                case LCDModelType.GPU参数:
                    Title = Language.LCD4_BS0020;
                    // Same rule as the CPU case: the default GPU background applies only while the
                    // vendor is 自动.
                    if (ConcentrationType == ConcentrationType.自动)
                    {
                        BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD4\GPU_Vulacn.png";
                    }
                    else
                    {
                        SetBackgroundBitmap();
                    }
                    break;
                case LCDModelType.自定义序列1:
                    Title = Language.LCD4_BS0021;
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD4\VulacnOP.png";
                    break;
                case LCDModelType.自定义序列2:
                    Title = Language.LCD4_BS0022;
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD4\KudanOP.png";
                    break;
                case LCDModelType.自定义序列3:
                    Title = Language.LCD4_BS0023;
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD4\SingleScreen.png";
                    break;
                case LCDModelType.自定义序列4:
                    Title = Language.LCD4_BS0024;
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD4\DoubleScreen.png";
                    break;
                case LCDModelType.时间序列:
                    Title = Language.LCD4_BS0025;
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD4\Time.png";
                    break;
                case LCDModelType.自定义:
                    Title = Language.LCD4_BS0026;
                    break;
                case LCDModelType.自定义序列5:
                    Title = Language.LCD4_BS0040;
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD4\WuShanWuXingOP.png";
                    break;

            }
        }
        private string _ImageName;
        public string ImageName
        {
            get { return _ImageName; }
            set
            {
                if (string.Equals(_ImageName, value)) return;
                _ImageName = value;
                NotifyOfPropertyChange(() => ImageName);
            }
        }

        private LCDCheckType cPULCDCheckType;
        public LCDCheckType CPULCDCheckType
        {
            get { return cPULCDCheckType; }
            set
            {
                if (cPULCDCheckType == value) return;
                cPULCDCheckType = value;
                NotifyOfPropertyChange(() => CPULCDCheckType);
            }
        }

        private LCDCheckDataType cPULCDCheckDataType;
        public LCDCheckDataType CPULCDCheckDataType
        {
            get { return cPULCDCheckDataType; }
            set
            {
                if (cPULCDCheckDataType == value) return;
                cPULCDCheckDataType = value;
                NotifyOfPropertyChange(() => CPULCDCheckDataType);
            }
        }

        private LCDCheckType gPULCDCheckType;
        public LCDCheckType GPULCDCheckType
        {
            get { return gPULCDCheckType; }
            set
            {
                if (gPULCDCheckType == value) return;
                gPULCDCheckType = value;
                NotifyOfPropertyChange(() => GPULCDCheckType);
            }
        }

        private LCDCheckDataType gPULCDCheckDataType;
        public LCDCheckDataType GPULCDCheckDataType
        {
            get { return gPULCDCheckDataType; }
            set
            {
                if (gPULCDCheckDataType == value) return;
                gPULCDCheckDataType = value;
                NotifyOfPropertyChange(() => GPULCDCheckDataType);
            }
        }

        private ConcentrationType concentrationType;
        public ConcentrationType ConcentrationType
        {
            get { return concentrationType; }
            set
            {
                if (concentrationType == value) return;
                concentrationType = value;
                NotifyOfPropertyChange(() => ConcentrationType);
                // SetBackgroundBitmap does not look at LCDModelType. Picking AMD while the type is
                // 自定义序列1, for example, replaces that layout's background with CPU_AMD.png.
                SetBackgroundBitmap();
            }
        }

        /// <summary>
        /// Maps a vendor to a background: AMD and Intel to CPU images, Vulcan and Nvidia to GPU
        /// images. Any other value, including 自动, leaves BackgroundBitmap unchanged.
        /// </summary>
        public void SetBackgroundBitmap()
        {
            switch (ConcentrationType)
            {
                case ConcentrationType.AMD:
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD4\CPU_AMD.png";
                    break;
                case ConcentrationType.Intel:
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD4\CPU_Inter.png";
                    break;
                case ConcentrationType.Vulcan:
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD4\GPU_Vulacn.png";
                    break;
                case ConcentrationType.Nvidia:
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD4\GPU_Kudan.png";
                    break;
            }
        }

    }
}
