/*
 * Gives managed access to the native audio and USB HID libraries. Each nordeTiaAudioDevice
 * forwards its getters and setters to the native API with its own Chip_Type and Device_Index.
 * nordeTiaAudioDeviceList is a lazily created shared instance. Its constructor first enumerates
 * USB HID devices and keeps those with the two supported VID/PID pairs as LED devices. Only if at
 * least one exists does it enumerate audio devices and sort them into earphone and microphone
 * arrays, and IsInit records whether that second step ran.
 */
using System;
using System.Linq.Expressions;
using System.Text;

namespace torveNex.Contracts.LED
{
    /// <summary>
    /// nordeTiaAudio device(s)
    /// </summary>
    public class nordeTiaAudioDevice : evreNia.Contracts.Audio.IHasEqualizer10Bands
        , evreNia.Contracts.Audio.IHasENC_LFX
        , evreNia.Contracts.Audio.IHasSS_LFX
        , evreNia.Contracts.Audio.IHasCONLAB_HPSPK_LFX
        , evreNia.Contracts.Audio.IHasVirtualSurroundEffect
        , evreNia.Contracts.Audio.IHasSpeakerShifter
    {

        /// <summary>
        /// Copied from the native device info rather than taken from the loop position. It is
        /// passed with Chip_Type on every native call.
        /// </summary>
        public int Device_Index;
        public string Device_Name { get; set; }
        public string Driver_Ver { get; set; }
        public string Firmware_Ver { get; set; }

        public DeviceType Device_Type { get; set; }
        public ChipType Chip_Type { get; set; }

        /// <summary>
        /// The volume of the nordeTiaAudio
        /// </summary>
        public float GetVolume()
        {
            // Starts at 0, which is what comes back if the native call does not write the value.
            float vol = 0;
            nordeTiaAudioAPI.nordeTiaAudio_GetVolume(Chip_Type, Device_Index, ref vol);
            return vol;
        }

        /// <summary>
        /// The volume of the nordeTiaAudio
        /// </summary>
        public void SetVolume(float Volume)
        {
            nordeTiaAudioAPI.nordeTiaAudio_SetVolume(Chip_Type, Device_Index, Volume);
        }



        /// <summary>
        /// 开关EQ
        /// </summary>
        public bool GetEnable_EQ()
        {
            bool isOn = false;
            // The native call writes into isOn, so false comes back when it leaves the value
            // untouched.
            nordeTiaAudioAPI.nordeTiaAudio_GetEnable_EQ(Chip_Type, Device_Index, ref isOn);
            return isOn;
        }


        /// <summary>
        /// 开关EQ
        /// </summary>
        public void SetEnable_EQ(bool isOn)
        {
            nordeTiaAudioAPI.nordeTiaAudio_SetEnable_EQ(Chip_Type, Device_Index, isOn);
        }



        /// <summary>
        /// 获取Slider
        /// </summary>
        public int[] GetEQ_Slider()
        {
            // The native call fills the struct in place, and the method returns the struct's own
            // Buffer array, not a copy.
            nordeTiaAudioEQ_SliderBuffer buffer = new nordeTiaAudioEQ_SliderBuffer();
            nordeTiaAudioAPI.nordeTiaAudio_GetEQ_Slider(Chip_Type, Device_Index, ref buffer);
            return buffer.Buffer;
        }

        /// <summary>
        /// 设置Slider
        /// </summary>
        public void SetEQ_Slider(EQ_Slider slider, int Volume)
        {
            // Sets a single band chosen by slider; SetEQ_Slider_EX sets all bands in one call.
            nordeTiaAudioAPI.nordeTiaAudio_SetEQ_Slider(Chip_Type, Device_Index, slider, Volume);
        }


        /// <summary>
        /// 设置Slider
        /// </summary>
        public void SetEQ_Slider_EX(int[] Volume)
        {
            // An array whose length is not 10 is ignored with no error, so 9 values send nothing.
            // A null array throws NullReferenceException here.
            if (Volume.Length != 10)
                return;
            nordeTiaAudioAPI.nordeTiaAudio_SetEQ_Slider_EX(Chip_Type, Device_Index, Volume);
        }


        /// <summary>
        /// 开关SS_LFX
        /// </summary>
        public bool GetEnable_SS_LFX()
        {
            bool isOn = false;
            nordeTiaAudioAPI.nordeTiaAudio_GetEnable_SS_LFX(Chip_Type, Device_Index, ref isOn);
            return isOn;
        }
        /// <summary>
        /// 开关SS_LFX
        /// </summary>
        public void SetEnable_SS_LFX(bool isOn)
        {
            nordeTiaAudioAPI.nordeTiaAudio_SetEnable_SS_LFX(Chip_Type, Device_Index, isOn);
        }



        /// <summary>
        /// 开关CONLAB_HPSPK_LFX
        /// </summary>
        public bool GetEnable_CONLAB_HPSPK_LFX()
        {
            bool isOn = false;
            nordeTiaAudioAPI.nordeTiaAudio_GetEnable_CONLAB_HPSPK_LFX(Chip_Type, Device_Index, ref isOn);
            return isOn;
        }
        /// <summary>
        /// 开关CONLAB_HPSPK_LFX
        /// </summary>
        public void SetEnable_CONLAB_HPSPK_LFX(bool isOn)
        {
            nordeTiaAudioAPI.nordeTiaAudio_SetEnable_CONLAB_HPSPK_LFX(Chip_Type, Device_Index, isOn);
        }



        /// <summary>
        /// 开关SpeakerShifterControl
        /// </summary>
        public bool GetEnable_SpeakerShifterControl()
        {
            bool isOn = false;
            nordeTiaAudioAPI.nordeTiaAudio_GetEnable_SpeakerShifterControl(Chip_Type, Device_Index, ref isOn);
            return isOn;
        }
        /// <summary>
        /// 开关SpeakerShifterControl
        /// </summary>
        public void SetEnable_SpeakerShifterControl(bool isOn)
        {
            nordeTiaAudioAPI.nordeTiaAudio_SetEnable_SpeakerShifterControl(Chip_Type, Device_Index, isOn);
        }



        /// <summary>
        /// 开关VirtualSurroundEffectControl
        /// </summary>
        public bool GetEnable_VirtualSurroundEffectControl()
        {
            bool isOn = false;
            nordeTiaAudioAPI.nordeTiaAudio_GetEnable_VirtualSurroundEffectControl(Chip_Type, Device_Index, ref isOn);
            return isOn;
        }
        /// <summary>
        /// 开关VirtualSurroundEffectControl
        /// </summary>
        public void SetEnable_VirtualSurroundEffectControl(bool isOn)
        {
            nordeTiaAudioAPI.nordeTiaAudio_SetEnable_VirtualSurroundEffectControl(Chip_Type, Device_Index, isOn);
        }


        /// <summary>
        /// 开关ENC
        /// </summary>
        public bool GetEnable_ENC_LFX()
        {
            bool isOn = false;
            nordeTiaAudioAPI.nordeTiaAudio_GetEnable_ENC_LFX(Chip_Type, Device_Index, ref isOn);
            return isOn;
        }
        /// <summary>
        /// 开关ENC
        /// </summary>
        public void SetEnable_ENC_LFX(bool isOn)
        {
            nordeTiaAudioAPI.nordeTiaAudio_SetEnable_ENC_LFX(Chip_Type, Device_Index, isOn);
        }
    }

    /// <summary>
    /// nordeTiaAudio device list collection
    /// </summary>
    public class nordeTiaAudioDeviceList
    {
        /// <summary>
        /// The shared instance handed out by GetiGameAudioDeviceList. It is null until the first
        /// call.
        /// </summary>
        private static nordeTiaAudioDeviceList nordeTiaAudioDevice;
        /// <summary>
        /// nordeTiaAudio device count
        /// </summary>
        public int DeviceCount;

        /// <summary>
        /// EarPhone device count
        /// </summary>
        public int EarPhoneCount;

        /// <summary>
        /// MicPhone device count
        /// </summary>
        public int MicPhoneCount;

        /// <summary>
        /// USB device count
        /// </summary>
        private int USBDeviceCount;

        /// <summary>
        /// USB LED device count
        /// </summary>
        public int USBLEDDeviceCount;

        /// <summary>
        /// nordeTiaAudio device list
        /// </summary>
        public nordeTiaAudioDevice[] AudioDevice;

        /// <summary>
        /// EarPhone device list
        /// </summary>
        public nordeTiaAudioDevice[] EarPhoneList;

        /// <summary>
        /// MicPhone device list
        /// </summary>
        public nordeTiaAudioDevice[] MicPhoneList;

        /// <summary>
        /// USB device list
        /// </summary>
        private USBHIDDevice[] USBDeviceList;


        /// <summary>
        /// USB LED device list
        /// </summary>
        public USBHIDDevice[] USBLEDDeviceList;

        /// <summary>
        /// Create a nordeTiaAudio device list collection
        /// </summary>
        public static nordeTiaAudioDeviceList GetiGameAudioDeviceList(bool reInit = false)
        {
            // With reInit false the instance is created once and reused. With reInit true a new
            // one is built, which reruns the whole native enumeration, while earlier callers keep
            // the old instance.
            if (!reInit)
            {
                if (nordeTiaAudioDevice == null)
                {
                    nordeTiaAudioDevice = new nordeTiaAudioDeviceList();
                }
            }
            else
            {
                nordeTiaAudioDevice = new nordeTiaAudioDeviceList();
            }
            return nordeTiaAudioDevice;
        }

        /// <summary>
        /// True only when Init found an LED device and went on to enumerate audio devices.
        /// </summary>
        public bool IsInit { get; set; }
        private nordeTiaAudioDeviceList()
        {
            // Enumeration runs inside the constructor, so the arrays are filled by the time
            // GetiGameAudioDeviceList returns the instance.
            IsInit = Init();
            System.Console.WriteLine("耳机初始化成功");
        }

        private void GetDevice()
        {
            nordeTiaAudioAPI.nordeTiaAudio_Init();
            DeviceCount = nordeTiaAudioAPI.nordeTiaAudio_GetDeviceCount();
            AudioDevice = new nordeTiaAudioDevice[DeviceCount];
            // One buffer is reused for every device and overwritten by each GetDeviceInfo call
            // before its fields are copied. Each string is decoded as UTF-16 over its full byte
            // array.
            nordeTiaAudioDeviceBuffer tmpDeviceInfo = new nordeTiaAudioDeviceBuffer();
            for (int i = 0; i < DeviceCount; i++)
            {
                AudioDevice[i] = new nordeTiaAudioDevice();
                nordeTiaAudioAPI.nordeTiaAudio_GetDeviceInfo(i, ref tmpDeviceInfo);
                AudioDevice[i].Device_Name = Encoding.Unicode.GetString(tmpDeviceInfo.Device_Name);
                AudioDevice[i].Driver_Ver = Encoding.Unicode.GetString(tmpDeviceInfo.Driver_Ver);
                AudioDevice[i].Firmware_Ver = Encoding.Unicode.GetString(tmpDeviceInfo.Firmware_Ver);
                AudioDevice[i].Device_Type = tmpDeviceInfo.Device_Type;
                AudioDevice[i].Chip_Type = tmpDeviceInfo.Chip_Type;
                AudioDevice[i].Device_Index = tmpDeviceInfo.Device_Index;
            }

            // This first pass counts each type so the arrays can be sized exactly. Devices of any
            // other DeviceType appear only in AudioDevice.
            EarPhoneCount = 0;
            MicPhoneCount = 0;
            for (int i = 0; i < DeviceCount; i++)
            {
                if (AudioDevice[i].Device_Type == DeviceType.EarPhone)
                {
                    EarPhoneCount++;
                }
                if (AudioDevice[i].Device_Type == DeviceType.Microphone)
                {
                    MicPhoneCount++;
                }
            }

            EarPhoneList = new nordeTiaAudioDevice[EarPhoneCount];
            MicPhoneList = new nordeTiaAudioDevice[MicPhoneCount];
            // The counters are reset and reused as write positions, so after the second pass they
            // equal the counts again. For types EarPhone, Microphone, EarPhone, EarPhoneList gets
            // entries 0 and 2 and MicPhoneList gets entry 1, and all three arrays share the same
            // objects.
            EarPhoneCount = 0;
            MicPhoneCount = 0;
            for (int i = 0; i < DeviceCount; i++)
            {
                if (AudioDevice[i].Device_Type == DeviceType.EarPhone)
                {
                    EarPhoneList[EarPhoneCount] = this.AudioDevice[i];
                    EarPhoneCount++;
                }
                if (AudioDevice[i].Device_Type == DeviceType.Microphone)
                {
                    MicPhoneList[MicPhoneCount] = this.AudioDevice[i];
                    MicPhoneCount++;
                }
            }
        }


        /// <summary>
        /// Public, so it can be called again to reinitialize the USB HID library and replace both
        /// arrays. It keeps only devices with VID 0x3543 and PID 0x200 or 0x201, the same pairs
        /// USBHIDDevice.SendMSG sends to, so every LED device has a send path.
        /// </summary>
        public void GetUSBDevice()
        {
            nordeTiaUSBHID.nordeTiaUSBHID_Init();
            USBDeviceCount = nordeTiaUSBHID.nordeTiaUSBHID_GetDeviceCount();
            USBDeviceList = new USBHIDDevice[USBDeviceCount];
            USBHIDDeviceBuffer tmpDeviceInfo = new USBHIDDeviceBuffer();
            USBLEDDeviceCount = 0;
            for (int i = 0; i < USBDeviceCount; i++)
            {
                USBDeviceList[i] = new USBHIDDevice();
                nordeTiaUSBHID.nordeTiaUSBHID_GetDeviceInfo(i, ref tmpDeviceInfo);
                USBDeviceList[i].Device_Name = Encoding.Unicode.GetString(tmpDeviceInfo.Device_Name);
                USBDeviceList[i].Device_Index = tmpDeviceInfo.index;
                USBDeviceList[i].VID = tmpDeviceInfo.VID;
                USBDeviceList[i].PID = tmpDeviceInfo.PID;
            }
            // Same count-then-fill pattern as GetDevice: USBLEDDeviceCount sizes the array, is
            // reset, then serves as the write position.
            for (int i = 0; i < USBDeviceCount; i++)
            {
                if (USBDeviceList[i].VID == 0x3543 && USBDeviceList[i].PID == 0x200)
                {
                    USBLEDDeviceCount++;
                }
                if (USBDeviceList[i].VID == 0x3543 && USBDeviceList[i].PID == 0x201)
                {
                    USBLEDDeviceCount++;
                }
            }
            USBLEDDeviceList = new USBHIDDevice[USBLEDDeviceCount];
            USBLEDDeviceCount = 0;
            for (int i = 0; i < USBDeviceCount; i++)
            {
                if (USBDeviceList[i].VID == 0x3543 && USBDeviceList[i].PID == 0x200)
                {
                    USBLEDDeviceList[USBLEDDeviceCount] = USBDeviceList[i];
                    USBLEDDeviceCount++;
                }
                if (USBDeviceList[i].VID == 0x3543 && USBDeviceList[i].PID == 0x201)
                {
                    USBLEDDeviceList[USBLEDDeviceCount] = USBDeviceList[i];
                    USBLEDDeviceCount++;
                }
            }
        }


        /// <summary>
        /// Audio devices are enumerated only when at least one LED device is found. Otherwise
        /// AudioDevice, EarPhoneList and MicPhoneList stay null and their counts stay 0, so callers
        /// should check IsInit before using them.
        /// </summary>
        private bool Init()
        {
            GetUSBDevice();
            if (USBLEDDeviceCount > 0)
            {
                GetDevice();
                return true;
            }
            return false;
        }
    }
}
