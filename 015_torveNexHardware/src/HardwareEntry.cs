using torveNex.Contracts.Hardware;
using System.Collections.Generic;

namespace torveNex.Hardware
{
    /// <summary>
    /// One hardware group of a poll (a CPU, a graphics card, the board and its sensor chip, the
    /// memory, a drive) with its sensors, as HardwareMonitor publishes it.
    /// </summary>
    public class HardwareEntry : IHardwareEntry
    {
        public HardwareEntry(string identifier, string name, HardwareEntryType hardwareType, IHardwareEntry parent = null)
        {
            Identifier = identifier;
            Name = name;
            HardwareType = hardwareType;
            Parent = parent;
        }

        public string Name { get; set; }
        public string Identifier { get; }
        public HardwareEntryType HardwareType { get; }
        public List<IHardwareEntry> SubHardware { get; } = new List<IHardwareEntry>();
        public IHardwareEntry Parent { get; }
        public List<ISensorEntry> SensorEntries { get; } = new List<ISensorEntry>();

        /// <summary>
        /// Adds a reading; its identifier is the group's, its type and its index among the group's
        /// sensors of that type, so it stays the same from poll to poll.
        /// </summary>
        public HardwareEntry Add(SensorEntryType type, string name, double value, double maximum)
        {
            int index = SensorEntries.FindAll(s => s.SensorType == type).Count;
            SensorEntries.Add(new SensorEntry(this, type, index, name, (float)value, (float)maximum));
            return this;
        }
    }
}
