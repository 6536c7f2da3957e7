/*
 * Describes one firmware update offer for a device, in a layout that marshals the name, ID and
 * both version strings inline as 64-character fields and the description as 4096.
 */
using System.Runtime.InteropServices;

namespace evreNia.Contracts.UpdateDevice
{
    public struct evreNia_UpdateInfo
    {
        public evreNia_DeviceType DeviceType;//设备类型
        public evreNia_FWType FWType;//升级类型
        
        /// <summary>
        /// Each ByValTStr size counts the terminating null, so at most 63 characters survive
        /// marshalling and longer text is cut.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string ID;
        public evreNia_FWUpdateMode FWUpdateMode;//升级方式
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string CurVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string NewVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4096)]
        public string NewVersionDescription;
    }

}
