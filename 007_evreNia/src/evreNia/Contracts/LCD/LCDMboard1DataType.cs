/*
 * Sensor readings 0 to 28 with Null (0) as the default: GPU 1 to 11, CPU 12 to 16, DRAM 17 to 20
 * and board fans 21 to 28. A second set of names spells each value out, e.g. GPUTemperature is
 * Gpu_Temp (1). A third set assigns labels in list order, so a label may name something other than
 * the reading it equals.
 */
namespace evreNia.Contracts.LCD
{
    public enum LCDMboard1DataType
    {
        Null = 0,

        Gpu_Temp = 1,

        Gpu_Vol = 2,

        Gpu_Freq = 3,

        Gpu_Load = 4,

        Gpu_Vram_Load = 5,

        Gpu_Vram_Temp = 6,

        Gpu_Power = 7,

        Gpu_Fan1 = 8,

        Gpu_Fan2 = 9,

        Gpu_Fan3 = 10,

        Gpu_Fan4 = 11,

        Cpu_Temp = 12,

        Cpu_Vol = 13,

        Cpu_Freq = 14,

        Cpu_Load = 15,

        Cpu_Power = 16,

        Dram_Temp = 17,

        Dram_Vol = 18,

        Dram_Freq = 19,

        Dram_Load = 20,

        Mboard_Cpu_Fan1 = 21,

        Mboard_Cpu_Fan2 = 22,

        Mboard_Pump_Fan1 = 23,

        Mboard_Pump_Fan2 = 24,

        Mboard_Sys_Fan1 = 25,

        Mboard_Sys_Fan2 = 26,

        Mboard_Sys_Fan3 = 27,

        Mboard_Sys_Fan4 = 28,

        GPUTemperature = Gpu_Temp,

        GPUVoltage = Gpu_Vol,

        GPUFrequency = Gpu_Freq,

        GPULoad = Gpu_Load,

        GPUVRAMLoad = Gpu_Vram_Load,

        GPUVRAMTemperature = Gpu_Vram_Temp,

        GPUPower = Gpu_Power,

        GPUFan1 = Gpu_Fan1,

        GPUFan2 = Gpu_Fan2,

        GPUFan3 = Gpu_Fan3,

        GPUFan4 = Gpu_Fan4,

        CPUTemperature = Cpu_Temp,

        CPUVoltage = Cpu_Vol,

        CPUFrequency = Cpu_Freq,

        CPULoad = Cpu_Load,

        CPUPower = Cpu_Power,

        DRAMTemperature = Dram_Temp,

        DRAMVoltage = Dram_Vol,

        DRAMFrequency = Dram_Freq,

        DRAMLoad = Dram_Load,

        CPUFan1 = Mboard_Cpu_Fan1,

        CPUFan2 = Mboard_Cpu_Fan2,

        PumpFan1 = Mboard_Pump_Fan1,

        PumpFan2 = Mboard_Pump_Fan2,

        SysFan1 = Mboard_Sys_Fan1,

        SysFan2 = Mboard_Sys_Fan2,

        SysFan3 = Mboard_Sys_Fan3,

        SysFan4 = Mboard_Sys_Fan4,

        // 027 HardwareControl1's board LCD page: its list in the same order, labelled by the
        // page's texts
        无 = Null,
        /// <summary>
        /// LINK12V through LINK3_3V take 1 to 8, the values of Gpu_Temp through Gpu_Fan1.
        /// </summary>
        LINK12V = Gpu_Temp,
        LINKAIN1 = Gpu_Vol,
        LINKAIN2 = Gpu_Freq,
        LINKAIN3 = Gpu_Load,
        LINKAIN4 = Gpu_Vram_Load,
        LINK5Vsb = Gpu_Vram_Temp,
        LINK5V = Gpu_Power,
        LINK3_3V = Gpu_Fan1,
        /// <summary>
        /// GPU1 to GPU8 take 9 to 16, which include the Cpu_ readings 12 to 16.
        /// </summary>
        GPU1 = Gpu_Fan2,
        GPU2 = Gpu_Fan3,
        GPU3 = Gpu_Fan4,
        GPU4 = Cpu_Temp,
        GPU5 = Cpu_Vol,
        GPU6 = Cpu_Freq,
        GPU7 = Cpu_Load,
        GPU8 = Cpu_Power,
        /// <summary>
        /// CPU1 to CPU8 take 17 to 24: the DRAM readings and the first four board fans.
        /// </summary>
        CPU1 = Dram_Temp,
        CPU2 = Dram_Vol,
        CPU3 = Dram_Freq,
        CPU4 = Dram_Load,
        CPU5 = Mboard_Cpu_Fan1,
        CPU6 = Mboard_Cpu_Fan2,
        CPU7 = Mboard_Pump_Fan1,
        CPU8 = Mboard_Pump_Fan2,
        /// <summary>
        /// SYS, CPU_AIO, SYS1 and SYS2 take 25 to 28, the Mboard_Sys_Fan values.
        /// </summary>
        SYS = Mboard_Sys_Fan1,
        CPU_AIO = Mboard_Sys_Fan2,
        SYS1 = Mboard_Sys_Fan3,
        SYS2 = Mboard_Sys_Fan4
    }
}
