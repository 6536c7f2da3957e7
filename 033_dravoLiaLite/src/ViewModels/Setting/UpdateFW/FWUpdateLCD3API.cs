using System;
using System.Runtime.InteropServices;

namespace dravoLia.Lite.ViewModels.Setting.UpdateFW;
#region 参数定义

/// <summary>
/// 固件升级-LCD3
/// </summary>
public class FWUpdateLCD3API
{
    #region 常量定义

    /// <summary>
    /// DLL调用路径
    /// </summary>
    public const string DllPath = @".\evreNia\evreNia.LCD3Update.dll";

    /// <summary>
    /// 自定义消息:刷固件列表
    /// </summary>
    public const int WM_User = 0x0400;

    /// <summary>
    /// 自定义消息:更新Widget Tooltip
    /// </summary>
    public const int WM_UPDATE_WIDGET_TOOLTIP = 0x0401;

    /// <summary>
    /// 自定义消息:更新按钮状态
    /// </summary>
    public const int WM_USER_ENABLE_BUTTON = 0x0402;

    /// <summary>
    /// 自定义消息:调用DLL消息
    /// </summary>
    public const int WM_USER_SEND_MESSAGE = 0x0403;

    /// <summary>
    /// 自定义消息:显示升级进度
    /// </summary>
    public const int WM_USER_SEND_MESSAGE_PERCENT = 0x0404;

    /// <summary>
    /// COM Port最大数
    /// </summary>
    public const int COMPortCountMax = 100;

    #endregion
    #region 功能函数

    /// <summary>
    /// LoadDLL
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    [DllImport(DllPath)]
    public static extern bool LoadDLL(string path);

    /// <summary>
    /// UnloadDLL
    /// </summary>
    /// <returns></returns>
    [DllImport(DllPath)]
    public static extern bool UnloadDLL();

    /// <summary>
    /// ProgramFlashData
    /// </summary>
    /// <param name="main_hwnd"></param>
    /// <param name="nProgramAddress"></param>
    /// <param name="strFilePath"></param>
    /// <param name="nDelay"></param>
    [DllImport(DllPath)]
    public static extern void ProgramFlashData(IntPtr main_hwnd, int nProgramAddress, string strFilePath, int nDelay);

    /// <summary>
    /// EraseFlashData
    /// </summary>
    /// <param name="main_hwnd"></param>
    /// <param name="dwEraseAddress"></param>
    /// <param name="dwEraseSize"></param>
    /// <param name="nDelay"></param>
    [DllImport(DllPath)]
    public static extern void EraseFlashData(IntPtr main_hwnd, uint dwEraseAddress, uint dwEraseSize, int nDelay);

    /// <summary>
    /// DoInitComPort
    /// </summary>
    /// <param name="arryCOM"></param>
    /// <param name="nDeviceCount"></param>
    [DllImport(DllPath)]
    public static extern void DoInitComPort(int[] arryCOM, ref int nDeviceCount);

    /// <summary>
    /// DoInsertComPort
    /// </summary>
    /// <param name="nCOM"></param>
    [DllImport(DllPath)]
    public static extern void DoInsertComPort(int nCOM);

    /// <summary>
    /// DoDeleteComPort
    /// </summary>
    /// <param name="nCOM"></param>
    [DllImport(DllPath)]
    public static extern void DoDeleteComPort(int nCOM);

    /// <summary>
    /// DoRemovedDevice
    /// </summary>
    /// <param name="arryCOM"></param>
    /// <param name="nDeviceCount"></param>
    [DllImport(DllPath)]
    public static extern void DoRemovedDevice(int[] arryCOM, ref int nDeviceCount);

    /// <summary>
    /// WriteSDFile
    /// </summary>
    /// <param name="main_hwnd"></param>
    /// <param name="strSDFilePath"></param>
    [DllImport(DllPath)]
    public static extern void WriteSDFile(IntPtr main_hwnd, string strSDFilePath);

    /// <summary>
    /// ProgramFlashDataBin
    /// </summary>
    /// <param name="main_hwnd"></param>
    /// <param name="nStartAddress"></param>
    /// <param name="dwFlashBurnFileSize"></param>
    /// <param name="pBuffer"></param>
    /// <param name="nDelay"></param>
    [DllImport(DllPath)]
    public static extern void ProgramFlashDataBin(IntPtr main_hwnd, int nStartAddress, uint dwFlashBurnFileSize, byte[] pBuffer, int nDelay);
    #endregion
}
#endregion
