using System.Runtime.InteropServices;

namespace torveNex.Hardware.Taskbar
{
    /// <summary>
    /// P/Invoke declarations for the native taskbar display. The relative DllPath is resolved when
    /// the first call is made, so the current directory must be right at that point.
    /// </summary>
    public class TaskbarAPI
    {
        /// <summary>
        /// Every call below binds to this library by its exported entry-point name.
        /// </summary>
        public const string DllPath = ".\\evreNia\\TaskbarPlugin.dll";

        /// <summary>
        /// 创建任务栏显示窗体
        /// </summary>
        [DllImport(DllPath, EntryPoint = "TB_OpenTaskbarWindow")]
        public static extern int TB_OpenTaskbarWindow();

        /// <summary>
        /// 关闭任务栏显示窗体
        /// </summary>
        [DllImport(DllPath, EntryPoint = "TB_CloseTaskbarWindow")]
        public static extern int TB_CloseTaskbarWindow();
        /// <summary>
        /// 设置要显示的栏目个数
        /// </summary>
        [DllImport(DllPath, EntryPoint = "TB_SetItemNum")]
        public static extern int TB_SetItemNum(int num);
        /// <summary>
        /// 设置栏目文本信息
        /// </summary>
        /// <param name="itemIndex">菜单下标，从0开始</param>
        /// <param name="text">栏目信息</param>
        [DllImport(DllPath, EntryPoint = "TB_SetItemText", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TB_SetItemText(int itemIndex, [MarshalAs(UnmanagedType.LPWStr)] string text);

        /// <summary>
        /// 设置栏目宽度
        /// </summary>
        [DllImport(DllPath, EntryPoint = "TB_SetItemWidth")]
        public static extern int TB_SetItemWidth(int itemIndex, int itemWidth);
        /// <summary>
        /// 设置栏目文本颜色
        /// </summary>
        [DllImport(DllPath, EntryPoint = "TB_SetTextColor")]
        public static extern int TB_SetTextColor(int itemIndex, uint color);
        /// <summary>
        /// 设置主题颜色模式
        /// </summary>
        [DllImport(DllPath, EntryPoint = "TB_SetLightColorMode")]
        public static extern void TB_SetLightColorMode(int lightMode);

        /// <summary>
        /// 设置字体
        /// </summary>
        /// <param name="fontName"> 字体名称 </param>
        /// <param name="fontSize"> 字体大小 </param>
        [DllImport(DllPath, EntryPoint = "TB_SetFont")]
        public static extern void TB_SetFont(string fontName, int fontSize);

        /// <summary>
        /// 调整透明窗体位置
        /// </summary>
        [DllImport(DllPath, EntryPoint = "TB_AdjustTaskbarWindowPos")]
        public static extern void TB_AdjustTaskbarWindowPos();

        /// <summary>
        /// 设置托盘图标
        /// </summary>
        /// <param name="imgFilePath"> png文件路径 </param>
        /// <param name="iconSize"> 图标大小 </param>
        [DllImport(DllPath, EntryPoint = "TB_SetIcon", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void TB_SetIcon(string imgFilePath, int iconSize);

        /// <summary>
        /// 设置透明窗体图标距离文字间距
        /// </summary>
        [DllImport(DllPath, EntryPoint = "TB_SetIconSpace")]
        public static extern void TB_SetIconSpace(int iconSpace);
    }
}
