using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// Bit flags, so a region can cover both fan and pump.
    /// </summary>
    [Flags]
    public enum EnumControlRegion
    {
        None = 0,
        Fan = 1 << 0,
        Pump = 1 << 1,
        FanA = Fan,
        WaterCooling_26_FAN = Fan,
        WaterCooling_26_PUMP = Pump,
        // 027's water cooler monitor page: the pump's loop and the radiator's fan
        LiquidCold = Pump,
        Radiator = Fan,
    }

    public enum EnumFanControlRegion
    {
        CPU,
        GPU,
        DGPU = GPU,
        Region0 = CPU,
        Region1 = GPU,
        Processor = CPU,
        DiscreteGraphics = GPU
    }

}
