/*
 * Provides a notebook API with no model-specific hardware access. Load creates power and OSD
 * controls once and opens a config persister. Capabilities report no hardware monitoring and only
 * the NumLock, ScrollLock, CapsLock and Touchpad hotkeys, and the state is an empty NotebookState.
 * AddCustomHotkey routes media keys to OSD notifications, so Load must run first for OSDControl to
 * be set, and Dispose flushes pending config changes.
 */
using evreNia.Notebook.Contracts;
using System;

namespace evreNia.Notebook.Common
{
    public class NotColorfulNotebookAPI : INotebookAPI, IDisposable
    {
        private ConfigPersister<NotebookConfig> _configPersister;
        private bool _loaded;
        /// <summary>
        /// Static, so one lock is shared by every instance, and concurrent Load calls on different
        /// instances run one after another.
        /// </summary>
        private static readonly object _lockObject = new object();

        public bool Loaded { get => _loaded; set => _loaded = value; }
        /// <summary>
        /// Null until Load creates the controls.
        /// </summary>
        public IPowerControl PowerControl { get => _powerControl; }
        public IOSDControl OSDControl { get => _osdControl; }
        public HardwareStaticInfo HardwareStaticInfo { get; set; }

        public event EventHandler<NotebookConfig> OnNotebookStateChanged;
        public event EventHandler<NotebookFanConfig> OnFanConfigChanged;
        public event EventHandler<NotebookLEDConfig> OnLEDConfigChanged;
        public event EventHandler<NotebookHwInfo> OnHardwareMonitorChanged;

        /// <summary>
        /// Lets only one power-state notification be handled at a time (one slot of one).
        /// </summary>
        private readonly System.Threading.SemaphoreSlim sleepResumeLock = new System.Threading.SemaphoreSlim(1, 1);
        private NotebookPowerControl _powerControl;
        private NotebookOSDControl _osdControl;

        public NotColorfulNotebookAPI()
        {

        }

        ~NotColorfulNotebookAPI()
        {
            Dispose();
        }

        private void OnPowerStateChanged(object sender, PowerChangedEventArgs e)
        {
            // A notification that cannot take the slot within 30 seconds is dropped.
            if (!sleepResumeLock.Wait(30000))
            {
                return;
            }

            try
            {
                _ = e.Event;
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                sleepResumeLock.Release();
            }
        }

        public void Load()
        {
            try
            {
                lock (_lockObject)
                {
                    // A second Load returns here, so the controls and persister are created only
                    // once per instance.
                    if (Loaded)
                        return;

                    _powerControl = new NotebookPowerControl();
                    _osdControl = new NotebookOSDControl();
                    _powerControl.OnPowerStateChanged += OnPowerStateChanged;

                    // Reads or creates NotColorfulNotebookConfig.json in the default Configs
                    // folder; Loaded is set only after this constructor returns.
                    _configPersister = new ConfigPersister<NotebookConfig>("NotColorfulNotebookConfig.json", debounceMs: 500);
                    Loaded = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Apply(NotebookState state)
        {
        }

        public NotebookCapabilities GetNotebookCapabilities()
        {
            try
            {
                // The hotkey flags combine with |, so one value carries all four bits.
                return new NotebookCapabilities
                {
                    SupportedHardwareMonitorCapability = GetSupportedHardwareMonitor(),
                    SupportedCommonHotkeyCapability = EnumCommonHotkeyCapablity.NumLock |
                                                      EnumCommonHotkeyCapablity.ScrollLock |
                                                      EnumCommonHotkeyCapablity.CapsLock |
                                                      EnumCommonHotkeyCapablity.Touchpad
                };
            }
            catch (Exception)
            {
                return new NotebookCapabilities();
            }
        }

        public NotebookState GetNotebookState()
        {
            try
            {
                return new NotebookState();
            }
            catch (Exception)
            {
                return new NotebookState();
            }
        }

        public void Dispose()
        {
            try
            {
                // Disposing the persister writes any change still waiting for its debounce timer.
                _configPersister?.Dispose();
            }
            catch (Exception)
            {
            }
        }

        public EnumHardwareMonitorCapability GetSupportedHardwareMonitor()
        {
            return EnumHardwareMonitorCapability.None;
        }

        public void AddCustomHotkey(IHotkeyBuilder builder, System.Collections.Generic.Dictionary<EnumOSDType, System.Collections.Generic.List<System.Func<HotkeyContext, System.Threading.Tasks.Task>>> customHotkey)
        {
            // Uses OSDControl, which is null until Load has run.
            builder.AddCommonHotkeyActions(OSDControl);
            builder.AddAsyncAction("MediaPlayPause", async (ctx) =>
            {
                // Media keys are only reported to the OSD control, with no extra data.
                OSDControl.NotifyHotKeyPressed(EnumOSDType.MediaPlayPause, null);
            });
            builder.AddAsyncAction("MediaPreviousTrack", async (ctx) =>
            {
                OSDControl.NotifyHotKeyPressed(EnumOSDType.MediaPrevious, null);
            });
            builder.AddAsyncAction("MediaNextTrack", async (ctx) =>
            {
                OSDControl.NotifyHotKeyPressed(EnumOSDType.MediaNext, null);
            });
        }
    }
}
