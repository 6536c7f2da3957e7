using System;
using System.Runtime.InteropServices;

namespace torveNex.Hardware.ComputerInfo.HwInfo;

/// <summary>
/// Entry points of the native sensor library, which is loaded from the application folder by file
/// name.
/// </summary>
public class HWAPI
{
    public const string DllPath = "evreNia.HWiNFO.dll";

    /// <summary>
    /// Init the library
    /// </summary>
    [DllImport(DllPath)]
    public static extern bool Init();

    /// <summary>
    /// DeInit the library
    /// </summary>
    [DllImport(DllPath)]
    public static extern void DeInit();

    /// <summary>
    /// Get The XML
    /// </summary>
    [DllImport(DllPath)]
    public static extern IntPtr GetXml();
    /// <summary>
    /// Only the FreePtr import names its calling convention; the others use the platform default.
    /// </summary>
    [DllImport(DllPath)]
    public static extern int GetSensorCount();

    /// <summary>
    /// The returned pointer is native memory and must be released with FreePtr after it has been
    /// read.
    /// </summary>
    [DllImport(DllPath)]
    public static extern IntPtr ParseSensors();

    /// <summary>
    /// Free Memory
    /// </summary>
    [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
    public static extern void FreePtr(IntPtr ptr);
}
