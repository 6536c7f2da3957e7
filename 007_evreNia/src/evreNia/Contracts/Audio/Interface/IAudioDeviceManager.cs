/*
 * A disposable manager is set up for one product through InitAudioDevice. It then exposes its
 * devices, an asynchronous driver install, default-device switching and checks, and a callback for
 * default-device changes. IsInit has no setter, so only the implementation can mark itself
 * initialised.
 */
namespace evreNia.Contracts.Audio.Interface
{
    using System;
    using System.Threading.Tasks;

    using evreNia.Contracts.Audio.Enum;

    public interface IAudioDeviceManager:IDisposable
    {
        EnumAudioProduct ProductType
        {
            get;
            set;
        }

        IiGameAudioDevice[] Devices
        {
            get;
            set;
        }

        Boolean IsInit
        {
            get;
        }

        Boolean InitAudioDevice(EnumAudioProduct product);

        /// <summary>
        /// Asynchronous; the Task's bool result reports whether the install succeeded.
        /// </summary>
        Task<Boolean> InstallDriverAsync();

        Boolean SwitchDefualtDevice();

        EnumConnectway GetConnectway();

        Boolean IsDefualtDevice();

        Action<String, Boolean> OnDefaultDeviceChanged { get; set; }
    }
}
