/*
 * Mutable per-process record holding selection, whitelist, memory, CCD status and affinity fields,
 * with no logic of its own.
 */
namespace evreNia.AMDX3DCCD
{
    public class ProcessInfo
    {
        public int Pid { get; set; }
        public string Name { get; set; }
        public bool IsSelected { get; set; }
        public bool IsWhitelisted { get; set; }
        public long MemoryMB { get; set; }
        public string CcdStatus { get; set; }
        public long AffinityMask { get; set; }
    }
}
