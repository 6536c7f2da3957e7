/*
 * Sensor kinds numbered 0 to 12 in declaration order; Power follows Factor as 9.
 */
namespace torveNex.Contracts.Hardware
{
    public enum SensorEntryType
    {
        Voltage,
        Clock,
        Temperature,
        Load,
        Fan,
        Flow,
        Control,
        Level,
        Factor,

        Power,
        Data,
        SmallData,
        Throughput,
    }
}
