using System;
using System.Collections.Generic;

namespace torveNex.ConfigManager.Configs
{
    /// <summary>
    /// AMD X3D双CCD进程白名单项
    /// </summary>
    public class AMDX3DCCDWhitelistItem
    {
        /// <summary>
        /// 进程名
        /// </summary>
        public string ProcessName { get; set; }

        /// <summary>
        /// 添加时间
        /// </summary>
        public DateTime AddedTime { get; set; }
    }

    /// <summary>
    /// AMD X3D双CCD进程配置
    /// </summary>
    public class AMDX3DCCDProcessConfig:IConfig
    {
        /// <summary>
        /// 白名单项列表
        /// </summary>
        public List<AMDX3DCCDWhitelistItem> WhitelistItems { get; set; } = new List<AMDX3DCCDWhitelistItem>();

        /// <summary>
        /// 应用启动时是否自动应用白名单CCD设置
        /// </summary>
        public bool AutoApplyWhitelistCcdOnStartup { get; set; } = false;

    }
}
