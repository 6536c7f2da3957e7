/*
 * Keeps two parallel per-device arrays for one family of LED hardware: Device_Buffer holds the raw
 * records filled by the native library and passed back to it, and Device_List holds a managed copy
 * with decoded strings and a trimmed channel array. Init must run first; it resets the native
 * layer, sizes both arrays from the reported device count and builds Device_List from
 * Device_Buffer. Every setter afterwards writes the same change into both arrays, so the managed
 * view and the next native call agree. The effect setters then hand the buffer to the matching
 * abstract Device_* hook, which each subclass maps onto its own native library.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using static System.Net.Mime.MediaTypeNames;
using evreNia.Contracts.LED.nordeTiaLEDDevices;

namespace evreNia.Contracts.LED
{
    public abstract partial class nordeTiaBaseDevice : ILEDBase
    {
        protected nordeTiaLEDDeviceType nordeTiaLEDDeviceType { get; set; }
        /// <summary>
        /// Raw per-device records in the layout the native calls use; filled by
        /// Device_Get_Device_Info during Init and passed to every Device_* hook.
        /// </summary>
        protected nordeTiaLEDDevice_Buffer[] Device_Buffer;
        /// <summary>
        /// Set only by Init from Device_Get_Device_Info's count; the all-device loops below use it
        /// as their bound.
        /// </summary>
        public int Device_Count;
        /// <summary>
        /// Managed copy of Device_Buffer built in Init; its Channel arrays come from List.ToArray,
        /// so they are separate arrays from the buffer's and must be updated alongside them.
        /// </summary>
        public nordeTiaLEDDevice[] Device_List;

        /// <summary>
        /// 启用关闭灯光
        /// </summary>
        public void SetEnable(nordeTiaLEDDevice Device, bool IsEnabled = true)
        {
            // Loops over the managed channel array, which holds at most ChannelCount entries, so
            // buffer slots past ChannelCount are left untouched. Lookups by Device.DeviceIndex
            // need that index to equal the device's position in both arrays.
            for (int i = 0; i < Device_List[Device.DeviceIndex].Channel.Length; i++)
            {
                Device_List[Device.DeviceIndex].Channel[i].Enabled = IsEnabled;

                // Writes the buffer too, because only the buffer reaches the native library on the
                // next effect call; changing Device_List alone would not affect the hardware.
                Device_Buffer[Device.DeviceIndex].Channel[i].Enabled = IsEnabled;
            }
        }

        /// <summary>
        /// 启用关闭独立接口的灯光
        /// </summary>
        public void SetChannelEnable(nordeTiaLEDDevice Device, int nordeTiaLEDChannelIndex, bool IsEnabled = true)
        {
            // The channel index is not range-checked here; anything outside the managed channel
            // array throws IndexOutOfRangeException before the buffer is changed.
            Device_List[Device.DeviceIndex].Channel[nordeTiaLEDChannelIndex].Enabled = IsEnabled;

            Device_Buffer[Device.DeviceIndex].Channel[nordeTiaLEDChannelIndex].Enabled = IsEnabled;

        }

        public bool GetWin11Mode(nordeTiaLEDDevice Device) { return Device_List[Device.DeviceIndex].Win11Support; }
        /// <summary>
        /// Returns the internal array itself, so changes a caller makes to its elements act on this
        /// object's state.
        /// </summary>
        public nordeTiaLEDDevice[] GetDeviceList() { return this.Device_List; }

        public nordeTiaLEDDevice_Buffer[] GetDevice_Buffer() { return this.Device_Buffer; }
        public int GetDeviceCount() { return this.Device_Count; }
        /// <summary>
        /// Init calls these hooks in a fixed order: Device_UnInit, Device_Init,
        /// Device_Get_Device_Count, then Device_Get_Device_Info once per index.
        /// </summary>
        protected abstract void Device_Init();
        protected abstract void Device_UnInit();

        protected abstract int Device_Get_Device_Count();

        protected abstract void Device_Get_Device_Info(int index, ref nordeTiaLEDDevice_Buffer Deviceinfo);

        protected abstract void Device_Set_DeviceCalc(
            nordeTiaLEDDevice_Buffer Device,
            nordeTiaEasyCalc_LEDParameter LEDParameter);

        protected abstract void Device_Set_EasyCalc_Effects(
            nordeTiaLEDDevice_Buffer Device);

        protected abstract void Device_Set_SpaceCalc_Effects(
            nordeTiaLEDDevice_Buffer Device);

        protected abstract void Device_Set_LEDTest(
            nordeTiaLEDDevice_Buffer Device,
            int ChannelIndex,
            int Index);

        protected abstract void Device_SetFPS(int FPS);

        /// <summary>
        /// Decodes bytes up to the first NUL, or to the end if there is none, as ASCII; for bytes
        /// 'A','B',0,'C' the result is "AB". Bytes above 127 decode as '?', and a null buffer gives
        /// an empty string.
        /// </summary>
        private string ParseAnsiString(byte[] buffer)
        {
            if (buffer == null)
                return string.Empty;
            int len = 0;
            while (len < buffer.Length && buffer[len] != '\0')
                len++;
            return System.Text.Encoding.ASCII.GetString(buffer, 0, len);
        }


        public void Init()
        {
            // Uninitialising before initialising lets Init be called again to re-enumerate devices
            // without leaving the earlier native session open.
            this.Device_UnInit();
            this.Device_Init();
            this.Device_Count = this.Device_Get_Device_Count();
            // With no devices both arrays become empty rather than null, so the loops and getters
            // work without null checks.
            if (this.Device_Count == 0)
            {
                this.Device_Buffer = new nordeTiaLEDDevice_Buffer[0];
                this.Device_List = new nordeTiaLEDDevice[0];
                return;
            }
            this.Device_Buffer = new nordeTiaLEDDevice_Buffer[this.Device_Count];
            for (int i = 0; i < this.Device_Count; i++)
            {
                // Each slot is reset to its default before the native call fills it through the
                // ref argument.
                this.Device_Buffer[i] = default(nordeTiaLEDDevice_Buffer);
                this.Device_Get_Device_Info(i, ref this.Device_Buffer[i]);
            }
            this.Device_List = new nordeTiaLEDDevice[this.Device_Count];
            for (int j = 0; j < this.Device_Count; j++)
            {
                this.Device_List[j] = default(nordeTiaLEDDevice);
                // new char[1] is an array holding one '\0', so Trim strips NUL characters from
                // both ends of the decoded text.
                this.Device_List[j].Name = this.ParseAnsiString(this.Device_Buffer[j].Name).Trim(new char[1]);
                this.Device_List[j].DeviceID = this.ParseAnsiString(this.Device_Buffer[j].DeviceID).Trim(new char[1]);
                this.Device_List[j].DeviceType = (nordeTiaLEDDeviceType)this.Device_Buffer[j].DeviceType;
                this.Device_List[j].DeviceIndex = this.Device_Buffer[j].DeviceIndex;
                this.Device_List[j].DeviceFlag = this.Device_Buffer[j].DeviceFlag;
                this.Device_List[j].BusIndex = this.Device_Buffer[j].BusIndex;
                this.Device_List[j].ChannelCount = this.Device_Buffer[j].ChannelCount;
                var Channels = new List<nordeTiaLEDChannel>();
                // Copies only the first ChannelCount channels. For example, with a buffer Channel
                // array of length 8 and ChannelCount 3, Device_List gets a 3-element array.
                for (int n = 0; n < this.Device_Buffer[j].Channel.Length; n++)
                {
                    if (n < this.Device_Buffer[j].ChannelCount)
                    {
                        Channels.Add(this.Device_Buffer[j].Channel[n]);
                    }
                }
                this.Device_List[j].Channel = Channels.ToArray();
                this.Device_List[j].LEDCalcMode = this.Device_Buffer[j].LEDCalcMode;
                this.Device_List[j].PMode = this.Device_Buffer[j].PMode;
                this.Device_List[j].Win11Support = this.Device_Buffer[j].Win11Support;
            }
        }

        public bool Set_DeviceCalc(nordeTiaEasyCalc_LEDParameter LEDParameter)
        {
            // isEnabled is never reassigned, so this overload returns false whatever happens.
            bool isEnabled = false;
            for (int i = 0; i < this.Device_Count; i++)
            {
                this.Device_List[i].LEDCalcMode = nordeTiaLEDCalcMode.DeviceCalc;
                this.Device_Buffer[i].LEDCalcMode = nordeTiaLEDCalcMode.DeviceCalc;
                // The same LEDParameter goes to every device in turn; with Device_Count 0 nothing
                // is sent.
                Device_Set_DeviceCalc(this.Device_Buffer[i], LEDParameter);
            }
            return isEnabled;
        }

        public bool Set_DeviceCalc(nordeTiaLEDDevice Device, nordeTiaEasyCalc_LEDParameter LEDParameter)
        {
            bool isEnabled = false;

            Device_List[Device.DeviceIndex].LEDCalcMode = nordeTiaLEDCalcMode.DeviceCalc;
            Device_Buffer[Device.DeviceIndex].LEDCalcMode = nordeTiaLEDCalcMode.DeviceCalc;
            Device_Set_DeviceCalc(Device_Buffer[Device.DeviceIndex], LEDParameter);

            return isEnabled;
        }

        /// <summary>
        /// 设置简单计算效果
        /// </summary>
        public bool Set_EasyCalc_Effects()
        {
            bool isEnabled = false;
            for (int i = 0; i < this.Device_Count; i++)
            {
                // Only this all-device overload turns every channel on before switching to
                // EasyCalc; the single-device overload keeps each channel's current Enabled state.
                SetEnable(Device_List[i]);

                Device_List[i].LEDCalcMode = nordeTiaLEDCalcMode.EasyCalc;

                Device_Buffer[i].LEDCalcMode = nordeTiaLEDCalcMode.EasyCalc;

                Device_Set_EasyCalc_Effects(this.Device_Buffer[i]);

            }
            return isEnabled;
        }

        public bool Set_EasyCalc_Effects(nordeTiaLEDDevice Device)
        {
            bool isEnabled = false;

            Device_List[Device.DeviceIndex].LEDCalcMode = nordeTiaLEDCalcMode.EasyCalc;

            Device_Buffer[Device.DeviceIndex].LEDCalcMode = nordeTiaLEDCalcMode.EasyCalc;

            Device_Set_EasyCalc_Effects(this.Device_Buffer[Device.DeviceIndex]);

            return isEnabled;
        }

        /// <summary>
        /// 设置空间计算效果
        /// </summary>
        public bool Set_SpaceCalc_Effects()
        {
            bool isEnabled = false;
            for (int i = 0; i < this.Device_Count; i++)
            {
                // Pushes the managed channel settings into the buffer before the native call, so
                // edits made through Device_List reach the hardware. Buffer slots past the managed
                // array's length keep their old contents.
                for (int j = 0; j < Device_List[i].Channel.Length; j++)
                {
                    nordeTiaLEDChannel Channel = Device_List[i].Channel[j];
                    Device_Buffer[i].Channel[j] = Channel;
                }
                Device_List[i].LEDCalcMode = nordeTiaLEDCalcMode.SpaceCalc;
                Device_Buffer[i].LEDCalcMode = nordeTiaLEDCalcMode.SpaceCalc;
                Device_Set_SpaceCalc_Effects(this.Device_Buffer[i]);
            }
            return isEnabled;
        }

        public bool Set_SpaceCalc_Effects(nordeTiaLEDDevice Device)
        {
            bool isEnabled = false;
            // Channel data comes from the caller's Device argument rather than from Device_List,
            // so the caller's channel edits are what the native layer receives.
            for (int j = 0; j < Device.Channel.Length; j++)
            {
                nordeTiaLEDChannel Channel = Device.Channel[j];
                Device_Buffer[Device.DeviceIndex].Channel[j] = Channel;
            }

            Device_List[Device.DeviceIndex].LEDCalcMode = nordeTiaLEDCalcMode.SpaceCalc;
            Device_Buffer[Device.DeviceIndex].LEDCalcMode = nordeTiaLEDCalcMode.SpaceCalc;
            Device_Set_SpaceCalc_Effects(this.Device_Buffer[Device.DeviceIndex]);
            return isEnabled;
        }

        public bool Set_LEDTest(nordeTiaLEDDevice Device, int ChannelIndex, int Index)
        {
            bool isEnabled = false;
            // Sends the buffer unchanged, without updating LEDCalcMode, and returns false.
            Device_Set_LEDTest(Device_Buffer[Device.DeviceIndex], ChannelIndex, Index);

            return isEnabled;
        }

        public void SetFPS(int FPS)
        {
            Device_SetFPS(FPS);
        }

        /// <summary>
        /// Sets R, G, B output order on the first ChannelCount channels of the given buffer;
        /// nothing is sent to the native layer here.
        /// </summary>
        public void SetOrderDefaultRGB(nordeTiaLEDDevice_Buffer buffer)
        {
            for (int j = 0; j < buffer.ChannelCount; j++)
            {
                buffer.Channel[j].RGB_Index_0 = RGB_Index.R;
                buffer.Channel[j].RGB_Index_1 = RGB_Index.G;
                buffer.Channel[j].RGB_Index_2 = RGB_Index.B;
            }
        }

        /// <summary>
        /// Changes only the given device's channels, leaves Device_Buffer as it is and sends
        /// nothing, so the new order reaches the hardware only after the buffer is updated some
        /// other way.
        /// </summary>
        public void SetOrderDefaultRGB(nordeTiaLEDDevice Device)
        {
            for (int j = 0; j < Device.ChannelCount; j++)
            {
                Device.Channel[j].RGB_Index_0 = RGB_Index.R;
                Device.Channel[j].RGB_Index_1 = RGB_Index.G;
                Device.Channel[j].RGB_Index_2 = RGB_Index.B;
            }
        }

        /// <summary>
        /// Stores the calibration on the caller's Device and in Device_Buffer but does not re-apply
        /// any effect, unlike SetChannelCalibration below.
        /// </summary>
        public void SetRGBCalibration(nordeTiaLEDDevice Device, int ChannelIndex, float R, float G, float B)
        {
            Device.Channel[ChannelIndex].Calibration.R = R;
            Device.Channel[ChannelIndex].Calibration.G = G;
            Device.Channel[ChannelIndex].Calibration.B = B;
            Device_Buffer[Device.DeviceIndex].Channel[ChannelIndex].Calibration.R = R;
            Device_Buffer[Device.DeviceIndex].Channel[ChannelIndex].Calibration.G = G;
            Device_Buffer[Device.DeviceIndex].Channel[ChannelIndex].Calibration.B = B;
        }

        public bool SetChannelCalibration(int deviceIndex, int channelIndex, float R, float G, float B)
        {
            // Returns false instead of throwing when Init has not run yet, or when either index is
            // out of range.
            if (Device_List == null || Device_Buffer == null)
            {
                return false;
            }

            if (deviceIndex < 0 || deviceIndex >= Device_Count)
            {
                return false;
            }

            // The channel bound is ChannelCount; for ChannelCount 3, indices 0 to 2 pass and 3
            // returns false.
            if (channelIndex < 0 || channelIndex >= Device_List[deviceIndex].ChannelCount)
            {
                return false;
            }

            // Update the calibration for the specified channel
            Device_List[deviceIndex].Channel[channelIndex].Calibration.R = R;
            Device_List[deviceIndex].Channel[channelIndex].Calibration.G = G;
            Device_List[deviceIndex].Channel[channelIndex].Calibration.B = B;

            Device_Buffer[deviceIndex].Channel[channelIndex].Calibration.R = R;
            Device_Buffer[deviceIndex].Channel[channelIndex].Calibration.G = G;
            Device_Buffer[deviceIndex].Channel[channelIndex].Calibration.B = B;

            // Re-apply the LED effect to take effect
            if (Device_Buffer[deviceIndex].LEDCalcMode == nordeTiaLEDCalcMode.EasyCalc)
            {
                Device_Set_EasyCalc_Effects(Device_Buffer[deviceIndex]);
            }
            else
            {
                Device_Set_SpaceCalc_Effects(Device_Buffer[deviceIndex]);
            }

            return true;
        }
    }
}
