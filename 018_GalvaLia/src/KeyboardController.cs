/*
 * Keeps a cached copy of a per-key RGB keyboard's lighting settings and pushes changes to hardware
 * through two paths: EcAccess read and write calls for stored settings, and the native
 * SetLEDStatus and GetLedData calls for live lighting. While isSyncMode is on, each setter only
 * updates its field; LoadSettings uses this to mirror device values. Otherwise a setter writes
 * through EcAccess, logs the old and new value through RecordChange, and then updates the field.
 * InitializeDevice writes defaults and LoadSettings reads them back, and either one runs the
 * one-time native init and firmware read. RunCurrentEffect branches on the value stored by
 * SetSpeed to an Apply method, which updates the cached fields, sends a SetLEDStatus command and,
 * in most cases, refreshes the brightness timer.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

/*
    Perkey RGB keyboard
*/
internal sealed class PerKeyController : GalvaLia.BaseKB
{
    // Property
    public Color Wmi13Color;    // WMI13 default color
    /// <summary>
    /// Set only by ReadFirmwareInfo, and only when both version bytes are ASCII digits; otherwise
    /// it stays null.
    /// </summary>
    public String FirmwareVersion;
    /// <summary>
    /// Filled under the same digit check as FirmwareVersion; config bytes from the first 36 onward
    /// are zeroed first, so the text can end in NUL characters.
    /// </summary>
    public String ConfigText;

    // DLL import
    [DllImport("GarneliaPerkeyApi.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr InitPerkeyIo();

    /// <summary>
    /// Call sites pass a command number first, such as 1 in SendColorCommand and 9 in
    /// SetDisplayTimer, followed by four bytes whose meaning depends on that number.
    /// </summary>
    [DllImport("GarneliaPerkeyApi.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetLEDStatus(byte Index, byte R, byte G, byte B, byte Priority);

    /// <summary>
    /// ReadFirmwareInfo always passes Index 17, picks the data with R (4 version, 5 to 7 config, 16
    /// flags) and passes the array length as size; the int result is never used here.
    /// </summary>
    [DllImport("GarneliaPerkeyApi.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetLedData(byte Index, byte R, byte[] data, byte size);

    // For init function
    private bool isSyncMode = false;
    /// <summary>
    /// Shared by InitializeDevice and LoadSettings so that InitPerkeyIo and ReadFirmwareInfo run
    /// only once, whichever of the two is called first.
    /// </summary>
    private bool InitFunctionWasCall = false;
    /// <summary>
    /// Set by InitializeDevice from EcAccess.ReadWirelessFlag; Wmi13Color is meaningful only while
    /// this is true.
    /// </summary>
    public bool hasWmi13Support = false;
    /// <summary>
    /// Only ever set to true, by ReadFirmwareInfo from bit 0 of the flags read; it must be set
    /// before InitializeDevice picks its default speed and pattern.
    /// </summary>
    public bool hasExtendedMode = false;

    // For user mode control functions
    private int effectMode = 0;
    /// <summary>
    /// Level 1 to 4, turned into seconds by ApplyBrightnessLevel and kept in that range by
    /// IncreaseBrightness and DecreaseBrightness.
    /// </summary>
    private int brightness = 0;
    private int direction = 0;
    /// <summary>
    /// Holds the effect number, 0 to 13, that RunCurrentEffect switches on; every Apply method sets
    /// it.
    /// </summary>
    private int speed = 0;
    /// <summary>
    /// All colour fields start as (0,0,255) to match the defaults InitializeDevice writes, except
    /// waveColor, whose device default InitializeDevice writes as red.
    /// </summary>
    private Color effectColor = Color.FromRgb(0, 0, 255);
    /// <summary>
    /// Values below 8 select ApplyPatternIndex and 8 to 15 select ApplyKeyColor in effect 7.
    /// </summary>
    private int pattern = 0;
    private int density = 0;
    private Color primaryColor = Color.FromRgb(0, 0, 255);
    /// <summary>
    /// Used as a 0 or 1 flag by effect 1; 1 means the primary colour is active. intensity, offset
    /// and phase play the same role for effects 8, 2 and 9.
    /// </summary>
    private int angle = 0;
    private Color secondaryColor = Color.FromRgb(0, 0, 255);
    private Color tertiaryColor = Color.FromRgb(0, 0, 255);
    private int intensity = 0;
    private Color reactColor = Color.FromRgb(0, 0, 255);
    private int offset = 0;
    private Color accentColor = Color.FromRgb(0, 0, 255);
    private int phase = 0;
    private Color highlightColor = Color.FromRgb(0, 0, 255);
    /// <summary>
    /// Picks one of four variants, 0 to 3, of effect 5; layer picks 0 or 1 for effect 13, and
    /// sensitivity splits 0 to 3 and 4 to 7 for effect 10.
    /// </summary>
    private int ratio = 0;
    private Color shiftColor = Color.FromRgb(0, 0, 255);
    private int layer = 0;
    private Color backColor = Color.FromRgb(0, 0, 255);
    private int sensitivity = 0;
    private Color waveColor = Color.FromRgb(0, 0, 255);
    /// <summary>
    /// Public, so assigning it directly bypasses SetProfileIndex and sends nothing to the device.
    /// </summary>
    public int profileIndex = 0;

    /// <summary>
    /// Returns the cached value without reading the device; SyncEffectMode refreshes it from
    /// EcAccess.
    /// </summary>
    public int GetEffectMode()
    {
        return effectMode;
    }

    /// <summary>
    /// Unlike the other setters it has no unchanged-value check, so every call outside sync mode
    /// writes command 80 and logs, including the SetEffectMode(1) in IncreaseBrightness and
    /// DecreaseBrightness.
    /// </summary>
    public void SetEffectMode(int status)
    {
        if (isSyncMode == true)
        {
            // for update status
            effectMode = status;
        }
        else
        {
            // Send cmd
            EcAccess.WriteCommand80(status);
            // RecordChange needs the old value as its first argument, so it must run before the
            // field is overwritten on the next line.
            this.RecordChange(effectMode, status, StringCache.cn(1642249871));
            // for update status
            effectMode = status;
        }
    }

    public int GetBrightness()
    {
        return brightness;
    }

    /// <summary>
    /// Writes command 35; ReadCommand35 reads the same setting back in LoadSettings and
    /// SyncBrightness.
    /// </summary>
    public void SetBrightness(int status)
    {

        // A repeated value returns here with no EcAccess write, no log line and no 30 ms pause
        // from RecordChange; the other setters follow the same rule.
        if (brightness.Equals(status))
        {
            // The value has no change, return.
            return;
        }

        // In sync mode the value came from the device, so writing it back and logging it is
        // skipped.
        if (isSyncMode == true)
        {
            // for update status
            brightness = status;
        }
        else
        {
            // Send cmd
            EcAccess.WriteCommand35(status);
            this.RecordChange(brightness, status, StringCache.cn(1642249874));
            // for update status
            brightness = status;
        }
    }

    public int GetDirection()
    {
        return direction;
    }

    /// <summary>
    /// Writes command 34; the stored direction is also sent as the second timer byte by
    /// SetDisplayTimer.
    /// </summary>
    public void SetDirection(int status)
    {

        if (direction.Equals(status))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            direction = status;
        }
        else
        {
            // Send cmd
            EcAccess.WriteCommand34(status);
            this.RecordChange(direction, status, StringCache.cn(1642250081));
            // for update status
            direction = status;
        }
    }

    public int GetSpeed()
    {
        return speed;
    }

    /// <summary>
    /// Writes command 32. Because of the unchanged check, re-applying the effect that is already
    /// current does not resend it.
    /// </summary>
    public void SetSpeed(int status)
    {

        if (speed.Equals(status))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            speed = status;
        }
        else
        {
            // Send cmd
            EcAccess.WriteCommand32(status);
            this.RecordChange(speed, status, StringCache.cn(1642250101));
            // for update status
            speed = status;
        }
    }

    public Color GetEffectColor()
    {
        return effectColor;
    }

    /// <summary>
    /// Writes colour 66; the whole Color value is compared, so any channel difference counts as a
    /// change.
    /// </summary>
    public void SetEffectColor(Color val)
    {

        if (effectColor.Equals(val))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            effectColor = val;
        }
        else
        {
            // Send cmd
            EcAccess.WriteColor66(val);
            this.RecordChange(effectColor, val, StringCache.cn(1642250106));
            // for update status
            effectColor = val;
        }
    }

    public int GetPattern()
    {
        return pattern;
    }

    /// <summary>
    /// Writes command 64; InitializeDevice writes 3 here when extended mode is present.
    /// </summary>
    public void SetPattern(int status)
    {

        if (pattern.Equals(status))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            pattern = status;
        }
        else
        {
            // Send cmd
            EcAccess.WriteCommand64(status);
            this.RecordChange(pattern, status, StringCache.cn(1642250058));
            // for update status
            pattern = status;
        }
    }

    public int GetDensity()
    {
        return density;
    }

    /// <summary>
    /// Writes command 65.
    /// </summary>
    public void SetDensity(int status)
    {

        if (density.Equals(status))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            density = status;
        }
        else
        {
            // Send cmd
            EcAccess.WriteCommand65(status);
            this.RecordChange(density, status, StringCache.cn(1642250073));
            // for update status
            density = status;
        }
    }

    /// <summary>
    /// Also prints the colour to the console on every read, including the read in RunCurrentEffect
    /// effect 1.
    /// </summary>
    public Color GetPrimaryColor()
    {
        Console.WriteLine(StringCache.cn(1642250024) + primaryColor.ToString());
        return primaryColor;
    }

    /// <summary>
    /// Writes colour 53; the console echo happens only on the non-sync path.
    /// </summary>
    public void SetPrimaryColor(Color val)
    {

        if (primaryColor.Equals(val))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            primaryColor = val;
        }
        else
        {
            // Send cmd
            EcAccess.WriteColor53(val);
            this.RecordChange(primaryColor, val, StringCache.cn(1642249999));
            // for update status
            primaryColor = val;
            Console.WriteLine(StringCache.cn(1642250013) + primaryColor.ToString());
        }
    }

    public int GetAngle()
    {
        return angle;
    }

    /// <summary>
    /// Writes command 52; ApplySingleColorOff and ApplyStaticColor keep it at 0 or 1.
    /// </summary>
    public void SetAngle(int status)
    {

        if (angle.Equals(status))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            angle = status;
        }
        else
        {
            // Send cmd
            EcAccess.WriteCommand52(status);
            this.RecordChange(angle, status, StringCache.cn(1642250239));
            // for update status
            angle = status;
        }
    }

    public Color GetSecondaryColor()
    {
        return secondaryColor;
    }

    /// <summary>
    /// Writes colour 70, the first of the two colours SendDualColor sends.
    /// </summary>
    public void SetSecondaryColor(Color val)
    {

        if (secondaryColor.Equals(val))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            secondaryColor = val;
        }
        else
        {
            // Send cmd
            EcAccess.WriteColor70(val);
            this.RecordChange(secondaryColor, val, StringCache.cn(1642250188));
            // for update status
            secondaryColor = val;
        }
    }

    public Color GetTertiaryColor()
    {
        return tertiaryColor;
    }

    /// <summary>
    /// Writes colour 73, the second colour of SendDualColor.
    /// </summary>
    public void SetTertiaryColor(Color val)
    {

        if (tertiaryColor.Equals(val))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            tertiaryColor = val;
        }
        else
        {
            // Send cmd
            EcAccess.WriteColor73(val);
            this.RecordChange(tertiaryColor, val, StringCache.cn(1642250203));
            // for update status
            tertiaryColor = val;
        }
    }

    public int GetIntensity()
    {
        return intensity;
    }

    /// <summary>
    /// Writes command 69, the on or off flag for effect 8.
    /// </summary>
    public void SetIntensity(int status)
    {

        if (intensity.Equals(status))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            intensity = status;
        }
        else
        {
            // Send cmd
            EcAccess.WriteCommand69(status);
            this.RecordChange(intensity, status, StringCache.cn(1642250154));
            // for update status
            intensity = status;
        }
    }

    /// <summary>
    /// Prints before returning, so each read of the react colour appears in console output.
    /// </summary>
    public Color GetReactColor()
    {
        Console.WriteLine(StringCache.cn(1642250169) + reactColor.ToString());
        return reactColor;
    }

    /// <summary>
    /// The incoming value is printed before the unchanged check, so calls that change nothing still
    /// print.
    /// </summary>
    public void SetReactColor(Color val)
    {
        Console.WriteLine(StringCache.cn(1642250129) + val.ToString());

        if (reactColor.Equals(val))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            reactColor = val;
            Console.WriteLine(StringCache.cn(1642248298) + reactColor.ToString());
        }
        else
        {
            // Send cmd
            EcAccess.WriteColor57(val);
            this.RecordChange(reactColor, val, StringCache.cn(1642248269));
            // for update status
            reactColor = val;
            Console.WriteLine(StringCache.cn(1642248284) + reactColor.ToString());
        }
    }

    public int GetOffset()
    {
        return offset;
    }

    /// <summary>
    /// Writes command 56, the on or off flag for effect 2.
    /// </summary>
    public void SetOffset(int status)
    {

        if (offset.Equals(status))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            offset = status;
        }
        else
        {
            // Send cmd
            EcAccess.WriteCommand56(status);
            this.RecordChange(offset, status, StringCache.cn(1642248240));
            // for update status
            offset = status;
        }
    }

    public Color GetAccentColor()
    {
        return accentColor;
    }

    /// <summary>
    /// Writes colour 77, used by ApplyZoneColor.
    /// </summary>
    public void SetAccentColor(Color val)
    {

        if (accentColor.Equals(val))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            accentColor = val;
        }
        else
        {
            // Send cmd
            EcAccess.WriteColor77(val);
            this.RecordChange(accentColor, val, StringCache.cn(1642248206));
            // for update status
            accentColor = val;
        }
    }

    public int GetPhase()
    {
        return phase;
    }

    /// <summary>
    /// Writes command 76, the on or off flag for effect 9.
    /// </summary>
    public void SetPhase(int status)
    {

        if (phase.Equals(status))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            phase = status;
        }
        else
        {
            // Send cmd
            EcAccess.WriteCommand76(status);
            this.RecordChange(phase, status, StringCache.cn(1642248220));
            // for update status
            phase = status;
        }
    }

    public Color GetHighlightColor()
    {
        return highlightColor;
    }

    /// <summary>
    /// Writes colour 49; ApplyColorCycle and ApplyPulseColor both store their colour here.
    /// </summary>
    public void SetHighlightColor(Color val)
    {

        if (highlightColor.Equals(val))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            highlightColor = val;
        }
        else
        {
            // Send cmd
            EcAccess.WriteColor49(val);
            this.RecordChange(highlightColor, val, StringCache.cn(1642248425));
            // for update status
            highlightColor = val;
        }
    }

    public int GetRatio()
    {
        return ratio;
    }

    /// <summary>
    /// Writes command 48, the variant selector for effect 5.
    /// </summary>
    public void SetRatio(int status)
    {

        if (ratio.Equals(status))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            ratio = status;
        }
        else
        {
            // Send cmd
            EcAccess.WriteCommand48(status);
            this.RecordChange(ratio, status, StringCache.cn(1642248391));
            // for update status
            ratio = status;
        }
    }

    public Color GetShiftColor()
    {
        return shiftColor;
    }

    /// <summary>
    /// Writes colour 42. InitializeDevice writes no default for 42, so this field keeps its value
    /// until LoadSettings or a setter changes it.
    /// </summary>
    public void SetShiftColor(Color val)
    {

        if (shiftColor.Equals(val))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            shiftColor = val;
        }
        else
        {
            // Send cmd
            EcAccess.WriteColor42(val);
            this.RecordChange(shiftColor, val, StringCache.cn(1642248404));
            // for update status
            shiftColor = val;
        }
    }

    public int GetLayer()
    {
        return layer;
    }

    /// <summary>
    /// Writes command 41. Like 42, it gets no default in InitializeDevice.
    /// </summary>
    public void SetLayer(int status)
    {

        if (layer.Equals(status))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            layer = status;
        }
        else
        {
            // Send cmd
            EcAccess.WriteCommand41(status);
            this.RecordChange(layer, status, StringCache.cn(1642248367));
            // for update status
            layer = status;
        }
    }

    public Color GetBackColor()
    {
        return backColor;
    }

    /// <summary>
    /// Writes colour 61, used by ApplyIndexedColor.
    /// </summary>
    public void SetBackColor(Color val)
    {

        if (backColor.Equals(val))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            backColor = val;
        }
        else
        {
            // Send cmd
            EcAccess.WriteColor61(val);
            this.RecordChange(backColor, val, StringCache.cn(1642248377));
            // for update status
            backColor = val;
        }
    }

    public int GetSensitivity()
    {
        return sensitivity;
    }

    /// <summary>
    /// Writes command 60, the index for effect 10.
    /// </summary>
    public void SetSensitivity(int status)
    {

        if (sensitivity.Equals(status))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            sensitivity = status;
        }
        else
        {
            // Send cmd
            EcAccess.WriteCommand60(status);
            this.RecordChange(sensitivity, status, StringCache.cn(1642248328));
            // for update status
            sensitivity = status;
        }
    }

    public Color GetWaveColor()
    {
        return waveColor;
    }

    /// <summary>
    /// Writes colour 45; InitializeDevice's default here is red, not the field's blue.
    /// </summary>
    public void SetWaveColor(Color val)
    {

        if (waveColor.Equals(val))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            waveColor = val;
        }
        else
        {
            // Send cmd
            EcAccess.WriteColor45(val);
            this.RecordChange(waveColor, val, StringCache.cn(1642248550));
            // for update status
            waveColor = val;
        }
    }

    public int GetProfileIndex()
    {
        return profileIndex;
    }

    /// <summary>
    /// Writes command 33.
    /// </summary>
    public void SetProfileIndex(int status)
    {

        if (profileIndex.Equals(status))
        {
            // The value has no change, return.
            return;
        }

        if (isSyncMode == true)
        {
            // for update status
            profileIndex = status;
        }
        else
        {
            // Send cmd
            EcAccess.WriteCommand33(status);
            this.RecordChange(profileIndex, status, StringCache.cn(1642248552));
            // for update status
            profileIndex = status;
            // Choosing profile 1 also logs a sharing-memo entry with segment 12; this happens only
            // outside sync mode.
            if (status.Equals(1))
            {
                UpdateSharingMemo(12);
            }
        }
    }

    // Write default settings to the device
    public void InitializeDevice()
    {
        // Native init and the firmware read must come first, because the hasExtendedMode branch
        // below depends on the flag that ReadFirmwareInfo sets.
        if (!InitFunctionWasCall)
        {
            InitPerkeyIo();
            ReadFirmwareInfo();
            InitFunctionWasCall = true;
        }

        // Defaults go straight to EcAccess, not through the setters, so the cached fields and the
        // RecordChange log do not follow; call LoadSettings afterwards to bring the cache in line.
        EcAccess.WriteCommand80(1);
        EcAccess.WriteCommand35(4);
        EcAccess.WriteCommand34(2);
        EcAccess.WriteCommand33(0);
        EcAccess.ClearBlock128();
        // With extended mode, speed 7 and pattern 3 make RunCurrentEffect run effect 7 and send
        // pattern byte 113+3=116; otherwise speed 0 selects ApplyOffEffect.
        if (hasExtendedMode)
        {
            EcAccess.WriteCommand32(7);
            EcAccess.WriteCommand64(3);
            this.WriteStatus(StringCache.cn(1642248517), StringCache.cn(1642248520));
        }
        else
        {
            EcAccess.WriteCommand32(0);
            EcAccess.WriteCommand64(0);
        }
        EcAccess.WriteColor66(Color.FromRgb(0, 0, 255));
        EcAccess.WriteCommand65(0);
        EcAccess.WriteCommand52(0);
        EcAccess.WriteColor53(Color.FromRgb(0, 0, 255));
        EcAccess.WriteColor70(Color.FromRgb(0, 0, 255));
        EcAccess.WriteColor73(Color.FromRgb(0, 0, 255));
        EcAccess.WriteCommand69(0);
        EcAccess.WriteCommand56(0);
        EcAccess.WriteColor57(Color.FromRgb(0, 0, 255));
        EcAccess.WriteCommand76(0);
        EcAccess.WriteColor77(Color.FromRgb(0, 0, 255));
        EcAccess.WriteCommand48(0);
        EcAccess.WriteColor49(Color.FromRgb(0, 0, 255));
        EcAccess.WriteCommand60(0);
        EcAccess.WriteColor61(Color.FromRgb(0, 0, 255));
        EcAccess.WriteColor45(Color.FromRgb(255, 0, 0));

        // Only when this flag reads true is the WMI13 state reset and its colour read; when false,
        // Wmi13Color keeps whatever it held before.
        if (EcAccess.ReadWirelessFlag())
        {
            ResetWmi13ToDefault();
            hasWmi13Support = true;
            Wmi13Color = ReadWmi13Color();
        }
        else
        {
            hasWmi13Support = false;
        }
    }

    // WMI13 default color
    private Color ReadWmi13Color()
    {
        // The 256-byte buffer is filled by CopyWmi13, and bytes 2, 3 and 4 are taken as R, G and
        // B; bytes 0 and 1 are ignored.
        byte[] data = new byte[256];
        CopyWmi13(ref data);
        return Color.FromRgb(data[2], data[3], data[4]);
    }

    // Load settings stored on the device
    public void LoadSettings()
    {
        // Sync mode makes every setter below only cache the value read. There is no try/finally,
        // so if a read throws, isSyncMode stays true and later setter calls stop writing to the
        // device.
        isSyncMode = true;
        this.SetEffectMode(EcAccess.ReadCommand80());
        SetBrightness(EcAccess.ReadCommand35());
        SetDirection(EcAccess.ReadCommand34());
        SetProfileIndex(EcAccess.ReadCommand33());
        SetSpeed(EcAccess.ReadCommand32());
        this.SetEffectColor(EcAccess.ReadColor66());
        SetPattern(EcAccess.ReadCommand64());
        SetDensity(EcAccess.ReadCommand65());
        SetPrimaryColor(EcAccess.ReadColor53());
        SetAngle(EcAccess.ReadCommand52());
        SetSecondaryColor(EcAccess.ReadColor70());
        SetTertiaryColor(EcAccess.ReadColor73());
        SetIntensity(EcAccess.ReadCommand69());
        SetReactColor(EcAccess.ReadColor57());
        SetOffset(EcAccess.ReadCommand56());
        SetAccentColor(EcAccess.ReadColor77());
        SetPhase(EcAccess.ReadCommand76());
        SetHighlightColor(EcAccess.ReadColor49());
        SetRatio(EcAccess.ReadCommand48());
        SetBackColor(EcAccess.ReadColor61());
        SetSensitivity(EcAccess.ReadCommand60());
        SetProfileIndex(EcAccess.ReadCommand33());
        SetWaveColor(EcAccess.ReadColor45());
        SetShiftColor(EcAccess.ReadColor42());
        SetLayer(EcAccess.ReadCommand41());
        // Must be reset here; otherwise every later setter call would only update the cache.
        isSyncMode = false;

        // Here the one-time native init runs after the settings read, while InitializeDevice runs
        // it before writing.
        if (!InitFunctionWasCall)
        {
            InitPerkeyIo();
            ReadFirmwareInfo();
            InitFunctionWasCall = true;
        }
    }

    // Read firmware version and configuration from the led controller
    private void ReadFirmwareInfo()
    {
        // Two version bytes come from sub-read 4 and are accepted below only if both are ASCII
        // digits.
        byte[] version = new byte[2];
        GetLedData(17, 4, version, Convert.ToByte(version.Length));

        // The 9-byte config is assembled from three 3-byte reads (5, 6, 7) copied to offsets 0, 3
        // and 6, reusing one part buffer.
        byte[] config = new byte[9];
        byte[] part = new byte[3];
        GetLedData(17, 5, part, Convert.ToByte(part.Length));
        Array.Copy(part, 0, config, 0, 3);
        GetLedData(17, 6, part, Convert.ToByte(part.Length));
        Array.Copy(part, 0, config, 3, 3);
        GetLedData(17, 7, part, Convert.ToByte(part.Length));
        Array.Copy(part, 0, config, 6, 3);

        // Clear everything from the end marker on
        int end = Array.IndexOf<byte>(config, Convert.ToByte(36));
        // If the first 36 sits at index 5, bytes 5 to 8 are zeroed. If it sits at index 0, or is
        // absent (IndexOf returns -1), config is left as read.
        if (end > 0)
        {
            for (int i = end; i < config.Length; i++)
            {
                config[i] = 0;
            }
        }

        // The part buffer is reused for the flags read, and only bit 0 of its first byte matters;
        // a clear bit leaves hasExtendedMode unchanged.
        GetLedData(17, 16, part, Convert.ToByte(part.Length));
        if ((part[0] & 1) == 1)
        {
            hasExtendedMode = true;
        }

        // Version bytes 48 and 50 give the text "02" and fill both fields. Any non-digit byte logs
        // a fixed failure status and leaves the fields as they were.
        if (version[0] >= 48 && version[0] <= 57 && version[1] >= 48 && version[1] <= 57)
        {
            FirmwareVersion = Encoding.ASCII.GetString(version);
            ConfigText = Encoding.ASCII.GetString(config);
            this.WriteStatus(StringCache.cn(1642248495), Encoding.ASCII.GetString(version) + StringCache.cn(1642248497) + Encoding.ASCII.GetString(config));
        }
        else
        {
            this.WriteStatus(StringCache.cn(1642248495), StringCache.cn(1642248505));
        }
    }

    //  Get page1 to 6 data
    public void UploadKeyMatrix()
    {

        // Replays a stored key-colour matrix to the live LEDs, one SetLEDStatus call per key that
        // is not black, then reapplies the brightness timer.
        int i, j;
        // Sized for six pages of 64 bytes each.
        byte[] buffer = new byte[384];

        // Page 1 to 6
        EcAccess.ReadBlock128(ref buffer[0]);

        byte keycode = 0;

        for (i = 0; i < 6; i++)
        {
            for (j = 0; j < 20; j++)
            {
                // Each page holds four groups of five keys, 15 colour bytes plus one skipped byte
                // each. For example, page 1, key 7 starts at 64 + 21 + 1 = 86, and the last key,
                // page 5, key 19, ends at byte 382.
                byte R = buffer[(i * 64) + (j * 3) + (j / 5)];
                byte g = buffer[(i * 64) + (j * 3) + (j / 5) + 1];
                byte B = buffer[(i * 64) + (j * 3) + (j / 5) + 2];
                // Keys stored as black are not sent, so those keys keep whatever they currently
                // show.
                if (R.Equals((byte)0) && g.Equals((byte)0) && B.Equals((byte)0))
                {
                    //Skip if represent without save light in current keyno
                    continue;
                }
                Color tmpColor = Color.FromRgb(R, g, B);
                // keycode counter base code
                keycode = Convert.ToByte(i << 5 | j);
                this.SendColorCommand(keycode, tmpColor);
            }
        }

        this.RefreshBrightness();
    }

    /// <summary>
    /// The device value goes through the non-sync setter, so even an unchanged value is written
    /// back and logged, because SetEffectMode has no equality check.
    /// </summary>
    public void SyncEffectMode()
    {
        this.SetEffectMode(EcAccess.ReadCommand80());
    }

    // Convert level to real time sec
    public void ApplyBrightnessLevel()
    {
        // Maps brightness levels 1, 2, 3 and 4 to 2, 4, 6 and 10 seconds, and any other value to
        // 0. For example, level 3 sends a 6-second timer.
        int timeSec = 0;
        switch (GetBrightness())
        {
            case 1:
                timeSec = 2;
                break;

            case 2:
                timeSec = 4;
                break;

            case 3:
                timeSec = 6;
                break;

            case 4:
                timeSec = 10;
                break;

            default:
                timeSec = 0;
                break;
        }

        SetDisplayTimer(timeSec);

    }

    /// <summary>
    /// In effect mode 0 the timer command is zeroed; otherwise it carries the seconds and the
    /// cached direction as its two data bytes.
    /// </summary>
    private void SetDisplayTimer(int timeSec)
    {
        if (GetEffectMode().Equals(0))
        {
            // index=9, keep_time= 0, color(000000)
            SetLEDStatus(9, 0, 0, 0, 0);
        }
        else
        {
            // index=9, keep_time, color(000000)
            SetLEDStatus(9, (byte)timeSec, (byte)GetDirection(), 0, 0);
        }

    }

    /// <summary>
    /// When the device and cache agree, nothing happens; otherwise the read value is written back
    /// through command 35 and logged.
    /// </summary>
    public void SyncBrightness()
    {
        this.SetBrightness(EcAccess.ReadCommand35());
    }

    /// <summary>
    /// The cache is refreshed from the device first and effect mode is forced to 1 so the timer
    /// path applies. The level then drops by one but not below 1: level 3 becomes 2, giving a
    /// 4-second timer.
    /// </summary>
    public void DecreaseBrightness()
    {
        SetBrightness(EcAccess.ReadCommand35());
        this.SetEffectMode(1);
        if (GetBrightness() != 1)
        {
            SetBrightness(GetBrightness() - 1);
        }
        ApplyBrightnessLevel();
    }

    /// <summary>
    /// Mirrors DecreaseBrightness with a ceiling of 4: level 4 stays 4 and keeps a 10-second timer,
    /// while level 2 becomes 3 and gives 6 seconds.
    /// </summary>
    public void IncreaseBrightness()
    {
        SetBrightness(EcAccess.ReadCommand35());
        this.SetEffectMode(1);
        if (GetBrightness() != 4)
        {
            SetBrightness(GetBrightness() + 1);
        }
        ApplyBrightnessLevel();
    }

    /// <summary>
    /// The index is added to a fixed base whose low three bytes are zero, so on a little-endian
    /// machine an index below 256 ends up in the first of the four bytes BitConverter returns. The
    /// same index is then sent as the second SetLEDStatus byte under command 32.
    /// </summary>
    public void WriteProfileCommand(int index)
    {
        byte[] DBUS_index = BitConverter.GetBytes(503316480 + index);
        EcAccess.InvokeBuffer(121, DBUS_index, 4);
        SetLEDStatus(32, (byte)index, 0, 0, 0);
    }

    //User function
    public void RunCurrentEffect()
    {
        // Re-sends the lighting for whatever effect number is cached in speed, using the sub-flags
        // and colours cached for that effect.
        Console.WriteLine("GeSections()=" + GetSpeed().ToString());
        // Speed values with no case apply nothing but still reach the brightness refresh and memo
        // update at the end.
        switch (GetSpeed())
        {
            #region case 0
            case 0:
                {
                    this.ApplyOffEffect();
                    this.StartCompanionApp(false, 0);
                }
                break;
            #endregion

            #region case 1
            case 1:
                {
                    if (GetAngle().Equals(0))
                    {
                        this.ApplySingleColorOff();
                    }
                    else
                    {
                        this.ApplyStaticColor(GetPrimaryColor());
                    }
                    this.StartCompanionApp(false, 0);
                }
                break;
            #endregion

            #region case 2
            case 2:
                {
                    if (GetOffset().Equals(0))
                    {
                        this.ApplyBreathingOff();
                    }
                    else
                    {
                        this.ApplyReactColor(GetReactColor());
                    }
                    this.StartCompanionApp(false, 0);
                }
                break;
            #endregion

            #region case 3
            case 3:
                {
                    this.ApplyRainbowOff();
                    this.StartCompanionApp(false, 0);
                }
                break;
            #endregion

            #region case 4
            case 4:
                {
                    this.ApplyEffectStop();
                    this.StartCompanionApp(false, 0);
                }
                break;
            #endregion

            #region case 5
            case 5:
                {
                    // A ratio outside 0 to 3 applies no variant, but the companion process is
                    // still started.
                    int ratioMode = GetRatio();
                    if (ratioMode == 0)
                    {
                        this.ApplyRandomMode();
                    }
                    else if (ratioMode == 1)
                    {
                        this.ApplyColorCycle(GetHighlightColor());
                    }
                    else if (ratioMode == 2)
                    {
                        this.ApplyColorCycleOff();
                    }
                    else if (ratioMode == 3)
                    {
                        this.ApplyPulseColor(GetHighlightColor());
                    }
                    // Effects 5, 11 and 13 are the only ones that ask StartCompanionApp to launch
                    // its process.
                    this.StartCompanionApp(true, 5);
                    break;
                }
            #endregion

            #region case 6
            case 6:
                {
                    this.ApplyTimedOff();
                    this.StartCompanionApp(false, 0);
                }
                break;
            #endregion

            #region case 7
            case 7:
                {
                    // A negative pattern also goes to ApplyPatternIndex, which stores it but sends
                    // no LED command because of its own 0 to 7 check.
                    if (GetPattern() < 8)
                    {
                        this.ApplyPatternIndex(GetPattern());
                    }
                    else
                    {
                        this.ApplyKeyColor(GetPattern(), GetEffectColor());
                    }
                    this.StartCompanionApp(false, 0);
                    break;
                }
            #endregion

            #region case 8
            case 8:
                {
                    if (GetIntensity().Equals(0))
                    {
                        this.ApplyGradientOff();
                    }
                    else
                    {
                        this.SendDualColor(GetSecondaryColor(), GetTertiaryColor());
                    }
                    this.StartCompanionApp(false, 0);
                    break;
                }
            #endregion

            #region case 9
            case 9:
                {
                    if (GetPhase().Equals(0))
                    {
                        this.ApplyWaveOff();
                    }
                    else
                    {
                        this.ApplyZoneColor(GetAccentColor());
                    }
                    this.StartCompanionApp(false, 0);
                    break;
                }
            #endregion

            #region case 10
            case 10:
                {
                    // Same split as effect 7: indices below 4 have no colour, and 4 to 7 carry the
                    // cached back colour.
                    if (GetSensitivity() < 4)
                    {
                        this.ApplyEffectIndex(GetSensitivity());
                    }
                    else
                    {
                        this.ApplyIndexedColor(GetSensitivity(), GetBackColor());
                    }
                    this.StartCompanionApp(false, 0);
                    break;
                }
            #endregion

            #region case 11
            case 11:
                {
                    this.ApplySweepColor(GetWaveColor());
                    this.StartCompanionApp(true, 11);
                }
                break;
            #endregion

            #region case 12
            // Effect 12 applies nothing here; only the shared refresh and memo update below run.
            case 12:
                {
                    break;
                }
            #endregion

            #region case 13
            case 13:
                {
                    int layerMode = GetLayer();
                    if (layerMode == 0)
                    {
                        this.ApplyPulseOff();
                    }
                    else if (layerMode == 1)
                    {
                        this.ApplyLayerColor(GetShiftColor());
                    }
                    this.StartCompanionApp(true, 13);
                    break;
                }
            #endregion
        }

        // These run after every case. Effects 5, 11 and 13 already call UpdateSharingMemo inside
        // their Apply methods, so for them the memo is logged twice.
        this.RefreshBrightness();
        this.UpdateSharingMemo(GetSpeed());
    }

    /// <summary>
    /// Sends the same command (0, 12) that ApplySweepColor uses.
    /// </summary>
    public void RefreshDevice()
    {
        SetLEDStatus(0, 12, 0, 0, 0);
        // Sleep for set control fail
        System.Threading.Thread.Sleep(100);
    }

    /// <summary>
    /// Only effect mode 1 gets a brightness timer; every other mode zeroes command 9.
    /// </summary>
    public void RefreshBrightness()
    {
        if (this.GetEffectMode().Equals(1))
        {
            ApplyBrightnessLevel();
        }
        else
        {
            SetLEDStatus(9, 0, 0, 0, 0);
        }
    }

    // Modify keybaord led with Indicate key code with HEX color
    public void SendColorCommand(byte KeyIndex, Color KeyColour)
    {
        // Passes 1, the key code and the R, G and B bytes, the same layout used by UploadKeyMatrix
        // and ApplyDefaultKeyColors.
        SetLEDStatus(1,
                   KeyIndex,
                   KeyColour.R, KeyColour.G, KeyColour.B);
    }

    /// <summary>
    /// Stores effect 0 and sends (0, 4). ApplyEffectStop, ApplyRainbowOff and ApplyTimedOff differ
    /// only in their effect number and second byte.
    /// </summary>
    public void ApplyOffEffect()
    {
        SetSpeed(0);
        //Index=0x00, Priority=0x04, R=0, G=0, B=0
        SetLEDStatus(0, 4, 0, 0, 0);
        RefreshBrightness();
    }

    /// <summary>
    /// The index is cached even when it falls outside 0 to 7, but only in-range values reach the
    /// device; for example, index 5 sends 118.
    /// </summary>
    public void ApplyPatternIndex(int index)
    {
        SetPattern(index);
        SetSpeed(7);
        if (index >= 0 && index <= 7)
        {
            SetLEDStatus(21, (byte)(113 + index), 0, 0, 0);
        }
        RefreshBrightness();
    }

    /// <summary>
    /// A black colour is swapped for red before caching. Indices 8 to 15 send 161 to 168; for
    /// example, 8 gives 153+8 = 161.
    /// </summary>
    public void ApplyKeyColor(int index, Color colorTemp)
    {
        if (colorTemp.Equals(Color.FromRgb(0, 0, 0)))
        {
            //default set to red
            colorTemp = Color.FromRgb(255, 0, 0);
        }
        SetPattern(index);
        this.SetEffectColor(colorTemp);
        SetSpeed(7);
        if (index >= 8 && index <= 15)
        {
            SetLEDStatus(21, (byte)(153 + index), colorTemp.R, colorTemp.G, colorTemp.B);
        }
        RefreshBrightness();
    }

    /// <summary>
    /// Clearing the angle flag makes RunCurrentEffect replay this off state for effect 1 instead of
    /// the primary colour.
    /// </summary>
    public void ApplySingleColorOff()
    {
        SetAngle(0);
        SetSpeed(1);
        SetLEDStatus(10, 0, 0, 0, 0);
        RefreshBrightness();
    }

    /// <summary>
    /// The flag is set before the colour is cached, and 170 is the same second byte ApplyReactColor
    /// uses for effect 2.
    /// </summary>
    public void ApplyStaticColor(Color colorTemp)
    {
        if (colorTemp.Equals(Color.FromRgb(0, 0, 0)))
        {
            //default set to red
            colorTemp = Color.FromRgb(255, 0, 0);
        }
        SetAngle(1);
        SetPrimaryColor(colorTemp);
        SetSpeed(1);
        SetLEDStatus(10, 170, colorTemp.R, colorTemp.G, colorTemp.B);
        RefreshBrightness();
    }

    /// <summary>
    /// Sends (0, 10), the same command ApplyGradientOff sends; only the cached effect number
    /// differs.
    /// </summary>
    public void ApplyEffectStop()
    {
        SetSpeed(4);
        SetLEDStatus(0, 10, 0, 0, 0);
        RefreshBrightness();
    }

    /// <summary>
    /// Clears the intensity flag so RunCurrentEffect effect 8 replays this off state.
    /// </summary>
    public void ApplyGradientOff()
    {
        SetIntensity(0);
        SetSpeed(8);
        SetLEDStatus(0, 10, 0, 0, 0);
        RefreshBrightness();
    }

    /// <summary>
    /// Falls back to red only when both colours are black; one black colour alongside a non-black
    /// one is sent as black.
    /// </summary>
    public void SendDualColor(Color colorCtr8, Color colorCtr9)
    {
        if (colorCtr8.Equals(Color.FromRgb(0, 0, 0)) && colorCtr9.Equals(Color.FromRgb(0, 0, 0)))
        {
            //default set to red
            colorCtr8 = Color.FromRgb(255, 0, 0);
            colorCtr9 = Color.FromRgb(255, 0, 0);
        }
        SetIntensity(1);
        SetSecondaryColor(colorCtr8);
        SetTertiaryColor(colorCtr9);
        SetSpeed(8);
        // The two colours go out as two separate writes under command 23, with slots 161 and 162.
        SetLEDStatus(23, 161, colorCtr8.R, colorCtr8.G, colorCtr8.B);
        SetLEDStatus(23, 162, colorCtr9.R, colorCtr9.G, colorCtr9.B);
        RefreshBrightness();
    }

    /// <summary>
    /// Clears the offset flag so RunCurrentEffect effect 2 replays this off state.
    /// </summary>
    public void ApplyBreathingOff()
    {
        SetOffset(0);
        SetSpeed(2);
        SetLEDStatus(11, 0, 0, 0, 0);
        RefreshBrightness();
    }

    /// <summary>
    /// Mirrors ApplyStaticColor with command 11, the offset flag and the react colour, and adds a
    /// console trace of the cached value.
    /// </summary>
    public void ApplyReactColor(Color colorTemp)
    {
        if (colorTemp.Equals(Color.FromRgb(0, 0, 0)))
        {
            //default set to red
            colorTemp = Color.FromRgb(255, 0, 0);
        }
        SetOffset(1);
        SetReactColor(colorTemp);
        Console.WriteLine(StringCache.cn(1642248673) + GetReactColor().ToString());
        SetSpeed(2);
        SetLEDStatus(11, 170, colorTemp.R, colorTemp.G, colorTemp.B);
        RefreshBrightness();
    }

    /// <summary>
    /// Sends (0, 9), the same command ApplyWaveOff sends.
    /// </summary>
    public void ApplyRainbowOff()
    {
        SetSpeed(3);
        SetLEDStatus(0, 9, 0, 0, 0);
        RefreshBrightness();
    }

    /// <summary>
    /// Clears the phase flag so RunCurrentEffect effect 9 replays this off state.
    /// </summary>
    public void ApplyWaveOff()
    {
        SetPhase(0);
        SetSpeed(9);
        SetLEDStatus(0, 9, 0, 0, 0);
        RefreshBrightness();
    }

    /// <summary>
    /// A black colour becomes red, and the colour goes out under command 24, slot 161.
    /// </summary>
    public void ApplyZoneColor(Color colorTemp)
    {
        if (colorTemp.Equals(Color.FromRgb(0, 0, 0)))
        {
            //default set to red
            colorTemp = Color.FromRgb(255, 0, 0);
        }
        SetPhase(1);
        SetAccentColor(colorTemp);
        SetSpeed(9);
        SetLEDStatus(24, 161, colorTemp.R, colorTemp.G, colorTemp.B);
        RefreshBrightness();
    }

    /// <summary>
    /// All effect 5 and 13 methods send the identical (7, 0, 0, 0, 0); the variant is carried only
    /// by the ratio or layer and colour written through EcAccess.
    /// </summary>
    public void ApplyRandomMode()
    {
        SetRatio(0);
        SetSpeed(5);
        SetLEDStatus(7, 0, 0, 0, 0);
        RefreshBrightness();
        UpdateSharingMemo(GetSpeed());
    }

    /// <summary>
    /// Stores variant 1 with its colour in the highlight slot (colour 49).
    /// </summary>
    public void ApplyColorCycle(Color colorTemp)
    {
        if (colorTemp.Equals(Color.FromRgb(0, 0, 0)))
        {
            //default set to red
            colorTemp = Color.FromRgb(255, 0, 0);
        }
        SetRatio(1);
        SetHighlightColor(colorTemp);
        SetSpeed(5);
        SetLEDStatus(7, 0, 0, 0, 0);
        RefreshBrightness();
        UpdateSharingMemo(GetSpeed());
    }

    /// <summary>
    /// Variant 2 caches no colour.
    /// </summary>
    public void ApplyColorCycleOff()
    {
        SetRatio(2);
        SetSpeed(5);
        SetLEDStatus(7, 0, 0, 0, 0);
        RefreshBrightness();
        UpdateSharingMemo(GetSpeed());
    }

    /// <summary>
    /// Writes one colour to both the highlight slot (49) and the shift slot (42).
    /// </summary>
    public void ApplyPulseColor(Color colorTemp)
    {
        if (colorTemp.Equals(Color.FromRgb(0, 0, 0)))
        {
            //default set to red
            colorTemp = Color.FromRgb(255, 0, 0);
        }
        SetRatio(3);
        SetHighlightColor(colorTemp);
        SetShiftColor(colorTemp);
        SetSpeed(5);
        SetLEDStatus(7, 0, 0, 0, 0);
        RefreshBrightness();
        UpdateSharingMemo(GetSpeed());
    }

    /// <summary>
    /// Layer 0 and effect 13 with no colour.
    /// </summary>
    public void ApplyPulseOff()
    {
        SetLayer(0);
        SetSpeed(13);
        SetLEDStatus(7, 0, 0, 0, 0);
        RefreshBrightness();
        UpdateSharingMemo(GetSpeed());
    }

    /// <summary>
    /// Layer 1 with its colour stored in the shift slot (42).
    /// </summary>
    public void ApplyLayerColor(Color colorTemp)
    {
        if (colorTemp.Equals(Color.FromRgb(0, 0, 0)))
        {
            //default set to red
            colorTemp = Color.FromRgb(255, 0, 0);
        }
        SetLayer(1);
        SetShiftColor(colorTemp);
        SetSpeed(13);
        SetLEDStatus(7, 0, 0, 0, 0);
        RefreshBrightness();
        UpdateSharingMemo(GetSpeed());
    }

    /// <summary>
    /// Reads colour 49 into the highlight cache through the non-sync setter, so a differing value
    /// is written back and logged.
    /// </summary>
    public void LoadAngle()
    {
        SetHighlightColor(EcAccess.ReadColor49());
    }

    /// <summary>
    /// Same pattern for command 48 and the ratio cache.
    /// </summary>
    public void LoadRatio()
    {
        SetRatio(EcAccess.ReadCommand48());
    }

    /// <summary>
    /// Stores effect 6 and sends (0, 11).
    /// </summary>
    public void ApplyTimedOff()
    {
        SetSpeed(6);
        SetLEDStatus(0, 11, 0, 0, 0);
        RefreshBrightness();
    }

    /// <summary>
    /// In-range indices send 113 to 116; for example, index 2 sends 115. Other indices are cached
    /// only.
    /// </summary>
    public void ApplyEffectIndex(int index)
    {
        SetSensitivity(index);
        SetSpeed(10);
        if (index >= 0 && index <= 3)
        {
            SetLEDStatus(22, (byte)(113 + index), 0, 0, 0);
        }
        RefreshBrightness();
    }

    /// <summary>
    /// Indices 4 to 7 map to 161 to 164 under command 22; for example, 4 gives 157+4 = 161, the
    /// same first slot ApplyKeyColor reaches.
    /// </summary>
    public void ApplyIndexedColor(int index, Color colorTemp)
    {
        if (colorTemp.Equals(Color.FromRgb(0, 0, 0)))
        {
            //default set to red
            colorTemp = Color.FromRgb(255, 0, 0);
        }
        SetSensitivity(index);
        SetBackColor(colorTemp);
        SetSpeed(10);
        if (index >= 4 && index <= 7)
        {
            SetLEDStatus(22, (byte)(157 + index), colorTemp.R, colorTemp.G, colorTemp.B);
        }
        RefreshBrightness();
    }

    /// <summary>
    /// Unlike the other Apply methods it does not call RefreshBrightness itself; RunCurrentEffect
    /// does that after effect 11.
    /// </summary>
    public void ApplySweepColor(Color colorTemp)
    {
        if (colorTemp.Equals(Color.FromRgb(0, 0, 0)))
        {
            //default set to red
            colorTemp = Color.FromRgb(255, 0, 0);
        }
        SetWaveColor(colorTemp);
        SetSpeed(11);
        SetLEDStatus(0, 12, 0, 0, 0);
        UpdateSharingMemo(GetSpeed());
    }

    /// <summary>
    /// Reads colour 45 into the wave cache through the non-sync setter.
    /// </summary>
    public void LoadPhase()
    {
        SetWaveColor(EcAccess.ReadColor45());
    }

    /// <summary>
    /// Paints 19 fixed key codes red. Using UploadKeyMatrix's encoding, 33 is page 1, key 1 and 162
    /// is page 5, key 2.
    /// </summary>
    public void ApplyDefaultKeyColors()
    {
        //Index=0x01, Priority=0xFF, R=0
        SetLEDStatus(1, 1, 255, 0, 0);
        SetLEDStatus(1, 2, 255, 0, 0);
        SetLEDStatus(1, 3, 255, 0, 0);
        SetLEDStatus(1, 5, 255, 0, 0);
        SetLEDStatus(1, 6, 255, 0, 0);
        SetLEDStatus(1, 7, 255, 0, 0);
        SetLEDStatus(1, 8, 255, 0, 0);
        SetLEDStatus(1, 9, 255, 0, 0);
        SetLEDStatus(1, 10, 255, 0, 0);
        SetLEDStatus(1, 11, 255, 0, 0);
        SetLEDStatus(1, 12, 255, 0, 0);
        SetLEDStatus(1, 33, 255, 0, 0);
        SetLEDStatus(1, 35, 255, 0, 0);
        SetLEDStatus(1, 49, 255, 0, 0);
        SetLEDStatus(1, 50, 255, 0, 0);
        SetLEDStatus(1, 51, 255, 0, 0);
        SetLEDStatus(1, 83, 255, 0, 0);
        SetLEDStatus(1, 115, 255, 0, 0);
        SetLEDStatus(1, 162, 255, 0, 0);
    }

    //Fetch values 
    private string fetchMadeColorName(Color colorSet)
    {
        // Formats a colour as decimal "R,G,B"; red gives "255,0,0".
        return colorSet.R.ToString() + "," + colorSet.G.ToString() + "," + colorSet.B.ToString();
    }

    //Record setting change
    private void RecordChange(int KeyIndex,
                              int R,
                              string segment)
    {
        // Logs "segment,new,0,0$type%&0|segment,{Index:old,Priority:new" under the KeyIndex and R
        // parameter names; for example, old 2 and new 3 log
        // "S,3,0,0$type%&0|S,{Index:2,Priority:3" for segment S.
        StringBuilder stringBuilder = new StringBuilder("");
        stringBuilder.Append(segment + "," + R.ToString());
        stringBuilder.Append(",0,0");
        stringBuilder.Append("$" + GetKBType().ToString() + "%");
        stringBuilder.Append("&0|" + segment + ",{Index:" + KeyIndex.ToString() + ",Priority:" + R.ToString());
        DebugLog.Debug(stringBuilder.ToString());
        // Each logged change blocks the caller for 30 ms, so a chain of changing setters adds 30
        // ms per change; sync-mode loads skip this.
        System.Threading.Thread.Sleep(30);
    }

    //Record setting change
    private void RecordChange(Color colorSet1,
                              Color colorSet2,
                              string segment)
    {
        // Same layout as the int overload, with both colours formatted as "R,G,B" by
        // fetchMadeColorName.
        StringBuilder stringBuilder = new StringBuilder("");
        stringBuilder.Append(segment + "," + fetchMadeColorName(colorSet2));
        stringBuilder.Append(",0,0");
        stringBuilder.Append("$" + GetKBType().ToString() + "%");
        stringBuilder.Append("&0|" + segment + ",{Index:" + fetchMadeColorName(colorSet1) +
                                                                ",Priority:" + fetchMadeColorName(colorSet2));
        DebugLog.Debug(stringBuilder.ToString());
        System.Threading.Thread.Sleep(30);
    }

    //Set device state
    private void WriteStatus(string serName, string serStatus)
    {
        // Logs the first three parts of the RecordChange format without the old and new suffix,
        // then waits 30 ms.
        StringBuilder setDataStatus = new StringBuilder("");

        setDataStatus.Append(serName + "," + serStatus);

        setDataStatus.Append(",0,0");

        setDataStatus.Append("$" + GetKBType().ToString() + "%");

        DebugLog.Debug(setDataStatus.ToString());

        System.Threading.Thread.Sleep(30);
    }

    //Software update to Memo
    private void UpdateSharingMemo(int currentSegment)
    {
        // Logs two cached strings followed by the segment number, echoes the segment to the
        // console and waits 30 ms.
        StringBuilder Seg50 = new StringBuilder(StringCache.cn(1642248698));
        Seg50.Append(StringCache.cn(1642248661) + currentSegment.ToString());
        DebugLog.Debug(Seg50.ToString());
        Console.WriteLine("Update sharing memo=" + currentSegment.ToString());
        System.Threading.Thread.Sleep(30);
    }

    // Control keyboard led
    public void StartCompanionApp(bool functionLock, int currentSegment)
    {
        // Only a true functionLock can launch the process, and only if IsCompanionRunning finds no
        // match; currentSegment is used only in console output.
        if (functionLock)
        {
            if (!IsCompanionRunning())
            {
                // The process runs with no window and no shell, and its standard output is
                // redirected but never read here.
                Process process = new Process();
                process.StartInfo.FileName = StringCache.cn(1642248625);
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.Start();
                Console.WriteLine("Start timer");
            }
            else
            {
                Console.WriteLine("Update sharing memo=" + currentSegment.ToString());
            }
        }
        else
        {
            Console.WriteLine("Control process false");
        }
    }

    public bool IsCompanionRunning()
    {
        // ProcessName has no file extension, and it is compared after lowercasing, so a match
        // requires the cached name to be lowercase and extension-free.
        foreach (Process process in Process.GetProcesses())
        {
            if (process.ProcessName.ToString().ToLower().Equals(StringCache.cn(1642248830)))
            {
                return true;
            }
        }
        return false;
    }
}
