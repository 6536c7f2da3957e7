/*
 * Exposes a notebook device's feature view models to the view by forwarding each property to the
 * injected NotebookManager, so the view binds to this one object while the manager owns the child
 * view models. The constructor only stores its dependencies and creates a logger. No properties
 * here change after construction, so this class raises no change notifications of its own.
 */
using Castle.Core.Logging;
using evreNia.Notebook.Common;
using evreNia.Notebook.Common.ViewModel;
using torveNex.App.EventMessages;
using torveNex.App.ViewModels.HardwareControl1.Base;
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl1.Device.NoteBook
{
    public class NotebookViewModel : NotebookBaseDevice
    {
        public NotebookManager Manager { get; }

        /// <summary>
        /// Each forwarding property reads Manager on every access and caches nothing, so a binding
        /// gets whatever instance the manager holds at that moment.
        /// </summary>
        public GPUViewModel GPUViewModel => Manager.GPUViewModel;

        public SysModeViewModel SysModeViewModel => Manager.SysModeViewModel;
        public FanViewModel FanViewModel => Manager.FanViewModel;
        public SimpleColorLEDViewModel KeyboardLEDViewModel => Manager.KeyboardLEDViewModel;
        public SimpleColorLEDViewModel LogoLEDViewModel => Manager.LogoLEDViewModel;
        public NotebookViewModelBase LEDExtViewModel => Manager.LEDExtViewModel;
        public BatteryChargeViewModel BatteryChargeViewModel => Manager.BatteryChargeViewModel;
        public ScreenBrightnessViewModel ScreenBrightnessViewModel => Manager.ScreenBrightnessViewModel;
        public WinLockViewModel WinLockViewModel => Manager.WinLockViewModel;
        public WinFnSwapViewModel WinFnSwapViewModel => Manager.WinFnSwapViewModel;
        public FnLockViewModel FnLockViewModel => Manager.FnLockViewModel;
        public CameraViewModel CameraViewModel => Manager.CameraViewModel;
        public AirPlaneViewModel AirPlaneViewModel => Manager.AirPlaneViewModel;
        public ScreenRefreshRateViewModel ScreenRefreshRateViewModel => Manager.ScreenRefreshRateViewModel;
        public HotkeyOSDViewModel HotkeyOSDViewModel => Manager.HotkeyOSDViewModel;

        private readonly ILoggerFactory _loggerFactory;
        private readonly ILogger _logger;
        private IWindowManager _windowManager;
        private PowerEventMessage _powerEvent;

        public NotebookViewModel(ILoggerFactory loggerFactory,
            NotebookManager notebookManager,
            IWindowManager windowManager,
            PowerEventMessage powerEventMessage)
        {
            _loggerFactory = loggerFactory;
            // GetType() returns the runtime type, so a subclass gets a logger named for itself
            // rather than for NotebookViewModel.
            _logger = _loggerFactory.Create(GetType());
            _windowManager = windowManager;
            // Manager is get-only and assigned only here, so every forwarding property depends on
            // this assignment.
            Manager = notebookManager;
        }
    }
}
