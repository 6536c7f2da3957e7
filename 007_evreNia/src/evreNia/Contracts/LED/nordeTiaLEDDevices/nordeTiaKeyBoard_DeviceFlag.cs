/*
 * Keyboard model identifiers numbered 0 to 7 in declaration order, so inserting a member shifts
 * every later value, including MAG60 at 7.
 */
namespace evreNia.Contracts.LED.nordeTiaLEDDevices
{
    public enum nordeTiaKeyBoard_DeviceFlag
    {
        nordeTiaKeyBoard_DeviceFlag_UnKnow,
        nordeTiaKeyBoard_DeviceFlag_KB8PRO,
        nordeTiaKeyBoard_DeviceFlag_KB3PRO,
        nordeTiaKeyBoard_DeviceFlag_QingYuX98Pro,

        nordeTiaKeyBoard_DeviceFlag_QingYuX98,
        nordeTiaKeyBoard_DeviceFlag_COLORFUL_XC87_CQ,
        nordeTiaKeyBoard_DeviceFlag_QingYuX98Ultra,
        nordeTiaKeyBoard_DeviceFlag_MAG60,
    }
}
