/*
 * Messages that ProcessMonitorService publishes: an update carries ProcessSnapshot rows and says
 * whether they replace the whole list or only update rows already sent.
 */
using System.Collections.Generic;

namespace evreNia.AMDX3DCCD
{
    public class ProcessMonitorUpdate
    {
        public ProcessMonitorUpdate(bool replaceAll, IReadOnlyList<ProcessSnapshot> processes)
        {
            ReplaceAll = replaceAll;
            // A null list is replaced by an empty one, so Processes is never null.
            Processes = processes ?? new List<ProcessSnapshot>();
        }

        public bool ReplaceAll { get; }
        public IReadOnlyList<ProcessSnapshot> Processes { get; }
    }

    public class ProcessSnapshot
    {
        public int Pid { get; set; }
        public string Name { get; set; }
        public long MemoryMB { get; set; }
        public bool IsWhitelisted { get; set; }
        /// <summary>
        /// Null until the affinity has been read; IsAffinityResolved is then true, and a failed
        /// read stores -1.
        /// </summary>
        public long? AffinityMask { get; set; }
        public string CcdStatus { get; set; }
        public bool IsAffinityResolved { get; set; }
    }
}
