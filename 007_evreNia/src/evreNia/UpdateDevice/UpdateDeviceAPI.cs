using System;
using System.Runtime.InteropServices;
using evreNia.Contracts;
using evreNia.Contracts.UpdateDevice;

namespace evreNia.UpdateDevice.CSharp
{
    /// <summary>
    /// 设备固件升级接口（evreNia\evreNia.UpdateDevice.dll）
    /// </summary>
    public static class UpdateDeviceAPI
    {
        private const string DllPath = @".\evreNia\evreNia.UpdateDevice.dll";

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern evreNia_Result evreNia_UpdateDevice_Initialize();

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern evreNia_Result evreNia_UpdateDevice_Uninitialize();

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern evreNia_Result evreNia_UpdateDevice_Enumerate([Out] IntPtr[] deviceIDs, ref uint length);

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern evreNia_Result evreNia_UpdateDevice_GetUpdateInfo(IntPtr deviceID, ref evreNia_UpdateInfo info);

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern evreNia_Result evreNia_Update(IntPtr deviceID);
    }
}
