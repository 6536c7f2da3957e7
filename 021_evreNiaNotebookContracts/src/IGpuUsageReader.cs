using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 独立GPU占用率读取接口（供平台层注入并生命周期管理）
    /// </summary>
    public interface IGpuUsageReader : IDisposable
    {
        /// <summary>尝试初始化（寻找引擎并打开会话）</summary>
        bool TryInitialize();

        /// <summary>引擎是否成功初始化</summary>
        bool IsInitialized { get; }

        /// <summary>拉取最新独显利用率（0-100），获取失败返回 null</summary>
        uint? TryGetDuty();
    }
}
