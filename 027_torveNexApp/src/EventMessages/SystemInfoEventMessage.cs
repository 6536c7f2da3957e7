/*
 * The machine's hardware summary (CPU, graphics card, video memory...), handed to the pages that
 * adapt to it.
 */
using torveNex.App.BindingModels;

namespace torveNex.App.EventMessages
{
    public class SystemInfoEventMessage
    {
        public SystemInfo SystemInfo { get; set; }
    }
}
