using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Logging;
using Castle.DynamicProxy;
using HarmonyLib;
using dravoLia.Lite.Service;
using dravoLia.Lite.Service.LCD;
using dravoLia.Lite.Service.LED;
using dravoLia.Lite.Service.Monitor;
using evreNia.Contracts.LCD;
using evreNia.Contracts.LED;
using evreNia.Contracts.MBFan;
using evreNia.LCD.CSharp;
using evreNia.NVAPI.CSharp;
using Microsoft.Win32;
using torveNex;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.OC;
using Xunit;
using OCPoint = torveNex.Contracts.OC.Point;

namespace Tests.Part034
{
    public class LiteServiceTests
    {
        [DllImport("libnordeTiaLED.so")] static extern void nordeTia_Stub_Reality(int[] reality);
        [DllImport("libevreNia.NVAPI.so")] static extern int evreNia_Stub_I2C(byte addr, byte[] reply, int len, byte[] sent, int cap);
        [DllImport("libevreNia.NVAPI.so")] static extern int evreNia_Stub_Card(int temp, evreNia_FanType type, int count, int cooler);
        [DllImport("libTaskbarPlugin.so")] static extern IntPtr TB_Stub_Item(int i, int[] state);

        static readonly ILoggerFactory Log = new NullLogFactory();
        static readonly ConfigManagerFactory Configs = new ConfigManagerFactory(Log);

        static LiteServiceTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "034reg-" + Guid.NewGuid()));
            Environment.SetEnvironmentVariable("NORDETIA_DEVICES", "MBoard=1x6x10");
        }

        static IConfigManager<T> Config<T>(string dir = "") where T : IConfig, new() => Configs.CreateConfigManager<T>(SpecialPath.GetConfigPath<T>(dir));

        static LEDAPIService Led() => new LEDAPIService(Log, Config<NormalConfig>(), Config<LiteRGBEffectConfig>(), Configs);

        static bool Until(Func<bool> done)
        {
            for (int i = 0; i < 40; i++, Thread.Sleep(100))
                if (done()) return true;
            return false;
        }

        static readonly List<nordeTiaLEDCalcMode> Handed = new List<nordeTiaLEDCalcMode>();

        // Mono passes no argument over 8 KB by value to native code, and a device buffer is 15 KB:
        // the board's hand-off to its library is taken here instead of in the stand-in.
        static bool Hand(nordeTiaLEDDevice_Buffer Device)
        {
            Handed.Add(Device.LEDCalcMode);
            return false;
        }

        [Fact]
        public void Saved_lighting_is_applied_to_the_board_at_init()
        {
            new Harmony("Tests.Part034").Patch(AccessTools.Method(typeof(nordeTiaMBoard), "Device_Set_EasyCalc_Effects"), new HarmonyMethod(typeof(LiteServiceTests), nameof(Hand)));
            var rgb = Config<LiteRGBEffectConfig>();
            rgb.Config.CheckedEffect = nordeTiaEasyCalc_LEDType.Steady;
            rgb.Config.EffectParam[nordeTiaEasyCalc_LEDType.Steady].Color = new RGB { R = 9, G = 8, B = 7 };
            rgb.SaveConfig();

            var led = Led();
            led.Init();
            var effect = nordeTiaEasyCalcAPI.nordeTiaEasyCalc_Get_Effects();
            Assert.Equal((nordeTiaEasyCalc_LEDType.Steady, 9, 8, 7, 1f), (effect.LEDType, effect.Color.R, effect.Color.G, effect.Color.B, effect.Brightness));
            Assert.Equal("MBoard-0", led.GetDeviceInfos().Single().ID);
            Assert.Equal(nordeTiaLEDCalcMode.EasyCalc, Assert.Single(Handed));
        }

        [Fact]
        public void Status_display_follows_the_cpu_or_the_gpu_temperature()
        {
            var led = Led();
            var reality = new int[3];
            led.SetStatusDisplayEffects(true, 40, 80);
            led.SetCPULoadInfoObservable(new CPULoadInfo { CoreTemp = 66.6 });
            led.SetGPULoadInfoObservable(new[] { new GPULoadInfo { CoreTemp = 90 } });
            nordeTia_Stub_Reality(reality);
            Assert.Equal(new[] { 67, 40, 80 }, reality);

            led.SetStatusDisplayEffects(false, 30, 70);
            led.SetGPULoadInfoObservable(new[] { new GPULoadInfo { CoreTemp = 90 } });
            led.SetCPULoadInfoObservable(new CPULoadInfo { CoreTemp = 20 });
            nordeTia_Stub_Reality(reality);
            Assert.Equal(new[] { 90, 30, 70 }, reality);
        }

        /// <summary>The frames the card's I2C address was sent; reply sets what its device answers.</summary>
        static List<byte[]> I2C(byte addr, byte[] reply)
        {
            var sent = new byte[65536];
            int n = evreNia_Stub_I2C(addr, reply, reply.Length, sent, sent.Length);
            var frames = new List<byte[]>();
            for (int i = 0; i < n; i += frames.Last().Length)
                frames.Add(sent.Skip(i).Take((sent[i + 3] << 8 | sent[i + 4]) + 5).ToArray());
            return frames;
        }

        [Fact]
        public void Lcd4_on_the_card_is_found_and_shows_the_cpu_readings()
        {
            LCDCoreBase.PortDeviceIds = port => new string[0];
            I2C(0x67, new byte[0]);
            var lcd4 = Config<LCD4Config>("1");
            lcd4.Config.SingleDisplay = new List<LCD4DisplayMode> { new LCD4DisplayMode { LCDModelType = LCDModelType.CPU } };
            lcd4.SaveConfig();

            var lcd = new LCDAPIService(Log, Configs, Configs.CreateRegConfigManager<RegConfig>(SpecialPath.GetRegConfigPath<RegConfig>()));
            lcd.Load();
            Assert.Equal(new[] { "1" }, lcd.GetLCD4Ids());
            Assert.Equal(LCD_IC_VERSION.LCD4, lcd.GetLCDInfos()["1"].LCD_IC_VERSION);

            lcd.SetCpuInfo(new CPULoadInfo { CoreTemp = 61, CoreClockValue = 3600, Load = 12 });
            byte[] cpu = null;
            Assert.True(Until(() => (cpu = I2C(0x67, new byte[0]).LastOrDefault(f => (f[5] << 8 | f[6]) == 0x11EE && f.Length == 15)) != null));
            lcd.Unload();
            // Chinese (the saved language), 61 °C, 3600 MHz, 12 %.
            Assert.Equal(new byte[] { 1, 61, 0x0E, 0x10, 12 }, cpu.Skip(8).Take(5));
        }

        class Unplugged : IInterceptor
        {
            // The panel is unplugged during the upload: its port write fails.
            public void Intercept(IInvocation call) => call.ReturnValue = Task.FromException<bool>(new IOException("The port is closed."));
        }

        [Fact]
        public void Lcd4_upload_that_fails_clears_the_uploading_flag()
        {
            new LCD4APIService(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<ILCD4>(new Unplugged()), Log).UploadImage("a.mov", "a.png");
            Assert.True(Until(() => !ConstConfig.LCDUploading));
        }

        [Fact]
        public void Saved_board_fan_mode_is_set_on_the_matching_board()
        {
            Registry.LocalMachine.CreateSubKey(@"HARDWARE\DESCRIPTION\System\BIOS").SetValue("BaseBoardProduct", "B550M");
            var config = Config<MBFanConfing>();
            config.Config.UseAppFanControl = true;
            config.Config.MBName = "B550M";
            config.Config.AllFanMode = 2;
            config.SaveConfig();

            var fans = new MBFanAPIService(Log, config);
            fans.Load();
            Assert.True(fans.GetLoadable());
            Assert.Equal(6, fans.GetFan().Count);
            Assert.All(fans.GetFan(), f => Assert.Equal(config.Config.PresetData[MBFanMode.FullLoad], fans.GetSMARTFanPointList(f.Name)));
            fans.Unload();
        }

        [Fact]
        public void Gpu_fans_follow_the_saved_curve()
        {
            var oc = Config<OCConfig>("1");
            oc.Config.FansMode = new List<FanMode> { FanMode.CustomMode, FanMode.Auto };
            oc.Config.FansCurve = new List<List<OCPoint>> { new List<OCPoint> { new OCPoint(30, 20), new OCPoint(50, 50), new OCPoint(80, 90) } };
            oc.SaveConfig();

            evreNia_Stub_Card(40, evreNia_FanType.evreNia_FAN_TYPE_COOLER, 1, 0);
            var service = new OCAPIService(NvCard.EnumNvCard().Single(), Log, Configs);
            // 40 °C lies between (30,20) and (50,50): 35 %.
            Assert.True(Until(() => evreNia_Stub_Card(40, evreNia_FanType.evreNia_FAN_TYPE_COOLER, 1, 0) == 35));
            // Two coolers: only the first fan is on the curve; 65 °C gives 70 %.
            Assert.True(Until(() => evreNia_Stub_Card(65, evreNia_FanType.evreNia_FAN_TYPE_MULTIFAN, 2, 1) == 70));
            service.Stop();
            Assert.Equal(0, evreNia_Stub_Card(65, evreNia_FanType.evreNia_FAN_TYPE_MULTIFAN, 2, 2));
        }

        class Monitor : IInterceptor
        {
            public readonly Subject<HardwareInfo> Info = new Subject<HardwareInfo>();
            public void Intercept(IInvocation call) => call.ReturnValue = call.Method.Name == "get_HardwareInfoObservable" ? Info : null;
        }

        static string Item(int i, int[] state) => Marshal.PtrToStringUni(TB_Stub_Item(i, state));

        [Fact]
        public void Taskbar_strip_shows_the_load_readings()
        {
            var monitor = new Monitor();
            var config = Config<TaskbarMonitorConfig>();
            var strip = new TaskbarAPIService(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IHardwareMonitor>(monitor), config);
            strip.SetLangText(new Dictionary<string, string> { { "CPU", "CPU" }, { "GPU", "GPU" }, { "MEM", "MEM" }, { "NET", "NET" } });
            var all = new Dictionary<string, bool> { { "CPU", true }, { "GPU", true }, { "MEM", true }, { "NET", true } };
            strip.ItemChanged(all, true);
            monitor.Info.OnNext(new HardwareInfo
            {
                CPULoadInfo = new CPULoadInfo { CoreClockValue = 3600, CoreTemp = 61.4, Load = 12.3 },
                GPULoadInfo = new List<GPULoadInfo> { new GPULoadInfo { CoreClockValue = 1830.2, CoreTemp = 45, Load = 50 } },
                DRAMLoadInfo = new DRAMLoadInfo { UsedMemory = 12800, Load = 40 },
                NetwrokLoadInfo = new NetworkInfo { DownloadSpeed = 2048, UploadSpeed = 512 },
            });

            var state = new int[3];
            Assert.True(Until(() => Item(3, state).StartsWith("NET ↓")));
            Assert.Equal(new[] { "CPU P3.6GHz 61℃ 12%", "GPU 1830MHz 45℃ 50%", "MEM 12.5GB 40%", "NET ↓ 2MB ↑ 512KB" }, Enumerable.Range(0, 4).Select(i => Item(i, state)));
            // Memory without a temperature sensor gets the narrow slot; the CPU at 61 °C the heat icon.
            Item(2, state);
            Assert.Equal(new[] { 1, 4, 110 }, state);
            Assert.EndsWith("star_heat.png", Item(-1, state));
            Assert.True(config.Config.IsLoadNET);
            // The CPU at 80 °C with the GPU at 60 °C: the warning icon.
            monitor.Info.OnNext(new HardwareInfo { CPULoadInfo = new CPULoadInfo { CoreTemp = 80 }, GPULoadInfo = new List<GPULoadInfo> { new GPULoadInfo { CoreTemp = 60 } } });
            Assert.True(Until(() => Item(-1, state).EndsWith("star_warn.png")));

            strip.ItemChanged(all, false);
            Item(0, state);
            Assert.Equal(0, state[0]);
        }
    }
}
