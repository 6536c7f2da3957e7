using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// OSD控制
    /// </summary>
    /// <remarks>
    /// 设备状态通知
    /// </remarks>
    public interface IOSDControl
    {
        /// <summary>
        /// 控制中心弹窗类型
        /// <para> 0 = 带标题栏Window (480x377)</para>
        /// <para> 1 = WindowStyle=None (480x483)</para>
        /// <para> 2 = AllowTransparency (380x483)</para>
        /// </summary>
        int ControlCenterType { get; set; }

        /// <summary>
        /// 通知 OSD 弹出
        /// </summary>
        event EventHandler<OSDEventArgs> OnHotKeyPressed;

        /// <summary>
        /// 是否显示 OSD
        /// </summary>
        bool IsShowOSD { get; set; }

        /// <summary>
        /// OSD 显示位置
        /// </summary>
        EnumOSDLocation Location { get; set; }

        /// <summary>
        /// 发送热键OSD通知
        /// </summary>
        /// <param name="type">OSD弹窗类型</param>
        /// <param name="osdStr">可选的OSD显示文本</param>
        void NotifyHotKeyPressed(EnumOSDType type, string osdStr = null);

        /// <summary>
        /// 发送系统模式热键OSD通知
        /// </summary>
        /// <param name="sysMode">系统模式</param>
        void NotifySysModeHotKeyPressed(EnumSysMode sysMode);
    }
}
