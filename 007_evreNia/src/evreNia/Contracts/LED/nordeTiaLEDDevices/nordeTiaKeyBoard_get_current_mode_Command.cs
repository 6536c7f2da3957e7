/*
 * Connection modes None 0, UBS 1, BT 2, UBS_Wireless 4; nonzero values are single bits.
 */
namespace evreNia.Contracts.LED.nordeTiaLEDDevices
{
    public enum nordeTiaKeyBoard_get_current_mode_Command
    {
        None,
        UBS = 0x01,
        BT = 2,
        UBS_Wireless = 4,
    }
}
