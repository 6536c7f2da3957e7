/*
 * A headset of the given product was plugged in (IsExist) or removed.
 */
using evreNia.Contracts.Audio.Enum;

namespace torveNex.App.EventMessages
{
    public class EarphoneEventMessage
    {
        public bool IsExist { get; set; }

        public EnumAudioProduct ProductType { get; set; }
    }
}
