/*
 * Event data that pairs the power event that occurred with a PowerStateInfo holding AC status and
 * battery level.
 */
using evreNia.Notebook.Contracts.Model;

namespace evreNia.Notebook.Contracts
{
    public sealed class PowerChangedEventArgs : System.EventArgs
    {
        public EnumPowerEvent Event { get; set; }

        public PowerStateInfo CurrentState { get; set; }
    }
}
