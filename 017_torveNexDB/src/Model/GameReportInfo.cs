using FreeSql.DataAnnotations;
namespace torveNex.DB.Model
{
    /// <summary>
    /// 最终跑分报告表
    /// </summary>
    public class GameReportInfo
    {
        /// <summary>
        /// 最终跑分报告ID
        /// </summary>
        [Column(IsIdentity = true, IsPrimary = true, IsNullable = false)]
        public int GameReportId { get; set; }
        /// <summary>
        /// FPS低谷
        /// </summary>
        public double LowFPS { get; set; }
        /// <summary>
        /// 最大FPS
        /// </summary>
        public double FPSMax { get; set; }
        /// <summary>
        /// 最小FPS
        /// </summary>
        public double FPSMin { get; set; }
        /// <summary>
        /// FPS平均数
        /// </summary>
        public double FPSMean { get; set; }
        /// <summary>
        /// CPU最大占用
        /// </summary>
        public double CPUMax { get; set; }
        /// <summary>
        /// CPU最小占用
        /// </summary>
        public double CPUMin { get; set; }
        /// <summary>
        /// CPU平均占用
        /// </summary>
        public double CPUMean { get; set; }
        /// <summary>
        /// CPU最大温度
        /// </summary>
        public double CPUTemMax { get; set; }
        /// <summary>
        /// CPU最小温度
        /// </summary>
        public double CPUTemMin { get; set; }
        /// <summary>
        /// CPU平均温度
        /// </summary>
        public double CPUTemMean { get; set; }

        /// <summary>
        /// GPU最大占用
        /// </summary>
        public double GPUMax { get; set; }
        /// <summary>
        /// GPU最小占用
        /// </summary>
        public double GPUMin { get; set; }
        /// <summary>
        /// GPU平均占用
        /// </summary>
        public double GPUMean { get; set; }
        /// <summary>
        /// GPU最大温度
        /// </summary>
        public double GPUTemMax { get; set; }
        /// <summary>
        /// GPU最小温度
        /// </summary>
        public double GPUTemMin { get; set; }
        /// <summary>
        /// GPU平均温度
        /// </summary>
        public double GPUTemMean { get; set; }

        /// <summary>
        /// GPU最大使用内存
        /// </summary>
        public double GPUMemoryMax { get; set; }
        /// <summary>
        /// GPU最小使用内存
        /// </summary>
        public double GPUMemoryMin { get; set; }
        /// <summary>
        /// GPU平均使用内存
        /// </summary>
        public double GPUMemoryMean { get; set; }

        /// <summary>
        /// RAM最大使用占比
        /// </summary>
        public double RAMMax { get; set; }
        /// <summary>
        /// RAM最小使用占比
        /// </summary>
        public double RAMMin { get; set; }
        /// <summary>
        /// RAM平均使用占比
        /// </summary>
        public double RAMMean { get; set; }
        /// <summary>
        /// 游戏运行消耗了多少内存
        /// </summary> 
        [Column(IsIgnore = true)]
        public double MemoryUsed { get; set; }
        /// <summary>
        /// 游戏运行消耗了多少内存占比
        /// </summary> 
        [Column(IsIgnore = true)]
        public double MemoryFootprint { get; set; }

        /// <summary>
        /// 游戏ID
        /// </summary>
        public string GameId { get; set; }
        /// <summary>
        /// 游戏结束时的时间
        /// </summary> 
        public string CreateTime { get; set; }
    }
}
