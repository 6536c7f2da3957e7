/*
 * Contract a lighting backend implements: it reports its devices in managed or buffer form,
 * applies an effect per calculation mode, and takes enable, frame-rate, test and
 * colour-calibration settings.
 */
namespace evreNia.Contracts.LED.nordeTiaLEDDevices
{
    /// <summary>
    /// Contract for a lighting backend. Each overload without a device argument covers every
    /// device, and each overload taking a nordeTiaLEDDevice targets only that one.
    /// </summary>
    public interface ILEDBase
    {
        nordeTiaLEDDevice[] GetDeviceList();
        /// <summary>
        /// Returns the marshalling form, whose name and ID are fixed byte arrays rather than
        /// strings.
        /// </summary>
        nordeTiaLEDDevice_Buffer[] GetDevice_Buffer();
        int GetDeviceCount();

        void Init();

        bool Set_DeviceCalc(nordeTiaEasyCalc_LEDParameter LEDParameter);
        bool Set_DeviceCalc(nordeTiaLEDDevice Device, nordeTiaEasyCalc_LEDParameter LEDParameter);

        bool Set_EasyCalc_Effects();
        bool Set_EasyCalc_Effects(nordeTiaLEDDevice Device);

        bool Set_SpaceCalc_Effects();
        bool Set_SpaceCalc_Effects(nordeTiaLEDDevice Device);
        bool Set_LEDTest(nordeTiaLEDDevice Device, int ChannelIndex, int Index);

        void SetFPS(int FPS);

        /// <summary>
        /// IsEnabled defaults to true, so calling with only a device enables it.
        /// </summary>
        void SetEnable(nordeTiaLEDDevice Device, bool IsEnabled = true);
        void SetChannelEnable(nordeTiaLEDDevice Device, int nordeTiaLEDChannelIndex, bool IsEnabled = true);

        bool GetWin11Mode(nordeTiaLEDDevice Device);

        void SetOrderDefaultRGB(nordeTiaLEDDevice_Buffer buffer);
        void SetOrderDefaultRGB(nordeTiaLEDDevice Device);

        void SetRGBCalibration(nordeTiaLEDDevice Device, int ChannelIndex, float R, float G, float B);

        /// <summary>
        /// Unlike SetRGBCalibration, this picks the device by index instead of by struct and
        /// reports the outcome as a bool.
        /// </summary>
        bool SetChannelCalibration(int deviceIndex, int channelIndex, float R, float G, float B);
    }
}
