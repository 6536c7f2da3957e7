/*
 * Defines the managed-side CPU settings and readings. EcoMode values go to the native eco-mode
 * setter, and OCMode bit flags are cast from the native mode field. CpuParameters is the snapshot
 * that RefreshCPUParameters fills from the native structure and keeps as the wrapper's current
 * value.
 */
using System;

namespace evreNia.MBoard.Overclock.AMD;

public enum EcoMode : int
{
    Disable = 0,
    _65W = 1,
    _105W = 2
}

/// <summary>
/// Each member is a distinct single bit (1, 2, 4 up to 64), so values combine with bitwise OR; for
/// example, a raw native value of 5 reads as Auto | PBOMode.
/// </summary>
[Flags]
public enum OCMode : uint
{
    None = 0b0,
    Auto = 0b00_0001,
    Manual = 0b00_0010,
    PBOMode = 0b000_0100,
    AutoOverclocking = 0b0000_1000,
    EcoMode65W = 0b0001_0000,
    EcoMode105W = 0b0010_0000,
    Default_IRM = 0b0100_0000
}

public class CpuParameters
{
    public OCMode Mode { get; set; }
    /// <summary>
    /// The arrays start empty rather than null, so readers can take Length even when the native
    /// side reported no per-core data.
    /// </summary>
    public double[] Frequencies { get; set; } = Array.Empty<double>();
    public double[] CurrentFrequencies { get; set; } = Array.Empty<double>();
    public bool[] CoreActive { get; set; } = Array.Empty<bool>();
    public double PeakCoreVoltage { get; set; }
    public double PeakCoreVoltage_1 { get; set; }
    public double SocVoltage { get; set; }
    public double Temperature { get; set; }
    public double AvgCoreVoltage { get; set; }
    public double AvgCoreVoltage_1 { get; set; }
    public double PeakSpeed { get; set; }
    public float PPTLimit { get; set; }
    public float PPTValue { get; set; }
    public float TDCLimit_VDD { get; set; }
    public float TDCValue_VDD { get; set; }
    public float TDCValue_VDD1 { get; set; }
    public float EDCLimit_VDD { get; set; }
    public float EDCValue_VDD { get; set; }
    public float EDCValue_VDD1 { get; set; }
    public float CHTCLimit { get; set; }
    public float FCLKP0Freq { get; set; }
    public float CCLKFmax { get; set; }
    public float TDCLimit_SOC { get; set; }
    public float TDCValue_SOC { get; set; }
    public float EDCLimit_SOC { get; set; }
    public float EDCValue_SOC { get; set; }
    public float VDDCR_VDDPower { get; set; }
    public float VDDCR_SOCPower { get; set; }
}
