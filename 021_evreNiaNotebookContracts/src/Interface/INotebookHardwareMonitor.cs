using evreNia.Notebook.Contracts.Enum;
using evreNia.Notebook.Contracts.Model;


namespace evreNia.Notebook.Contracts.Interface
{
    /// <summary>
    /// 笔记本硬件状态监控
    /// </summary>
    public interface INotebookHardwareMonitor
    {
        /// <summary>
        /// 状态监控字段
        /// </summary>
        EnumMonitorFields EnumMonitorFields { get; set; }

        /// <summary>
        /// 状态监控变化
        /// </summary>
        event System.Action<NotebookHardwareInfo> OnHardwareMonitorRefreshed;

        /// <summary>
        /// 停止监控
        /// </summary>
        void StopMonitor();

        /// <summary>
        /// 开始监控
        /// </summary>
        void StartMonitor();

        /// <summary>
        /// 设置监控间隔ms
        /// </summary>
        /// <param name="intervalMs"></param>
        void SetMonitorInterval(System.Int32 intervalMs);

        /// <summary>
        /// 获取硬件状态信息
        /// </summary>
        /// <returns></returns>
        NotebookHardwareInfo GetHardwareMonitorInfo();
    }
}
