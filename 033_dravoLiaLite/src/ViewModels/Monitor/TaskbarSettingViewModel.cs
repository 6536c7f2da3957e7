/*
 * Sends the taskbar monitor settings to a taskbar service. On the first view load it copies the
 * saved configuration into the four reading flags and the enable flag. It then sends the reading
 * selection, the current language and the localized reading labels to the service. After that,
 * MonitorChanged resends the selection, and each language change event resends the language and
 * labels. Both dictionaries are kept as fields and refilled in place, so every call hands the
 * service the same two instances.
 */
using System.Collections.Generic;
using torveNex.ConfigManager;
using torveNex.Contracts.Hardware;
using dravoLia.Lite.Service;
using dravoLia.Lite.Service.Monitor;
using Stylet;

namespace dravoLia.Lite.ViewModels.Monitor
{
    public class TaskbarSettingViewModel : Screen, IHandle<LanguageChangedEventMessage>
    {
        public bool IsEnable { get; set; }
        public bool MonitorCPU { get; set; }
        public bool MonitorGPU { get; set; }
        public bool MonitorMEM { get; set; }
        public bool MonitorNET { get; set; }
        private bool IsInit { get; set; }
        private IHardwareMonitor _hardwareMonitor;
        private IConfigManager<TaskbarMonitorConfig> _taskbarMonitorConfig;
        private ILanguageManager _languageManager { get; set; }

        private ITaskbarAPIService _iTaskbarAPIService { get; set; }

        #region 任务栏 
        /// <summary>
        /// Keys are fixed to CPU, GPU, MEM and NET; GetItems and GetItemsText only overwrite the
        /// values, so the key set never changes.
        /// </summary>
        private Dictionary<string, bool> Items = new Dictionary<string, bool>() { { "CPU", false }, { "GPU", false }, { "MEM", false }, { "NET", false } };
        private Dictionary<string, string> ItemsText = new Dictionary<string, string>() { { "CPU", "" }, { "GPU", "" }, { "MEM", "" }, { "NET", "" } };

        public TaskbarSettingViewModel(IConfigManager<TaskbarMonitorConfig> taskbarMonitorConfig, ILanguageManager languageManager,ILiteService liteService, IEventAggregator eventAggregator)
        {
            // Registers this instance so Handle runs for every LanguageChangedEventMessage
            // published on the aggregator.
            eventAggregator.Subscribe(this);

            _taskbarMonitorConfig = taskbarMonitorConfig;
            _languageManager = languageManager;
            _iTaskbarAPIService = liteService.GetTaskbarAPIService();
        }

        protected override void OnViewLoaded()
        {
            // IsInit limits this block to one run per instance. ConfigInit has to come first
            // because GetItems reads the flags it sets.
            if (!IsInit)
            {
                ConfigInit();
                // The flags are plain properties that raise nothing, so the view is told once
                // that they now hold the saved values.
                Refresh();
                _iTaskbarAPIService.ItemChanged(GetItems(), IsEnable);
                _iTaskbarAPIService.SetLang(_languageManager.CurrentLanguage);
                _iTaskbarAPIService.SetLangText(GetItemsText());
                IsInit = true;
            }

        }

        public void Close()
        {
            _iTaskbarAPIService.Close();
        }

        public void Open()
        {
            _iTaskbarAPIService.Open();
        }

        /// <summary>
        /// Resends the flags as they are now, together with IsEnable; nothing here reads the
        /// configuration again, so the flags must already hold the new choice.
        /// </summary>
        public void MonitorChanged()
        {
            _iTaskbarAPIService.ItemChanged(GetItems(), IsEnable);
        }

        private void ConfigInit()
        {
            MonitorCPU = _taskbarMonitorConfig.Config.IsLoadCPU;
            MonitorGPU = _taskbarMonitorConfig.Config.IsLoadGPU;
            MonitorMEM = _taskbarMonitorConfig.Config.IsLoadMEM;
            MonitorNET = _taskbarMonitorConfig.Config.IsLoadNET;
            IsEnable = _taskbarMonitorConfig.Config.IsEnable;
        }

        private Dictionary<string, bool> GetItems()
        {
            Items["CPU"] = MonitorCPU;
            Items["GPU"] = MonitorGPU;
            Items["MEM"] = MonitorMEM;
            Items["NET"] = MonitorNET;
            return Items;
        }
        private Dictionary<string, string> GetItemsText()
        {
            ItemsText["CPU"] = Language.Monitor_BS0110;
            ItemsText["GPU"] = Language.Monitor_BS0111;
            ItemsText["MEM"] = Language.Monitor_BS0112;
            ItemsText["NET"] = Language.Monitor_BS0113;
            return ItemsText;
        }

        public void Handle(LanguageChangedEventMessage message)
        {
            _iTaskbarAPIService.SetLang(_languageManager.CurrentLanguage);
            _iTaskbarAPIService.SetLangText(GetItemsText());
        }
        #endregion

    }
}
