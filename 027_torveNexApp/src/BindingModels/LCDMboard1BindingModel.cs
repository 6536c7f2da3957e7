/*
 * Holds one motherboard LCD preset entry for binding: a number, a localized title, a preview path,
 * an image name and a queue item. Setting LCDModelType runs SetPresets. For the five built-in
 * presets it assigns the bundled preview and title. For NotFound it keeps a caller-supplied file
 * path, and for any other value it clears both. BackgroundBitmapUI turns the current path into an
 * image on each read and is re-raised whenever the path or the type changes.
 */
using System;
using System.Windows.Media.Imaging;

using Stylet;

using evreNia.Contracts.LCD;

namespace torveNex.App.BindingModels
{
    public class LCDMboard1BindingModel : PropertyChangedBase
    {
        private int _indexNumber;

        /// <summary>
        /// 索引
        /// </summary>
        public int IndexNumber
        {
            get => _indexNumber;
            set
            {
                if (_indexNumber == value) return;
                _indexNumber = value;
                NotifyOfPropertyChange(() => IndexNumber);
            }
        }

        private string _title;

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                NotifyOfPropertyChange(() => Title);
            }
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
                NotifyOfPropertyChange(() => BackgroundBitmapUI);
                NotifyOfPropertyChange(() => BackgroundBitmap);
            }
        }

        /// <summary>
        /// Checks in this order. NotFound with a file that exists on disk loads it through
        /// App.Utils.Utils.Path2Bitmap. Otherwise a non-empty path that parses as a relative URI
        /// becomes an application-relative resource URI. Any other path, and a null or empty path,
        /// gives null, which is what the default branch of SetPresets produces.
        /// </summary>
        public BitmapImage BackgroundBitmapUI
        {
            get
            {
                if (System.IO.File.Exists(BackgroundBitmap) && lcdModelType == LCDMboard1ContentType.NotFound)
                {
                    return Utils.Utils.Path2Bitmap(BackgroundBitmap);
                }
                else
                {
                    if (!string.IsNullOrEmpty(BackgroundBitmap) && Uri.TryCreate(BackgroundBitmap, UriKind.Relative, out Uri relativeUri))
                    {
                        return new BitmapImage(relativeUri);
                    }
                    return null;
                }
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

        private LCDMboard1ContentType lcdModelType;

        /// <summary>
        /// LCD面板显示类型
        /// </summary>
        public LCDMboard1ContentType LCDModelType
        {
            get => lcdModelType;
            set
            {
                if (lcdModelType == value) return;
                lcdModelType = value;
                // Raised before SetPresets because the type decides whether the path is read from
                // disk, even when the path itself stays the same.
                NotifyOfPropertyChange(() => BackgroundBitmapUI);
                NotifyOfPropertyChange(() => LCDModelType);
                // Skipped when the type is assigned the value it already holds, including the enum
                // default on a new instance; call SetPresets directly to fill Title in that case.
                SetPresets();
            }
        }

        /// <summary>
        /// For every built-in preset, BackgroundBitmap is set before Title, so the preview
        /// notification is raised first.
        /// </summary>
        public void SetPresets()
        {
            switch (LCDModelType)
            {
                case LCDMboard1ContentType.Op:
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCDMboard1\op.png";
                    Title = Language.LCDMboard1_BS0034;
                    break;
                case LCDMboard1ContentType.GameTime:
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCDMboard1\gameTime.png";
                    Title = Language.LCDMboard1_BS0038;
                    break;
                case LCDMboard1ContentType.PixelTime:
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCDMboard1\pixelTime.png";
                    Title = Language.LCDMboard1_BS0037;
                    break;
                case LCDMboard1ContentType.GameTwo:
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCDMboard1\gameTwo.png";
                    Title = Language.LCDMboard1_BS0036;
                    break;
                case LCDMboard1ContentType.PixelTwo:
                    BackgroundBitmap = @"\Resource\Images\HardwareControl\LCDMboard1\pixelTwo.png";
                    Title = Language.LCDMboard1_BS0035;
                    break;
                // BackgroundBitmap is left as the caller set it; in this mode it is the path
                // BackgroundBitmapUI tries to load from disk.
                case LCDMboard1ContentType.NotFound:
                    Title = Language.LCDMboard1_BS0039;
                    break;
                // Any value without its own case clears both to empty strings. BackgroundBitmapUI
                // then returns null and no preview is shown.
                default:
                    Title = "";
                    BackgroundBitmap = "";
                    break;
            }
        }

        /// <summary>
        /// Starts non-null; the setter's object.Equals check skips the notification when the same
        /// instance is assigned again.
        /// </summary>
        private LCDMboard1QueueItem lCDMboard1QueueItem = new LCDMboard1QueueItem();

        public LCDMboard1QueueItem LCDMboard1QueueItem
        {
            get => lCDMboard1QueueItem;
            set
            {
                if (Equals(lCDMboard1QueueItem, value)) return;
                lCDMboard1QueueItem = value;
                NotifyOfPropertyChange(() => LCDMboard1QueueItem);
            }
        }

    }
}
