/*
 * Wraps one USB HID device and sends it a 5-byte lighting packet, picking the native send call by
 * VID and PID. USBHIDDeviceList fills an array of these from the native enumeration.
 */
using System;
using System.Linq.Expressions;
using System.Text;

namespace torveNex.Contracts.LED
{
    public class USBHIDDevice
    {
        public string Device_Name;
        public int Device_Index;
        public int VID;
        public int PID;

        /// <summary>
        /// Returns -1 unless VID is 0x3543 and PID is 0x200 or 0x201. Otherwise it returns what the
        /// native send returns. The second byte puts speed in the high nibble above LEDType, so
        /// LEDType value 2 with speed 3 gives 0x32. Convert.ToByte throws OverflowException when
        /// that sum, R, G or B exceeds 255.
        /// </summary>
        public int SendMSG(EarphoneLEDType LEDType, int speed, int R, int G, int B)
        {
            int SendMSG = -1;
            if (VID == 0x3543 && PID == 0x200)
            {
                byte[] buffer = { 0xFD, Convert.ToByte(LEDType + (speed * 0x10)), Convert.ToByte(R), Convert.ToByte(G), Convert.ToByte(B) };
                SendMSG = nordeTiaUSBHID.nordeTiaUSBHID_SendMSG_108B(buffer, buffer.Length, Device_Index);
            }

            if (VID == 0x3543 && PID == 0x201)
            {
                byte[] buffer = { 0xFD, Convert.ToByte(LEDType + (speed * 0x10)), Convert.ToByte(R), Convert.ToByte(G), Convert.ToByte(B) };
                SendMSG = nordeTiaUSBHID.nordeTiaUSBHID_SendMSG_6533X(buffer, buffer.Length, Device_Index);
            }
            return SendMSG;
        }
    }


    internal class USBHIDDeviceList
    {
        public int DeviceCount;
        public USBHIDDevice[] USBDevice;
        public void GetDevice()
        {
            nordeTiaUSBHID.nordeTiaUSBHID_Init();
            DeviceCount = nordeTiaUSBHID.nordeTiaUSBHID_GetDeviceCount();
            USBDevice = new USBHIDDevice[DeviceCount];
            // One buffer is reused for every device, and each GetDeviceInfo call overwrites it
            // before its fields are copied out.
            USBHIDDeviceBuffer tmpDeviceInfo = new USBHIDDeviceBuffer();
            for (int i = 0; i < DeviceCount; i++)
            {
                USBDevice[i] = new USBHIDDevice();
                nordeTiaUSBHID.nordeTiaUSBHID_GetDeviceInfo(i, ref tmpDeviceInfo);
                USBDevice[i].Device_Name = Encoding.Unicode.GetString(tmpDeviceInfo.Device_Name);
                USBDevice[i].Device_Index = tmpDeviceInfo.index;
                USBDevice[i].VID = tmpDeviceInfo.VID;
                USBDevice[i].PID = tmpDeviceInfo.PID;
            }
        }
    }
}
