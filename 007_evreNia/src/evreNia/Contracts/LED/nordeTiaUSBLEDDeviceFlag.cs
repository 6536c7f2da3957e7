/*
 * USB LED device kinds numbered 0 to 3, UnKnow first and USBHUB last.
 */
namespace evreNia.Contracts.LED
{
    public enum nordeTiaUSBLEDDeviceFlag
    {
        nordeTiaUSBLED_DeviceFlag_UnKnow,

        nordeTiaUSBLED_DeviceFlag_Test,

        nordeTiaUSBLED_DeviceFlag_LQ360LCD_Vulcan,
        nordeTiaUSBLED_DeviceFlag_USBHUB,
    }
}
