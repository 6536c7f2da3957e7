/*
 * CPU load as a float percentage, plus a frequency in MHz that may be null.
 */
namespace evreNia.Notebook.Contracts.Model
{
    public class CpuUsageSnapshot
    {
        public float UsagePercent { get; set; }

        public float? FrequencyMhz { get; set; }
    }
}
