/*
 * Reading kinds 0 to 5. TEMPERATURE is 1 (Frequency), while Temperature and CPUTemperature are 3,
 * and Power and Wattage share 5.
 */
namespace evreNia.Contracts.LCD
{
    public enum LCDCheckDataType
    {
        None = 0,

        Frequency = 1,

        Usage = 2,

        Temperature = 3,

        FanSpeed = 4,

        // 033 版拼写
        TEMPERATURE = Frequency,
        THREE_SPEED = Usage,
        FOUR_SPEED = Temperature,
        FULL_SCREEN = FanSpeed,
        CPUTemperature = Temperature,
        Load = Usage,
        Power = 5,
        // 027 HardwareControl1's LCD4 page
        无 = None,
        Wattage = Power
    }
}
