using System;
using System.Runtime.InteropServices;

namespace evreNia.MBoard.WinRing0
{
    /// <summary>
    /// ISA port access through the WinRing0 driver.
    /// </summary>
    public class Ols : IDisposable
    {
        private const string DllName = "WinRing0x64.dll";

        [DllImport(DllName)]
        private static extern int InitializeOls();

        [DllImport(DllName)]
        private static extern void DeinitializeOls();

        [DllImport(DllName, EntryPoint = "ReadIoPortByte")]
        private static extern byte ReadPort(ushort port);

        [DllImport(DllName, EntryPoint = "WriteIoPortByte")]
        private static extern void WritePort(ushort port, byte value);

        public Ols()
        {
            IsOpen = InitializeOls() != 0;
        }

        public bool IsOpen { get; }

        public byte ReadIoPortByte(ushort port) => ReadPort(port);

        public void WriteIoPortByte(ushort port, byte value) => WritePort(port, value);

        public void Dispose() => DeinitializeOls();
    }
}
