/*
 * Builds an IAudioDeviceManager for one product type; the result is IDisposable.
 */
namespace evreNia.Contracts.Audio.Interface
{
    using evreNia.Contracts.Audio.Enum;

    public interface IiGameAudioFactory
    {
        IAudioDeviceManager CreateAudioDeviceManager(EnumAudioProduct productType);
    }
}
