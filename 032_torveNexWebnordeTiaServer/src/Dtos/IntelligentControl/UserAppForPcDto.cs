/*
 * Holds a PC's status snapshot for one user, keyed by UserId and MacAddress: CpuT, GpuT and usage
 * readings kept as strings, running applications as AppDto entries, and hardware settings as
 * ComputerConfigDto name pairs.
 */
using System;
using System.Collections.Generic;

namespace torveNex.Web.nordeTiaServer.Dtos.IntelligentControl
{
    /// <summary>
    /// 用户应用出参（PC端）
    /// </summary>
    public class UserAppDto
    {
        public string UserId { get; set; }

        public string CpuT { get; set; }

        public string GpuT { get; set; }

        public string MemoryUsage { get; set; }

        public string NetworkUsage { get; set; }

        /// <summary>
        /// Starts null, as does ComputerConfigs; nothing here creates either list.
        /// </summary>
        public List<AppDto> Apps { get; set; }

        /// <summary>
        /// A non-nullable DateTime, so an unset value reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime OperateTime { get; set; }

        public string ComputerName { get; set; }

        public List<ComputerConfigDto> ComputerConfigs { get; set; }

        public string MacAddress { get; set; }
    }

    public class AppDto
    {
        public string AppName { get; set; }

        public string AppIcon { get; set; }

        public string ProcessName { get; set; }

        public string CpuUsage { get; set; }

        public string MemoryUsage { get; set; }
    }

    public class ComputerConfigDto
    {
        public string ConfigTypeName { get; set; }

        public string ConfigName { get; set; }
    }
}
