using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using evreNia.Bluetooth.WaterCooling;
using evreNia.Bluetooth.WaterCooling.Fota;
using evreNia.Notebook.Common.Util;
using evreNia.Notebook.Common.WaterCooling;
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Contracts.Bluetooth;
using evreNia.Notebook.Contracts.Bluetooth.WaterCooling;
using evreNia.Notebook.Contracts.WaterCooling;
using Xunit;

namespace Tests.Part010
{
    /// <summary>The cooler's GATT link: records writes and acks each request with status 0.</summary>
    public sealed class FakeCooler : IBluetoothDevice
    {
        public readonly List<byte[]> Sent = new List<byte[]>();
        public bool Acks = true;
        public string Name => "XF26";
        public string MacAddress => "A1B2C3D4E5F6";
        public uint MTU { get; set; } = 20;
        public BleAdvertisementData AdvertisementInfo { get; set; }
        public event EventHandler<byte[]> DataReceived;
        public event EventHandler<EnumBTConnectState> ConnectionStateChanged;

        public void Receive(params byte[] frame) => DataReceived?.Invoke(this, frame);

        public Task<bool> SendDataAsync(byte[] data, bool withResponse, bool autoChunk = false)
        {
            Sent.Add(data);
            if (Acks) Task.Run(() => Receive(data[0], data[1], 0x02, 0x00, 0x01, 0x00));
            return Task.FromResult(true);
        }

        public Task<bool> ConnectAsync(BleGattProfile profile) => Task.FromResult(true);
        public Task<bool> ConnectAsync(Guid serviceUuid, Guid txWithRspUuid, Guid txNoRspUuid, Guid rxUuid) => Task.FromResult(true);
        public Task<bool> ConnectAudioAsync(string classicMac) => Task.FromResult(false);
        public void Disconnect() { }
        public Task DisconnectAsync() => Task.CompletedTask;
    }

    public class WaterCoolingTests
    {
        private static readonly WaterCoolingBleLoader Loader = CreateLoader();

        /// <summary>The plug-in sits where 001 probes for it.</summary>
        private static WaterCoolingBleLoader CreateLoader()
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "evreNia", "Bluetooth");
            Directory.CreateDirectory(dir);
            File.Copy(typeof(WaterCoolingProtocol).Assembly.Location, Path.Combine(dir, "evreNia.Bluetooth.WaterCooling.dll"), true);
            return new WaterCoolingBleLoader();
        }

        private static IWaterCoolingProtocol Connect(FakeCooler cooler)
        {
            var registry = Loader.GetProductRegistry();
            return Loader.CreateProtocol(cooler, registry.Match(cooler.AdvertisementInfo, cooler.Name));
        }

        private static FakeCooler Cooler()
        {
            byte[] adv = { 0x01, 0x34, 0x12, 0xAC, 0xAC, 0xAC, 0xAC, 0xAC, 0xAC, 0x07, 0xCC, 0xCC, 0xCC };
            var parser = Loader.GetProductRegistry().GetAllParsers().Single(p => p.CanParse(0x0642, adv));
            return new FakeCooler { AdvertisementInfo = parser.Parse(0x0642, adv) };
        }

        [Fact]
        public void Cooler_advertisement_is_recognised_by_the_loaded_plugin()
        {
            var registry = Loader.GetProductRegistry();
            var adv = (WaterCoolingAdvData)Cooler().AdvertisementInfo;
            var matcher = registry.Match(adv, "XF26");

            Assert.Equal((ushort)0x0642, registry.GetScanCompanyIdFilter());
            Assert.Equal("01:01:01:01:01:01", adv.ClassicMac);
            Assert.Equal(Guid.Parse("0000FDB3-0000-1000-8000-00805F9B34FB"), matcher.GetGattProfile().ServiceUuid);
            Assert.Null(registry.Match(new WaterCoolingAdvData { Bid = 1 }, "XF26"));
        }

        [Fact]
        public void Split_status_report_is_assembled_and_parsed()
        {
            var cooler = Cooler();
            var protocol = Connect(cooler);
            WaterCoolingNotifyEventArgs report = null;
            protocol.OnDeviceReported += (s, e) => report = e;

            // TLV 0x30 (all sensors): fan, pump, then inlet 31.50 / outlet 36.25 °C, in two frames.
            cooler.Receive(0x03, 0x28, 0x03, 0x10, 0x08, 0x30, 0x0E, 0x02, 0xE8, 0x03, 0x02, 0x10, 0x27);
            cooler.Receive(0x03, 0x28, 0x03, 0x11, 0x08, 0x02, 0x32, 0x00, 0x01, 0x1F, 0x32, 0x24, 0x19);

            var all = Assert.IsType<AllSensorStatusModel>(report.ParsedData);
            Assert.Equal(EnumNotifyType.AllSensorStatus, report.InfoType);
            Assert.Equal(1000, all.Fan.Rpm1);
            Assert.Equal(31.5f, all.Temp.Temp1);
            Assert.Equal(36.25f, all.Temp.Temp2);
        }

        [Fact]
        public void Long_payload_split_into_frames_is_assembled_again()
        {
            byte[] payload = Enumerable.Range(0, 40).Select(i => (byte)i).ToArray();
            var sender = new WaterCoolingPacketHandler();
            var receiver = new WaterCoolingPacketHandler();
            var frames = sender.FragmentData((byte)EnumWaterCoolingCmd.OtaSendData, 0x01, payload, 20).ToList();
            Assert.Equal(3, frames.Count);
            Assert.Null(receiver.AssembleData(frames[0]));
            Assert.Null(receiver.AssembleData(frames[1]));
            Assert.Equal(payload, receiver.AssembleData(frames[2]).Payload);
        }

        [Fact]
        public async Task Fan_duty_is_sent_and_acknowledged()
        {
            var cooler = Cooler();
            Assert.True(await Connect(cooler).SetFanDutyAsync(EnumFanCommand.On, 60));
            Assert.Equal(new byte[] { 0x00, 0x25, 0x01, 0x00, 0x02, (byte)EnumFanCommand.On, 60 }, cooler.Sent.Single());
        }

        [Fact]
        public async Task Reply_reaches_a_request_sent_while_an_older_one_timed_out()
        {
            var cooler = Cooler();
            cooler.Acks = false;
            var protocol = (WaterCoolingProtocol)Connect(cooler);
            var first = protocol.SendRequestAsync(EnumWaterCoolingCmd.FanSetDuty, new byte[] { 1, 60 }, true, 300);
            var second = protocol.SendRequestAsync(EnumWaterCoolingCmd.FanSetDuty, new byte[] { 1, 70 }, true, 3000);
            Assert.Null(await first);
            byte[] sent = cooler.Sent.Last();
            cooler.Receive(sent[0], sent[1], 0x02, 0x00, 0x01, 0x00);
            Assert.Equal(new byte[] { 0 }, await second);
        }

        [Fact]
        public void Same_firmware_state_tells_that_no_update_is_needed()
        {
            var cooler = Cooler();
            var fota = new FotaManager(Connect(cooler));
            var told = new TaskCompletionSource<bool>();
            fota.OnOtaNoUpdateNeeded += () => told.TrySetResult(true);
            cooler.Receive(0x00, (byte)EnumWaterCoolingCmd.OtaStateNotify, 0x03, 0x00, 0x01, OtaStateCode.SameFirmware);
            Assert.True(told.Task.Wait(2000));
        }

        [Fact]
        public async Task Auto_curve_turns_temperatures_into_duties()
        {
            var sent = new TaskCompletionSource<int[,]>();
            var curves = new List<WaterCoolingCustomCurveInfo>
            {
                new WaterCoolingCustomCurveInfo { Region = EnumControlRegion.Fan, SensorSource = EnumSensorSource.CPU | EnumSensorSource.GPU, Temp_FanDutyAry = new[] { new uint[] { 40, 30 }, new uint[] { 60, 70 } } },
                new WaterCoolingCustomCurveInfo { Region = EnumControlRegion.Pump, SensorSource = EnumSensorSource.Inlet, Temp_FanDutyAry = new[] { new uint[] { 20, 50 }, new uint[] { 40, 100 } } },
            };
            using (var controller = new SoftwareAutoController(d => sent.TrySetResult(d), null, null, curves))
            {
                controller.Start();
                controller.UpdateSensor(EnumSensorSource.CPU, 45);
                controller.UpdateSensor(EnumSensorSource.GPU, 50);
                controller.UpdateSensor(EnumSensorSource.Inlet, 50);
                Assert.Same(sent.Task, await Task.WhenAny(sent.Task, Task.Delay(5000)));
            }
            var duty = await sent.Task;
            Assert.Equal(new[] { (int)EnumControlRegion.Fan, 50 }, new[] { duty[0, 0], duty[0, 1] });
            Assert.Equal(new[] { (int)EnumControlRegion.Pump, 100 }, new[] { duty[1, 0], duty[1, 1] });
        }
    }
}
