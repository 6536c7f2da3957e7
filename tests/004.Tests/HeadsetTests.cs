using System;
using evreNia.Audio.CSharp;
using evreNia.Audio.CSharp.Common;
using evreNia.Contracts.Audio.Enum;
using Xunit;

namespace Tests.Part004
{
    public class HeadsetTests
    {
        [Fact]
        public void Headset_found_and_made_the_default_device()
        {
            var manager = new AudioFactory().CreateAudioDeviceManager(EnumAudioProduct.Sentry_26);
            Assert.True(manager.InstallDriverAsync().Result);
            Assert.True(manager.InitAudioDevice(EnumAudioProduct.Sentry_26));
            Assert.Equal(new[] { "04D2:162E:Render", "04D2:162E:Capture" }, Array.ConvertAll(manager.Devices, d => d.Vid + ":" + d.Pid + ":" + d.DataFlow));
            Assert.Equal(EnumConnectway.USB, manager.GetConnectway());
            Assert.False(manager.IsDefualtDevice());

            bool? reported = null;
            manager.OnDefaultDeviceChanged += (tip, isDefault) => reported = isDefault;
            Assert.True(manager.SwitchDefualtDevice());
            Assert.True(reported);
            Assert.True(manager.IsDefualtDevice());
            manager.Dispose();
            Assert.False(manager.IsInit);
        }

        [Fact]
        public void Unknown_endpoint_or_property_reports_the_sdk_error()
        {
            Assert.True(XearSDK.Initialize(out _));
            Assert.False(XearSDK.GetVidPid(Guid.NewGuid(), out var vid, out _, out var flow));
            Assert.Equal(string.Empty, vid);
            Assert.True(XearSDK.GetAudioEndpoints(out var endpoints, out _));
            Assert.False(XearSDK.GetProperty(endpoints[0], "NoSuchProperty", out int value, out XearSDK.CmErr err));
            Assert.Equal(XearSDK.CmErr.CE_PropertyError, err);
        }
    }
}
