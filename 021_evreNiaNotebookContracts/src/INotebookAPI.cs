using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 笔记本电脑平台API
    /// </summary>
    public interface INotebookAPI : IDisposable
    {
        /// <summary>
        /// 电源控制
        /// </summary>
        IPowerControl PowerControl { get; }

        /// <summary>
        /// OSD 控制
        /// </summary>
        IOSDControl OSDControl { get; }

        /// <summary>
        /// 硬件静态信息
        /// </summary>
        HardwareStaticInfo HardwareStaticInfo { get; set; }

        /// <summary>
        /// 加载标志
        /// </summary>
        bool Loaded { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        void Load();

        /// <summary>
        /// 获取运行状态
        /// </summary>
        NotebookState GetNotebookState();

        /// <summary>
        /// 应用运行态
        /// </summary>
        void Apply(NotebookState state);

        /// <summary>
        /// 所支持的功能
        /// </summary>
        NotebookCapabilities GetNotebookCapabilities();

        /// <summary>
        /// Notebook 配置状态变化事件
        /// </summary>
        event EventHandler<NotebookConfig> OnNotebookStateChanged;

        /// <summary>
        /// 硬件监控数据变化事件
        /// </summary>
        event EventHandler<NotebookHwInfo> OnHardwareMonitorChanged;
    }
}
