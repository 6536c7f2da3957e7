/*
 * Holds one snapshot of power supply readings as plain settable properties: rail voltages, input
 * power and frequency, three temperatures, fan speed and the raw fan mode byte. Nothing is checked
 * or converted on assignment; the only computed member turns the fan mode byte into a display
 * label.
 */
namespace evreNia.Contracts.PowerSupply
{
    /// <summary>
    /// 电源传感器数据类，包含各电压/温度/风扇等监控参数
    /// </summary>
    public class PowerSupplySensorData
    {
        // 电压相关
        /// <summary>
        /// 3.3V电压值（单位：伏特）
        /// </summary>
        public float Volt3V3 { get; set; }
        /// <summary>
        /// 5V电压值（单位：伏特）
        /// </summary>
        public float Volt5V { get; set; }
        /// <summary>
        /// 12V电压值（单位：伏特）
        /// </summary>
        public float Volt12V { get; set; }
        /// <summary>
        /// 5VSb电压值（单位：伏特）
        /// </summary>
        public float Volt5VSb { get; set; }
        /// <summary>
        /// 交流输入功率（单位：瓦）
        /// </summary>
        public float AcInPower { get; set; }
        /// <summary>
        /// 交流输入频率（单位：赫兹）
        /// </summary>
        public float VacFreq { get; set; }
        /// <summary>
        /// PFC温度（单位：摄氏度）
        /// </summary>
        public float TempPfc { get; set; }
        /// <summary>
        /// 二次侧温度（单位：摄氏度）
        /// </summary>
        public float TempSec { get; set; }
        /// <summary>
        /// 环境温度（单位：摄氏度）
        /// </summary>
        public float TempAmb { get; set; }
        /// <summary>
        /// 输入电压（单位：伏特）
        /// </summary>
        public float Vin { get; set; }

        // 风扇/风扇模式
        /// <summary>
        /// 风扇转速（单位：转/分钟）
        /// </summary>
        public int FanRpm { get; set; }
        /// <summary>
        /// 风扇模式（原始字节值）
        /// </summary>
        public byte FanMode { get; set; }

        /// <summary>
        /// 风扇模式（字符串表示）
        /// </summary>
        public string FanModeString
        {
            // Computed on every read from FanMode, so it always reflects the current byte and
            // stores nothing.
            get
            {
                // The byte is cast straight to the enum; a value with no named member still casts
                // and falls to the default branch.
                switch ((EnumPowerSupplyFanMode)FanMode)
                {
                    case EnumPowerSupplyFanMode.Auto:
                        return "自动";
                    case EnumPowerSupplyFanMode.Silent:
                        return "静音";
                    case EnumPowerSupplyFanMode.Overclock:
                        return "超频";
                    case EnumPowerSupplyFanMode.Custom:
                        return "自定义";
                    case EnumPowerSupplyFanMode.DustClean:
                        return "清灰";
                    default:
                        // Unmatched values show the raw byte as two uppercase hex digits, e.g.
                        // FanMode 0x1F gives 未知 (1F) and 10 gives 未知 (0A).
                        return $"未知 ({FanMode:X2})";
                }
            }
        }
    }
}
