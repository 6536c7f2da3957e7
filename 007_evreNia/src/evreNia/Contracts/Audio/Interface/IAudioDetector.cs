/*
 * Looks up audio devices by the given vid and pid strings and returns each match as an
 * IiGameAudioDevice.
 */
namespace evreNia.Contracts.Audio.Interface
{
    using System.Collections.Generic;

    using evreNia.Contracts.Audio.Enum;

    public interface IAudioDetector
    {
        IEnumerable<IiGameAudioDevice> SearchDevices(string vid, string pid);
    }
}
