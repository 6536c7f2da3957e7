namespace torveNex.ConfigManager
{
    /// <summary>
    /// 任务栏监控：开关、显示哪几项、各项前缀文字和语言
    /// </summary>
    public class TaskbarMonitorConfig : IConfig
    {
        public bool IsEnable { get; set; }
        public bool IsLoadCPU { get; set; }
        public bool IsLoadGPU { get; set; }
        public bool IsLoadMEM { get; set; }
        public bool IsLoadNET { get; set; }
        public string Lang { get; set; }
        public string CPUText { get; set; }
        public string GPUText { get; set; }
        public string MEMText { get; set; }
        public string NETText { get; set; }
    }
}
