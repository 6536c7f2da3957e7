/*
 * Wraps a fixed 30002-byte block so it marshals inline inside the struct.
 */
namespace evreNia.Contracts.LED
{
    public struct nordeTiaTransfer_RGBData_ToApp
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 30002)]
        public byte[] Data;
    }
}
