// Stand-in for the notebook ACPI helper that reads the per-key lighting settings kept by the firmware:
// a machine set to ripple mode (5) with a red ripple, green Fn highlight and blue fade, and no per-key layout marker.
using System.Drawing;

public static class InsydeAcpiProt
{
    public static int ReadAcpiMode() => 5;
    public static Color ReadAcpiRippleColor() => Color.FromArgb(255, 0, 0);
    public static int ReadAcpiRippleStatus() => 1;
    public static Color ReadAcpiFnColor() => Color.FromArgb(0, 255, 0);
    public static Color ReadAcpiFadeColor() => Color.FromArgb(0, 0, 255);
    public static int ReadAcpiFadeStatus() => 1;

    /// <summary>Fills the caller's 256-byte buffer with the DCHU data block at the address; the stand-in's blocks are all zero.</summary>
    public static unsafe int GetDCHU_Data_Buffer(int address, ref byte data)
    {
        fixed (byte* p = &data)
            for (int i = 0; i < 256; i++) p[i] = 0;
        return 0;
    }
}
