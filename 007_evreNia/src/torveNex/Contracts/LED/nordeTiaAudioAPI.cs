/*
 * Declares the cdecl entry points of the native audio library. Every call after enumeration picks
 * a device by ChipType plus index. Getters return their value through a ref parameter and setters
 * take it by value. Each effect comes as a Get/Set enable pair, alongside volume and an equalizer
 * that is read as one buffer and written either one slider at a time or as a whole int array.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.InteropServices;

namespace torveNex.Contracts.LED
{
    class nordeTiaAudioAPI
    {
        /// <summary>
        /// Every entry below except the last two loads the library through this folder path.
        /// </summary>
        public const string nordeTiaAudioAPIPath = "./nordeTiaAudioAPI/nordeTiaAudio.dll";

        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_Init();

        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int nordeTiaAudio_GetDeviceCount();

        /// <summary>
        /// The managed code calls this for num from 0 up to the count returned by
        /// nordeTiaAudio_GetDeviceCount, after nordeTiaAudio_Init.
        /// </summary>
        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_GetDeviceInfo(int num, ref nordeTiaAudioDeviceBuffer info);

        /// <summary>
        /// The ref float is passed as a pointer, so the native side writes the volume straight into
        /// the caller's variable.
        /// </summary>
        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_GetVolume(ChipType Type, int index, ref float value);


        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_SetVolume(ChipType Type, int index, float value);


        /// <summary>
        /// By default bool marshals as a 4-byte Win32 BOOL, so for these ref bool getters and the
        /// bool setters the native side must use a 4-byte flag, and any nonzero value reads as
        /// true.
        /// </summary>
        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_GetEnable_EQ(ChipType Type, int index, ref bool flag);


        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_SetEnable_EQ(ChipType Type, int index, bool flag);



        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_GetEQ_Slider(ChipType Type, int index, ref nordeTiaAudioEQ_SliderBuffer buffer);


        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_SetEQ_Slider(ChipType Type, int index, EQ_Slider Slider, int value);

        /// <summary>
        /// The int[] is passed as a pointer to its first element with no length. The managed
        /// wrapper only calls this with exactly 10 values.
        /// </summary>
        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_SetEQ_Slider_EX(ChipType Type, int index, int[] value);


        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_GetEnable_SS_LFX(ChipType Type, int index, ref bool flag);


        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_SetEnable_SS_LFX(ChipType Type, int index, bool flag);



        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_GetEnable_CONLAB_HPSPK_LFX(ChipType Type, int index, ref bool flag);


        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_SetEnable_CONLAB_HPSPK_LFX(ChipType Type, int index, bool flag);



        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_GetEnable_SpeakerShifterControl(ChipType Type, int index, ref bool flag);


        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_SetEnable_SpeakerShifterControl(ChipType Type, int index, bool flag);


        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_GetEnable_VirtualSurroundEffectControl(ChipType Type, int index, ref bool flag);


        [DllImport(nordeTiaAudioAPIPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_SetEnable_VirtualSurroundEffectControl(ChipType Type, int index, bool flag);



        /// <summary>
        /// These two entries name the library without the folder path, so they are looked up by the
        /// standard DLL search and not in the nordeTiaAudioAPI folder.
        /// </summary>
        [DllImport("nordeTiaAudio.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_GetEnable_ENC_LFX(ChipType Type, int index, ref bool flag);


        [DllImport("nordeTiaAudio.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaAudio_SetEnable_ENC_LFX(ChipType Type, int index, bool flag);
    }
}
