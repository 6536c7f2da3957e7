/*
 * Request body for a power-card heartbeat: a user id, a device MAC, and a client action type.
 */
namespace torveNex.App.BindingModels
{
    public class PowerCardHeartbeatInput
    {
        public string UserId { get; set; }
        public string DeviceMac { get; set; }
        public PowerCardClientActionEnum ActionType { get; set; }
    }
}
