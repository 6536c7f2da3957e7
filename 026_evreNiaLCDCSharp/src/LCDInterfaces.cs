/*
 * Declares the bindings to a native LCD library and the C# contracts for three kinds of LCD
 * controller. LCDInterface maps each native entry point by name. Every call takes a GPU handle
 * first, and all but the image upload return bool. ILCD holds the version, the handle and the
 * lifecycle calls shared by all three. ILCD1, ILCD2 and ILCD3 add display modes, brightness,
 * language and upload progress, and ILCD3 also adds COM port and firmware details. The delegates
 * at the end carry upload progress and log text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using evreNia.Contracts.LCD;


namespace evreNia.LCD.CSharp
{
    class LCDInterface
    {
        /// <summary>
        /// Every import below uses this constant. Because the path is relative, it is resolved when
        /// the library is first loaded, so moving the library breaks every call.
        /// </summary>
        public const string DllPath = @".\evreNia\evreNia.LCD.dll";


        /// <summary>
        /// lcdData is passed by ref, so the native side can fill the caller's struct in place. The
        /// bool result is marshaled as a 4-byte Win32 BOOL, which is the default for DllImport.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "GetLCDInfo")]
        public static extern bool GetLCDInfo(IntPtr hGpu, ref LcdData lcdData);

        [DllImport(DllPath, EntryPoint = "LCD1_Enabled")]
        public static extern bool LCD1_Enabled(IntPtr hGpu, bool bEnable);

        /// <summary>
        /// Takes the same LCD1DisplayMode type that ILCD1.CurrentDisplayMode exposes.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "LCD1_ChangeDisplayMode")]
        public static extern bool LCD1_ChangeDisplayMode(IntPtr hGpu, LCD1DisplayMode dpMode);

        [DllImport(DllPath, EntryPoint = "LCD2_DisplayFreq")]
        public static extern bool LCD2_DisplayFreq(IntPtr hGpu);

        [DllImport(DllPath, EntryPoint = "LCD2_DisplayTemp")]
        public static extern bool LCD2_DisplayTemp(IntPtr hGpu);

        [DllImport(DllPath, EntryPoint = "LCD2_DisplayRamUsage")]
        public static extern bool LCD2_DisplayRamUsage(IntPtr hGpu);

        [DllImport(DllPath, EntryPoint = "LCD2_DisplaySystemInfo")]
        public static extern bool LCD2_DisplaySystemInfo(IntPtr hGpu, int language, bool isOneKeyOverClock);

        [DllImport(DllPath, EntryPoint = "LCD2_DisplayGPULoad")]
        public static extern bool LCD2_DisplayGPULoad(IntPtr hGpu);

        [DllImport(DllPath, EntryPoint = "LCD2_DisplayFanSpeed")]
        public static extern bool LCD2_DisplayFanSpeed(IntPtr hGpu);

        [DllImport(DllPath, EntryPoint = "LCD2_DisplayGameMode")]
        public static extern bool LCD2_DisplayGameMode(IntPtr hGpu, int fps, int language);

        [DllImport(DllPath, EntryPoint = "LCD2_Setting")]
        public static extern bool LCD2_Setting(IntPtr hGpu, bool isEnableLCD, int brightness, int language);

        [DllImport(DllPath, EntryPoint = "LCD2_DisplayMovie")]
        public static extern bool LCD2_DisplayMovie(IntPtr hGpu, int movieType, int time);

        /// <summary>
        /// Unlike the other imports, this returns int instead of bool. path uses the default ANSI
        /// string marshaling. A null func is passed to native code as a null function pointer, and
        /// eCount defaults to 1. Any delegate that is passed must stay referenced for as long as
        /// native code may call it.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "LCD2_UploadImage")]
        public static extern int LCD2_UploadImage(
            IntPtr hGpu, string path, bool isAnimation, ref object obj,
            [MarshalAs(UnmanagedType.FunctionPtr)] LCD2_UploadImageProgressFunc func = null, int eCount = 1);
    }


    public interface ILCD
    {
        LCD_IC_VERSION Version { get;}
        IntPtr GPUHandle { get; }
        void Start();

        void Stop();

        void Close();
    }

    /// <summary>
    /// Setting CurrentDisplayMode and calling ChangedDisplayMode are separate members of this
    /// contract.
    /// </summary>
    public interface ILCD1 : ILCD
    {
        bool Enabled { get; set;}
        LCD1DisplayMode CurrentDisplayMode { get; set;}

        void ChangedDisplayMode();

        int SwitchTime { get; set; }
        bool AutoSwitching { get; set;}
    }

    /// <summary>
    /// UploadImage returns nothing, so its outcome and progress can only be read back through
    /// UploadResult and UploadPercent.
    /// </summary>
    public interface ILCD2 : ILCD
    {
        bool IsOneKeyOverClock { get; set;}

        int Language { get; set;}

        int Brightness { get; set;}

        int GameFPS { get; set;}

        bool Enabled { get; set;}

        LCD2DisplayMode CurrentDisplayMode { get; set;}

        void ChangedDisplayMode();

        int SwitchTime { get; set; }

        List<LCD2DisplayMode> DisplayModes { get; set;}

        bool AutoSwitching { get; set;}

        void UploadImage(string path, bool isAnimation);

        int UploadResult { get; }

        int UploadPercent { get; }

        /// <summary>
        /// Takes the same parameters, in the same order, as LCDInterface.LCD2_Setting.
        /// </summary>
        bool Setting(bool isEnableLCD, int brightness, int language);
    }

    /// <summary>
    /// Keeps one mode list for the single layout and two lists for a left and right double layout,
    /// alongside IsDoubleDisplay.
    /// </summary>
    public interface ILCD3 : ILCD
    {
        int Language { get; set; }

        int Brightness { get; set; }

        bool Enabled { get; set; }

        int SwitchTime { get; set; }

        bool AutoSwitching { get; set; }

        int BackgroundOpacity { get; set; }

        int Dir { get; set; }

        Color FontColor { get; set; }

        string MovName { get; set; }

        bool IsDoubleDisplay { get; set; }

        IEnumerable<LCD3DisplayMode> SingleDisplayModes { get; set;}

        IEnumerable<LCD3DisplayMode> DoubleLeftDisplayModes { get; set;}

        IEnumerable<LCD3DisplayMode> DoubleRightDisplayModes { get; set;}

        bool IsDisplayCustomText { get; set;}

        void SetCusTextInfo(int fontSize, Color fontColor, string text);

        int UploadResult { get; }

        int UploadPercent { get; }

        void UploadImage(string lcdFileName, string uploadFileName);

        void RefeshDisplayMode();

        void DeleteMov(string lcdFileName);

        void SetBackground(string lcdFileName);

        void SetLCD3Setting(int _BackgroundOpacity, int _Brightness, bool _Enabled);

        /// <summary>
        /// 固件版本号
        /// </summary>
        string FWVersion { get; }

        /// <summary>
        /// 固件类型
        /// </summary>
        int FWType { get; }

        /// <summary>
        /// COM设备名称
        /// </summary>
        string COMName { get; }

        /// <summary>
        /// 设备名称
        /// </summary>
        string Name { get; }

        void DetectCOM();

        /// <summary>
        /// Uses fully qualified type names because this file has no using directive for that
        /// namespace.
        /// </summary>
        void SetCpuInfo(torveNex.Contracts.Hardware.CPULoadInfo loadInfo);

        void SetDramInfo(torveNex.Contracts.Hardware.DRAMLoadInfo dramLoadInfo);

        /// <summary>
        /// 重新加载MOV
        /// </summary>
        void ReloadMov();

        bool IsCom();
    }

    /// <summary>
    /// The StdCall attribute fixes the calling convention that native code must use when it calls
    /// back with progress.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void LCD2_UploadImageProgressFunc(ref object obj, int value);

    /// <summary>
    /// This delegate has no UnmanagedFunctionPointer attribute, so if it is marshaled it uses the
    /// platform default convention.
    /// </summary>
    public delegate void LCD3_UploadImageProgressFunc(ref object obj, int value);

    public delegate void LogCallbackFun(string msg);
}
