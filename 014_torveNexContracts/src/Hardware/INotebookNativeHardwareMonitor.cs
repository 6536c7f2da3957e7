/*
 * Declares a timer-driven notebook monitor: start, stop, set its millisecond interval, and read
 * current data via GetHardwareInfo.
 */
namespace torveNex.Contracts.Hardware
{
    public interface INotebookNativeHardwareMonitor
    {
        // 启动原生监控定时器
        void StartNativeMonitorTimer();

        // 停止原生监控定时器
        void StopNativeMonitorTimer();

        // 设置原生监控更新间隔
        void SetMonitorInterval(int intervalMs);

        // 获取原生监控数据
        NotebookHardwareInfo GetHardwareInfo();
    }
}
