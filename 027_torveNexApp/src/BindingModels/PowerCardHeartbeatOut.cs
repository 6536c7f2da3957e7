/*
 * Heartbeat reply holding only whether the power is on.
 */
namespace torveNex.App.BindingModels
{
    public class PowerCardHeartbeatOut
    {
        public bool IsPowerOn { get; set; }
    }

}
