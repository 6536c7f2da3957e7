using torveNex.Contracts.Hardware;

namespace torveNex.Hardware
{
    /// <summary>
    /// One reading of a HardwareEntry, identified as "group/type/index".
    /// </summary>
    public class SensorEntry : ISensorEntry
    {
        public SensorEntry(IHardwareEntry hardwareEntry, SensorEntryType sensorType, int index, string name, float? value, float maximum)
        {
            HardwareEntry = hardwareEntry;
            SensorType = sensorType;
            Index = index;
            Name = name;
            Value = value;
            Maximum = maximum;
            Identifier = $"{hardwareEntry.Identifier}/{sensorType.ToString().ToLower()}/{index}";
        }

        public IHardwareEntry HardwareEntry { get; }
        public SensorEntryType SensorType { get; }
        public string Identifier { get; }
        public string Name { get; set; }
        public int Index { get; }
        public float? Value { get; }
        public float Maximum { get; }
        public float Minimum { get; }
    }
}
