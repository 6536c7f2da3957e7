/*
 * Node in a hardware tree: each entry holds child entries, a parent link and its own sensors.
 */
using System.Collections.Generic;

namespace torveNex.Contracts.Hardware
{
    public interface IHardwareEntry
    {
        string Name { get; set; }
        string Identifier { get; }

        HardwareEntryType HardwareType { get; }

        List<IHardwareEntry> SubHardware { get; }

        IHardwareEntry Parent { get; }

        List<ISensorEntry> SensorEntries { get; } 
    }
}
