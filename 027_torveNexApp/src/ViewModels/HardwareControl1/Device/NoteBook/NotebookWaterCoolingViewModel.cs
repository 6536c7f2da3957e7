/*
 * Three view models for the notebook water-cooling screens. WaterCoolingAutoMonitorViewModel polls
 * a telemetry recorder on a timer and copies the samples and events for one region into bindable
 * collections. NotebookWaterCoolingViewModel watches the shared WaterCoolingViewModel for abnormal
 * flow. On the first abnormal report it disconnects, warns and reconnects; on the next it
 * disconnects for good and shows a second message. It also rescans when its view loads and takes a
 * thumbnail path from aggregator messages. SysModeImageViewModel maps the current system mode to a
 * preloaded image and re-notifies whenever SysMode changes.
 */
using Castle.Core.Logging;
using evreNia.Contracts;
using evreNia.Notebook.Common;
using evreNia.Notebook.Common.Util;
using evreNia.Notebook.Common.ViewModel;
using evreNia.Notebook.Contracts;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.App.Utils;
using Stylet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.IO;

namespace torveNex.App.ViewModels.HardwareControl1.Device.NoteBook
{
    /// <summary>
    /// Nothing refreshes until Start is called; after that the collections are rebuilt every 500 ms
    /// until Stop or Dispose halts the timer.
    /// </summary>
    public class WaterCoolingAutoMonitorViewModel : NotebookViewModelBase, IDisposable
    {
        /// <summary>
        /// May be null, in which case refreshing is skipped and ClearHistory does nothing.
        /// </summary>
        private readonly AutoControlTelemetryRecorder _recorder;
        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher thread that created it, so the
        /// observable collections are changed on that thread.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer _refreshTimer;

        /// <summary>
        /// Cleared and refilled on every refresh, not updated incrementally.
        /// </summary>
        public ObservableCollection<AutoControlTelemetrySample> ChartSamples { get; } = new ObservableCollection<AutoControlTelemetrySample>();
        public ObservableCollection<AutoControlTelemetryEvent> Events { get; } = new ObservableCollection<AutoControlTelemetryEvent>();

        /// <summary>
        /// 0 selects LiquidCold; every other value selects Radiator.
        /// </summary>
        private int _selectedRegionIndex;
        public int SelectedRegionIndex
        {
            get => _selectedRegionIndex;
            // The refresh runs only when SetProperty reports that the value was stored.
            set { if(_selectedRegionIndex == value) return; if(SetProperty(ref _selectedRegionIndex, value)) RefreshFromRecorder(); }
        }

        /// <summary>
        /// Width in seconds of the sample window. With 120, a refresh at time T keeps samples
        /// stamped at T minus 120 s or later; with 0 only samples stamped at or after T survive.
        /// </summary>
        private int _windowSeconds = 120;
        public int WindowSeconds
        {
            get => _windowSeconds;
            set { if(_windowSeconds == value) return; if(SetProperty(ref _windowSeconds, value)) RefreshFromRecorder(); }
        }

        public WaterCoolingAutoMonitorViewModel(AutoControlTelemetryRecorder recorder)
        {
            _recorder = recorder;
            _refreshTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(500)
            };
            _refreshTimer.Tick += (s, e) => RefreshFromRecorder();
        }

        /// <summary>
        /// Refreshing first fills the view at once instead of after the first 500 ms tick.
        /// </summary>
        public void Start()
        {
            RefreshFromRecorder();
            _refreshTimer.Start();
        }

        public void Stop()
        {
            _refreshTimer.Stop();
        }

        /// <summary>
        /// Clears the recorder itself, so the history is gone for every region, and then rebuilds
        /// the now-empty collections.
        /// </summary>
        public void ClearHistory()
        {
            _recorder?.Clear();
            RefreshFromRecorder();
        }

        private void RefreshFromRecorder()
        {
            if(_recorder == null) return;
            var region = SelectedRegionIndex == 0 ? EnumControlRegion.LiquidCold : EnumControlRegion.Radiator;
            // Uses local time, so the sample timestamps must be local too for the cutoff to match.
            var cutoff = DateTime.Now.AddSeconds(-WindowSeconds);
            var filteredSamples = _recorder.GetSamplesSnapshot().Where(s => s.Region == region && s.Timestamp >= cutoff).ToList();
            ChartSamples.Clear();
            foreach(var s in filteredSamples) ChartSamples.Add(s);

            // Events are not limited by WindowSeconds. Only the first 20 matching events, in
            // snapshot order, are shown.
            var filteredEvents = _recorder.GetEventsSnapshot().Where(e => e.Region == region).Take(20).ToList();
            Events.Clear();
            foreach(var e in filteredEvents) Events.Add(e);
        }

        /// <summary>
        /// Stops the timer only; the recorder and the collections are left as they are.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }
    }

    /// <summary>
    /// Device card for the water-cooling system. It reacts to abnormal-flow changes on the shared
    /// WaterCoolingViewModel and receives its thumbnail through the event aggregator.
    /// </summary>
    public class NotebookWaterCoolingViewModel : NotebookBaseDevice,
        IHandle<NotebookWaterCoolingOutEventMessage>
    {
        #region 字段

        private readonly ILoggerFactory _loggerFactory;
        private readonly ILogger _logger;

        private readonly IWindowManager _windowManager;
        private readonly IEventAggregator _eventAggregator;

        private PowerEventMessage _powerEvent;

        /// <summary>
        /// Number of disconnect-and-reconnect cycles allowed before an abnormal flow ends in a
        /// disconnect without reconnecting.
        /// </summary>
        private const uint retryCount = 1;
        /// <summary>
        /// Kept across abnormal-flow events and reset to 0 only on the final disconnect.
        /// </summary>
        private uint curRetryCount;

        private bool _isAbnormalFlowAlertEnabled;
        private readonly string productName = "StarwindWaterCooling";
        /// <summary>
        /// Taken with a zero timeout, so a second abnormal-flow call made while one is running is
        /// dropped rather than queued.
        /// </summary>
        private readonly SemaphoreSlim _abnormalFlowLock = new SemaphoreSlim(1, 1);

        #endregion

        #region 属性

        public NotebookManager Manager { get; }
        public WaterCooling_26ViewModel WaterCoolingViewModel => Manager.WaterCoolingViewModel;

        public bool IsAbnormalFlowAlertEnabled
        {
            get => _isAbnormalFlowAlertEnabled;
            set
            {
                if(_isAbnormalFlowAlertEnabled == value)
                    return;

                // The handler is attached or detached only when the value really changes, so
                // repeated sets do not stack subscriptions.
                if(SetAndNotify(ref _isAbnormalFlowAlertEnabled, value))
                    UpdateAbnormalFlowSubscription(value);

                OnPropertyChanged(nameof(IsAbnormalFlowAlertEnabled));
            }
        }

        #endregion

        #region 初始化

        public NotebookWaterCoolingViewModel(
            ILoggerFactory loggerFactory,
            NotebookManager notebookManager,
            IWindowManager windowManager,
            PowerEventMessage powerEventMessage,
            IEventAggregator eventAggregator)
        {
            _loggerFactory = loggerFactory;
            _logger = _loggerFactory.Create(GetType());

            _windowManager = windowManager;
            _eventAggregator = eventAggregator;
            // Needed so that Handle receives NotebookWaterCoolingOutEventMessage.
            _eventAggregator.Subscribe(this);

            Manager = notebookManager;

            DeviceType = DeviceType.NotebookWaterCooling;
            DisplayName = "星风水冷系统";

            Series = "水冷系列";
            Epithet = "星风";
            // Going through the property attaches the IsNormal watcher at construction unless the
            // device view model is in debug mode.
            IsAbnormalFlowAlertEnabled = !Manager.WaterCoolingViewModel.IsDebug;


            // Asks for the product image; a reply containing productName in its path is applied in
            // Handle.
            _eventAggregator.Publish(new ClientResInEventMessage
            {
                Name = productName,
                clientResourceEnum = ClientResourceEnum.NotebookWaterCoolingImage
            });
        }

        private void UpdateAbnormalFlowSubscription(bool subscribe)
        {
            if(subscribe)
                WaterCoolingViewModel.PropertyChanged += OnWaterCoolingPropertyChanged;
            else
                WaterCoolingViewModel.PropertyChanged -= OnWaterCoolingPropertyChanged;
        }

        private void OnWaterCoolingPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName != nameof(WaterCoolingViewModel.IsNormal))
                return;

            // Acts only on a change to not-normal while still connected; a disconnected device is
            // ignored.
            if(WaterCoolingViewModel.IsNormal || !WaterCoolingViewModel.IsConnected)
                return;

            // Fire-and-forget. HandleAbnormalFlowAsync catches and logs its own exceptions.
            _ = HandleAbnormalFlowAsync();
        }

        private async Task HandleAbnormalFlowAsync()
        {
            // Returns before the try block when the lock is busy, so Release in finally runs only
            // after a successful wait.
            if(!await _abnormalFlowLock.WaitAsync(0))
                return;

            try
            {
                // The state is checked again because it may have changed between the event and
                // acquiring the lock.
                if(!WaterCoolingViewModel.IsConnected)
                    return;

                if(WaterCoolingViewModel.IsNormal)
                    return;

                // With retryCount 1 and the count at 0, the first abnormal flow disconnects, shows
                // BS0015, reconnects and sets the count to 1. The next one finds 1 >= 1, resets
                // the count to 0, disconnects and shows BS0016 without reconnecting.
                if(curRetryCount >= retryCount)
                {
                    curRetryCount = 0;

                    await WaterCoolingViewModel.DisconnectOnAbnormalFlowAsync();

                    _windowManager.ShowMessageBoxEx(Language.NotebookWaterCooling_BS0016, "",
                        MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None,
                        null, null);
                    return;
                }

                // 断开连接
                await WaterCoolingViewModel.DisconnectOnAbnormalFlowAsync();
                // 弹框警告
                _windowManager.ShowMessageBoxEx(Language.NotebookWaterCooling_BS0015, "",
                    MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None,
                    null, null);
                // 重新连接
                await WaterCoolingViewModel.ReconnectOnAbnormalFlowAsync();
                // Incremented only after the reconnect finishes; if the disconnect or reconnect
                // throws, the catch logs the error and the count stays unchanged.
                curRetryCount++;
            }
            catch (System.Exception ex)
            {
                _logger.Error("水流异常处理失败", ex);
            }
            finally
            {
                _abnormalFlowLock.Release();
            }
        }

        private bool _init;
        /// <summary>
        /// Raises a change notification only when the value actually changes.
        /// </summary>
        public bool Init
        {
            get => _init;
            set
            {
                if(_init == value) return;
                _init = value;
                this.OnPropertyChanged(nameof(Init));
            }
        }

        #endregion

        #region 生命周期

        /// <summary>
        /// async void is needed because this overrides a void method. The catch logs and stops an
        /// exception during view load from reaching the dispatcher.
        /// </summary>
        protected override async void OnViewLoaded()
        {
            try
            {
                base.OnViewLoaded();

                // Skips the rescan while an automatic reconnect is in progress, or when the
                // command refuses to execute.
                if(!WaterCoolingViewModel.IsAutoReconnecting
                   && WaterCoolingViewModel.RescanCommand.CanExecute(null))
                {
                    WaterCoolingViewModel.RescanCommand.Execute(null);
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error("视图加载或重新扫描失败", ex);
            }
        }

        #endregion

        #region 消息处理

        public void Handle(NotebookWaterCoolingOutEventMessage message)
        {
            // Accepts the path only if it is non-empty, names an existing file and contains
            // productName, so images meant for other products are ignored.
            if(!string.IsNullOrEmpty(message.FileUri) &&
               File.Exists(message.FileUri) &&
               message.FileUri.Contains(productName))
            {
                Thumbnail = message.FileUri;
            }
        }

        #endregion
    }


    /// <summary>
    /// Exposes the image for the current system mode of the given SysModeViewModel.
    /// </summary>
    public class SysModeImageViewModel : PropertyChangedBase
    {
        private readonly Dictionary<EnumSysMode, ImageSource> _modeImageMap;
        private ImageSource mode_mute;
        private ImageSource mode_power;
        private ImageSource mode_entertainment;
        private ImageSource mode_pref;
        private ImageSource mode_super;

        public SysModeViewModel SysModeViewModel { get; }
        public SysModeImageViewModel(SysModeViewModel sysModeViewModel)
        {
            SysModeViewModel = sysModeViewModel;

            // All five images are loaded once here and shared by every mode that maps to them.
            mode_mute = Utils.Utils.LoadImage("pack://application:,,,/Resource/Images/MyEquipment/GarneliaNotebook/Mode-mute.png", UriKind.Absolute);
            mode_power = Utils.Utils.LoadImage("pack://application:,,,/Resource/Images/MyEquipment/GarneliaNotebook/Mode-power.png", UriKind.Absolute);
            mode_entertainment = Utils.Utils.LoadImage("pack://application:,,,/Resource/Images/MyEquipment/GarneliaNotebook/Mode-entertainment.png", UriKind.Absolute);
            mode_pref = Utils.Utils.LoadImage("pack://application:,,,/Resource/Images/MyEquipment/GarneliaNotebook/Mode-perf.png", UriKind.Absolute);
            mode_super = Utils.Utils.LoadImage("pack://application:,,,/Resource/Images/MyEquipment/GarneliaNotebook/Mode-super.png", UriKind.Absolute);
            // Several modes share one image; for example, Uniform, Comfort and Quite all show the
            // entertainment image.
            _modeImageMap = new Dictionary<EnumSysMode, ImageSource>
            {
                { EnumSysMode.Mute, mode_mute },
                { EnumSysMode.AntiBlue, mode_power }, // 护眼模式映射为节能
                { EnumSysMode.Powerful, mode_power },
                { EnumSysMode.Uniform, mode_entertainment },
                { EnumSysMode.Comfort, mode_entertainment },
                { EnumSysMode.Quite, mode_entertainment },
                { EnumSysMode.Heavy, mode_pref },
                { EnumSysMode.Burst, mode_pref },
                { EnumSysMode.Dominating, mode_super }
            };
            // Only a change to SysMode re-raises CurrentImagePath; other property changes are
            // ignored.
            if(SysModeViewModel != null)
                SysModeViewModel.PropertyChanged += (s,e) =>
                {
                    if(e.PropertyName == nameof(SysModeViewModel.SysMode))
                    {
                       NotifyOfPropertyChange(()=>CurrentImagePath);
                    }
                };
        }

        /// <summary>
        /// A mode missing from the map, or a null SysModeViewModel, falls back to the entertainment
        /// image.
        /// </summary>
        public ImageSource CurrentImagePath =>
            _modeImageMap != null &&
            SysModeViewModel != null &&
            _modeImageMap.TryGetValue(SysModeViewModel.SysMode, out var path)
                ? path
                :
                mode_entertainment;
    }
}
