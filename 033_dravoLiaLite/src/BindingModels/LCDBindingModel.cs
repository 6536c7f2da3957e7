/*
 * Models one small display's settings for binding: an index, a title, a display mode, a background
 * image path and per-CPU/GPU data choices. Setting LCDModelType is the main trigger: it notifies,
 * then SetTitle assigns a title and usually a fixed background path, and for UserDefined it also
 * resets every data choice. Setting ConcentrationType calls SetBackgroundBitmap, which swaps the
 * background path. BackgroundImageSource is not stored; it is rebuilt from BackgroundBitmap and
 * LCDModelType on every read, which is why both setters raise its notification.
 */
using System.IO;
using System.Windows.Media.Imaging;
using evreNia.Contracts.LCD;
using dravoLia.Lite.Utils;
using Stylet;

namespace dravoLia.Lite.BindingModels
{
    public class LCDBindingModel : PropertyChangedBase
    {
        private int _index;

        public int Index
        {
            get => _index;
            set
            {
                if (_index == value) return;
                _index = value;
                NotifyOfPropertyChange(nameof(Index));
            }
        }

        private string _title;

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value)) return;
                _title = value;
                NotifyOfPropertyChange(nameof(Title));
            }
        }

        private string _backgroundBitmap;

        public string BackgroundBitmap
        {
            get => _backgroundBitmap;
            set
            {
                if (string.Equals(_backgroundBitmap, value)) return;
                _backgroundBitmap = value;
                // BackgroundImageSource derives from this path, so it is notified too; otherwise
                // bound images would keep showing the old picture.
                NotifyOfPropertyChange(nameof(BackgroundImageSource));
                NotifyOfPropertyChange(nameof(BackgroundBitmap));
            }
        }

        public BitmapImage BackgroundImageSource
        {
            get
            {
                // In Picture mode BackgroundBitmap is treated as a file path on disk, and an
                // existing file is handed to Utils.Path2Bitmap.
                if (File.Exists(BackgroundBitmap) && LCDModelType == LCDModelType.Picture)
                    return Utils.Utils.Path2Bitmap(BackgroundBitmap);

                // In Picture mode with no file, the getter falls back to a fixed relative
                // resource. Other modes return null for an unset path or the custom placeholder
                // path, and otherwise wrap the path as a relative Uri. For example, Time mode with
                // the Time.png path builds a new BitmapImage on every read.
                return LCDModelType == LCDModelType.Picture
                    ? new BitmapImage(new System.Uri("\\Resource\\Images\\HardwareControl\\LCD4\\NotFound .png",
                        System.UriKind.Relative))
                    : string.IsNullOrEmpty(BackgroundBitmap) || BackgroundBitmap == "\\Resource\\Images\\HardwareControl\\LCD4\\Custom.png"
                        ? null
                        : new BitmapImage(new System.Uri(BackgroundBitmap, System.UriKind.Relative));
            }
        }

        private LCDModelType lcdModelType;

        public LCDModelType LCDModelType
        {
            get => lcdModelType;
            set
            {
                if (lcdModelType == value) return;
                lcdModelType = value;
                // The image getter branches on the mode, so it is notified even when SetTitle
                // leaves the path unchanged, as it does in Picture mode.
                NotifyOfPropertyChange(nameof(BackgroundImageSource));
                NotifyOfPropertyChange(nameof(LCDModelType));
                // SetTitle runs after the field is stored because it switches on LCDModelType. Its
                // property assignments raise their own notifications.
                SetTitle();
            }
        }

        /// <summary>
        /// Chooses the title from the Language strings for each mode. None changes nothing, and
        /// Picture changes only the title, keeping whatever path was already set.
        /// </summary>
        public void SetTitle()
        {
            switch (LCDModelType)
            {
                case LCDModelType.None:
                    break;
                case LCDModelType.UserDefined:
                    Title = Language.LCD4_BS0031;
                    // UserDefined resets both check types to None and both data types to
                    // CPUTemperature, then clears ConcentrationType and ImageName. Setting
                    // ConcentrationType to None calls SetBackgroundBitmap, which does nothing for
                    // None, so the custom path just set survives.
                    BackgroundBitmap = "\\Resource\\Images\\HardwareControl\\LCD4\\Custom.png";
                    CPULCDCheckType = LCDCheckType.None;
                    CPULCDCheckDataType = LCDCheckDataType.CPUTemperature;
                    GPULCDCheckType = LCDCheckType.None;
                    GPULCDCheckDataType = LCDCheckDataType.CPUTemperature;
                    ConcentrationType = ConcentrationType.None;
                    ImageName = "";
                    break;
                case LCDModelType.CPU:
                    Title = Language.LCD4_BS0019;
                    // CPU and GPU apply a default background only when no ConcentrationType is
                    // chosen; a chosen one takes its background from SetBackgroundBitmap. For
                    // example, with AMD already selected, switching to CPU gives CPU_AMD.png.
                    if (ConcentrationType == ConcentrationType.None)
                        BackgroundBitmap = "\\Resource\\Images\\HardwareControl\\LCD4\\CPU_Inter.png";
                    else
                        SetBackgroundBitmap();
                    break;
                case LCDModelType.GPU:
                    Title = Language.LCD4_BS0020;
                    if (ConcentrationType == ConcentrationType.None)
                        BackgroundBitmap = "\\Resource\\Images\\HardwareControl\\LCD4\\GPU_Vulacn.png";
                    else
                        SetBackgroundBitmap();
                    break;
                case LCDModelType.VulacnOP:
                    Title = Language.LCD4_BS0021;
                    BackgroundBitmap = "\\Resource\\Images\\HardwareControl\\LCD4\\VulacnOP.png";
                    break;
                case LCDModelType.KudanOP:
                    Title = Language.LCD4_BS0022;
                    BackgroundBitmap = "\\Resource\\Images\\HardwareControl\\LCD4\\KudanOP.png";
                    break;
                case LCDModelType.SingleScreen:
                    Title = Language.LCD4_BS0023;
                    BackgroundBitmap = "\\Resource\\Images\\HardwareControl\\LCD4\\SingleScreen.png";
                    break;
                case LCDModelType.DoubleScreen:
                    Title = Language.LCD4_BS0024;
                    BackgroundBitmap = "\\Resource\\Images\\HardwareControl\\LCD4\\DoubleScreen.png";
                    break;
                case LCDModelType.Time:
                    Title = Language.LCD4_BS0025;
                    BackgroundBitmap = "\\Resource\\Images\\HardwareControl\\LCD4\\Time.png";
                    break;
                case LCDModelType.Picture:
                    Title = Language.LCD4_BS0026;
                    break;
            }
        }

        private string imageName;

        public string ImageName
        {
            get => imageName;
            set
            {
                if (string.Equals(imageName, value)) return;
                imageName = value;
                NotifyOfPropertyChange(nameof(ImageName));
            }
        }

        private LCDCheckType cpuLCDCheckType;

        public LCDCheckType CPULCDCheckType
        {
            get => cpuLCDCheckType;
            set
            {
                if (cpuLCDCheckType == value) return;
                cpuLCDCheckType = value;
                NotifyOfPropertyChange(nameof(CPULCDCheckType));
            }
        }

        private LCDCheckDataType cpuLCDCheckDataType;

        public LCDCheckDataType CPULCDCheckDataType
        {
            get => cpuLCDCheckDataType;
            set
            {
                if (cpuLCDCheckDataType == value) return;
                cpuLCDCheckDataType = value;
                NotifyOfPropertyChange(nameof(CPULCDCheckDataType));
            }
        }

        private LCDCheckType gpuLCDCheckType;

        public LCDCheckType GPULCDCheckType
        {
            get => gpuLCDCheckType;
            set
            {
                if (gpuLCDCheckType == value) return;
                gpuLCDCheckType = value;
                NotifyOfPropertyChange(nameof(GPULCDCheckType));
            }
        }

        private LCDCheckDataType gpuLCDCheckDataType;

        public LCDCheckDataType GPULCDCheckDataType
        {
            get => gpuLCDCheckDataType;
            set
            {
                if (gpuLCDCheckDataType == value) return;
                gpuLCDCheckDataType = value;
                NotifyOfPropertyChange(nameof(GPULCDCheckDataType));
            }
        }

        private ConcentrationType concentrationType;

        public ConcentrationType ConcentrationType
        {
            get => concentrationType;
            set
            {
                if (concentrationType == value) return;
                concentrationType = value;
                NotifyOfPropertyChange(nameof(ConcentrationType));
                // SetBackgroundBitmap runs regardless of the current mode, so choosing AMD while
                // in Time mode still replaces the Time background path.
                SetBackgroundBitmap();
            }
        }

        /// <summary>
        /// Maps each ConcentrationType to a fixed path, and None leaves the current path alone.
        /// Because BackgroundBitmap's setter skips equal values, choosing the same type again
        /// raises nothing.
        /// </summary>
        public void SetBackgroundBitmap()
        {
            switch (ConcentrationType)
            {
                case ConcentrationType.None:
                    break;
                case ConcentrationType.AMD:
                    BackgroundBitmap = "\\Resource\\Images\\HardwareControl\\LCD4\\CPU_AMD.png";
                    break;
                case ConcentrationType.Intel:
                    BackgroundBitmap = "\\Resource\\Images\\HardwareControl\\LCD4\\CPU_Inter.png";
                    break;
                case ConcentrationType.Vulcn:
                    BackgroundBitmap = "\\Resource\\Images\\HardwareControl\\LCD4\\GPU_Vulacn.png";
                    break;
                case ConcentrationType.Kudan:
                    BackgroundBitmap = "\\Resource\\Images\\HardwareControl\\LCD4\\GPU_Kudan.png";
                    break;
            }
        }
    }
}
