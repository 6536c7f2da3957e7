/*
 * GPU load as a whole-number percentage stored in an unsigned integer.
 */
namespace evreNia.Notebook.Contracts.Model
{
    public class GpuUsageSnapshot
    {
        public uint UsagePercent { get; set; }
    }
}
