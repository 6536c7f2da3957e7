/*
 * Defines one stored sample of a game's performance, keyed by a database-generated integer and
 * linked to its game by GameId, and three result shapes holding each game's maxima, minima and
 * averages of the same metrics. The three summary shapes are excluded from automatic table
 * creation, so they hold values read from queries rather than rows of their own tables.
 */
using FreeSql.DataAnnotations;
using System;

namespace torveNex.DB.Model
{
    /// <summary>
    /// GameDataId is an identity column, so the database assigns it on insert. FPS is nullable, so
    /// a sample can be stored without a frame-rate value.
    /// </summary>
    public class GameDataInfo
    {
        /// <summary>
        /// 游戏数据ID
        /// </summary>
        [Column(IsIdentity = true, IsPrimary = true, IsNullable = false)]
        public int GameDataId { get; set; }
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
        /// 帧数
        /// </summary>
        public int? FPS { get; set; }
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
        ///游戏ID
        /// </summary>
        public string GameId { get; set; }
        /// <summary>
        /// 时间
        /// </summary> 
        public String CreateTime { get; set; }
    }
    /// <summary>
    /// DisableSyncStructure stops the automatic structure sync, which FreeSqlContext switches on,
    /// from creating a table for this type; query results are read into it by matching column names
    /// to these property names.
    /// </summary>
    [Table(DisableSyncStructure = true)]
    public class MaxGameDataInfo
    {
        /// <summary>
        /// Matches GameDataInfo.GameId and identifies which game's samples these values summarize.
        /// </summary>
        public string GameId { get; set; }
        /// <summary>
        /// 最大帧数
        /// </summary> 
        public double MaxFPS { get; set; }
        /// <summary>
        /// Each Max value pairs with the GameDataInfo field of the same name without the prefix,
        /// e.g. MaxCPU with CPU.
        /// </summary>
        public double MaxCPU { get; set; }
        public double MaxCPUTem { get; set; }
        public double MaxRAM { get; set; }
        public double MaxGPU { get; set; }
        public double MaxGPUTem { get; set; }
        public double MaxGPUMemory { get; set; }
    }
    [Table(DisableSyncStructure = true)]
    public class MinGameDataInfo
    {
        public string GameId { get; set; }
        /// <summary>
        /// 最小帧数
        /// </summary> 
        public double MinFPS { get; set; }
        public double MinCPU { get; set; }
        public double MinCPUTem { get; set; }
        public double MinRAM { get; set; }
        public double MinGPU { get; set; }
        public double MinGPUTem { get; set; }
        public double MinGPUMemory { get; set; }
    }

    /// <summary>
    /// Averages are doubles even where the sampled field is an int, e.g. FPS samples of 59 and 60
    /// average to 59.5.
    /// </summary>
    [Table(DisableSyncStructure = true)]
    public class AGVGameDataInfo
    {
        public string GameId { get; set; }
        /// <summary>
        /// 平均帧数
        /// </summary> 
        public double AvgFPS { get; set; }
        public double AvgCPU { get; set; }
        public double AvgCPUTem { get; set; }
        public double AvgRAM { get; set; }
        public double AvgGPU { get; set; }
        public double AvgGPUTem { get; set; }
        public double AvgGPUMemory { get; set; }
    }
}
