namespace evreNia.Contracts.ProcessMonitor
{
    /// <summary>
    /// The units of cpuTime and memoryUsage are not fixed by this struct.
    /// </summary>
    public struct ProcessMonitorData
    {
        public string ProcessName;

        /// <summary>
        /// CPU时间占用
        /// </summary>
        public double cpuTime;

        /// <summary>
        /// 内存使用
        /// </summary>
        public long memoryUsage;
    }
}
