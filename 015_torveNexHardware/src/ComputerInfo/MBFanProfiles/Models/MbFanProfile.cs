/*
 * Data shapes for one board's fan setup: the board and chip names, header labels and software fan
 * policies keyed by string, the smart-fan standard and chip details.
 */
using evreNia.Contracts.MBFan;
using System.Collections.Generic;

namespace torveNex.Hardware.ComputerInfo.MBFanProfiles.Models;

public class MbFanProfile
{
    public string MBName { get; set; }
    public string ChipName { get; set; }
    /// <summary>
    /// Both dictionaries start empty rather than null, so entries can be added straight away.
    /// </summary>
    public Dictionary<string, string> FanSilkNames { get; set; } = new();
    public Dictionary<string, SoftwareSmartFanPolicy> SoftwareSmartFanPolicies { get; set; } = new();
    public SmartFanStd SmartStd { get; set; }
    public MbSioDetailInfo DetailInfo { get; set; }
}

public class SoftwareSmartFanPolicy
{
    public string FanName { get; set; }
    public string MBoardExtendTempName { get; set; }
    /// <summary>
    /// Every policy created without an explicit value gets 70.
    /// </summary>
    public int FailSafeDuty { get; set; } = 70;
}
