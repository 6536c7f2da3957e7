/*
 * Whether the machine runs on AC power, plus the battery level as a signed integer.
 */
namespace evreNia.Notebook.Contracts.Model
{
    public class PowerStateInfo
    {
        public bool IsOnAC { get; set; }

        public int BatteryLevel { get; set; }
    }
}
