/*
 * Decides when an UltrabookHardwareMonitor should be loaded or unloaded, from named on/off inputs
 * sent by the rest of the app. NullImplSmartMonitorController accepts the same calls and does
 * nothing. NotebookPowerSavingController stores each input, merges all of them into two answers
 * (should the monitor run, and is HWAPI needed), and schedules a delayed Load or Unload. Each new
 * schedule cancels the one still pending. StartControl must be called before input changes trigger
 * scheduling; StopControl cancels pending work and unloads at once. System suspend unloads the
 * monitor immediately, and resume reloads it without delay when the merged inputs still want it
 * running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using torveNex.Contracts.Hardware;
using Microsoft.Win32;

namespace torveNex.Hardware.ExtendHwMonitor
{
    public class NullImplSmartMonitorController : ISmartMonitorController
    {
        public void StartControl() {}

        public void StopControl() {}

        public void UpdateInput(string key, bool value) {}
    }
    
    /// <summary>
    /// 笔记本电源控制器
    /// 实现线程安全的延时执行和状态控制
    /// </summary>
    public class NotebookPowerSavingController : ISmartMonitorController , IDisposable
    {
        /// <summary>
        /// At most one delayed action is pending at any time; this source is cancelled and replaced
        /// on every schedule, and cleared on suspend and on stop.
        /// </summary>
        protected CancellationTokenSource _pendingCts; // 用于取消上一个挂起任务
        /// <summary>
        /// A value of 1 means running and 0 means stopped; it is read and written only through
        /// Interlocked.
        /// </summary>
        protected volatile Int32 _isRunning;
        /// <summary>
        /// UpdateInput compares each new merge against this value to skip rescheduling when nothing
        /// changed.
        /// </summary>
        protected volatile Boolean _lastMergedValue; // 防止重复处理
        protected readonly UltrabookHardwareMonitor _monitor;

        /// <summary>
        /// HandleDelay picks between the two delay pairs using the monitor's current IsLoadHWAPI
        /// state. With HWAPI loaded, it waits 3 s before Load and 8 s before Unload. Without it, it
        /// waits 50 ms and 3 s.
        /// </summary>
        protected readonly TimeSpan TrueDelay = TimeSpan.FromSeconds(3);
        protected readonly TimeSpan NotebookTrueDelay = TimeSpan.FromMilliseconds(50);
        protected readonly TimeSpan FalseDelay = TimeSpan.FromSeconds(8);
        protected readonly TimeSpan NotebookFalseDelay = TimeSpan.FromSeconds(3);

        /// <summary>
        /// This lock guards _inputs and _pendingCts. C# lock is reentrant, so UpdateInput can call
        /// MergeInputs and ScheduleAction, which take it again, while already holding it.
        /// </summary>
        protected readonly Object _syncLock = new Object();
        protected readonly Dictionary<String, Boolean> _inputs = new Dictionary<string, Boolean>();
        /// <summary>
        /// This semaphore serializes power-mode events, so suspend and resume handling never
        /// overlap.
        /// </summary>
        private readonly SemaphoreSlim sleepResumeLock = new SemaphoreSlim(1, 1);

        public NotebookPowerSavingController(IHardwareMonitor monitor)
        {
            // Any monitor that is not an UltrabookHardwareMonitor, including null, fails the cast
            // and throws here, before the power event subscription happens.
            _monitor = monitor as UltrabookHardwareMonitor;
            if (_monitor == null)
            {
                throw new ArgumentException("monitor must be INotebookHardwareMonitor");
            }
            // 注册电源事件监听
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
        }

        /// <summary>
        /// 监听休眠/唤醒事件
        /// </summary>
        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // The handler waits up to 30 seconds for an earlier power event to finish; if that
            // wait times out, this event is dropped.
            if (!sleepResumeLock.Wait(30 * 1000))
            {
                return;
            }
            try
            {
                if (e.Mode == PowerModes.Suspend)
                {
                    // 系统即将休眠
                    Trace.WriteLine("休眠：立即取消挂起的延时任务并停止监控");

                    // 立即取消挂起的延时任务
                    lock (_syncLock)
                    {
                        // Cancelling here keeps a delayed Load from firing while the system goes
                        // to sleep.
                        if (_pendingCts != null)
                        {
                            _pendingCts.Cancel();
                            _pendingCts.Dispose();
                            _pendingCts = null;
                        }
                    }
                   
                    // The monitor is unloaded on suspend whether or not control is running.
                    _monitor.Unload();
                }
                else if (e.Mode == PowerModes.Resume)
                {
                    // 系统唤醒
                    Boolean needHWAPI;
                    // Resume recomputes the merge from the stored inputs, because inputs may have
                    // changed since the last schedule.
                    _lastMergedValue = MergeInputs(out needHWAPI);

                    // 根据当前状态决定是否需要恢复监控
                    if (_lastMergedValue && !IsStopped())
                    {
                        // 需要恢复监控
                        Trace.WriteLine($"唤醒：立即恢复监控，needHWAPI：{needHWAPI}");
                        // Load is called directly with no delay; when the merge is false or
                        // control is stopped, the monitor stays unloaded from the suspend.
                        _monitor.Load(needHWAPI);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so none propagate into the system event
                // dispatch.
                Trace.WriteLine("NotebookPowerSavingController OnPowerModeChanged Error: " + ex.Message);
            }
            finally
            {
                sleepResumeLock.Release();
            }
        }


        public void UpdateInput(String key, Boolean value)
        {
            // The input is stored even while stopped, so StartControl or a resume later sees the
            // latest value.
            lock (_syncLock)
            {
                _inputs[key] = value;
            }

            if (IsStopped())
            {
                return;
            }
            
            lock (_syncLock)
            {
                Boolean newValue, needHWAPI;
                // Example: with IsOpenOSD already true, setting IsTaskbarOpen true still merges to
                // true with needHWAPI true. If the monitor already reports HWAPI loaded, the
                // method returns without rescheduling.
                newValue = MergeInputs(out needHWAPI);

                // 只有当合并结果发生变化时才执行操作
                if (newValue == _lastMergedValue && needHWAPI == _monitor.IsLoadHWAPI())
                {
                    return;
                }
                _lastMergedValue = newValue;
                ScheduleAction(newValue, needHWAPI);
            }
        }

        public void StartControl()
        {
            // StartControl schedules even when the merge is false, which queues an Unload after
            // the false delay.
            Interlocked.Exchange(ref _isRunning, 1);

            // 启动时立即执行一次合并逻辑并执行
            Boolean needHWAPI;
            var newValue = MergeInputs(out needHWAPI);
            _lastMergedValue = newValue;
            ScheduleAction(newValue, needHWAPI);
        }

        public void StopControl()
        {
            // The flag is cleared first, so a ScheduleAction that takes the lock afterwards sees
            // stopped and does nothing.
            Interlocked.Exchange(ref _isRunning, 0);
            lock (_syncLock)
            {
                if (_pendingCts != null)
                {
                    _pendingCts.Cancel();
                    _pendingCts.Dispose();
                    _pendingCts = null;
                }
            }

            // Unload runs immediately, not after a delay.
            _monitor.Unload();
        }

        /// <summary>
        /// 检查控制器是否已停止
        /// </summary>
        protected Boolean IsStopped()
        {
            // CompareExchange with equal values is used as an atomic read of the flag.
            return Interlocked.CompareExchange(ref _isRunning, 0, 0) == 0;
        }

        /// <summary>
        /// 合并输出
        /// </summary>
        protected Boolean MergeInputs(out Boolean needHWAPI)
        {
            lock (_syncLock)
            {
                needHWAPI = false;
                var mustWork = false;
                var loadHWAPI = false;

                Boolean lWindowState, lWindowVisibility;
                // The window condition counts only when both keys are present and true; if either
                // is missing, mustWork stays false.
                if (_inputs.TryGetValue("WindowState", out lWindowState) &&
                    _inputs.TryGetValue("WindowVisibility", out lWindowVisibility))
                {
                    // 满足所有函数关闭的条件：对应完整功能
                    mustWork = lWindowState && lWindowVisibility;
                }

                // 任一打开则加载函数
                Boolean lIsIntelligentWork;
                // Five inputs (IsIntelligentWork, IsOpenOSD, IsStartGameRecord, IsTaskbarOpen,
                // IsOpenGameLog) set both needHWAPI and loadHWAPI. The two control inputs below
                // set only loadHWAPI.
                if (_inputs.TryGetValue("IsIntelligentWork", out lIsIntelligentWork) && lIsIntelligentWork)
                {
                    // 限制降频功能生效
                    needHWAPI = true;

                    // 风扇控制生效
                    loadHWAPI = true;
                }

                Boolean lIsOpenOSD;
                if (_inputs.TryGetValue("IsOpenOSD", out lIsOpenOSD) && lIsOpenOSD)
                {
                    // OSD展示生效
                    needHWAPI = true;

                    // OSD展示温度
                    loadHWAPI = true;
                }

                Boolean lIsStartGameRecord;
                if (_inputs.TryGetValue("IsStartGameRecord", out lIsStartGameRecord) && lIsStartGameRecord)
                {
                    // 删除录像时判断游戏内存
                    needHWAPI = true;
                    // 与经验管理中硬件信息同步
                    loadHWAPI = true;
                }

                Boolean lIsTaskbarOpen;
                if (_inputs.TryGetValue("IsTaskbarOpen", out lIsTaskbarOpen) && lIsTaskbarOpen)
                {
                    // OSD展示速度
                    needHWAPI = true;
                    // 菜单栏内存占用
                    loadHWAPI = true;
                }

                Boolean lIsOpenGameLog;
                if (_inputs.TryGetValue("IsOpenGameLog", out lIsOpenGameLog) && lIsOpenGameLog)
                {
                    // 游戏内存
                    needHWAPI = true;
                    // 硬件数据
                    loadHWAPI = true;
                }

                Boolean lFanCustomControl;
                if (_inputs.TryGetValue("FanCustomControl", out lFanCustomControl) && lFanCustomControl)
                {
                    // Example: with only FanCustomControl true, the merge returns true while
                    // needHWAPI stays false.
                    loadHWAPI = true;
                }

                Boolean lWaterCoolingControl;
                if (_inputs.TryGetValue("WaterCoolingControl", out lWaterCoolingControl) && lWaterCoolingControl)
                {
                    loadHWAPI = true;
                }
                // Returns false only when the window condition fails and none of the seven feature
                // inputs is true.
                return mustWork || loadHWAPI;
            }
        }

        /// <summary>
        /// 计划执行动作（带延时）
        /// </summary>
        protected void ScheduleAction(Boolean newValue, Boolean needHWAPI)
        {
            lock (_syncLock)
            {
                // Checking under the lock means StopControl's cancellation and a new schedule
                // cannot interleave.
                if (IsStopped())
                {
                    return;
                }

                // 取消前一个挂起任务（如果有）
                if (_pendingCts != null)
                {
                    // Cancelling wakes the old HandleDelay out of Task.Delay with
                    // TaskCanceledException, so the superseded action never runs.
                    _pendingCts.Cancel();
                    _pendingCts.Dispose();
                }

                _pendingCts = new CancellationTokenSource();
                var token = _pendingCts.Token;

                // 启动一个后台任务处理延时和状态变更
                _ = HandleDelay(newValue, needHWAPI, token);
            }
        }

        /// <summary>
        /// 处理延时逻辑（允许被取消）
        /// </summary>
        protected async Task HandleDelay(Boolean value, Boolean needHWAPI, CancellationToken token)
        {
            try
            {
                // The delay length depends on whether HWAPI is loaded now, not on the requested
                // needHWAPI.
                var loadHWAPI = _monitor.IsLoadHWAPI();
                var trueDelay = loadHWAPI ? TrueDelay : NotebookTrueDelay;
                var falseDelay = loadHWAPI ? FalseDelay : NotebookFalseDelay;
                await Task.Delay(value ? trueDelay : falseDelay, token);

                lock (_syncLock)
                {
                    // The token is rechecked under the lock, because a cancel can arrive after the
                    // delay ends but before the lock is taken.
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    if (value)
                    {
                        _monitor.Load(needHWAPI);
                        Trace.WriteLine($"_monitor.Load, needHWAPI: {needHWAPI}");
                    }
                    else
                    {
                        _monitor.Unload();
                        Trace.WriteLine($"_monitor.Unload, needHWAPI: {needHWAPI}");
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // 被更新任务取消，忽略
            }
            catch (Exception ex)
            {
                // Other failures from Load or Unload are only logged, and the pending source is
                // left in place until the next schedule.
                Trace.WriteLine("NotebookPowerSavingController HandleDelay Error: " + ex.Message);
            }
        }


        /// <summary>
        /// Dispose unsubscribes from power events before stopping, so no suspend or resume handler
        /// runs after StopControl; any exception is ignored.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // 取消休眠唤醒事件监听
                SystemEvents.PowerModeChanged -= OnPowerModeChanged;
                StopControl();
            }
            catch
            {
                // ignored
            }
        }
    }
}
