/*
 * Declares the native interface to a process-monitoring library: marshalled structs that describe
 * up to 128 games to watch, a callback type, and three imported functions. A caller fills a
 * ProcessDataList with strings and converts it to ProcessDataList2, whose names become fixed
 * 128-byte buffers. That list is passed to StarProcessMonitoring, and a callback is handed to
 * RegisterCallBack_ProcessMonitoring; the callback receives a bool flag and two wide-character
 * strings and returns an int.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace torveNex.DB
{
    public class evreNiaTool
    {
        /// <summary>
        /// The library is loaded on the first call to any of the imported functions below, not when
        /// this class is first used.
        /// </summary>
        public const String DllPath = @".\evreNia\evreNia.Tool.dll";
        #region 结构函数

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct ProcessData
        {
            public string GameName;
            public int GameNameLength;
            public string WindowName;
            public int WindowNameLength;
            public string ProcessName;
            public int ProcessNameLength;

            /// <summary>
            /// x is ignored; the constructor sets every name to "Undefined" with a length of 0.
            /// </summary>
            public ProcessData(int x)
            {
                GameName = "Undefined";
                GameNameLength = 0;
                WindowName = "Undefined";
                WindowNameLength = 0;
                ProcessName = "Undefined";
                ProcessNameLength = 0;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct ProcessDataList
        {
            public int ListLength;
            /// <summary>
            /// SizeConst = 128 fixes the native array at exactly 128 entries, so List must hold 128
            /// elements when it is marshalled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public ProcessData[] List;

            /// <summary>
            /// Fills all 128 slots so the array matches the fixed native size; ListLength stays 0
            /// until the caller sets how many entries are in use.
            /// </summary>
            public ProcessDataList(int x)
            {
                ListLength = 0;
                List = new ProcessData[128];
                for (var i = 0; i < 128; i++)
                {
                    List[i] = new ProcessData(0);
                }
            }
        }
        /// <summary>
        /// The Ansi charset does not change the byte arrays, which hold the UTF-16 bytes copied in
        /// by the constructor.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct ProcessData2
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] GameName;
            public int GameNameLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] WindowName;
            public int WindowNameLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] ProcessName;
            public int ProcessNameLength;

            /// <summary>
            /// Each name is copied as UTF-16 bytes into a 128-byte buffer, e.g. "Game" becomes 8
            /// bytes with length 8. A name longer than 64 characters is cut to the first 128 bytes.
            /// The length fields count bytes, not characters.
            /// </summary>
            public ProcessData2(ProcessData x)
            {
                // A null name makes GetBytes throw ArgumentNullException, so every name in the
                // source entry must be set.
                var temp = Encoding.Unicode.GetBytes(x.GameName);
                GameNameLength = Math.Min(Encoding.Unicode.GetByteCount(x.GameName), 128);
                // Bytes past the copied length stay zero, e.g. for "Game" bytes 8 through 127 are
                // zero.
                GameName = new byte[128];
                for (var i = 0; i < GameNameLength; i++)
                {
                    GameName[i] = temp[i];
                }
                temp = Encoding.Unicode.GetBytes(x.WindowName);
                WindowNameLength = Math.Min(Encoding.Unicode.GetByteCount(x.WindowName), 128);
                WindowName = new byte[128];
                for (var i = 0; i < WindowNameLength; i++)
                {
                    WindowName[i] = temp[i];
                }
                temp = Encoding.Unicode.GetBytes(x.ProcessName);
                ProcessNameLength = Math.Min(Encoding.Unicode.GetByteCount(x.ProcessName), 128);
                ProcessName = new byte[128];
                for (var i = 0; i < ProcessNameLength; i++)
                {
                    ProcessName[i] = temp[i];
                }
            }
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct ProcessDataList2
        {
            public int ListLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public ProcessData2[] List;
            public ProcessDataList2(ProcessDataList x)
            {
                // ListLength is copied as given, but all 128 entries are converted regardless, so
                // x.List must hold 128 entries with non-null names, as the ProcessDataList
                // constructor provides.
                ListLength = x.ListLength;
                List = new ProcessData2[128];
                for (var i = 0; i < 128; i++)
                {
                    List[i] = new ProcessData2(x.List[i]);
                }
            }
        }

        #endregion

        #region 回调方法声明
        /// <summary>
        /// Cdecl has to match how the native library calls back. The caller must keep the delegate
        /// instance passed to registration referenced for as long as native code may call it, or
        /// the garbage collector can reclaim it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int CallBackFunc(bool flag, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder name, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder process_name);
        #endregion
        #region 函数

        /// <summary>
        /// 注册回调
        /// </summary>
        /// <param name="func"></param>
        [DllImport(DllPath)]
        public static extern void RegisterCallBack_ProcessMonitoring(CallBackFunc func);

        /// <summary>
        /// 开启进程监控
        /// </summary>
        /// <param name="List"></param>
        /// <returns></returns>
        [DllImport(DllPath)]
        public static extern bool StarProcessMonitoring(ProcessDataList2 List);

        /// <summary>
        /// 停止进程监控
        /// </summary>
        [DllImport(DllPath)]
        public static extern void StopProcessMonitoring();


        #endregion
    }
}
