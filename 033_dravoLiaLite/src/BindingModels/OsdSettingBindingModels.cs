/*
 * Holds the on-screen overlay's user-adjustable options as bindable properties. Each property is
 * backed by a private field that carries its starting value. Every setter compares the incoming
 * value with the stored one and returns early on a match. PropertyChanged therefore fires only on
 * a real change, and a two-way binding that writes back the same value causes no second round of
 * notifications. No setter reads or changes another property, so they can be assigned in any
 * order.
 */
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Stylet;

namespace dravoLia.Lite.BindingModels
{
    /// <summary>
    /// Notification comes from Stylet's PropertyChangedBase. Each setter passes its own property
    /// name as a string literal, so renaming a property without updating that literal leaves
    /// bindings on the new name without change notifications.
    /// </summary>
    public class OsdSettingBindingModels : PropertyChangedBase
    {
        //OSD设置项：
        /// <summary>
        /// 启用OSD
        /// </summary>
        private bool isShowOSD;
        /// <summary>
        /// 显示OSD游戏信息
        /// </summary>
        private bool isShowGameInfo=true;
        /// <summary>
        /// 显示OSD处理器信息
        /// </summary>
        private bool isShowCpuInfo=true;
        /// <summary>
        /// 显示OSD图形处理器信息
        /// </summary>
        private bool isShowGpuInfo=true;
        /// <summary>
        /// osd字体
        /// </summary>
        private string fontFamily= "Microsoft YaHei UI";
        /// <summary>
        /// osd字体大小
        /// </summary>
        private int fontSize= 20;
        /// <summary>
        /// osd字体颜色
        /// </summary>
        private Color fontColor =Colors.White;
        /// <summary>
        /// osd背景颜色
        /// </summary>
        private Color osdBackground = Colors.Transparent;
        /// <summary>
        /// osd背景透明度
        /// </summary>
        private double backgroundOpacity = 0.5;
        /// <summary>
        /// OSD 尺寸
        /// </summary>
        private double osdSize = 400;
        /// <summary>
        /// 启用鼠标捕获(防止鼠标穿透)
        /// </summary>
        private bool isCaptureMouse;
        /// <summary>
        /// 布局选项卡窗口坐标x
        /// </summary>
        private double screenLeft = 2;
        /// <summary>
        /// 布局选项卡窗口坐标y
        /// </summary>
        private double screenTop = 2;
        /// <summary>
        /// OSD皮肤下拉框选中状态
        /// </summary>
        private int skinSelectedIndex;
        /// <summary>
        /// OSD领空模式下拉框选中状态
        /// </summary>
        private int pureModeSelectedIndex;
        /// <summary>
        /// OSD游戏模式的OSD窗口缩放比
        /// </summary>
        private double windowScale = 1;
        /// <summary>
        /// OSD当前模式的下标
        /// </summary>
        private int osdModelIndex;
        /// <summary>
        /// 启用动画
        /// </summary>
        private bool isOpenEffects =true;
        /// <summary>
        /// OSD模式背景透明度
        /// </summary>
        private double osdModelBackgroundOpacity = 0.5;
        /// <summary>
        /// 显示游戏TITLE
        /// </summary>
        private bool isOpenGameTitle;

        public bool IsShowOSD
        {
            get { return isShowOSD; }
            set
            {
                if (isShowOSD == value)
                {
                    return;
                }
                isShowOSD = value;
                NotifyOfPropertyChange("IsShowOSD");
            }
        }

        public bool IsShowGameInfo
        {
            get { return isShowGameInfo; }
            set
            {
                if (isShowGameInfo == value)
                {
                    return;
                }
                isShowGameInfo = value;
                NotifyOfPropertyChange("IsShowGameInfo");
            }
        }

        public bool IsShowCpuInfo
        {
            get { return isShowCpuInfo; }
            set
            {
                if (isShowCpuInfo == value)
                {
                    return;
                }
                isShowCpuInfo = value;
                NotifyOfPropertyChange("IsShowCpuInfo");
            }
        }

        public bool IsShowGpuInfo
        {
            get { return isShowGpuInfo; }
            set
            {
                if (isShowGpuInfo == value)
                {
                    return;
                }
                isShowGpuInfo = value;
                NotifyOfPropertyChange("IsShowGpuInfo");
            }
        }

        public string FontFamily
        {
            get { return fontFamily; }
            set
            {
                // Ordinal equality treats two nulls as equal, so setting null on a null field is
                // skipped. A first non-null name always notifies.
                if (string.Equals(fontFamily, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                fontFamily = value;
                NotifyOfPropertyChange("FontFamily");
            }
        }

        public int FontSize
        {
            get { return fontSize; }
            set
            {
                if (fontSize == value)
                {
                    return;
                }
                fontSize = value;
                NotifyOfPropertyChange("FontSize");
            }
        }

        public Color FontColor
        {
            get { return fontColor; }
            set
            {
                // Calls the static object Equals, which boxes both Color structs and compares
                // their values. A new Color with the same channels therefore raises nothing.
                if (Color.Equals(fontColor, value))
                {
                    return;
                }
                fontColor = value;
                NotifyOfPropertyChange("FontColor");
            }
        }

        public Color OsdBackground
        {
            get { return osdBackground; }
            set
            {
                if (Color.Equals(osdBackground, value))
                {
                    return;
                }
                osdBackground = value;
                NotifyOfPropertyChange("OsdBackground");
            }
        }

        public double BackgroundOpacity
        {
            get { return backgroundOpacity; }
            set
            {
                // Exact double comparison. NaN never equals itself, so assigning NaN notifies on
                // every assignment.
                if (backgroundOpacity == value)
                {
                    return;
                }
                backgroundOpacity = value;
                NotifyOfPropertyChange("BackgroundOpacity");
            }
        }

        public double OsdSize
        {
            get { return osdSize; }
            set
            {
                // No clamping is done, so a zero or negative size is stored and notified.
                if (osdSize == value)
                {
                    return;
                }
                osdSize = value;
                NotifyOfPropertyChange("OsdSize");
            }
        }

        public bool IsCaptureMouse
        {
            get { return isCaptureMouse; }
            set
            {
                if (isCaptureMouse == value)
                {
                    return;
                }
                isCaptureMouse = value;
                NotifyOfPropertyChange("IsCaptureMouse");
            }
        }

        public double ScreenLeft
        {
            get { return screenLeft; }
            set
            {
                // The position is not checked against any screen, so negative or off-screen
                // coordinates are kept as given.
                if (screenLeft == value)
                {
                    return;
                }
                screenLeft = value;
                NotifyOfPropertyChange("ScreenLeft");
            }
        }

        public double ScreenTop
        {
            get { return screenTop; }
            set
            {
                if (screenTop == value)
                {
                    return;
                }
                screenTop = value;
                NotifyOfPropertyChange("ScreenTop");
            }
        }

        public int SkinSelectedIndex
        {
            get { return skinSelectedIndex; }
            set
            {
                if (skinSelectedIndex == value)
                {
                    return;
                }
                skinSelectedIndex = value;
                NotifyOfPropertyChange("SkinSelectedIndex");
            }
        }

        public int PureModeSelectedIndex
        {
            get { return pureModeSelectedIndex; }
            set
            {
                if (pureModeSelectedIndex == value)
                {
                    return;
                }
                pureModeSelectedIndex = value;
                NotifyOfPropertyChange("PureModeSelectedIndex");
            }
        }

        public double WindowScale
        {
            get { return windowScale; }
            set
            {
                // A scale of 0 or less is accepted without complaint.
                if (windowScale == value)
                {
                    return;
                }
                windowScale = value;
                NotifyOfPropertyChange("WindowScale");
            }
        }

        public int OSDModelIndex
        {
            get { return osdModelIndex; }
            set
            {
                if (osdModelIndex == value)
                {
                    return;
                }
                osdModelIndex = value;
                // The literal matches the property's capitalised name, OSDModelIndex, not the
                // field's casing.
                NotifyOfPropertyChange("OSDModelIndex");
            }
        }

        public bool IsOpenEffects
        {
            get { return isOpenEffects; }
            set
            {
                if (isOpenEffects == value)
                {
                    return;
                }
                isOpenEffects = value;
                NotifyOfPropertyChange("IsOpenEffects");
            }
        }

        public double OsdModelBackgroundOpacity
        {
            get { return osdModelBackgroundOpacity; }
            set
            {
                if (osdModelBackgroundOpacity == value)
                {
                    return;
                }
                osdModelBackgroundOpacity = value;
                NotifyOfPropertyChange("OsdModelBackgroundOpacity");
            }
        }

        public bool IsOpenGameTitle
        {
            get { return isOpenGameTitle; }
            set
            {
                if (isOpenGameTitle == value)
                {
                    return;
                }
                isOpenGameTitle = value;
                NotifyOfPropertyChange("IsOpenGameTitle");
            }
        }
    }
}
