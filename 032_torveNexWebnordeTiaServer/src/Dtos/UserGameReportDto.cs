namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 游戏影响生成报告
    /// </summary>
    public class UserGameReportDto
    {
        /// <summary>
        ///FPS 最大值
        /// </summary>
        public string FPSMax { get; set; }
        /// <summary>
        ///FPS 最小值
        /// </summary>
        public string FPSMin { get; set; }
        /// <summary>
        ///FPS 均值
        /// </summary>
        public string FPSMean { get; set; }

        /// <summary>
        ///CPU 最大值
        /// </summary>
        public string CPUMax { get; set; }
        /// <summary>
        ///CPU 最小值
        /// </summary>
        public string CPUMin { get; set; }
        /// <summary>
        ///CPU 均值
        /// </summary>
        public string CPUMean { get; set; }
        /// <summary>
        ///CPU 温度最大值
        /// </summary>
        public string CPUTemMax { get; set; }

        /// <summary>
        ///CPU 温度最小值
        /// </summary>
        public string CPUTemMin { get; set; }

        /// <summary>
        ///CPU 温度均值
        /// </summary>
        public string CPUTemMean { get; set; }

        /// <summary>
        ///GPU 最大值
        /// </summary>
        public string GPUMax { get; set; }
        /// <summary>
        ///GPU 最小值
        /// </summary>
        public string GPUMin { get; set; }
        /// <summary>
        ///GPU 均值
        /// </summary>
        public string GPUMean { get; set; }
        /// <summary>
        ///GPU 温度最大值
        /// </summary>
        public string GPUTemMax { get; set; }
        /// <summary>
        ///GPU 温度最小值
        /// </summary>
        public string GPUTemMin { get; set; }
        /// <summary>
        ///GPU 温度均值
        /// </summary>
        public string GPUTemMean { get; set; }
        /// <summary>
        ///GPU 显存最大值
        /// </summary>
        public string GPUMemoryMax { get; set; }
        /// <summary>
        ///GPU 显存最小值
        /// </summary>
        public string GPUMemoryMin { get; set; }
        /// <summary>
        ///GPU 显存均值
        /// </summary>
        public string GPUMemoryMean { get; set; }


        /// <summary>
        ///内存 最大值
        /// </summary>
        public string RAMMax { get; set; }
        /// <summary>
        ///内存 最小值
        /// </summary>
        public string RAMMin { get; set; }
        /// <summary>
        ///内存 均值
        /// </summary>
        public string RAMMean { get; set; }
        /// <summary>
        ///已使用内存
        /// </summary>
        public string MemoryUsed { get; set; }

        /// <summary>
        /// 电脑使用情况
        /// </summary>
        public string MemoryFootprint { get; set; }

    }
}
