/*
 * Declares local driver queries: an initialisation call, per-device getters returning strings, and
 * boolean checks for Intel and NVIDIA GPUs.
 */
namespace torveNex.Contracts.Driver
{
    public interface IDriverLocal
    {
        void InitDriver();
        string GetNVIDIAGCardInfo();
        string GetNVIDIAGCardDriverSoftwareInfo();
        string GetIntelGCardInfo();
        string GetRealtekAudio();
        string GetRealtekNet();
        string GetIntelNet();
        string GetIntelSerialIO();
        string GetIntelME();
        string GetIntelChipSet();
        string GetIntelWiFi();
        string GetIntelBluetooth();
        /// <summary>
        /// Selects the device by a plain int code instead of an enum.
        /// </summary>
        string GetDriverInfo(int type);
        string GetNVIDIADriverInfoUrl();
        bool CheckIntelGPU();
        bool CheckNVIDIAGPU();
    }
}
