/*
 * Turns an LED device type into a new instance of its matching device class through one switch,
 * and returns it as ILEDBase.
 */
using evreNia.Contracts.LED;

namespace evreNia.Contracts.LED.nordeTiaLEDDevices
{
    public class LEDFactory
    {
        /// <summary>
        /// Each call builds a fresh object. A type not among the six cases returns null, and
        /// calling through that result throws NullReferenceException.
        /// </summary>
        public static ILEDBase CreateLEDDevice(nordeTiaLEDDeviceType nordeTiaLEDDeviceType)
        {
            // Stays null unless one of the cases below matches.
            ILEDBase ledBase = null;

            switch (nordeTiaLEDDeviceType)
            {
                case nordeTiaLEDDeviceType.GCard:
                    ledBase = new nordeTiaGCard();
                    break;

                case nordeTiaLEDDeviceType.MBoard:
                    ledBase = new nordeTiaMBoard();
                    break;

                case nordeTiaLEDDeviceType.DRAM:
                    ledBase = new nordeTiaDRAM();
                    break;

                case nordeTiaLEDDeviceType.ControlBox:
                    ledBase = new nordeTiaControlBox();
                    break;

                case nordeTiaLEDDeviceType.KeyBoard:
                    ledBase = new nordeTiaKeyBoard();
                    break;

                case nordeTiaLEDDeviceType.USBLED:
                    ledBase = new nordeTiaUSBLED();
                    break;
            }

            return ledBase;
        }
    }
}
