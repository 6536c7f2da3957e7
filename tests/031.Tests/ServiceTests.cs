using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Threading;
using Castle.DynamicProxy;
using EasyPipes;
using evreNia.Contracts;
using evreNia.Contracts.LED;
using evreNia.Contracts.LCD;
using evreNia.Contracts.MBFan;
using evreNia.LCD.CSharp;
using HarmonyLib;
using Newtonsoft.Json.Linq;
using torveNex;
using torveNex.ConfigManager;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LCD;
using torveNex.Contracts.LED;
using torveNex.Contracts.MBFan;
using torveNex.Contracts.OC;
using torveNex.Hardware.ComputerInfo.MBFanProfiles.Models;
using torveNex.Service;
using torveNex.Service.MBFan;
using Xunit;
using Point = evreNia.Contracts.MBFan.Point;
using OCPoint = torveNex.Contracts.OC.Point;

namespace Tests.Part031
{
    /// <summary>
    /// The service as it starts, on the device stand-ins: a Colorful board with a Nuvoton chip, two
    /// RGB families (one board, two memory modules), one graphics card with a first-generation LCD.
    /// </summary>
    public class Service : IDisposable
    {
        // The service's pipe names are the machine's: one test process runs it at a time (tests/027.Tests too).
        readonly TcpListener pipesHeld = HoldPipes();
        readonly TorveNexService service = new TorveNexService();

        public static TcpListener HoldPipes()
        {
            var listener = new TcpListener(IPAddress.Loopback, 50331);
            while (true)
            {
                try { listener.Start(); return listener; }
                catch (SocketException) { Thread.Sleep(200); }
            }
        }

        public Service()
        {
            var dir = Path.Combine(Path.GetTempPath(), "svc031");
            Directory.CreateDirectory(dir);
            // The sample report and readings of stubs/evreNia.HWiNFO, copied beside the tests.
            foreach (var (name, value) in new[] { ("HWINFO_STANDIN_DIR", AppDomain.CurrentDomain.BaseDirectory), ("MONO_REGISTRY_PATH", dir), ("LCD_STANDIN_VERSION", "1"),
                ("NORDETIA_DEVICES", "MBoard=1x6x10,DRAM=2x1x8"), ("TORVENEX_MULTICAST_IF", "127.0.0.1") })
                Environment.SetEnvironmentVariable(name, value);
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + @"CCData\Configs\MBFanConfing.json", "{\"ReConfig20231101\":true,\"UseAppFanControl\":true}");
            // Mono has no WMI: no serial port is a USB panel.
            LCDCoreBase.PortDeviceIds = port => new string[0];
            service.Start();
        }

        public void Dispose()
        {
            service.Stop();
            pipesHeld.Stop();
        }

        public static T Api<T>(string pipe) where T : class => new Client(pipe).GetServiceProxy<T>();
    }

    public class ServiceTests : IClassFixture<Service>
    {
        [DllImport("libevreNia.LEDCalc.so")]
        static extern int evreNia_Stub_LEDCalc(string id, out int effect, out int bri);
        [DllImport("libevreNia.LCD.so")]
        static extern void evreNia_Stub_LCD(out int enabled, out int mode);
        [DllImport("libevreNia.NVAPI.so")]
        static extern int evreNia_Stub_Card(int temp, int type, int count, int cooler);

        [Fact]
        public void Led_api_lists_the_devices_and_applies_an_effect()
        {
            var led = Service.Api<ILEDAPIService>("torveNex.LEDService");
            Assert.Equal(new[] { "MBoard-0", "DRAM-0", "DRAM-1" }, led.GetDeviceInfos().Select(d => d.ID));
            var param = new evreNia_LEDCalc_LightingParam { LightingEffect = evreNia.Contracts.LED.nordeTiaEasyCalc_LEDType.Rainbow, Bri = 80, Colors = new ColorRGB[512] };
            Assert.Equal(evreNia_Result.Success, led.SetLightingEffect("DRAM-1", param));
            Assert.Equal(1, evreNia_Stub_LEDCalc("DRAM-1", out int effect, out int bri));
            Assert.Equal(((int)param.LightingEffect, 80), (effect, bri));
        }

        // Mono passes no argument over 8 KB by value to native code, and a device buffer is 15 KB: the
        // board's and the modules' hand-offs to their libraries are taken here (the board's effect kept).
        static nordeTiaEasyCalc_LEDParameter boardEffect;
        static bool Handed() => false;
        static bool BoardHanded(nordeTiaEasyCalc_LEDParameter LEDParameter) { boardEffect = LEDParameter; return false; }

        [Fact]
        public void Led_start_restores_the_saved_global_and_board_lighting_by_effect_value()
        {
            var harmony = new Harmony("Tests.Part031");
            harmony.Patch(AccessTools.Method(typeof(nordeTiaMBoard), "Device_Set_EasyCalc_Effects"), new HarmonyMethod(typeof(ServiceTests), nameof(Handed)));
            harmony.Patch(AccessTools.Method(typeof(nordeTiaDRAM), "Device_Set_EasyCalc_Effects"), new HarmonyMethod(typeof(ServiceTests), nameof(Handed)));
            harmony.Patch(AccessTools.Method(typeof(nordeTiaMBoard), "Device_Set_DeviceCalc"), new HarmonyMethod(typeof(ServiceTests), nameof(BoardHanded)));
            var configs = new ConfigManagerFactory(new Castle.Core.Logging.NullLogFactory());
            var global = configs.CreateConfigManager<GlobalLightingConfig>(SpecialPath.GetConfigPath<GlobalLightingConfig>());
            var board = configs.CreateConfigManager<LightingConfig>(SpecialPath.GetConfigPath<LightingConfig>("MBoard-0"));
            var led = Service.Api<ILEDAPIService>("torveNex.LEDService");
            try
            {
                // as the Global lighting page saves Static in red (the effect's value has several names)
                global.Config.SelectEffect = evreNia_LEDCalc_LightingEffect.Static;
                global.Config.EffectColors[evreNia_LEDCalc_LightingEffect.Static] = new ColorRGB { R = 255 };
                global.Config.Bri = 51;
                global.SaveConfig();
                led.Uninit();
                led.Init();
                var engine = nordeTiaEasyCalcAPI.nordeTiaEasyCalc_Get_Effects();
                Assert.Equal((nordeTiaEasyCalc_LEDType.Static, 255, 0, 0, 0.2f), (engine.LEDType, engine.Color.R, engine.Color.G, engine.Color.B, engine.Brightness));

                // global lighting off: each device takes its own page's effect, the board's Wave the calculator's wave
                global.Config.Enable = false;
                global.SaveConfig();
                board.Config.SelectEffect = evreNia_LEDCalc_LightingEffect.Wave;
                board.SaveConfig();
                led.Uninit();
                led.Init();
                Assert.Equal(nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_WAVE, boardEffect.LEDType);
            }
            finally
            {
                File.Delete(SpecialPath.GetConfigPath<GlobalLightingConfig>());
                File.Delete(SpecialPath.GetConfigPath<LightingConfig>("MBoard-0"));
                harmony.UnpatchAll("Tests.Part031");
            }
        }

        [Fact]
        public void App_led_calls_reach_the_board_channels_on_the_same_pipe()
        {
            // The app's LED handle is a proxy of the wider interface; its own calls go to the same service.
            ILEDAPIService led = Service.Api<ILEDAppAPIService>("torveNex.LEDService");
            var board = ((ILEDAppAPIService)led).GetLEDDeviceChannel(evreNia.Contracts.evreNia_DeviceType.MotherBoard).Single();
            Assert.Equal(6, board.ChannelInfos.Count);
        }

        [Fact]
        public void Lcd_api_reports_the_panel_and_its_pipe_drives_it()
        {
            Assert.Equal(LCD_IC_VERSION.LCD1, Service.Api<ILCDAPIService>("torveNex.LCDService").GetLCDInfos()["1"].LCD_IC_VERSION);
            var panel = Service.Api<ILCD1APIService>("torveNex.LCDService.1");
            panel.Enable(false);
            panel.SetCurrentDisplayMode((LCD1DisplayMode)2);
            evreNia_Stub_LCD(out int enabled, out int mode);
            Assert.Equal((0, 2), (enabled, mode));
        }

        [Fact]
        public void Board_fans_take_the_saved_mode_by_header_on_reload_while_the_app_controls_them()
        {
            var fan = Service.Api<IMBFanAPIService>("torveNex.MBFanService");
            Assert.True(fan.GetLoadable());
            string path = AppDomain.CurrentDomain.BaseDirectory + @"CCData\Configs\MBFanConfing.json";
            string saved = File.ReadAllText(path);
            void Save(int mode, bool appControl)
            {
                var config = JObject.Parse(saved);
                config["AllFanMode"] = mode;
                config["UseAppFanControl"] = appControl;
                File.WriteAllText(path, config.ToString());
                fan.ReloadConfig();
            }
            var presets = new MBFanConfing();
            try
            {
                Save(0, true);
                Assert.Equal(presets.PresetData[MBFanMode.Mute], fan.GetSMARTFanPointList(SuperIO_NCT6793D.CPUFan));
                Assert.Equal(presets.PresetAIOData[MBFanMode.Mute], fan.GetSMARTFanPointList(SuperIO_NCT6793D.AUXFan0));
                Save(2, false);
                fan.SetSMARTFan(SuperIO_NCT6793D.CPUFan, presets.PresetData[MBFanMode.FullLoad]);
                Assert.Equal(presets.PresetData[MBFanMode.Mute], fan.GetSMARTFanPointList(SuperIO_NCT6793D.CPUFan));
            }
            finally
            {
                File.WriteAllText(path, saved);
                fan.ReloadConfig();
            }
        }

        static bool GpuFanReaches(int temp, uint level)
        {
            return SpinWait.SpinUntil(() => evreNia_Stub_Card(temp, 0, 1, 0) == level, 3000);
        }

        [Fact]
        public void Gpu_fan_follows_the_curve_set_through_its_pipe()
        {
            var oc = Service.Api<IOCAPIService>("torveNex.OCAPIService.1");
            oc.SetFan1Curve(new List<OCPoint> { new OCPoint(30, 20), new OCPoint(50, 50), new OCPoint(80, 90) });
            oc.SetFanMode(FanMode.AUTO, FanMode.Manual);
            Assert.True(GpuFanReaches(40, 35));
        }

        [Fact]
        public void Gpu_fan_curve_ends_at_full_speed_for_any_hotter_reading()
        {
            var oc = Service.Api<IOCAPIService>("torveNex.OCAPIService.1");
            oc.SetFan1Curve(new List<OCPoint> { new OCPoint(30, 20), new OCPoint(80, 90) });
            oc.SetFan1Mode(FanMode.AUTO);
            Assert.True(GpuFanReaches(130, 100));
        }

        [Fact]
        public void Software_smart_fan_turns_the_board_temperature_into_a_speed()
        {
            var readings = new Subject<HardwareInfo>();
            var monitor = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IHardwareMonitor>(new Observable(readings));
            var pwm = new List<uint>();
            using (var smart = new SoftwareSMARTService(monitor, (name, value) => { lock (pwm) pwm.Add(value); }, null))
            {
                smart.Configure(new[] { new SoftwareSmartFanPolicy { FanName = "AUXFANIN4", MBoardExtendTempName = "VR" } });
                smart.SetCurve("auxfanin4", new List<Point> { new Point(60, 70), new Point(40, 30) });
                readings.OnNext(new HardwareInfo { MBLoadInfo = new MBoardInfo { ExtendTemp = { new TempData { Name = "vr", Temp = 50 } } } });
                Assert.True(SpinWait.SpinUntil(() => { lock (pwm) return pwm.Count > 0; }, 3000));
                Assert.Equal(128u, pwm[0]);
            }
        }

        [Fact]
        public void Load_broadcast_goes_on_after_a_second_start()
        {
            torveNex.Service.Util.UDPHelper.Start();
            using (var receiver = new UdpClient())
            {
                receiver.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                receiver.Client.Bind(new IPEndPoint(IPAddress.Any, 17703));
                receiver.JoinMulticastGroup(IPAddress.Parse("224.0.0.101"), IPAddress.Loopback);
                receiver.Client.ReceiveTimeout = 4000;
                var from = new IPEndPoint(IPAddress.Any, 0);
                Assert.Contains("CPUName", System.Text.Encoding.UTF8.GetString(receiver.Receive(ref from)));
            }
        }

        class Observable : IInterceptor
        {
            readonly object value;
            public Observable(object value) { this.value = value; }
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = invocation.Method.Name == "get_HardwareInfoObservable" ? value : null;
        }
    }
}
