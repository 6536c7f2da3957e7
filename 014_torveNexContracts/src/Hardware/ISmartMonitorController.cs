namespace torveNex.Contracts.Hardware
{
    public interface ISmartMonitorController
    {
        void StartControl();
        void StopControl();
        void UpdateInput(string key, bool value);
    }
}
