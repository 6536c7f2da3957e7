using evreNia.Notebook.Contracts;
using System;
using System.Threading;

namespace evreNia.Notebook.Common.ViewModel
{
    /// <summary>
    /// 屏幕亮度视图模型
    /// 支持硬件监听（WMI事件）、UI拖动节流写入及资源释放
    /// </summary>
    public class ScreenBrightnessViewModel : NotebookViewModelBase, IDisposable
    {
        #region 私有字段

        private int _brightness;
        private readonly ScreenBriWatcher _watcher;
        private bool _isUpdatingInternally; // 防止硬件回调导致死循环
        private readonly object _syncRoot = new object();
        private readonly Timer _throttleTimer; // 用于拖动节流的定时器
        private bool _isSupported;

        #endregion

        #region 公共属性

        /// <summary>
        /// 屏幕亮度 (0-100)
        /// 包含节流逻辑：只有在Set发生且不是来自硬件回调时，才触发节流计时器
        /// </summary>
        public int Brightness
        {
            get => _brightness;
            set
            {
                // Only a real change restarts the timer; setting the same value again neither
                // notifies nor schedules a hardware write.
                lock (_syncRoot)
                {
                    if (SetProperty(ref _brightness, value))
                    {
                        // 只有当变化不是由RaiseEvent触发时（即用户的真实拖动或API调用）
                        if (!_isUpdatingInternally)
                        {
                            // 300ms 防抖，避免拉扯滑块时狂发硬件指令
                            _throttleTimer.Change(300, Timeout.Infinite);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 监听屏幕亮度异常检测
        /// </summary>
        public bool IsSupported
        {
            get => _isSupported;
            set => SetProperty(ref _isSupported, value);
        }

        public string TitleText {
            get => NotebookResources.MonitorBrightness;
        }
        #endregion

        #region 构造与初始化

        /// <summary>
        /// 构造
        /// </summary>
        public ScreenBrightnessViewModel()
        {
            // The timer is created without a due time, so it stays idle until the Brightness
            // setter arms it; its callback runs on a thread-pool thread, not the UI thread.
            _throttleTimer = new Timer(ApplyBrightness);
            _watcher = new ScreenBriWatcher();
            _watcher.EventOccurred += OnHardwareBrightnessChanged;
            _watcher.Start();
        }
        
        /// <summary>
        /// 初始化组件
        /// </summary>
        public void Initialize(NotebookCapabilities capabilities, NotebookState notebookState)
        {
            IsSupported = true;
            int currentBri = WMIUtils.GetMonitorBri(out var err);
            // A negative reading is treated as a failed read, and the slider starts at 50 instead.
            _brightness = currentBri >= 0 ? currentBri : 50;
            // The backing field is written directly so that startup does not arm the timer and
            // write the value just read back to the hardware.
            OnPropertyChanged(nameof(Brightness));
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
        }

        #endregion

        #region 事件处理与业务逻辑

        /// <summary>
        /// 定时器到期后，真正向硬件发送亮度设置指令
        /// </summary>
        private void ApplyBrightness(object state)
        {
            // This reads Brightness when the timer fires, so only the latest value is sent; the
            // cast to uint assumes it is not negative.
            WMIUtils.SetMonitorBri((uint)Brightness, out string error);
        }

        /// <summary>
        /// 当硬件（如按下Fn快捷键）改变了亮度时的回调
        /// </summary>
        private void OnHardwareBrightnessChanged(object sender, ScreenBriChangedEventArgs e)
        {
            // While the flag is set, the setter skips the timer, so a change that came from the
            // hardware is not written back to it. The callback and the setter run under the same
            // lock, so the flag only affects the change made here.
            lock (_syncRoot)
            {
                _isUpdatingInternally = true;
                try
                {
                    Brightness = e.Brightness; // 更新到 UI 同步
                }
                finally
                {
                    _isUpdatingInternally = false;
                }
            }
        }

        #endregion

        #region 释放逻辑

        /// <summary>
        /// 释放资源（WMI监听器）
        /// </summary>
        public void Dispose()
        {
            // The watcher and the throttle timer are released here.
            _watcher?.Dispose();
            _throttleTimer?.Dispose();
        }

        #endregion
    }
}
