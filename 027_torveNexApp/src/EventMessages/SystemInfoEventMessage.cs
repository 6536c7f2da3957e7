/*
 * Carries the machine's system information (board, CPU, memory, graphics card, display, disk).
 */
using torveNex.App.BindingModels;

namespace torveNex.App.EventMessages
{
    public class SystemInfoEventMessage
    {
        public SystemInfo SystemInfo { get; set; }
    }
}
