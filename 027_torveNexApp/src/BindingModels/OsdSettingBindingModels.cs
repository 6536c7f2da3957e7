/*
 * Holds the on-screen overlay settings as bindable values: whether the overlay and its game, CPU
 * and GPU sections show, the font family, size and color, the background color and opacity, the
 * overall size, mouse capture and the screen position. Every setter follows one pattern: it
 * returns early when the new value equals the stored one, and otherwise stores it and raises
 * Stylet's change notification under the property's own name. Bound views therefore refresh only
 * on a real change. The field initializers are the defaults a fresh instance starts with, and no
 * setter checks ranges or links one setting to another.
 */
using System.Windows.Media;
using Stylet;

namespace torveNex.App.BindingModels
{
    public class OsdSettingBindingModels : PropertyChangedBase
    {
        /// <summary>
        /// Starts false, so a new settings object has the overlay switched off while its game, CPU
        /// and GPU sections below start enabled.
        /// </summary>
        private bool isShowOSD;
        public bool IsShowOSD
        {
            get => isShowOSD;
            set
            {
                // The equality guard stops a repeated assignment of the same value from raising a
                // notification and refreshing bound controls again.
                if (isShowOSD == value)
                    return;
                isShowOSD = value;
                NotifyOfPropertyChange(nameof(IsShowOSD));
            }
        }

        private bool isShowGameInfo = true;
        public bool IsShowGameInfo
        {
            get => isShowGameInfo;
            set
            {
                if (isShowGameInfo == value)
                    return;
                isShowGameInfo = value;
                NotifyOfPropertyChange(nameof(IsShowGameInfo));
            }
        }

        private bool isShowCpuInfo = true;
        public bool IsShowCpuInfo
        {
            get => isShowCpuInfo;
            set
            {
                if (isShowCpuInfo == value)
                    return;
                isShowCpuInfo = value;
                NotifyOfPropertyChange(nameof(IsShowCpuInfo));
            }
        }

        private bool isShowGpuInfo = true;
        public bool IsShowGpuInfo
        {
            get => isShowGpuInfo;
            set
            {
                if (isShowGpuInfo == value)
                    return;
                isShowGpuInfo = value;
                NotifyOfPropertyChange(nameof(IsShowGpuInfo));
            }
        }

        /// <summary>
        /// 字体名称
        /// </summary>
        private string fontFamily = "Microsoft YaHei UI";
        public string FontFamily
        {
            get => fontFamily;
            set
            {
                // Ordinal comparison is case-sensitive, so changing only the casing of the font
                // name still counts as a change and notifies.
                if (string.Equals(fontFamily, value, System.StringComparison.Ordinal))
                    return;
                fontFamily = value;
                NotifyOfPropertyChange(nameof(FontFamily));
            }
        }

        /// <summary>
        /// 字体大小
        /// </summary>
        private int fontSize = 20;
        public int FontSize
        {
            get => fontSize;
            set
            {
                // Starts at 20 and is stored as given; zero or negative sizes are not rejected
                // here.
                if (fontSize == value)
                    return;
                fontSize = value;
                NotifyOfPropertyChange(nameof(FontSize));
            }
        }

        /// <summary>
        /// 字体颜色
        /// </summary>
        private Color fontColor = Colors.White;
        public Color FontColor
        {
            get => fontColor;
            set
            {
                // Colors are compared by value, so assigning a new Color with the same channels as
                // the stored one raises no notification.
                if (Color.Equals(fontColor, value))
                    return;
                fontColor = value;
                NotifyOfPropertyChange(nameof(FontColor));
            }
        }

        /// <summary>
        /// OSD背景颜色
        /// </summary>
        private Color osdBackground = Colors.Transparent;
        public Color OsdBackground
        {
            get => osdBackground;
            set
            {
                // Starts as Colors.Transparent, whose alpha channel is 0.
                if (Color.Equals(osdBackground, value))
                    return;
                osdBackground = value;
                NotifyOfPropertyChange(nameof(OsdBackground));
            }
        }


        /// <summary>
        /// 背景不透明度
        /// </summary>
        private double backgroundOpacity = 0.5;
        public double BackgroundOpacity
        {
            get => backgroundOpacity;
            set
            {
                // Starts at 0.5; the setter accepts any double, so keeping it within the 0 to 1
                // opacity range is up to the caller.
                if (backgroundOpacity == value)
                    return;
                backgroundOpacity = value;
                NotifyOfPropertyChange(nameof(BackgroundOpacity));
            }
        }

        private double osdSize = 400;
        public double OsdSize
        {
            get => osdSize;
            set
            {
                if (osdSize == value)
                    return;
                osdSize = value;
                NotifyOfPropertyChange(nameof(OsdSize));
            }
        }

        private bool isCaptureMouse;
        public bool IsCaptureMouse
        {
            get => isCaptureMouse;
            set
            {
                if (isCaptureMouse == value)
                    return;
                isCaptureMouse = value;
                NotifyOfPropertyChange(nameof(IsCaptureMouse));
            }
        }

        private double screenLeft = 2;
        public double ScreenLeft
        {
            get => screenLeft;
            set
            {
                // ScreenLeft and ScreenTop both start at 2 and are set one at a time, so a move
                // along both axes raises two separate notifications.
                if (screenLeft == value)
                    return;
                screenLeft = value;
                NotifyOfPropertyChange(nameof(ScreenLeft));
            }
        }

        private double screenTop = 2;
        public double ScreenTop
        {
            get => screenTop;
            set
            {
                if (screenTop == value)
                    return;
                screenTop = value;
                NotifyOfPropertyChange(nameof(ScreenTop));
            }
        }
    }
}
