using evreNia.Contracts.Audio;
using evreNia.Contracts.Audio.Enum;
using evreNia.Contracts.Audio.Interface;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace evreNia.Audio.CSharp.Common
{
    /// <summary>
    /// Creates the device manager the headset screens use.
    /// </summary>
    public class AudioFactory : IiGameAudioFactory
    {
        public IAudioDeviceManager CreateAudioDeviceManager(EnumAudioProduct productType)
        {
            return new Sentry_26Manager { ProductType = productType };
        }
    }

    /// <summary>
    /// The headset's endpoints as the audio SDK reports them: one device per endpoint, the render
    /// endpoint being the one that is or becomes the system default.
    /// </summary>
    public class Sentry_26Manager : IAudioDeviceManager
    {
        private const string DefaultDeviceProperty = "DefaultDevice";

        // Kept in a field so the native side's callback stays alive.
        private readonly XearSDK.CmFuncPtrCallback callback;

        public Sentry_26Manager()
        {
            callback = OnSdkEvent;
        }

        public EnumAudioProduct ProductType { get; set; }

        public IiGameAudioDevice[] Devices { get; set; } = Array.Empty<IiGameAudioDevice>();

        public bool IsInit { get; private set; }

        public Action<string, bool> OnDefaultDeviceChanged { get; set; }

        /// <summary>
        /// Loads the SDK and its driver; false when they are not installed.
        /// </summary>
        public Task<bool> InstallDriverAsync()
        {
            return Task.Run(() => IsInit || XearSDK.Initialize(out _));
        }

        public bool InitAudioDevice(EnumAudioProduct product)
        {
            ProductType = product;
            Guid[] endpoints = null;
            IsInit = XearSDK.Initialize(out _)
                && XearSDK.SetEventSettings(new XearSDK.EventSettings { Callback = callback }, out _)
                && XearSDK.GetAudioEndpoints(out endpoints, out _);
            if (!IsInit)
            {
                return false;
            }
            Devices = endpoints.Select(guid => XearSDK.GetVidPid(guid, out var vid, out var pid, out var flow)
                ? new NordeTiaAudioDeviceBase
                {
                    ProductType = product,
                    EndpointGuid = guid.ToString(),
                    Vid = vid,
                    Pid = pid,
                    DataFlow = flow,
                    ConnectWay = EnumConnectway.USB,
                    State = EnumAudioDeviceState.Active
                }
                : null).Where(d => d != null).ToArray();
            return Devices.Length > 0;
        }

        public bool IsDriverReady()
        {
            return IsInit && Devices.Length > 0;
        }

        public EnumConnectway GetConnectway()
        {
            return Devices.Length > 0 ? Devices[0].ConnectWay : EnumConnectway.Unknown;
        }

        public bool IsDefualtDevice()
        {
            var render = RenderEndpoint();
            return render != Guid.Empty
                && XearSDK.GetProperty(render, DefaultDeviceProperty, out int role, out XearSDK.CmErr _)
                && role != (int)XearSDK.CmDefaultRole.CDR_None;
        }

        public bool SwitchDefualtDevice()
        {
            var render = RenderEndpoint();
            return render != Guid.Empty
                && XearSDK.SetProperty(render, DefaultDeviceProperty, XearSDK.CmDefaultRole.CDR_Multimedia, out _);
        }

        public void Dispose()
        {
            if (IsInit)
            {
                XearSDK.Deinitialize(out _);
                IsInit = false;
            }
        }

        private Guid RenderEndpoint()
        {
            var device = Devices.FirstOrDefault(d => d.DataFlow == EnumDataFlow.Render);
            return device == null ? Guid.Empty : Guid.Parse(device.EndpointGuid);
        }

        private void OnSdkEvent(XearSDK.CmCallbackType cbType, Guid audEndptUID, XearSDK.CmDataType datType, int arrLen, IntPtr arrDat, IntPtr usrDat)
        {
            if (cbType == XearSDK.CmCallbackType.CCT_DefaultDevice)
            {
                OnDefaultDeviceChanged?.Invoke(audEndptUID.ToString(), IsDefualtDevice());
            }
        }
    }
}
