using FreeSql.DataAnnotations;
using System;

namespace torveNex.DB.Model
{
    /// <summary>
    /// This snapshot has the same metrics as GameDataInfo but no FPS and no GameId, so it is not
    /// tied to any session.
    /// </summary>
    public class ComputerDataInfo
    {
        /// <summary>
        /// 数据ID
        /// </summary>
        [Column(IsPrimary = true, IsNullable = false)]
        public string Id { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// 内存使用
        /// </summary>
        public double RAM { get; set; }
        /// <summary>
        /// CPU使用率
        /// </summary>
        public double CPU { get; set; }
        /// <summary>
        /// CPU温度
        /// </summary>
        public double CPUTem { get; set; }

        /// <summary>
        /// GPU使用率
        /// </summary> 
        public double GPU { get; set; }
        /// <summary>
        /// GPU温度
        /// </summary>
        public double GPUTem { get; set; }
        /// <summary>
        /// GPU内存占用
        /// </summary>
        public double GPUMemory { get; set; }
        /// <summary>
        /// 时间
        /// </summary> 
        public String CreateTime { get; set; }
    }
}
