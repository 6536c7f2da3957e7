/*
 * Wraps the native CmXearSDK.dll audio library in a static class of bool-returning C# methods,
 * each of which also hands back the raw CmErr through an out parameter. Native exchanges share one
 * shape: a CmDataType tag, an element count and a pointer to a contiguous array. Outgoing values
 * are copied into native-layout CmData structs in HGlobal memory by ToIntPtr and freed after the
 * call. Incoming arrays pass through ToCmDataArray and then ToCSWrappedArray into public structs,
 * strings and arrays before being handed back to CmFreeData. Initialize sets the DLL search path
 * and then calls CmXearInit, so it belongs before any other native call.
 */
using evreNia.Contracts.Audio.Enum;
using System;
using System.Runtime.InteropServices;

namespace evreNia.Audio.CSharp
{

    public static class XearSDK
    {
        /// <summary>
        /// Bare file name, so loading relies on the normal DLL search order; InitializeDllPath
        /// prepends the folder that holds it to PATH.
        /// </summary>
        public const string DLLPath = "CmXearSDK.dll";

        /// <summary>
        /// Native callback signature used by both log and event settings. CmCallbackType says which
        /// kind of notification fired, and the payload arrives as the same tag, count and pointer
        /// triple the getters use, so a handler can pass datType, arrLen and arrDat to
        /// ToCSWrappedArray to read it.
        /// </summary>
        public delegate void CmFuncPtrCallback(CmCallbackType cbType, Guid audEndptUID, CmDataType datType, int arrLen, IntPtr arrDat, IntPtr usrDat);

        /// <summary>
        /// Public form of the log settings: FilePath is a managed string here, while the native
        /// CmDataLogSettings holds a pointer; SetLogSettings and ToCSWrappedArray convert between
        /// the two.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct LogSettings
        {
            public CmLogType LogType;
            public string    FilePath;
            /// <summary>
            /// Marshalled to a native function pointer when SetLogSettings copies it into
            /// CmDataLogSettings.
            /// </summary>
            public CmFuncPtrCallback Callback;
            public IntPtr    UserData;
        }

        /// <summary>
        /// Callback and opaque user pointer registered through SetEventSettings; mirrored field for
        /// field by CmDataEventSettings.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct EventSettings
        {
            public CmFuncPtrCallback Callback;
            public IntPtr            UserData;
        }

        /// <summary>
        /// Copied field by field into CmDataAudioFormat before it crosses to native code, so both
        /// structs must keep the same three ints in the same order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct AudioFormat
        {
            public int Channels;
            public int BitDepth;
            public int SampleRate;
        }

        /// <summary>
        /// Only ever read: it arrives from native code through CDT_ArrayedCmDataRangeFloat and no
        /// wrapper sends it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct RangeFloat
        {
            public float Min;
            public float Max;
            public float Step;
        }

        /// <summary>
        /// Sent through SetProperty as a one-element CDT_ArrayedCmDataChannelVolume array; in
        /// native layout it is an int channel followed by a float volume, 8 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct ChannelVolume
        {
            public int   Channel;
            public float Volume;
        }

        /// <summary>
        /// Only produced from native CmDataProcessInfo records, whose string pointer
        /// ToCSWrappedArray copies into FilePath.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct ProcessInfo
        {
            public int    Pid;
            public string FilePath;
        }

        /// <summary>
        /// Enable is a bool here but an int in CmDataVigilanceMode; writing maps true to 1, and
        /// reading treats only exactly 1 as true.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct VigilanceMode
        {
            public bool            Enable;
            public CmVigilanceMode Mode;
        }

        /// <summary>
        /// Members take implicit values 0, 1, 2 and so on in declaration order, and those numbers
        /// are what the native side passes, so inserting or reordering members changes their
        /// meaning; the same holds for every enum here that crosses the native boundary.
        /// </summary>
        public enum CmCallbackType
        {
            CCT_Unknown,
            CCT_Log,
            CCT_DeviceState,
            CCT_DefaultDevice,
            CCT_DefaultFormat,
            CCT_DeviceVolume,
            CCT_EffectValue,
            CCT_AudioSession,
            CCT_SystemDynamicLighting,
            CCT_Foreground,
            CCT_PlaybackEnded
        }

        /// <summary>
        /// GetVidPid casts the raw DataFlow property int to this enum, so 1 means render and 2
        /// capture.
        /// </summary>
        public enum CmDataFlow
        {
            CDF_Unknown,
            CDF_Render,
            CDF_Capture
        }

        /// <summary>
        /// Sent as its int value: the CmDefaultRole overloads of GetProperty and SetProperty cast
        /// it before calling the int versions.
        /// </summary>
        public enum CmDefaultRole
        {
            CDR_None,
            CDR_Multimedia,
            CDR_Communication
        }

        public enum CmDeviceState
        {
            CDS_Unknown,
            CDS_Active,
            CDS_Disabled,
            CDS_NotPresent,
            CDS_Unplugged
        }

        /// <summary>
        /// Every native import returns this; CE_OK is 0, and each wrapper turns the result into its
        /// bool return by comparing with CE_OK.
        /// </summary>
        public enum CmErr
        {
            CE_OK,
            CE_UnknownError,
            CE_LicenseError,
            CE_UnsupportedError,
            CE_DeviceError,
            CE_ParameterError,
            CE_PropertyError,
            CE_EventError
        }

        public enum CmJackType
        {
            CJT_Unknown,
            CJT_Speaker,
            CJT_Microphone,
            CJT_Line,
            CJT_SPDIF,
            CJT_AUX,
            CJT_CDPlayer,
            CJT_Headphone,
            CJT_StereoMix,
            CJT_HDMI,
            CJT_DesktopMicrophone,
            CJT_SPDIFInRCA,
            CJT_SpeakerQuarter,
            CJT_Headset,
            CJT_DesktopSpeaker,
            CJT_FrontMic,
            CJT_FrontHeadphone,
            CJT_EchoSuppressingSpeakerphone,
            CJT_SpeakerPhone,
            CJT_MicrophoneArray,
            CJT_CommunicationSpeaker
        }

        /// <summary>
        /// One GetProperty overload returns an array of these, cast from the converted native
        /// result.
        /// </summary>
        public enum CmLicenseCategory
        {
            CLC_Public,
            CLC_NoiseReduction,
            CLC_HDNoiseReduction,
            CLC_AINoiseReduction,
            CLC_EnvironmentEffects,
            CLC_Equalizer10Bands,
            CLC_SpeakerShifter,
            CLC_SurroundMax,
            CLC_Compressor,
            CLC_NoiseGate,
            CLC_LDR,
            CLC_XearAudioBrilliant,
            CLC_XearDynamicBass,
            CLC_XearSingFX_Echo,
            CLC_XearSingFX_MagicVoice,
            CLC_XearSingFX_KeyShifting,
            CLC_XearSingFX_VocalFading,
            CLC_XearSmartVolume,
            CLC_XearSurroundHeadphone,
            CLC_XearVoiceClarity,
            CLC_HeadTracking,
            CLC_AIMagicVoice,
            CLC_MCJT
        }

        public enum CmLogType
        {
            CLT_None,
            CLT_Console,
            CLT_File,
            CLT_Callback
        }

        public enum CmVigilanceMode
        {
            CVT_Unknown,
            CVT_Omni,
            CVT_Rear
        }

        enum EnumValAttr
        {
            TTBVA_None,
            TTBVA_String,
            TTBVA_Int,
            TTBVA_CmDataFlow,
            TTBVA_CmJackType,
            TTBVA_RangeFloat,
        }

        #region naitive

        /// <summary>
        /// Type tag sent with every array crossing the boundary; ToCmDataArray switches on it to
        /// choose the element type and stride. CDT_ArrayedByte has no case there, so such data is
        /// reported as a failed conversion.
        /// </summary>
        public enum CmDataType
        {
            CDT_None,
            CDT_ArrayedGUID,
            CDT_ArrayedInt32,
            CDT_ArrayedFloat,
            CDT_ArrayedByte,
            CDT_ArrayedCmDataWString,
            CDT_ArrayedCmDataLogSettings,
            CDT_ArrayedCmDataEventSettings,
            CDT_ArrayedCmDataAudioFormat,
            CDT_ArrayedCmDataRangeFloat,
            CDT_ArrayedCmDataChannelVolume,
            CDT_ArrayedCmDataProcessInfo,
            CDT_ArrayedCmDataVigilanceMode,
        }

        /// <summary>
        /// Holds one pointer to a UTF-16 string. Wrapping the pointer in a struct lets string
        /// arrays go through the generic ToIntPtr and ToManagedArray with a stride of one pointer
        /// size. The struct owns nothing: whoever allocated the string frees it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct CmDataWString
        {
            public IntPtr str;
        }

        /// <summary>
        /// Native layout of LogSettings: the file path is a CmDataWString pointer and the delegate
        /// field is marshalled as a raw function pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct CmDataLogSettings
        {
            public CmLogType logType;
            public CmDataWString filePath;
            [MarshalAs(UnmanagedType.FunctionPtr)] public CmFuncPtrCallback callback;
            public IntPtr userData;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct CmDataEventSettings
        {
            [MarshalAs(UnmanagedType.FunctionPtr)] public CmFuncPtrCallback callback;
            public IntPtr userData;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct CmDataAudioFormat
        {
            public int channels;
            public int bitDepth;
            public int sampleRate;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct CmDataRangeFloat
        {
            public float min;
            public float max;
            public float step;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct CmDataChannelVolume
        {
            public int channel;
            public float volume;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct CmDataProcessInfo
        {
            public int pid;
            public CmDataWString filePath;
        }

        /// <summary>
        /// enable is a 4-byte int rather than bool so the layout matches the native record exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct CmDataVigilanceMode
        {
            public int            enable;
            public CmVigilanceMode mode;
        }

        /// <summary>
        /// Every getter below passes the tag, count and pointer it received back here after copying
        /// the data into managed objects.
        /// </summary>
        [DllImport(DLLPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern CmErr CmFreeData(CmDataType inDatType, int inArrLen, IntPtr inArrDat);
        /// <summary>
        /// Getter imports fill the tag, count and pointer through ref and out; the callers start
        /// the tag at CDT_None and the count at 0 before each call.
        /// </summary>
        [DllImport(DLLPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern CmErr CmGetLogSettings(ref CmDataType outDatType, ref int outArrLen, out IntPtr outArrDat);
        [DllImport(DLLPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern CmErr CmSetLogSettings(CmDataType inDatType, int inArrLen, IntPtr inArrDat);
        [DllImport(DLLPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern CmErr CmXearDeinit();
        [DllImport(DLLPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern CmErr CmXearInit();

        [DllImport(DLLPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern CmErr CmGetLicenseSettings(ref CmDataType outDatType, ref int outArrLen, out IntPtr outArrDat);
        [DllImport(DLLPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern CmErr CmDeactivateLicense(Guid inLicense);
        [DllImport(DLLPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern CmErr CmActivateLicense(Guid inLicense);

        [DllImport(DLLPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern CmErr CmGetEventSettings(ref CmDataType outDatType, ref int outArrLen, out IntPtr outArrDat);
        [DllImport(DLLPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern CmErr CmSetEventSettings(CmDataType inDatType, int inArrLen, IntPtr inArrDat);

        [DllImport(DLLPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern CmErr CmGetAudioEndpoint(ref CmDataType outDatType, ref int outArrLen, out IntPtr outArrDat);
        /// <summary>
        /// Besides the property name it takes an optional input array as tag, count and pointer,
        /// and returns an output array in the same form; the private GetProperty fills both sides.
        /// </summary>
        [DllImport(DLLPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern CmErr CmGetProperty(Guid inAudEndptUID, [MarshalAs(UnmanagedType.LPWStr)] string inProp, CmDataType inDatType, int inArrLen, IntPtr inArrDat, ref CmDataType outDatType, ref int outArrLen, out IntPtr outArrDat);
        [DllImport(DLLPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern CmErr CmSetProperty(Guid inAudEndptUID, [MarshalAs(UnmanagedType.LPWStr)] string inProp, CmDataType inDatType, int inArrLen, IntPtr inArrDat);
        [DllImport(DLLPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern CmErr CmStopAudio(Guid inAudEndptUID);
        /// <summary>
        /// inLooping is an int flag; PlayAudio maps true to 1 and false to 0.
        /// </summary>
        [DllImport(DLLPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern CmErr CmPlayAudio(Guid inAudEndptUID, [MarshalAs(UnmanagedType.LPWStr)] string inFilePath, uint inActiveDevChannel, int inLooping);

        #endregion

        /// <summary>
        /// Puts the evreNia\Audio folder under the app base directory at the front of PATH, so the
        /// DLL search can find CmXearSDK.dll and the libraries it depends on. This has to run
        /// before the first P/Invoke into DLLPath, because the DLL is loaded on first use.
        /// </summary>
        public static void InitializeDllPath()
        {
            // Built from the application base directory, so the result does not depend on the
            // current working directory.
            var path = System.IO.Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                "evreNia\\Audio"
            );
            // A missing PATH is treated as empty, which leaves PATH holding the folder followed by
            // a trailing semicolon.
            var currentPath = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
            // Contains is a plain substring test, so a repeat call does not prepend the folder a
            // second time.
            if (!currentPath.Contains(path))
            {
                Environment.SetEnvironmentVariable("PATH", path + ";" + currentPath);
            }
        }

        #region Struct wrapper

        /// <summary>
        /// Returns true whenever the native call reports CE_OK, even if the result could not be
        /// converted; logSettings then keeps LogType at its default and FilePath empty. Only the
        /// first element of the returned array is used.
        /// </summary>
        public static bool GetLogSettings(out LogSettings logSettings, out CmErr cmErr)
        {
            bool res = false;
            // FilePath starts as empty rather than null so callers get a usable string on every
            // failure path.
            logSettings = new LogSettings
            {
                FilePath = string.Empty
            };
            CmDataType datType = CmDataType.CDT_None;
            int arrLen = 0;
            IntPtr arrDat;
            cmErr = CmGetLogSettings(ref datType, ref arrLen, out arrDat);
            if (cmErr == CmErr.CE_OK)
            {
                // Conversion copies the path string out of native memory, which is why it comes
                // before CmFreeData.
                if (ToCSWrappedArray(datType, arrLen, arrDat, out object csArrDat) && csArrDat != null)
                {
                    logSettings = ((LogSettings[])csArrDat)[0];
                }
                // The native buffer is handed back whether or not conversion succeeded.
                CmFreeData(datType, arrLen, arrDat);
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Builds a one-element native CmDataLogSettings array in HGlobal memory, passes it with
        /// count 1, then releases both the path string and the array block once the call returns.
        /// </summary>
        public static bool SetLogSettings(LogSettings logSettings, out CmErr cmErr)
        {
            // StringToHGlobalUni copies FilePath into unmanaged memory; for a null FilePath it
            // yields IntPtr.Zero, which the check after the call allows for.
            CmDataLogSettings cmDatLogSettings = new CmDataLogSettings
            {
                logType = logSettings.LogType,
                filePath =
                {
                    str = Marshal.StringToHGlobalUni(logSettings.FilePath)
                },
                callback = logSettings.Callback,
                userData = logSettings.UserData
            };
            IntPtr arrDat = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CmDataLogSettings)));
            // StructureToPtr writes the path pointer and converts the delegate into a native
            // function pointer inside the block.
            Marshal.StructureToPtr(cmDatLogSettings, arrDat, true);
            cmErr = CmSetLogSettings(CmDataType.CDT_ArrayedCmDataLogSettings, 1, arrDat);
            if (cmDatLogSettings.filePath.str != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(cmDatLogSettings.filePath.str);
            }
            // Freed only after CmSetLogSettings returns, so the memory stays valid for the whole
            // call.
            Marshal.FreeHGlobal(arrDat);
            return cmErr == CmErr.CE_OK;
        }

        /// <summary>
        /// Calls CmXearDeinit directly; it does not undo the PATH change made by Initialize.
        /// </summary>
        public static bool Deinitialize(out CmErr cmErr)
        {
            cmErr = CmXearDeinit();
            return cmErr == CmErr.CE_OK;
        }

        /// <summary>
        /// Runs InitializeDllPath before CmXearInit, making this the one call that both prepares
        /// the search path and starts the library; returns true only for CE_OK.
        /// </summary>
        public static bool Initialize(out CmErr cmErr)
        {
            InitializeDllPath();
            cmErr = CmXearInit();
            return cmErr == CmErr.CE_OK;
        }

        /// <summary>
        /// Same pattern as GetLogSettings but keeps the whole array; licenses is empty, never null,
        /// when the call fails or returns nothing convertible. The cast needs a CDT_ArrayedGUID
        /// result, since any other array type throws InvalidCastException.
        /// </summary>
        public static bool GetLicenseSettings(out Guid[] licenses, out CmErr cmErr)
        {
            bool res = false;
            licenses = Array.Empty<Guid>();
            CmDataType datType = CmDataType.CDT_None;
            int arrLen = 0;
            IntPtr arrDat;
            cmErr = CmGetLicenseSettings(ref datType, ref arrLen, out arrDat);
            if (cmErr == CmErr.CE_OK)
            {
                if (ToCSWrappedArray(datType, arrLen, arrDat, out object csArrDat) && csArrDat != null)
                {
                    licenses = (Guid[])csArrDat;
                }
                CmFreeData(datType, arrLen, arrDat);
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Both license calls pass the Guid by value and report only the native status.
        /// </summary>
        public static bool DeactivateLicense(Guid license, out CmErr cmErr)
        {
            cmErr = CmDeactivateLicense(license);
            return cmErr == CmErr.CE_OK;
        }

        public static bool ActivateLicense(Guid license, out CmErr cmErr)
        {
            cmErr = CmActivateLicense(license);
            return cmErr == CmErr.CE_OK;
        }

        /// <summary>
        /// Defaults to a null callback and zero user data, which is what the caller sees when the
        /// call fails or no convertible element comes back.
        /// </summary>
        public static bool GetEventSettings(out EventSettings evtSettings, out CmErr cmErr)
        {
            bool res = false;
            evtSettings = new EventSettings
            {
                Callback = null,
                UserData = IntPtr.Zero
            };
            CmDataType datType = CmDataType.CDT_None;
            int arrLen = 0;
            IntPtr arrDat;
            cmErr = CmGetEventSettings(ref datType, ref arrLen, out arrDat);
            if (cmErr == CmErr.CE_OK)
            {
                if (ToCSWrappedArray(datType, arrLen, arrDat, out object csArrDat) && csArrDat != null)
                {
                    evtSettings = ((EventSettings[])csArrDat)[0];
                }
                CmFreeData(datType, arrLen, arrDat);
                res = true;
            }
            return res;
        }
        /// <summary>
        /// Copies the settings into a one-element native array, where StructureToPtr turns the
        /// delegate into a function pointer; the block is freed as soon as CmSetEventSettings
        /// returns.
        /// </summary>
        public static bool SetEventSettings(EventSettings evtSettings, out CmErr cmErr)
        {
            CmDataEventSettings cmDatEvtSettings = new CmDataEventSettings
            {
                callback = evtSettings.Callback,
                userData = evtSettings.UserData
            };
            IntPtr arrDat = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CmDataEventSettings)));
            Marshal.StructureToPtr(cmDatEvtSettings, arrDat, true);
            cmErr = CmSetEventSettings(CmDataType.CDT_ArrayedCmDataEventSettings, 1, arrDat);
            Marshal.FreeHGlobal(arrDat);
            return cmErr == CmErr.CE_OK;
        }

        /// <summary>
        /// Lists endpoint Guids, the identifiers every property, play and stop call takes. Returns
        /// an empty array, never null, when nothing can be converted.
        /// </summary>
        public static bool GetAudioEndpoints(out Guid[] audEndptUIDs, out CmErr cmErr)
        {
            bool res = false;
            audEndptUIDs = Array.Empty<Guid>();
            CmDataType datType = CmDataType.CDT_None;
            int arrLen = 0;
            IntPtr arrDat;
            cmErr = CmGetAudioEndpoint(ref datType, ref arrLen, out arrDat);
            if (cmErr == CmErr.CE_OK)
            {
                if (ToCSWrappedArray(datType, arrLen, arrDat, out object csArrDat) && csArrDat != null)
                {
                    audEndptUIDs = (Guid[])csArrDat;
                }
                CmFreeData(datType, arrLen, arrDat);
                res = true;
            }
            return res;
        }
        /// <summary>
        /// Core of every GetProperty overload. It marshals inDat into one HGlobal block according
        /// to inDatType, calls CmGetProperty, frees that block, converts the output through
        /// ToCSWrappedArray and returns the native buffer to CmFreeData. res is true whenever the
        /// status is CE_OK; outCSArr stays null if the output could not be converted, so the public
        /// overloads check it before casting.
        /// </summary>
        private static bool GetProperty(
            Guid audEndpt,
            string prop,
            CmDataType inDatType,
            object inDat,
            out object outCSArr,
            out CmErr cmErr)
        {
            bool res = false;
            outCSArr = null;
            // Starts as CE_UnknownError so that value is reported if input marshalling fails and
            // the native call is skipped.
            cmErr = CmErr.CE_UnknownError;
            int inArrLen;
            IntPtr inArrDat = default;
            bool inputFailed = false;
            // dynamic defers both the Length read and the ToIntPtr overload choice to run time: an
            // int[] picks the non-generic ToIntPtr, a struct array the generic one. inDat must be
            // an array of the type the tag names.
            switch (inDatType)
            {
                case CmDataType.CDT_ArrayedInt32:
                    inArrLen = (int)((dynamic)inDat).Length;
                    inputFailed = !ToIntPtr((dynamic)inDat, out inArrDat);
                    break;
                case CmDataType.CDT_ArrayedCmDataWString:
                case CmDataType.CDT_ArrayedCmDataAudioFormat:
                case CmDataType.CDT_ArrayedCmDataChannelVolume:
                    inArrLen = (int)((dynamic)inDat).Length;
                    inputFailed = !ToIntPtr((dynamic)inDat, out inArrDat);
                    break;
                // Any other tag, CDT_None included, sends no input: count 0 and a null pointer.
                default:
                    inArrLen = 0;
                    inArrDat = IntPtr.Zero;
                    break;
            }
            if (!inputFailed)
            {
                CmDataType outDatType = CmDataType.CDT_None;
                int outArrLen = 0;
                IntPtr outArrDat;
                cmErr = CmGetProperty(audEndpt, prop, inDatType, inArrLen, inArrDat, ref outDatType, ref outArrLen, out outArrDat);
                // Only the outer block is freed here; string pointers inside a CmDataWString array
                // belong to the calling overload, which frees them after this method returns.
                if (inArrDat != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(inArrDat);
                }
                if (cmErr == CmErr.CE_OK)
                {
                    // Conversion copies everything out of the native buffer before CmFreeData is
                    // called, so outCSArr holds only managed data.
                    if (ToCSWrappedArray(outDatType, outArrLen, outArrDat, out object outCSArrDat_))
                    {
                        outCSArr = outCSArrDat_;
                    }
                    CmFreeData(outDatType, outArrLen, outArrDat);
                    res = true;
                }
            }
            return res;
        }

        /// <summary>
        /// The only overload that catches exceptions: on failure it puts the exception text in
        /// outDat, sets CE_UnknownError and returns false. An InvalidCastException from a property
        /// that returns a non-string array lands here too.
        /// </summary>
        public static bool GetProperty(Guid audEndpt, string prop, out string outDat, out CmErr cmErr)
        {
            bool res;
            try
            {
                res = GetProperty(audEndpt, prop, CmDataType.CDT_None, null, out object outCSArr, out cmErr);
                // Takes the first string, or empty when the status is not CE_OK, nothing came back
                // or the array is empty.
                outDat = cmErr == CmErr.CE_OK && outCSArr != null && ((string[])outCSArr).Length > 0 ? ((string[])outCSArr)[0] : string.Empty;
            }
            catch (Exception ex)
            {
                outDat = ex.ToString();
                cmErr = CmErr.CE_UnknownError;
                return false;
            }
            return res;
        }
        /// <summary>
        /// Same pattern without exception handling: the first int, or 0 when there is none. A
        /// property that returns another array type makes the cast throw to the caller.
        /// </summary>
        public static bool GetProperty(Guid audEndpt, string prop, out int outDat, out CmErr cmErr)
        {
            bool res = GetProperty(audEndpt, prop, CmDataType.CDT_None, null, out object outCSArr, out cmErr);
            outDat = cmErr == CmErr.CE_OK && outCSArr != null && ((int[])outCSArr).Length > 0 ? ((int[])outCSArr)[0] : 0;
            return res;
        }
        /// <summary>
        /// Returns the first element or a zeroed struct; the cast needs a
        /// CDT_ArrayedCmDataAudioFormat result, which ToCSWrappedArray turns into AudioFormat[].
        /// </summary>
        public static bool GetProperty(Guid audEndpt, string prop, out AudioFormat outDat, out CmErr cmErr)
        {
            bool res = GetProperty(audEndpt, prop, CmDataType.CDT_None, null, out object outCSArr, out cmErr);
            outDat = cmErr == CmErr.CE_OK && outCSArr != null && ((AudioFormat[])outCSArr).Length > 0 ? ((AudioFormat[])outCSArr)[0] : default;
            return res;
        }
        /// <summary>
        /// First RangeFloat from a CDT_ArrayedCmDataRangeFloat result, or all three fields 0 when
        /// there is none.
        /// </summary>
        public static bool GetProperty(Guid audEndpt, string prop, out RangeFloat outDat, out CmErr cmErr)
        {
            bool res = GetProperty(audEndpt, prop, CmDataType.CDT_None, null, out object outCSArr, out cmErr);
            outDat = cmErr == CmErr.CE_OK && outCSArr != null && ((RangeFloat[])outCSArr).Length > 0 ? ((RangeFloat[])outCSArr)[0] : default;
            return res;
        }
        /// <summary>
        /// Guid.Empty signals that no Guid came back.
        /// </summary>
        public static bool GetProperty(Guid audEndpt, string prop, out Guid outDat, out CmErr cmErr)
        {
            bool res = GetProperty(audEndpt, prop, CmDataType.CDT_None, null, out object outCSArr, out cmErr);
            outDat = cmErr == CmErr.CE_OK && outCSArr != null && ((Guid[])outCSArr).Length > 0 ? ((Guid[])outCSArr)[0] : Guid.Empty;
            return res;
        }
        /// <summary>
        /// Enable is already converted from the native int, so only a stored 1 reads as true.
        /// </summary>
        public static bool GetProperty(Guid audEndpt, string prop, out VigilanceMode outDat, out CmErr cmErr)
        {
            bool res = GetProperty(audEndpt, prop, CmDataType.CDT_None, null, out object outCSArr, out cmErr);
            outDat = cmErr == CmErr.CE_OK && outCSArr != null && ((VigilanceMode[])outCSArr).Length > 0 ? ((VigilanceMode[])outCSArr)[0] : default;
            return res;
        }
        /// <summary>
        /// Array overloads return the whole converted array, or an empty one instead of null.
        /// </summary>
        public static bool GetProperty(Guid audEndpt, string prop, out int[] outDats, out CmErr cmErr)
        {
            bool res = GetProperty(audEndpt, prop, CmDataType.CDT_None, null, out object outCSArr, out cmErr);
            outDats = cmErr == CmErr.CE_OK && outCSArr != null ? ((int[])outCSArr) : Array.Empty<int>();
            return res;
        }
        public static bool GetProperty(Guid audEndpt, string prop, out string[] outDats, out CmErr cmErr)
        {
            bool res = GetProperty(audEndpt, prop, CmDataType.CDT_None, null, out object outCSArr, out cmErr);
            outDats = cmErr == CmErr.CE_OK && outCSArr != null ? ((string[])outCSArr) : Array.Empty<string>();
            return res;
        }
        public static bool GetProperty(Guid audEndpt, string prop, out CmLicenseCategory[] outDats, out CmErr cmErr)
        {
            bool res = GetProperty(audEndpt, prop, CmDataType.CDT_None, null, out object outCSArr, out cmErr);
            outDats = cmErr == CmErr.CE_OK && outCSArr != null ? ((CmLicenseCategory[])outCSArr) : Array.Empty<CmLicenseCategory>();
            return res;
        }
        /// <summary>
        /// Each FilePath was copied out of native memory during conversion, before CmFreeData ran.
        /// </summary>
        public static bool GetProperty(Guid audEndpt, string prop, out ProcessInfo[] outDats, out CmErr cmErr)
        {
            bool res = GetProperty(audEndpt, prop, CmDataType.CDT_None, null, out object outCSArr, out cmErr);
            outDats = cmErr == CmErr.CE_OK && outCSArr != null ? ((ProcessInfo[])outCSArr) : Array.Empty<ProcessInfo>();
            return res;
        }
        /// <summary>
        /// Sends inDats as a CDT_ArrayedInt32 input array of length inDats.Length and reads back
        /// ints. A call with no trailing arguments binds to the plain int[] overload instead, since
        /// a method applicable in normal form beats one needing params expansion.
        /// </summary>
        public static bool GetProperty(Guid audEndpt, string prop, out int[] outDats, out CmErr cmErr, params int[] inDats)
        {
            bool res = GetProperty(audEndpt, prop, CmDataType.CDT_ArrayedInt32, inDats, out object outCSArr, out cmErr);
            outDats = cmErr == CmErr.CE_OK && outCSArr != null ? ((int[])outCSArr) : Array.Empty<int>();
            return res;
        }
        /// <summary>
        /// Each string is copied to unmanaged memory and wrapped in CmDataWString, and the private
        /// GetProperty packs those pointers into one block. The strings must stay valid through the
        /// native call, so they are freed only afterwards, here.
        /// </summary>
        public static bool GetProperty(Guid audEndpt, string prop, out int[] outDats, out CmErr cmErr, params string[] inDats)
        {
            CmDataWString[] inCSArr = Array.ConvertAll(inDats, x => new CmDataWString { str = Marshal.StringToHGlobalUni(x) });
            bool res = GetProperty(audEndpt, prop, CmDataType.CDT_ArrayedCmDataWString, inCSArr, out object outCSArr, out cmErr);
            foreach (var item in inCSArr)
            {
                Marshal.FreeHGlobal(item.str);
            }
            outDats = cmErr == CmErr.CE_OK && outCSArr != null ? ((int[])outCSArr) : Array.Empty<int>();
            return res;
        }
        /// <summary>
        /// Same int input as the int[] version, but the result must be a float array, that is
        /// tagged CDT_ArrayedFloat.
        /// </summary>
        public static bool GetProperty(Guid audEndpt, string prop, out float[] outDats, out CmErr cmErr, params int[] inDats)
        {
            bool res = GetProperty(audEndpt, prop, CmDataType.CDT_ArrayedInt32, inDats, out object outCSArr, out cmErr);
            outDats = cmErr == CmErr.CE_OK && outCSArr != null ? ((float[])outCSArr) : Array.Empty<float>();
            return res;
        }
        /// <summary>
        /// Like the string-input int[] overload, with the result read as strings.
        /// </summary>
        public static bool GetProperty(Guid audEndpt, string prop, out string[] outDats, out CmErr cmErr, params string[] inDats)
        {
            CmDataWString[] inCSArr = Array.ConvertAll(inDats, x => new CmDataWString { str = Marshal.StringToHGlobalUni(x) });
            bool res = GetProperty(audEndpt, prop, CmDataType.CDT_ArrayedCmDataWString, inCSArr, out object outCSArr, out cmErr);
            foreach (var item in inCSArr)
            {
                Marshal.FreeHGlobal(item.str);
            }
            outDats = cmErr == CmErr.CE_OK && outCSArr != null ? ((string[])outCSArr) : Array.Empty<string>();
            return res;
        }
        /// <summary>
        /// Converts each role to its int value, so CDR_Multimedia becomes 1, then forwards to the
        /// params int[] overload.
        /// </summary>
        public static bool GetProperty(Guid audEndpt, string prop, out int[] outDats, out CmErr cmErr, params CmDefaultRole[] inDats)
        {
            return GetProperty(audEndpt, prop, out outDats, out cmErr, Array.ConvertAll(inDats, x => (int)x));
        }
        /// <summary>
        /// Copies each AudioFormat into the native-layout struct; ToIntPtr then packs them at 12
        /// bytes each, so two formats make a 24-byte input block.
        /// </summary>
        public static bool GetProperty(Guid audEndpt, string prop, out int[] outDats, out CmErr cmErr, params AudioFormat[] inDats)
        {
            bool res = GetProperty(audEndpt, prop, CmDataType.CDT_ArrayedCmDataAudioFormat, Array.ConvertAll(inDats, x => new CmDataAudioFormat
            {
                channels = x.Channels,
                bitDepth = x.BitDepth,
                sampleRate = x.SampleRate,
            }), out object outCSArr, out cmErr);
            outDats = cmErr == CmErr.CE_OK && outCSArr != null ? ((int[])outCSArr) : Array.Empty<int>();
            return res;
        }

        /// <summary>
        /// One-element CmDataWString array: the string and the block holding its pointer are
        /// separate allocations, and both are freed after CmSetProperty returns.
        /// </summary>
        public static bool SetProperty(Guid audEndpt, string prop, string value, out CmErr cmErr)
        {
            CmDataWString[] cmDatWs = {
                new CmDataWString{str = Marshal.StringToHGlobalUni(value)}
            };
            ToIntPtr(cmDatWs, out IntPtr arrDat);
            cmErr = CmSetProperty(audEndpt, prop, CmDataType.CDT_ArrayedCmDataWString, 1, arrDat);
            Marshal.FreeHGlobal(cmDatWs[0].str);
            Marshal.FreeHGlobal(arrDat);
            return cmErr == CmErr.CE_OK;
        }
        public static bool SetProperty(Guid audEndpt, string prop, int value, out CmErr cmErr)
        {
            // new[] { value } is an int[], so the non-generic ToIntPtr copies a single 4-byte
            // value.
            ToIntPtr(new[] { value }, out IntPtr arrDat);
            cmErr = CmSetProperty(audEndpt, prop, CmDataType.CDT_ArrayedInt32, 1, arrDat);
            Marshal.FreeHGlobal(arrDat);
            return cmErr == CmErr.CE_OK;
        }
        /// <summary>
        /// Sends the role as its int value through the int overload.
        /// </summary>
        public static bool SetProperty(Guid audEndpt, string prop, CmDefaultRole value, out CmErr cmErr)
        {
            return SetProperty(audEndpt, prop, (int)value, out cmErr);
        }
        /// <summary>
        /// Sets one format as a 12-byte block holding channels, bit depth and sample rate in that
        /// order.
        /// </summary>
        public static bool SetProperty(Guid audEndpt, string prop, AudioFormat value, out CmErr cmErr)
        {
            ToIntPtr(new[]{new CmDataAudioFormat
            {
                channels = value.Channels,
                bitDepth = value.BitDepth,
                sampleRate = value.SampleRate,
            } }, out IntPtr arrDat);
            cmErr = CmSetProperty(audEndpt, prop, CmDataType.CDT_ArrayedCmDataAudioFormat, 1, arrDat);
            Marshal.FreeHGlobal(arrDat);
            return cmErr == CmErr.CE_OK;
        }
        /// <summary>
        /// One 8-byte record: int channel followed by float volume.
        /// </summary>
        public static bool SetProperty(Guid audEndpt, string prop, ChannelVolume value, out CmErr cmErr)
        {
            ToIntPtr(new[]{new CmDataChannelVolume
            {
                channel = value.Channel,
                volume = value.Volume,
            } }, out IntPtr arrDat);
            cmErr = CmSetProperty(audEndpt, prop, CmDataType.CDT_ArrayedCmDataChannelVolume, 1, arrDat);
            Marshal.FreeHGlobal(arrDat);
            return cmErr == CmErr.CE_OK;
        }
        public static bool SetProperty(Guid audEndpt, string prop, VigilanceMode value, out CmErr cmErr)
        {
            // true becomes 1 and false 0 in the native int field.
            ToIntPtr(new[]{new CmDataVigilanceMode
            {
                enable = value.Enable ? 1 : 0,
                mode = value.Mode,
            } }, out IntPtr arrDat);
            cmErr = CmSetProperty(audEndpt, prop, CmDataType.CDT_ArrayedCmDataVigilanceMode, 1, arrDat);
            Marshal.FreeHGlobal(arrDat);
            return cmErr == CmErr.CE_OK;
        }
        public static bool StopAudio(Guid audEndpt, out CmErr cmErr)
        {
            cmErr = CmStopAudio(audEndpt);
            return cmErr == CmErr.CE_OK;
        }
        /// <summary>
        /// looping is passed as 1 or 0; activeDevChannel is forwarded unchanged.
        /// </summary>
        public static bool PlayAudio(Guid audEndpt, string filePath, uint activeDevChannel, bool looping, out CmErr cmErr)
        {
            cmErr = CmPlayAudio(audEndpt, filePath, activeDevChannel, looping ? 1 : 0);
            return cmErr == CmErr.CE_OK;
        }

        #endregion

        #region MarshalTools
        /// <summary>
        /// Fast path for int arrays: allocates 4 bytes per element and block-copies them, so {5, 7}
        /// gives an 8-byte block. The caller owns the block and frees it with FreeHGlobal.
        /// </summary>
        private static bool ToIntPtr(int[] arrDat, out IntPtr outPtr)
        {
            outPtr = Marshal.AllocHGlobal(arrDat.Length * 4);
            Marshal.Copy(arrDat, 0, outPtr, arrDat.Length);
            return true;
        }
        /// <summary>
        /// Places each element at base plus i times Marshal.SizeOf(T); for CmDataChannelVolume, 8
        /// bytes, three elements land at offsets 0, 8 and 16. The caller frees the block, and
        /// pointers held inside the elements are not copied or owned by it.
        /// </summary>
        private static bool ToIntPtr<T>(T[] arrDat, out IntPtr outPtr)
        {
            var structSize = Marshal.SizeOf(typeof(T));
            outPtr = Marshal.AllocHGlobal(arrDat.Length * structSize);
            long cur = outPtr.ToInt64();
            for (int i = 0; i < arrDat.Length; i++)
            {
                Marshal.StructureToPtr(arrDat[i], new IntPtr(cur + i * structSize), true);
            }
            return true;
        }
        /// <summary>
        /// Reads arrLen ints at 4-byte steps; with arrLen 0 the pointer is never read and an empty
        /// array comes back.
        /// </summary>
        private static bool ToManagedArray(int arrLen, IntPtr arrDat, out int[] outArr)
        {
            outArr = new int[arrLen];
            var structSize = 4;
            long cur = arrDat.ToInt64();
            for (int i = 0; i < arrLen; i++)
            {
                outArr[i] = Marshal.PtrToStructure<int>(new IntPtr(cur + i * structSize));
            }
            return true;
        }
        /// <summary>
        /// Generic reader with stride Marshal.SizeOf(T); the struct layout must match the native
        /// record exactly, or every later element is read at the wrong offset.
        /// </summary>
        private static bool ToManagedArray<T>(int arrLen, IntPtr arrDat, out T[] outArr)
        {
            outArr = new T[arrLen];
            var structSize = Marshal.SizeOf(typeof(T));
            long cur = arrDat.ToInt64();
            for (int i = 0; i < arrLen; i++)
            {
                outArr[i] = Marshal.PtrToStructure<T>(new IntPtr(cur + i * structSize));
            }
            return true;
        }
        /// <summary>
        /// First stage of conversion: maps the tag to a native-layout managed array. CDT_None
        /// succeeds with null, meaning no data; tags without a case, CDT_ArrayedByte among them,
        /// fail with null. String and settings records still hold native pointers at this stage.
        /// </summary>
        private static bool ToCmDataArray(CmDataType cmDatType, int arrLen, IntPtr arrDat, out object cmArrDat)
        {
            switch (cmDatType)
            {
                case CmDataType.CDT_None:
                    cmArrDat = null;
                    return true;
                case CmDataType.CDT_ArrayedGUID:
                    bool res0 = ToManagedArray(arrLen, arrDat, out Guid[] cmDat0);
                    cmArrDat = cmDat0;
                    return res0;
                case CmDataType.CDT_ArrayedInt32:
                    bool res1 = ToManagedArray(arrLen, arrDat, out int[] cmDat1);
                    cmArrDat = cmDat1;
                    return res1;
                case CmDataType.CDT_ArrayedFloat:
                    bool res2 = ToManagedArray(arrLen, arrDat, out float[] cmDat2);
                    cmArrDat = cmDat2;
                    return res2;
                case CmDataType.CDT_ArrayedCmDataWString:
                    bool res4 = ToManagedArray(arrLen, arrDat, out CmDataWString[] cmDat4);
                    cmArrDat = cmDat4;
                    return res4;
                case CmDataType.CDT_ArrayedCmDataLogSettings:
                    bool res5 = ToManagedArray(arrLen, arrDat, out CmDataLogSettings[] cmDat5);
                    cmArrDat = cmDat5;
                    return res5;
                case CmDataType.CDT_ArrayedCmDataEventSettings:
                    bool res6 = ToManagedArray(arrLen, arrDat, out CmDataEventSettings[] cmDat6);
                    cmArrDat = cmDat6;
                    return res6;
                case CmDataType.CDT_ArrayedCmDataAudioFormat:
                    bool res7 = ToManagedArray(arrLen, arrDat, out CmDataAudioFormat[] cmDat7);
                    cmArrDat = cmDat7;
                    return res7;
                case CmDataType.CDT_ArrayedCmDataRangeFloat:
                    bool res8 = ToManagedArray(arrLen, arrDat, out CmDataRangeFloat[] cmDat8);
                    cmArrDat = cmDat8;
                    return res8;
                case CmDataType.CDT_ArrayedCmDataChannelVolume:
                    bool res9 = ToManagedArray(arrLen, arrDat, out CmDataChannelVolume[] cmDat9);
                    cmArrDat = cmDat9;
                    return res9;
                case CmDataType.CDT_ArrayedCmDataProcessInfo:
                    bool res10 = ToManagedArray(arrLen, arrDat, out CmDataProcessInfo[] cmDat10);
                    cmArrDat = cmDat10;
                    return res10;
                case CmDataType.CDT_ArrayedCmDataVigilanceMode:
                    bool res11 = ToManagedArray(arrLen, arrDat, out CmDataVigilanceMode[] cmDat11);
                    cmArrDat = cmDat11;
                    return res11;
                default:
                    cmArrDat = null;
                    return false;
            }
        }
        /// <summary>
        /// Second stage, public so callback handlers can decode payloads: turns native-layout
        /// records into public types and copies every string pointer into a managed string. Returns
        /// the first stage's result, and csArrDat is null whenever that stage produced null. It
        /// must run before the buffer is passed to CmFreeData.
        /// </summary>
        public static bool ToCSWrappedArray(CmDataType cmDatType, int arrLen, IntPtr arrDat, out object csArrDat)
        {
            bool res = ToCmDataArray(cmDatType, arrLen, arrDat, out object cmArrDat);
            if (cmArrDat != null)
            {
                switch (cmDatType)
                {
                    case CmDataType.CDT_ArrayedCmDataWString:
                        // PtrToStringUni yields null for a zero pointer, so a string array can
                        // contain null entries.
                        csArrDat = Array.ConvertAll(
                            (CmDataWString[])cmArrDat,
                            x => Marshal.PtrToStringUni(x.str));
                        break;
                    case CmDataType.CDT_ArrayedCmDataLogSettings:
                        csArrDat = Array.ConvertAll(
                            (CmDataLogSettings[])cmArrDat,
                            x => new LogSettings
                            {
                                LogType = x.logType,
                                FilePath = Marshal.PtrToStringUni(x.filePath.str),
                                Callback = x.callback,
                                UserData = x.userData
                            });
                        break;
                    case CmDataType.CDT_ArrayedCmDataEventSettings:
                        csArrDat = Array.ConvertAll(
                            (CmDataEventSettings[])cmArrDat,
                            x => new EventSettings
                            {
                                Callback = x.callback,
                                UserData = x.userData
                            });
                        break;
                    case CmDataType.CDT_ArrayedCmDataAudioFormat:
                        csArrDat = Array.ConvertAll(
                            (CmDataAudioFormat[])cmArrDat,
                            x => new AudioFormat
                            {
                                Channels = x.channels,
                                BitDepth = x.bitDepth,
                                SampleRate = x.sampleRate
                            });
                        break;
                    case CmDataType.CDT_ArrayedCmDataRangeFloat:
                        csArrDat = Array.ConvertAll(
                            (CmDataRangeFloat[])cmArrDat,
                            x => new RangeFloat
                            {
                                Min = x.min,
                                Max = x.max,
                                Step = x.step
                            });
                        break;
                    case CmDataType.CDT_ArrayedCmDataChannelVolume:
                        csArrDat = Array.ConvertAll(
                            (CmDataChannelVolume[])cmArrDat,
                            x => new ChannelVolume
                            {
                                Channel = x.channel,
                                Volume = x.volume
                            });
                        break;
                    case CmDataType.CDT_ArrayedCmDataProcessInfo:
                        csArrDat = Array.ConvertAll(
                            (CmDataProcessInfo[])cmArrDat,
                            x => new ProcessInfo
                            {
                                Pid = x.pid,
                                FilePath = Marshal.PtrToStringUni(x.filePath.str)
                            });
                        break;
                    case CmDataType.CDT_ArrayedCmDataVigilanceMode:
                        csArrDat = Array.ConvertAll(
                            (CmDataVigilanceMode[])cmArrDat,
                            x => new VigilanceMode
                            {
                                Enable = x.enable == 1,
                                Mode = x.mode
                            });
                        break;
                    // GUID, int and float arrays already have their final types and pass through
                    // unchanged.
                    default:
                        csArrDat = cmArrDat;
                        break;
                }
            }
            else
            {
                csArrDat = null;
            }

            return res;
        }
        #endregion

        /// <summary>
        /// Reads three int properties in turn and returns false at the first failing one, so vid
        /// may already be set when the product ID read fails. IDs are formatted as 4-digit
        /// uppercase hex, so 1234 becomes 04D2.
        /// </summary>
        public static bool GetVidPid(Guid guid, out string vid, out string pid, out EnumDataFlow dataFlow)
        {
            vid = string.Empty; pid = string.Empty; dataFlow = EnumDataFlow.AcmDataFlowRender;
            GetProperty(guid, "USBVendorID", out int id, out CmErr err);
            if (err != CmErr.CE_OK) return false;
            vid = id.ToString("X4");
            GetProperty(guid, "USBProductID", out id, out err);
            if (err != CmErr.CE_OK) return false;
            pid = id.ToString("X4");
            GetProperty(guid, "DataFlow", out id, out err);
            if (err != CmErr.CE_OK) return false;
            // AcmDataFlowParam stays for any DataFlow value other than render or capture,
            // CDF_Unknown included; the initial Render value only survives an early return.
            dataFlow = EnumDataFlow.AcmDataFlowParam;
            switch ((CmDataFlow)id)
            {
                case CmDataFlow.CDF_Render:
                    dataFlow = EnumDataFlow.AcmDataFlowRender;
                    break;
                case CmDataFlow.CDF_Capture:
                    dataFlow = EnumDataFlow.AcmDataFlowCapture;
                    break;
                default:
                    break;
            }
            return true;
        }
    }
}
