/*
 * Messages of this kind carry a settable ClientResourceEnum value.
 */
using torveNex.App.Utils;

namespace torveNex.App.EventMessages
{
    public interface iClientResEventMessage
    {
        ClientResourceEnum clientResourceEnum { get; set; }
    }
}
