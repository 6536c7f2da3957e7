/*
 * Carries the system's hardware summary once it is read.
 */
using torveNex.App.BindingModels;

namespace torveNex.App.EventMessages
{
    public class SystemInfoEventMessage
    {
        public SystemInfo SystemInfo { get; set; }
    }
}
