/*
 * A headset's picture, answering a client resource request; the file name carries the product type.
 */
using evreNia.Contracts.Audio.Enum;

namespace torveNex.App.EventMessages
{
    public class EarphoneBackgroundOutEventMessage
    {
        public string FileUri { get; set; }
        public EnumAudioProduct ProductType { get; set; }
    }
}
