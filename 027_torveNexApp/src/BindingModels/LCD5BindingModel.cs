/*
 * Holds one LCD panel display mode for binding: a number, a localized title, a preview image path
 * and the mode data it was picked with. Setting LCDModelType runs SetTitle, which picks the title
 * and a bundled preview path from the mode, from the processor flag fixed at construction and from
 * the theme values in SelectItem. Each path change re-raises BackgroundImageSource, so the view
 * reloads the preview. In Customize mode the path is a user file loaded from disk, with a fallback
 * image when that file is missing.
 */
using evreNia.Contracts.LCD;
using Stylet;
using System;
using System.Windows.Media.Imaging;

namespace torveNex.App.BindingModels
{
    public class LCD5BindingModel : PropertyChangedBase
    {
        /// <summary>
        /// Set once in the constructor and never changed; only the two CPU modes read it, to choose
        /// between the Intel and the AMD preview.
        /// </summary>
        private bool _isIntel;

        private int _Index;

        /// <summary>
        /// 索引
        /// </summary>
        public int Index
        {
            get => _Index;
            set
            {
                if (_Index == value) return;
                _Index = value;
                NotifyOfPropertyChange(() => Index);
            }
        }

        private string _Title;

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get => _Title;
            set
            {
                if (string.Equals(_Title, value, StringComparison.Ordinal)) return;
                _Title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }

        /// <summary>
        /// Starts as a fresh LCD5ModeData, so the Gpu and Time branches of SetTitle have theme
        /// values to read before a caller assigns SelectItem.
        /// </summary>
        private LCD5ModeData selectItem = new LCD5ModeData();

        public LCD5BindingModel(bool isIntel = true)
        {
            _isIntel = isIntel;
        }

        private string _bitmapBackground;

        /// <summary>
        /// 背景图
        /// </summary>
        public string BackgroundBitmap
        {
            get => _bitmapBackground;
            set
            {
                if (string.Equals(_bitmapBackground, value, StringComparison.Ordinal)) return;
                _bitmapBackground = value;
                // The preview property is raised too, because BackgroundImageSource is computed
                // from this path and holds no state of its own.
                NotifyOfPropertyChange(() => BackgroundImageSource);
                NotifyOfPropertyChange(() => BackgroundBitmap);
            }
        }

        /// <summary>
        /// Builds a new BitmapImage on every read, checking in this order. Customize with an
        /// existing file loads it through App.Utils.Utils.Path2Bitmap. Customize without such a
        /// file shows the NotFound image. Any other mode with a non-empty path other than
        /// Custom.png loads that path as an application-relative resource. Everything else falls
        /// back to Custom.png. For example, Cpu_1 built with isIntel true resolves to
        /// CPU_Intel_1.png, while Customize with a deleted file gives the NotFound image.
        /// </summary>
        public BitmapImage BackgroundImageSource
        {
            get
            {
                // File.Exists returns false for a null or empty path, so an unset path in
                // Customize mode goes to the NotFound image.
                if (System.IO.File.Exists(BackgroundBitmap) && LCDModelType == LCD5ModeType.Customize)
                {
                    return Utils.Utils.Path2Bitmap(BackgroundBitmap);
                }
                if (LCDModelType == LCD5ModeType.Customize) return new BitmapImage(new Uri(@"\Resource\Images\HardwareControl\LCD4\NotFound .png", UriKind.Relative));
                if (!string.IsNullOrEmpty(BackgroundBitmap) && LCDModelType != LCD5ModeType.Customize && BackgroundBitmap != @"\Resource\Images\HardwareControl\LCD4\Custom.png")
                    return new BitmapImage(new Uri(BackgroundBitmap, UriKind.Relative));
                return new BitmapImage(new Uri(@"\Resource\Images\HardwareControl\LCD4\Custom.png", UriKind.Relative));
            }
        }

        private LCD5ModeType lCDModelType;

        /// <summary>
        /// LCD面板显示类型
        /// </summary>
        public LCD5ModeType LCDModelType
        {
            get => lCDModelType;
            set
            {
                if (lCDModelType == value) return;
                lCDModelType = value;
                // The preview is raised before SetTitle because a type change alone can switch
                // between loading from disk and loading from a resource. Switching to Customize is
                // one case, since SetTitle leaves the path untouched for that mode.
                NotifyOfPropertyChange(() => BackgroundImageSource);
                NotifyOfPropertyChange(() => LCDModelType);
                // Runs only when the type really changes. Assigning the value already held,
                // including the enum default on a new instance, skips it, so in that case SetTitle
                // must be called directly to fill Title and the preview.
                SetTitle();
            }
        }

        /// <summary>
        /// Maps the current mode to a title and a preview path. It reads SelectItem but is not
        /// rerun when SelectItem changes. After swapping in mode data with another GPU or time
        /// theme, call SetTitle again so the preview follows. None, Customize and unknown values
        /// leave BackgroundBitmap as it was.
        /// </summary>
        public void SetTitle()
        {
            switch (LCDModelType)
            {
                case LCD5ModeType.None:
                    break;
                case LCD5ModeType.Closed:
                    Title = Language.LCD4_BS0031;
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD4\Custom.png";
                    break;
                case LCD5ModeType.Cpu_1:
                    Title = Language.LCD4_BS0019;
                    // The Intel image is used when the instance was constructed with the default
                    // isIntel of true.
                    if (_isIntel)
                        BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD5\CPU_Intel_1.png";
                    else
                        BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD5\CPU_AMD_1.png";
                    break;
                case LCD5ModeType.Cpu_3:
                    Title = Language.LCD5_BS0001;
                    if (_isIntel)
                        BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD5\CPU_Intel_5.png";
                    else
                        BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD5\CPU_AMD_5.png";
                    break;
                case LCD5ModeType.Gpu_1:
                    Title = Language.LCD4_BS0020;
                    // If SelectItem has been set to null, the GPU modes update only the title and
                    // keep the previous preview.
                    if (selectItem != null)
                    {
                        // Theme 0 picks the Vulcan image; any other value picks Kudan.
                        if (selectItem.GPUThemeModeype == 0)
                            BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD5\GPU_Vulcan_1.png";
                        else
                            BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD5\GPU_Kudan_1.png";
                    }
                    break;
                case LCD5ModeType.Gpu_3:
                    Title = Language.LCD5_BS0002;
                    if (selectItem != null)
                    {
                        if (selectItem.GPUThemeModeype == 0)
                        {
                            // Within the chosen theme, GPU3ModeType 0 gives the _2_1 image and any
                            // other value gives _2_2. For example, theme 1 with GPU3ModeType 0
                            // gives GPU_Kudan_2_1.png.
                            if (selectItem.GPU3ModeType == 0)
                                BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD5\GPU_Vulcan_2_1.png";
                            else
                                BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD5\GPU_Vulcan_2_2.png";
                        }
                        else
                        {
                            if (selectItem.GPU3ModeType == 0)
                                BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD5\GPU_Kudan_2_1.png";
                            else
                                BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD5\GPU_Kudan_2_2.png";
                        }
                    }
                    break;
                case LCD5ModeType.General_1:
                    Title = Language.LCD4_BS0023;
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD5\General_1.png";
                    break;
                case LCD5ModeType.General_2:
                    Title = Language.LCD4_BS0024;
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD5\General_2.png";
                    break;
                case LCD5ModeType.Time:
                    Title = Language.LCD4_BS0025;
                    // TimeModeType 0 picks the general clock, 1 picks Vulcan and any other value
                    // picks Kudan.
                    if (selectItem == null) break;
                    if (selectItem.TimeModeType == 0)
                        BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD5\Time_General.png";
                    else if (selectItem.TimeModeType == 1)
                        BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD5\Time_Vulcan.png";
                    else
                        BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD5\Time_Kudan.png";
                    break;
                // Only the title changes here; the path is left to whoever sets BackgroundBitmap
                // to the user's file.
                case LCD5ModeType.Customize:
                    Title = Language.LCD4_BS0026;
                    break;
                case LCD5ModeType.Loop_2:
                    Title = Language.LCD4_BS0022;
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD5\Loop_Kudan.png";
                    break;
                case LCD5ModeType.Loop_3:
                    Title = Language.LCD4_BS0021;
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCD5\Loop_Vulcan.png";
                    break;
                default:
                    break;
            }
        }


        private string _imageName;

        /// <summary>
        /// 图片名称
        /// </summary>
        public string ImageName
        {
            get => _imageName;
            set
            {
                if (string.Equals(_imageName, value, StringComparison.Ordinal)) return;
                _imageName = value;
                NotifyOfPropertyChange(() => ImageName);
            }
        }

        public LCD5ModeData SelectItem
        {
            get => selectItem;
            set
            {
                // Uses object.Equals, so assigning the same instance again raises nothing. A new
                // value also does not rerun SetTitle.
                if (Equals(selectItem, value)) return;
                selectItem = value;
                NotifyOfPropertyChange(() => SelectItem);
            }
        }
    }
}
