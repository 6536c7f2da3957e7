/*
 * Shared size limits and two enums used across the contracts: device-type codes and result codes.
 * Both enums carry many extra names that reuse an existing value.
 */
namespace evreNia.Contracts
{
    public static class ConstDef
    {
        public const int SHORT_STRING_MAX = 64;

        public const int LONG_STRING_MAX = 256;

        public const int GENERIC_STRING_MAX = 4096;

        public const int LEDCOUNT_MAX = 512;

        public const int evreNia_MAXLEDBARCOUNT = 16;
    }

    /// <summary>
    /// Device kinds as single bits without a [Flags] attribute. ALL is 127, the sum of 1 through
    /// 64, so it covers GraphicsCard to ControlBox but not USB (0x80, 128) or any bit added below.
    /// </summary>
    public enum evreNia_DeviceType
    {
        Unknow = 0,

        GraphicsCard = 1,

        MotherBoard = 2,
        
        Mouse = 4,

        Keyboard = 8,

        DRAM = 16,

        SSD = 32,

        ControlBox = 64,

        USB = 0x80,

        ALL = 127,
        /// <summary>
        /// Except for the three Led kinds and WaterCooler, the names from here on reuse earlier
        /// values. A value turned into text may come out as any of its names, and a switch can have
        /// only one case per value.
        /// </summary>
        GCard = GraphicsCard,
        MBoard = MotherBoard,
        All = ALL,
        // 灯效计算器初始化时的灯种类（固定色、数字、分区）
        evreNia_DeviceType_Led_Fixed = 0x100,
        evreNia_DeviceType_Led_Digital = 0x200,
        evreNia_DeviceType_Led_Area = 0x400,
        // 027 版拼写：A 代设备页以 MBOARD 指内存条、MAINBOARD 指主板
        MAINBOARD = MotherBoard,
        MBOARD = DRAM,
        GPU = GraphicsCard,
        Memory = DRAM,
        evreNia_DeviceType_GPU = GraphicsCard,
        evreNia_DeviceType_MotherBoard = MotherBoard,
        evreNia_DeviceType_Memory = DRAM,
        evreNia_DeviceType_Sata = SSD,
        // 027 HardwareControl1 版拼写
        VIDEO_CARD = GraphicsCard,
        MBoardLED = MotherBoard,
        KeyboardLED = Keyboard,
        USBLED = USB,
        MemoryChip = DRAM,
        WaterCooler = 0x800,
        evreNia_DeviceType_GCard = GraphicsCard,
        evreNia_DeviceType_MBoard = MotherBoard,
        evreNia_DeviceType_DRAM = DRAM,
        evreNia_DeviceType_Keyboard = Keyboard,
        evreNia_DeviceType_Controller = ControlBox,
        evreNia_DeviceType_USBLED = USB,
    }

    /// <summary>
    /// Result codes 0 to 10, where the later names reuse Success, UnknowError and Fail. Success is
    /// 0, so default(evreNia_Result) reads as Success.
    /// </summary>
    public enum evreNia_Result
    {
        //成功
        Success = 0,

        //未知错误
        UnknowError = 1,

        //为初始化
        Uninitialized = 2,

        //参数错误
        ParamInvalid = 3,

        //检测过程错误
        WMIError = 4,

        //检测过程错误
        NVAPIError = 5,

        //调用设备失败
        DeviceError = 6,

        //失败：更新失败 nordeTiaLEDCore.dll文件
        UpdateError = 7,

        //读取或保存系统信息失败
        SystemError = 8,


        DeviceNotSupport = 9,

        //失败
        Fail = 10,

        // 034 版拼写
        OK = Success,
        NG = Fail,
        // 027 版拼写
        No_Error = Success,
        Unknown_Error = UnknowError,
        evreNia_Result_OK = Success
    }
}
