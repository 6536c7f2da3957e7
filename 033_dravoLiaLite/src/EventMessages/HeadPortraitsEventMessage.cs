/*
 * Message carrying one string, HeadImgUrl, which is null until set.
 */
using evreNia.Contracts.LED;

namespace dravoLia.Lite.EventMessages
{
    public class HeadPortraitsEventMessage
    {
        public string HeadImgUrl { get; set; }

    }
}
