/*
 * Kinds of device the app handles; each known kind has its own bit from 0x1 up, so no two
 * overlap, and Unknow is 0, matching no bit.
 */
namespace torveNex.App.BindingModels
{
    public enum DeviceType
    {
        /// <summary>
        /// 未知设备
        /// </summary>
        Unknow = 0,
        /// <summary>
        /// 显卡
        /// </summary>
        GraphicsCard = 0x1,

        /// <summary>
        /// 主板
        /// </summary>
        MotherBoard = 0x2,
        /// <summary>
        /// 鼠标
        /// </summary>
        Mouse = 0x4,

        /// <summary>
        /// 键盘
        /// </summary>
        Keyboard = 0x8,

        /// <summary>
        /// 内存
        /// </summary>
        DRAM = 0x10,

        SSD = 0x20,

        // the other versions' device pages (LCD screens, headsets, control box, power supply, notebooks)
        LCD = 0x40,
        Earphone = 0x80,
        ControlBox = 0x100,
        PowerSupply = 0x200,
        Notebook = 0x400,
        NotebookWaterCooling = 0x800,
        LCD5 = 0x1000,
        LCDMboard1 = 0x2000,
    }
}
