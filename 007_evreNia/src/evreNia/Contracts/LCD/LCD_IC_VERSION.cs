/*
 * Panel chip versions 0 to 7, with None (0) as the default. Every other name reuses one of these;
 * for example, V5, Version5, LCD_IC_VERSION_X79 and LCD5A are all 5.
 */
namespace evreNia.Contracts.LCD
{
    public enum LCD_IC_VERSION
    {
        None = 0,

        LCD1 = 1,

        LCD2 = 2,

        LCD3 = 3,

        LCD4 = 4,

        LCD5A = 5,

        LCD5B = 6,

        LCDMboard1 = 7,

        V5 = LCD5A,

        V6 = LCD5B,

        VM = LCDMboard1,

        MBoard1 = LCDMboard1,

        // 033 版拼写
        ONE = LCD1,
        TWO = LCD2,
        THREE = LCD3,
        // 027 设备页按控制芯片的拼写
        NVAPI_LCD_MCU_RAA490204 = LCD1,
        NVAPI_LCD_MCU_RAA490270 = LCD2,
        NVAPI_LCD_MCU_RAA490604_NG = LCD3,
        // 027 HardwareControl1: the chip versions by number
        Version1 = LCD1,
        Version2 = LCD2,
        Version3 = LCD3,
        Version4 = LCD4,
        Version5 = LCD5A,
        Version6 = LCD5B,
        Version7 = LCDMboard1,
        // 027 HardwareControl1: the panels by controller chip (card LCDs) and by model
        GC9305 = LCD1,
        GC9307 = LCD2,
        GC9503 = LCD3,
        /// <summary>
        /// These four numbered names do not follow numeric order: 8833 is LCD4, while 8836 and 8838
        /// are LCD2 and LCD3.
        /// </summary>
        LCD_IC_VERSION_8800 = LCD1,
        LCD_IC_VERSION_8836 = LCD2,
        LCD_IC_VERSION_8838 = LCD3,
        LCD_IC_VERSION_8833 = LCD4,
        LCD_IC_VERSION_X79 = LCD5A,
        LCD_IC_VERSION_X98 = LCD5B,
        LCD_IC_VERSION_Mbard1 = LCDMboard1
    }
}
