/*
 * Extends IHardwareMonitor with calls to check, load and unload an HW API.
 */
namespace torveNex.Contracts.Hardware
{
    public interface IHWINFOController : IHardwareMonitor
    {
        bool IsLoadHWAPI();
        void LoadHWAPI();
        void UnloadHWAPI();
    }
}
