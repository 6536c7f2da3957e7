/*
 * Asks that the given headset become the default audio device.
 */
using evreNia.Contracts.Audio.Enum;

namespace torveNex.App.EventMessages
{
    public class SwitchAudioDeviceToDefault
    {
        public EnumAudioProduct ProductType { get; set; }
    }
}
