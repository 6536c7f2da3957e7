/*
 * Holds the supported auto-off states and the auto-off time spans offered.
 */
using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 灭灯信息
    /// </summary>
    public interface ILEDExCapabilities
    {
       EnumLEDAutoOff SupportedLEDAutoOff { get; set; }
         TimeSpan[] SupportedAutoOffTimeSpans { get; set; }
    }
}
