/*
 * Lists hardware component categories from CPU to Other, with implicit values 0 to 10.
 */
using Stylet;
using System.Windows;

namespace torveNex.App.BindingModels
{
    public enum DeviceConfigType
    {
        CPU,
        MainBoard,
        HeatDissipation,
        GPU,
        Dram,
        Disk,
        PowerSupply,
        Crate,
        Fan,
        Monitor,
        Other
    }
}
