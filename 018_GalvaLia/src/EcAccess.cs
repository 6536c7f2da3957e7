/*
 * Wraps a native driver library so the program can read and write small blocks of bytes at
 * two-part offsets, and adds two Windows event-log writers. Each Invoke method loads the library,
 * looks up one named export, calls it through a delegate of matching shape and frees the library
 * again, so no handle or other state survives between calls. Most Read helpers go through
 * InvokeIntIntByteRef and most Write helpers through InvokeCommandByteRef. Both take two ints that
 * ReadColorAt and WriteColorAt build as the high and low byte of an offset, plus a length and the
 * first element of a buffer. When the library cannot be loaded, nothing is written, and reads
 * return whatever their freshly zeroed buffers held.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Media;
using GalvaLia;

sealed class EcAccess
{
    /// <summary>
    /// LoadLibrary returns IntPtr.Zero when the DLL cannot be found or mapped, and each Invoke
    /// method checks for that before doing anything else.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    static extern IntPtr LoadLibrary(string dllToLoad);

    /// <summary>
    /// CharSet.Ansi because GetProcAddress only accepts an ANSI export name.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
    static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

    /// <summary>
    /// Each successful LoadLibrary in this class is matched by one FreeLibrary on every path that
    /// got a handle, including the path where the export is missing.
    /// </summary>
    [DllImport("kernel32", CharSet = CharSet.Auto, SetLastError = true)]
    static extern bool FreeLibrary(IntPtr hModule);

    /// <summary>
    /// Each delegate mirrors the parameter list of one native export so
    /// Marshal.GetDelegateForFunctionPointer can wrap the raw address. With no
    /// UnmanagedFunctionPointer attribute they use the platform default calling convention. A ref
    /// byte parameter receives the address of a caller's array element, which lets the native side
    /// read or write BufferSize bytes from there on.
    /// </summary>
    private delegate int IntRefDelegate(int iCmd, ref int buffer);
    private delegate int BufferDelegate(int iCmd, byte[] buffer, int BufferSize);
    private delegate int ByteRefDelegate(int iCmd, ref byte buffer);
    private delegate int CommandByteRefDelegate(int iCmd, int input, int BufferSize, ref byte buffer);
    /// <summary>
    /// Same shape as CommandByteRefDelegate; reads are bound to one export through this type and
    /// writes to another through that one.
    /// </summary>
    private delegate int IntIntByteRefDelegate(int iCmd, int input, int BufferSize, ref byte buffer);
    private delegate int BufferByteRefDelegate(int iCmd, byte[] buffer, int BufferSize, ref byte buffer2);

    /// <summary>
    /// Calls the WMIREcall export with a command and an int that the export may overwrite. Returns
    /// 0 when the library or export is missing, leaving outBuffer untouched, and 1 once the export
    /// has run; the export's own return value is not passed on.
    /// </summary>
    public static int InvokeIntRef(int iCmd, ref int outBuffer)
    {
        IntPtr lib = IntPtr.Zero;

        lib = LoadLibrary(DriverName.GarneliaDll);
        if (lib == IntPtr.Zero)
        {
            return 0;
        }

        IntPtr temp = GetProcAddress(lib, DriverApiName.WMIREcall);
        if (temp == IntPtr.Zero)
        {
            FreeLibrary(lib);
            return 0;
        }
        // The delegate points into the loaded module, so the call has to happen before
        // FreeLibrary; calling it after the library is freed would jump into unmapped code.
        IntRefDelegate func = (IntRefDelegate)Marshal.GetDelegateForFunctionPointer(temp, typeof(IntRefDelegate));
        func(iCmd, ref outBuffer);
        FreeLibrary(lib);
        return 1;
    }

    /// <summary>
    /// Same load, look up, call and free sequence against the WMIVirtualFlashSetByte export. The
    /// caller must keep BufferSize within buffer.Length, since only the size is handed to the
    /// native side.
    /// </summary>
    public static int InvokeBuffer(int iCmd, byte[] buffer, int BufferSize)
    {
        IntPtr lib = IntPtr.Zero;

        lib = LoadLibrary(DriverName.GarneliaDll);
        if (lib == IntPtr.Zero)
        {
            return 0;
        }

        IntPtr temp = GetProcAddress(lib, DriverApiName.WMIVirtualFlashSetByte);
        if (temp == IntPtr.Zero)
        {
            FreeLibrary(lib);
            return 0;
        }
        BufferDelegate func = (BufferDelegate)Marshal.GetDelegateForFunctionPointer(temp, typeof(BufferDelegate));
        func(iCmd, buffer, BufferSize);
        FreeLibrary(lib);
        return 1;
    }

    /// <summary>
    /// Sends an input array and receives output through a ref byte via WMIVirtualFlashGetByte.
    /// TryInvokeBuffer is the caller here and passes the first element of its output array.
    /// </summary>
    public static int InvokeBufferByteRef(int iCmd, byte[] buffer, int BufferSize, ref byte outBuffer)
    {
        IntPtr lib = IntPtr.Zero;

        lib = LoadLibrary(DriverName.GarneliaDll);
        if (lib == IntPtr.Zero)
        {
            return 0;
        }

        IntPtr temp = GetProcAddress(lib, DriverApiName.WMIVirtualFlashGetByte);
        if (temp == IntPtr.Zero)
        {
            FreeLibrary(lib);
            return 0;
        }
        BufferByteRefDelegate func = (BufferByteRefDelegate)Marshal.GetDelegateForFunctionPointer(temp, typeof(BufferByteRefDelegate));
        func(iCmd, buffer, BufferSize, ref outBuffer);
        FreeLibrary(lib);
        return 1;
    }

    /// <summary>
    /// Single-byte form bound to WMIVirtualFlashGetByte2; it returns 1 or 0 by the same rule as the
    /// other Invoke methods.
    /// </summary>
    public static int InvokeByteRef(int iCmd, ref byte outBuffer)
    {
        IntPtr lib = IntPtr.Zero;

        lib = LoadLibrary(DriverName.GarneliaDll);
        if (lib == IntPtr.Zero)
        {
            return 0;
        }

        IntPtr temp = GetProcAddress(lib, DriverApiName.WMIVirtualFlashGetByte2);
        if (temp == IntPtr.Zero)
        {
            FreeLibrary(lib);
            return 0;
        }
        ByteRefDelegate func = (ByteRefDelegate)Marshal.GetDelegateForFunctionPointer(temp, typeof(ByteRefDelegate));
        func(iCmd, ref outBuffer);
        FreeLibrary(lib);
        return 1;

    }

    /// <summary>
    /// Read path behind every ReadCommand, ReadColor, ReadDuration and ReadBlock128 helper. iCmd
    /// and input carry the two offset bytes, and BufferSize bytes are copied into memory starting
    /// at outBuffer. A result of 0 means the export never ran, so callers keep the zeros their new
    /// buffers started with.
    /// </summary>
    public static int InvokeIntIntByteRef(int iCmd, int input, int BufferSize, ref byte outBuffer)
    {
        IntPtr lib = IntPtr.Zero;

        lib = LoadLibrary(DriverName.GarneliaDll);
        if (lib == IntPtr.Zero)
        {
            return 0;
        }

        IntPtr temp = GetProcAddress(lib, DriverApiName.WMIVirtualFlashGetByte3);
        if (temp == IntPtr.Zero)
        {
            FreeLibrary(lib);
            return 0;
        }
        IntIntByteRefDelegate func = (IntIntByteRefDelegate)Marshal.GetDelegateForFunctionPointer(temp, typeof(IntIntByteRefDelegate));
        func(iCmd, input, BufferSize, ref outBuffer);
        FreeLibrary(lib);
        return 1;
    }

    /// <summary>
    /// Write counterpart bound to WMIVirtualFlashSetByte3. BufferSize bytes starting at outBuffer
    /// are handed over for the offset in iCmd and input; the callers here fill the buffer
    /// beforehand and do not read it afterwards.
    /// </summary>
    public static int InvokeCommandByteRef(int iCmd, int input, int BufferSize, ref byte outBuffer)
    {
        IntPtr lib = IntPtr.Zero;

        lib = LoadLibrary(DriverName.GarneliaDll);
        if (lib == IntPtr.Zero)
        {
            return 0;
        }

        IntPtr temp = GetProcAddress(lib, DriverApiName.WMIVirtualFlashSetByte3);
        if (temp == IntPtr.Zero)
        {
            FreeLibrary(lib);
            return 0;
        }
        CommandByteRefDelegate func = (CommandByteRefDelegate)Marshal.GetDelegateForFunctionPointer(temp, typeof(CommandByteRefDelegate));
        func(iCmd, input, BufferSize, ref outBuffer);
        FreeLibrary(lib);
        return 1;

    }

    /// <summary>
    /// Turns any exception into a 0 result. This includes a null or empty outBuffer, because the
    /// outBuffer[0] access happens inside the try. The size is fixed at 256, so outBuffer needs at
    /// least 256 elements for the native side to fill.
    /// </summary>
    public static int TryInvokeBuffer(int iCmd, byte[] buffer, ref byte[] outBuffer)
    {
        int retval = 0;
        try
        {
            retval = EcAccess.InvokeBufferByteRef(iCmd, buffer, 256, ref outBuffer[0]);
        }
        catch
        {
            return 0;
        }
        return retval;
    }

    /// <summary>
    /// Single-byte read at offset pair (0x02, 0x23). It allocates one zeroed byte, lets the native
    /// side fill it and widens it to int, so results lie in 0..255 and are 0 when the library could
    /// not be loaded. The other ReadCommand methods follow this pattern with their own pair.
    /// </summary>
    public static int ReadCommand35()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x23, itemp, ref buffer[0]);
        return buffer[0];
    }

    /// <summary>
    /// BitConverter.GetBytes gives four bytes in machine order and only the first is sent. On
    /// little-endian hardware that is the low byte, so 1 sends 1 and 300 sends 44. Every
    /// WriteCommand built on GetBytes behaves the same way.
    /// </summary>
    public static void WriteCommand35(int iEnabled)
    {
        byte[] buffer = BitConverter.GetBytes(iEnabled);
        EcAccess.InvokeCommandByteRef(0x02, 0x23, 1, ref buffer[0]);

    }

    /// <summary>
    /// Packs this assembly's Major, Minor, Build and Revision into four bytes, each keeping only
    /// its low 8 bits (a Build of 300 becomes 44). It writes the same four bytes twice, first to
    /// offset pair (0x00, 0x10) and then to (0x02, 0x00).
    /// </summary>
    public static void SendDriverVersion()
    {
        int iCmd = 0x00;
        int InputBufferSize = 0x10;
        int OutBufferSize = 0x04;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = (byte)Assembly.GetExecutingAssembly().GetName().Version.Major;
        buffer[1] = (byte)Assembly.GetExecutingAssembly().GetName().Version.Minor;
        buffer[2] = (byte)Assembly.GetExecutingAssembly().GetName().Version.Build;
        buffer[3] = (byte)Assembly.GetExecutingAssembly().GetName().Version.Revision;
        EcAccess.InvokeCommandByteRef(iCmd, InputBufferSize, OutBufferSize, ref buffer[0]);
        // The buffer and OutBufferSize are reused unchanged, so the second write carries exactly
        // the bytes of the first.
        iCmd = 0x02;
        InputBufferSize = 0x0;
        EcAccess.InvokeCommandByteRef(iCmd, InputBufferSize, OutBufferSize, ref buffer[0]);


    }

    public static string ReadFirmwareVersion()
    {

        int itemp = 0x04;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x00, 0x10, itemp, ref buffer[0]);
        StringBuilder tempStringBuilder = new StringBuilder(buffer[0].ToString() + "." + buffer[1].ToString() + "." + buffer[2].ToString() + "." + buffer[3].ToString());
        return tempStringBuilder.ToString();
    }

    public static int ReadCommand7()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x7, itemp, ref buffer[0]);
        return buffer[0];
    }

    /// <summary>
    /// Only the low byte of iValue reaches offset (0x02, 0x07), so ReadCommand7 returns the value
    /// unchanged only for 0..255.
    /// </summary>
    public static void WriteCommand7(int iValue)
    {
        byte[] buffer = BitConverter.GetBytes(iValue);
        EcAccess.InvokeCommandByteRef(0x02, 0x7, 1, ref buffer[0]);

    }

    public static int ReadCommand36()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x24, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand36(int iValue)
    {
        byte[] buffer = BitConverter.GetBytes(iValue);
        EcAccess.InvokeCommandByteRef(0x02, 0x24, 1, ref buffer[0]);

    }

    /// <summary>
    /// Three bytes hold hours, minutes and seconds in that order and are folded back into seconds.
    /// Bytes 1, 2, 5 give 3600 + 120 + 5 = 3725.
    /// </summary>
    public static int ReadDuration()
    {

        int itemp = (1 + 2);
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x25, itemp, ref buffer[0]);
        return (buffer[0] * 60 * 60) + (buffer[1] * 60) + buffer[2];

    }

    /// <summary>
    /// Splits seconds into the hours, minutes and seconds layout that ReadDuration expects, so 3725
    /// becomes 1, 2, 5. The byte cast keeps only the low 8 bits, so 256 hours or more wraps around.
    /// </summary>
    public static void WriteDuration(int iSeconds)
    {
        byte[] buffer = new byte[(1 + 2)];
        buffer[0] = (byte)(iSeconds / (60 * 60));
        buffer[1] = (byte)((iSeconds / 60) % 60);
        buffer[2] = (byte)(iSeconds % 60);
        EcAccess.InvokeCommandByteRef(0x02, 0x25, (1 + 2), ref buffer[0]);

    }

    public static int ReadCommand80()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x50, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand80(int iValue)
    {
        byte[] buffer = BitConverter.GetBytes(iValue);
        EcAccess.InvokeCommandByteRef(0x02, 0x50, 1, ref buffer[0]);

    }

    /// <summary>
    /// Three-byte colour read whose bytes are taken as red, green and blue. Color.FromRgb sets
    /// alpha to 255, so a failed call gives opaque black. Every fixed-offset ReadColor method and
    /// ReadColorAt use this layout.
    /// </summary>
    public static Color ReadColor81()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x51, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    /// <summary>
    /// Sends R, G and B in the order ReadColor81 reads them back. Alpha is not stored, so a round
    /// trip returns the colour fully opaque.
    /// </summary>
    public static void WriteColor81(Color gColor)
    {
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = gColor.R;
        buffer[1] = gColor.G;
        buffer[2] = gColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x51, OutBufferSize, ref buffer[0]);

    }

    public static Color ReadColor85()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x55, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    public static void WriteColor85(Color gColor)
    {
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = gColor.R;
        buffer[1] = gColor.G;
        buffer[2] = gColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x55, OutBufferSize, ref buffer[0]);

    }

    public static int ReadCommand84()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x54, itemp, ref buffer[0]);
        return buffer[0];
    }

    /// <summary>
    /// Only the low byte of iMinute is sent, so values outside 0..255 do not read back the same
    /// through ReadCommand84.
    /// </summary>
    public static void WriteCommand84(int iMinute)
    {
        byte[] buffer = BitConverter.GetBytes(iMinute);
        EcAccess.InvokeCommandByteRef(0x02, 0x54, 1, ref buffer[0]);

    }

    public static Color ReadColor89()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x59, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    public static void WriteColor89(Color gColor)
    {
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = gColor.R;
        buffer[1] = gColor.G;
        buffer[2] = gColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x59, OutBufferSize, ref buffer[0]);

    }

    public static int ReadCommand88()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x58, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand88(int iMinute)
    {
        byte[] buffer = BitConverter.GetBytes(iMinute);
        EcAccess.InvokeCommandByteRef(0x02, 0x58, 1, ref buffer[0]);

    }

    public static Color ReadColor93()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x5d, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    public static void WriteColor93(Color gColor)
    {
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = gColor.R;
        buffer[1] = gColor.G;
        buffer[2] = gColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x5d, OutBufferSize, ref buffer[0]);

    }

    public static int ReadCommand92()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x5c, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand92(int iMinute)
    {
        byte[] buffer = BitConverter.GetBytes(iMinute);
        EcAccess.InvokeCommandByteRef(0x02, 0x5c, 1, ref buffer[0]);

    }

    /// <summary>
    /// Same three-byte colour layout, at offset pair (0x02, 0x0a).
    /// </summary>
    public static Color ReadColor10()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x0a, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    public static void WriteColor10(Color cColor)
    {
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = cColor.R;
        buffer[1] = cColor.G;
        buffer[2] = cColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x0a, OutBufferSize, ref buffer[0]);

    }

    public static int ReadCommand9()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x09, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand9(int iValue)
    {
        byte[] buffer = BitConverter.GetBytes(iValue);
        EcAccess.InvokeCommandByteRef(0x02, 0x09, 1, ref buffer[0]);

    }

    public static Color ReadColor27()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x1b, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    public static void WriteColor27(Color cColor)
    {
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = cColor.R;
        buffer[1] = cColor.G;
        buffer[2] = cColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x1b, OutBufferSize, ref buffer[0]);

    }

    public static int ReadCommand26()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x1a, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand26(int iValue)
    {
        byte[] buffer = BitConverter.GetBytes(iValue);
        EcAccess.InvokeCommandByteRef(0x02, 0x1a, 1, ref buffer[0]);

    }

    public static Color ReadColor97()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x61, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    public static void WriteColor97(Color cColor)
    {
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = cColor.R;
        buffer[1] = cColor.G;
        buffer[2] = cColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x61, OutBufferSize, ref buffer[0]);

    }

    public static int ReadCommand96()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x60, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand96(int iValue)
    {
        byte[] buffer = BitConverter.GetBytes(iValue);
        EcAccess.InvokeCommandByteRef(0x02, 0x60, 1, ref buffer[0]);

    }

    /// <summary>
    /// Offset pair (0x02, 0x65) holds three bytes, so it ends just before (0x02, 0x68), the single
    /// byte used by ReadCommand104.
    /// </summary>
    public static Color ReadColor101()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x65, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    public static void WriteColor101(Color cColor)
    {
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = cColor.R;
        buffer[1] = cColor.G;
        buffer[2] = cColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x65, OutBufferSize, ref buffer[0]);

    }

    public static int ReadCommand100()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x64, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand100(int iValue)
    {
        byte[] buffer = BitConverter.GetBytes(iValue);
        EcAccess.InvokeCommandByteRef(0x02, 0x64, 1, ref buffer[0]);

    }

    public static Color ReadColor105()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x69, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    public static void WriteColor105(Color cColor)
    {
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = cColor.R;
        buffer[1] = cColor.G;
        buffer[2] = cColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x69, OutBufferSize, ref buffer[0]);

    }

    public static int ReadCommand104()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x68, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand104(int iValue)
    {
        byte[] buffer = BitConverter.GetBytes(iValue);
        EcAccess.InvokeCommandByteRef(0x02, 0x68, 1, ref buffer[0]);

    }

    public static int ReadCommand32()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x20, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand32(int iValue)
    {
        byte[] buffer = BitConverter.GetBytes(iValue);
        EcAccess.InvokeCommandByteRef(0x02, 0x20, 1, ref buffer[0]);

    }

    public static int ReadCommand34()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x22, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand34(int iValue)
    {
        byte[] buffer = BitConverter.GetBytes(iValue);
        EcAccess.InvokeCommandByteRef(0x02, 0x22, 1, ref buffer[0]);

    }

    public static Color ReadColor66()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x42, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    public static void WriteColor66(Color sColor)
    {
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = sColor.R;
        buffer[1] = sColor.G;
        buffer[2] = sColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x42, OutBufferSize, ref buffer[0]);

    }

    public static int ReadCommand64()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x40, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand64(int iValue)
    {
        byte[] buffer = BitConverter.GetBytes(iValue);
        EcAccess.InvokeCommandByteRef(0x02, 0x40, 1, ref buffer[0]);

    }

    public static int ReadCommand65()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x41, itemp, ref buffer[0]);
        return buffer[0];
    }

    /// <summary>
    /// The speed is sent as one byte, so only 0..255 survives a round trip through ReadCommand65.
    /// </summary>
    public static void WriteCommand65(int iSpeed)
    {
        byte[] buffer = BitConverter.GetBytes(iSpeed);
        EcAccess.InvokeCommandByteRef(0x02, 0x41, 1, ref buffer[0]);

    }

    public static Color ReadColor53()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x35, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    public static void WriteColor53(Color cColor)
    {
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = cColor.R;
        buffer[1] = cColor.G;
        buffer[2] = cColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x35, OutBufferSize, ref buffer[0]);

    }

    public static int ReadCommand52()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x34, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand52(int iEnabled)
    {
        byte[] buffer = BitConverter.GetBytes(iEnabled);
        EcAccess.InvokeCommandByteRef(0x02, 0x34, 1, ref buffer[0]);

    }

    public static Color ReadColor70()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x46, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    public static void WriteColor70(Color cColor)
    {
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = cColor.R;
        buffer[1] = cColor.G;
        buffer[2] = cColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x46, OutBufferSize, ref buffer[0]);

    }

    public static Color ReadColor73()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x49, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    public static void WriteColor73(Color cColor)
    {
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = cColor.R;
        buffer[1] = cColor.G;
        buffer[2] = cColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x49, OutBufferSize, ref buffer[0]);

    }

    public static int ReadCommand69()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x45, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand69(int iValue)
    {
        byte[] buffer = BitConverter.GetBytes(iValue);
        EcAccess.InvokeCommandByteRef(0x02, 0x45, 1, ref buffer[0]);

    }

    /// <summary>
    /// Reads the usual RGB triple but also prints it to the console; the WPF Color.ToString output
    /// uses the #AARRGGBB hex form.
    /// </summary>
    public static Color ReadColor57()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x39, itemp, ref buffer[0]);
        Console.WriteLine("PowerOIW Get color:" + Color.FromRgb(buffer[0], buffer[1], buffer[2]).ToString());
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    /// <summary>
    /// The console line is printed before the write, so it appears even when the library cannot be
    /// loaded.
    /// </summary>
    public static void WriteColor57(Color oTColor)
    {
        Console.WriteLine("PowerOIW Set color" + oTColor.ToString());
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = oTColor.R;
        buffer[1] = oTColor.G;
        buffer[2] = oTColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x39, OutBufferSize, ref buffer[0]);

    }

    public static int ReadCommand56()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x38, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand56(int oTemp)
    {
        byte[] buffer = BitConverter.GetBytes(oTemp);
        EcAccess.InvokeCommandByteRef(0x02, 0x38, 1, ref buffer[0]);

    }

    public static Color ReadColor77()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x4d, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    public static void WriteColor77(Color oIColor)
    {
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = oIColor.R;
        buffer[1] = oIColor.G;
        buffer[2] = oIColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x4d, OutBufferSize, ref buffer[0]);

    }

    public static int ReadCommand76()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x4c, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand76(int oTemp)
    {
        byte[] buffer = BitConverter.GetBytes(oTemp);
        EcAccess.InvokeCommandByteRef(0x02, 0x4c, 1, ref buffer[0]);

    }

    public static Color ReadColor49()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x31, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    public static void WriteColor49(Color wTColor)
    {
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = wTColor.R;
        buffer[1] = wTColor.G;
        buffer[2] = wTColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x31, OutBufferSize, ref buffer[0]);

    }

    public static int ReadCommand48()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x30, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand48(int iEnabled)
    {
        byte[] buffer = BitConverter.GetBytes(iEnabled);
        EcAccess.InvokeCommandByteRef(0x02, 0x30, 1, ref buffer[0]);

    }

    public static Color ReadColor42()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x2a, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    public static void WriteColor42(Color gColor)
    {
        int outputBufferSize = 0x3;
        byte[] buffer = new byte[outputBufferSize];
        buffer[0] = gColor.R;
        buffer[1] = gColor.G;
        buffer[2] = gColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x2a, outputBufferSize, ref buffer[0]);

    }

    public static int ReadCommand41()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x29, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand41(int iEnabled)
    {
        byte[] buffer = BitConverter.GetBytes(iEnabled);
        EcAccess.InvokeCommandByteRef(0x02, 0x29, 1, ref buffer[0]);

    }

    public static Color ReadColor61()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x3d, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    public static void WriteColor61(Color sColor)
    {
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = sColor.R;
        buffer[1] = sColor.G;
        buffer[2] = sColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x3d, OutBufferSize, ref buffer[0]);

    }

    public static int ReadCommand60()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x3c, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand60(int iSpeed)
    {
        byte[] buffer = BitConverter.GetBytes(iSpeed);
        EcAccess.InvokeCommandByteRef(0x02, 0x3c, 1, ref buffer[0]);

    }

    public static Color ReadColor45()
    {
        int itemp = 3;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x2d, itemp, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);
    }

    public static void WriteColor45(Color cTColor)
    {
        int OutBufferSize = 0x3;
        byte[] buffer = new byte[OutBufferSize];
        buffer[0] = cTColor.R;
        buffer[1] = cTColor.G;
        buffer[2] = cTColor.B;
        EcAccess.InvokeCommandByteRef(0x02, 0x2d, OutBufferSize, ref buffer[0]);

    }

    public static int ReadCommand33()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x02, 0x21, itemp, ref buffer[0]);
        return buffer[0];
    }

    public static void WriteCommand33(int iEnabled)
    {
        byte[] buffer = BitConverter.GetBytes(iEnabled);
        EcAccess.InvokeCommandByteRef(0x02, 0x21, 1, ref buffer[0]);

    }

    /// <summary>
    /// Writes 384 (0x180) zero bytes starting at offset pair (0x02, 0x80), that is offsets 0x280 to
    /// 0x3FF when the pair is read as high and low byte. A new byte array is already zero-filled.
    /// </summary>
    public static void ClearBlock128()
    {
        byte[] buffer = new byte[384];
        EcAccess.InvokeCommandByteRef(0x02, 0x80, 0x180, ref buffer[0]);
    }

    /// <summary>
    /// Computes an offset from a row index and a column x: base 0x280, 0x40 bytes per row, three
    /// bytes per column, plus one extra byte after each group of five columns. For index 1 and x 7
    /// that is 640 + 64 + 21 + 1 = 726, which splits into h 2 and l 214 and is read as an RGB
    /// triple.
    /// </summary>
    public static Color ReadColorAt(int index, int x)
    {
        var iAddr = 0x280 + index * 0x40 + x * 0x3 + x / 5;
        // Division and remainder by 256 give the high and low byte, the same two arguments the
        // fixed-offset helpers fill with 0x02 and a register number. Offsets from 0x280 to 0x3FF
        // therefore fall inside the range covered by ClearBlock128, ReadBlock128 and
        // WriteBlock128.
        var h = iAddr / 256;
        var l = iAddr % 256;
        int iSize = 0x3;
        byte[] buffer = new byte[iSize];
        EcAccess.InvokeIntIntByteRef(h, l, iSize, ref buffer[0]);
        return Color.FromRgb(buffer[0], buffer[1], buffer[2]);

    }

    /// <summary>
    /// Uses the same offset formula as ReadColorAt, so a colour written at (index, x) reads back
    /// from the same place; only R, G and B are sent.
    /// </summary>
    public static void WriteColorAt(int index, int x, Color c)
    {
        var iAddr = 0x280 + index * 0x40 + x * 0x3 + x / 5;
        var h = iAddr / 256;
        var l = iAddr % 256;
        int iSize = 0x3;
        byte[] buffer = new byte[iSize];
        buffer[0] = c.R;
        buffer[1] = c.G;
        buffer[2] = c.B;
        EcAccess.InvokeCommandByteRef(h, l, iSize, ref buffer[0]);


    }

    /// <summary>
    /// Fills 384 bytes starting at c from offset pair (0x02, 0x80). c must be the first element of
    /// an array of at least 384 bytes, because the native side writes that many from there.
    /// </summary>
    public static void ReadBlock128(ref byte c)
    {
        EcAccess.InvokeIntIntByteRef(0x02, 0x80, 0x180, ref c);
    }

    /// <summary>
    /// Sends 384 bytes starting at c to the same range. A buffer filled by ReadBlock128 can be
    /// edited and written back whole.
    /// </summary>
    public static void WriteBlock128(ref byte c)
    {
        EcAccess.InvokeCommandByteRef(0x02, 0x80, 0x180, ref c);
    }

    /// <summary>
    /// Calls InvokeIntRef with command 0x60 and tests bit 8 of the returned int, so 0x0100 gives
    /// true and 0x00FF gives false. input starts at 0, so a failed load reports false.
    /// </summary>
    public static bool ReadWirelessFlag()
    {
        int input = 0x00;

        EcAccess.InvokeIntRef(0x60, ref input);

        bool realRet = false;
        var ret = (((input >> 8) & 0x01));
        realRet = ret.Equals(0x01);
        if (realRet) return true;
        else return false;
    }

    /// <summary>
    /// Unlike the other single-byte reads, this one uses offset pair (0x01, 0x02).
    /// </summary>
    public static int ReadCommand2()
    {

        int itemp = 1;
        byte[] buffer = new byte[itemp];
        EcAccess.InvokeIntIntByteRef(0x01, 0x02, itemp, ref buffer[0]);
        return buffer[0];
    }

    /// <summary>
    /// Casts straight to byte instead of using BitConverter, so the low 8 bits are sent whatever
    /// the machine byte order; 257 sends 1.
    /// </summary>
    public static void WriteCommand8(int iEnabled)
    {
        byte[] buffer = new byte[1];
        buffer[0] = ((byte)iEnabled);
        EcAccess.InvokeCommandByteRef(0x02, 0x08, 0x01, ref buffer[0]);
    }

    /// <summary>
    /// Sends command 0x04 with a 256-byte request whose first byte is 0x0C, then builds two 12-bit
    /// values from the reply. The first is the high nibble of byte 0x44 above byte 0x42, the second
    /// the low nibble of byte 0x44 above byte 0x43. Their diagonal divided by 25.4, the millimetres
    /// in an inch, is returned. When the first value is 0, including when the call fails and the
    /// reply stays zeroed, the result is 15.5.
    /// </summary>
    public static double ReadScreenSizeInches()
    {
        byte[] buffer = new byte[256];
        byte[] inBuffer = new byte[256];
        int iEventLogEntryCount = 0x00;
        int iEventFullEntryCount = 0x00;

        buffer[0] = 0x0C;
        EcAccess.TryInvokeBuffer(0x04, buffer, ref inBuffer);

        // Example: byte 0x42 = 0x58, byte 0x43 = 0xC2 and byte 0x44 = 0x10 give 0x100 + 0x58 = 344
        // and 0x000 + 0xC2 = 194. sqrt(344 squared + 194 squared) is about 394.93, and divided by
        // 25.4 that is about 15.55.
        iEventLogEntryCount = ((inBuffer[0x44] & 0xF0) << 4) + inBuffer[0x42];
        iEventFullEntryCount = ((inBuffer[0x44] & 0x0F) << 8) + inBuffer[0x43];
        double iexpectValue = 15.5;
        if (iEventLogEntryCount != 0x00)
        {
            iexpectValue = Math.Sqrt(Math.Pow(iEventLogEntryCount, 2) + Math.Pow(iEventFullEntryCount, 2)) / 25.4;
        }
        // "f1" rounds to one decimal only in the log text; the returned double keeps full
        // precision.
        DebugLog.Debug("Current Battery Life Expectancy is:" + iexpectValue.ToString("f1"));
        return iexpectValue;
    }
}

/// <summary>
/// Writes single entries to two Windows event logs whose names come from Globle. Each method
/// returns without writing when its log does not exist, and otherwise uses a short-lived EventLog
/// that the using block disposes.
/// </summary>
sealed class EventLogWriter
{
    public static void WriteEventLog(string data)
    {

        // Returning early means machines without this log get no entry and no error.
        if (!EventLog.Exists(Globle.G15xxSDKEventAppName))
        {
            return;
        }
        using (var log = new EventLog())
        {
            log.Source = Globle.G15xxSDKEventAppSourceName;
            log.Log = Globle.G15xxSDKEventAppName;
            log.WriteEntry(data);
        }
    }

    /// <summary>
    /// Same steps as WriteEventLog, aimed at the service log and its source.
    /// </summary>
    public static void WriteSecondaryEventLog(string data)
    {

        if (!EventLog.Exists(Globle.G15xxSDKEventServiceAppName))
        {
            return;
        }
        using (var log = new EventLog())
        {
            log.Source = Globle.G15xxSDKEventServiceName;
            log.Log = Globle.G15xxSDKEventServiceAppName;
            log.WriteEntry(data);
        }

    }
}
