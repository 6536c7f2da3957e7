/*
 * The machine's hardware summary, published once it has been read, with the picture that goes
 * with it and the language the pages show.
 */
using torveNex.App.BindingModels;

namespace torveNex.App.EventMessages
{
    public class SystemInfoEventMessage
    {
        public SystemInfo SystemInfo { get; set; }

        public string FileUri { get; set; }

        public string CurrentLanguage { get; set; }
    }
}
