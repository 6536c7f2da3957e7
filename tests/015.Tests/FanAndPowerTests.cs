using System.Threading;
using evreNia.Contracts.MBFan;
using torveNex.Contracts.Hardware;
using torveNex.Hardware;
using torveNex.Hardware.ComputerInfo;
using torveNex.Hardware.ExtendHwMonitor;
using Xunit;

namespace Tests.Part015
{
    public class FanAndPowerTests
    {
        readonly MBFanSensorHelper helper = new MBFanSensorHelper();

        [Fact]
        public void Fan_headers_named_per_board()
        {
            Assert.Equal("CPU_FAN", helper.GetFanName("BATTLE-AX B550M-T PRO V14", "CPUFANIN"));
            Assert.Equal("", helper.GetFanName("BATTLE-AX B550M-T PRO V14", "AUXFANIN1"));
            Assert.Equal("AIO_PUMP", helper.GetFanName("nordeTia B850I MINI OC V14", "AUXFANIN0"));
            Assert.Equal("SYSFAN", helper.GetFanName("Unknown Board", "SYSFANIN"));
            Assert.Equal("NCT5567D_B", helper.GetChipName(" battle-ax b550m-t pro v14 "));
        }

        [Fact]
        public void Fan_standard_and_software_policy_per_board()
        {
            Assert.Equal(SmartFanStd.Std_Custom, helper.GetSmartFanStd("nordeTia B850I MINI OC V14"));
            Assert.Equal(SmartFanStd.D5Next, helper.GetSmartFanStd("nordeTia X870E VULCAN X OC V14"));
            Assert.Equal(SmartFanStd.Std_Auto, helper.GetSmartFanStd("BATTLE-AX B550M-T PRO V14"));
            Assert.Equal(SmartFanStd.SF_UNKNOWN, helper.GetSmartFanStd("Unknown Board"));
            Assert.Equal("VR", helper.GetSoftwareSmartFanPolicy("nordeTia B850I MINI OC V14", "AUXFANIN4").MBoardExtendTempName);
            Assert.Null(helper.GetSoftwareSmartFanPolicy("nordeTia B850I MINI OC V14", "CPUFANIN"));
        }

        class Notebook : INotebookNativeHardwareMonitor
        {
            public int Started, Stopped;
            public void StartNativeMonitorTimer() => Interlocked.Increment(ref Started);
            public void StopNativeMonitorTimer() => Interlocked.Increment(ref Stopped);
            public void SetMonitorInterval(int intervalMs) { }
            public NotebookHardwareInfo GetHardwareInfo() => null;
        }

        static NotebookPowerSavingController Controller(Notebook notebook, params string[] onKeys)
        {
            var controller = new NotebookPowerSavingController(new UltrabookHardwareMonitor(notebook) { MonitorInterval = 50 });
            foreach (var key in onKeys) controller.UpdateInput(key, true);
            return controller;
        }

        [Fact]
        public void Monitor_loaded_while_window_shown_and_unloaded_after_delay_when_hidden()
        {
            var notebook = new Notebook();
            var controller = Controller(notebook, "WindowState", "WindowVisibility");
            controller.StartControl();
            Assert.True(SpinWait.SpinUntil(() => notebook.Started == 1, 2000));
            controller.UpdateInput("WindowVisibility", false);
            Thread.Sleep(1500);
            Assert.Equal(0, notebook.Stopped);
            Assert.True(SpinWait.SpinUntil(() => notebook.Stopped == 1, 4000));
            controller.Dispose();
        }

        [Fact]
        public void Stop_unloads_at_once_and_cancels_the_pending_load()
        {
            var notebook = new Notebook();
            var controller = Controller(notebook, "FanCustomControl");
            controller.StartControl();
            controller.StopControl();
            Thread.Sleep(300);
            Assert.Equal((0, 1), (notebook.Started, notebook.Stopped));
        }
    }
}
