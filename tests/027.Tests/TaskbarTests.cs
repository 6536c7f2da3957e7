using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using Castle.Core.Logging;
using Castle.DynamicProxy;
using torveNex.App;
using torveNex.App.ViewModels.MonitorLog;
using torveNex.ConfigManager;
using torveNex.Contracts.Hardware;
using Xunit;

namespace Tests.Part027
{
    /// <summary>The taskbar strip's network reading, on the strip's stand-in.</summary>
    public class TaskbarTests
    {
        [DllImport("libTaskbarPlugin.so")] static extern IntPtr TB_Stub_Item(int i, int[] state);

        class Monitor : IInterceptor
        {
            public readonly Subject<HardwareInfo> Info = new Subject<HardwareInfo>();
            public void Intercept(IInvocation call) => call.ReturnValue = call.Method.Name == "get_HardwareInfoObservable" ? Info : null;
        }

        class English : ILanguageManager
        {
            public string CurrentLanguage { get; set; } = "en";
        }

        static TaskbarViewModel Strip(Monitor monitor, string file)
        {
            var path = Path.Combine(Path.GetTempPath(), file);
            File.Delete(path);
            var config = new ConfigManagerFactory(new NullLogFactory()).CreateConfigManager<TaskbarMonitorConfig>(path);
            return new TaskbarViewModel(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IHardwareMonitor>(monitor), config, new English(), null);
        }

        // The readings come in KB/s: 500 stays 500 KB, 2048 is 2 MB.
        [Fact]
        public void Network_speed_below_one_MB_shows_in_KB()
        {
            var monitor = new Monitor();
            var strip = Strip(monitor, "taskbar027.json");
            strip.IsEnable = true;
            strip.MonitorNET = true;
            strip.Enable();
            monitor.Info.OnNext(new HardwareInfo { NetwrokLoadInfo = new NetworkInfo { DownloadSpeed = 500, UploadSpeed = 2048 } });
            strip.UpdateTimer_Elapsed(null, null);
            strip.IsEnable = false;
            strip.Enable();
            Assert.EndsWith("↓ 500KB ↑ 2MB", Marshal.PtrToStringUni(TB_Stub_Item(0, new int[3])));
        }

        [Fact]
        public void Cpu_above_75_shows_the_warning_icon_while_the_gpu_is_warm()
        {
            var monitor = new Monitor();
            var strip = Strip(monitor, "taskbar027icon.json");
            strip.IsEnable = true;
            strip.MonitorCPU = true;
            strip.MonitorGPU = true;
            strip.Enable();
            monitor.Info.OnNext(new HardwareInfo { CPULoadInfo = new CPULoadInfo { CoreTemp = 90 }, GPULoadInfo = new List<GPULoadInfo> { new GPULoadInfo { CoreTemp = 60 } } });
            strip.UpdateTimer_Elapsed(null, null);
            strip.IsEnable = false;
            strip.Enable();
            Assert.EndsWith("star_warn.png", Marshal.PtrToStringUni(TB_Stub_Item(-1, new int[3])));
        }
    }
}
