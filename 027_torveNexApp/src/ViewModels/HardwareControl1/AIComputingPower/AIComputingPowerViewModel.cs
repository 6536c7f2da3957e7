/*
 * Shows a measured AI compute score (in GFLOPS) with a tier title and logo, and lists suggested
 * model sizes for the reported video memory. On first view load it reads the stored score from
 * config, then sets the title and image from it. ShowAIMessageBoxView runs the benchmark dialog; a
 * higher result replaces the score, is saved to config and, for a logged-in user with a device
 * name, is posted to the server in the background. Language changes re-run the title selection,
 * and system info messages pick the model list.
 */
using torveNex.App.EventMessages;
using torveNex.ConfigManager;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;
using Stylet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace torveNex.App.ViewModels.HardwareControl1.AIComputingPower
{
    public class AIComputingPowerViewModel : Screen,
        IHandle<LanguageChangedEventMessage>,
        IHandle<SystemInfoEventMessage>
    {
        private IWindowManager windowManager;
        private IViewModelFactory viewModelFactory;
        private IConfigManager<SystemConfig> configManager;
        private IiGameServerClient nordeTiaServerClient;

        private IEventAggregator eventAggregator;
        /// <summary>
        /// Holds the model list chosen by Handle(SystemInfoEventMessage), and keeps its previous
        /// value when no memory bracket matches.
        /// </summary>
        private List<string> _selectMode;
        public List<string> SelectMode
        {
            get
            {
                return _selectMode;
            }
            set
            {
                if (Equals(_selectMode, value))
                {
                    return;
                }
                _selectMode = value;
                OnPropertyChanged(nameof(SelectMode));
            }
        }

        /// <summary>
        /// Keyed by a minimum video memory amount; Handle(SystemInfoEventMessage) picks the bracket
        /// with the highest key the reported memory reaches.
        /// </summary>
        private Dictionary<int, List<string>> Modes = new Dictionary<int, List<string>>()
            {
                { 4,new List<string>() { "DeepSeek R1 1.5B （INT4）", "Qwen3-0.6B（INT4）", "Llama 3.1-1B（INT8）" } },
                { 8,new List<string>() { "DeepSeek R1 7B（INT4）", "Qwen3-1.7B 或 4B（INT4）", "Llama 3.1-3B（INT8）" } },
                { 12,new List<string>() { "DeepSeek R1 8B （INT4）", "Qwen3-8B（INT4）", "Llama 3.1-8B（INT8）" } },
                { 16,new List<string>() { "DeepSeek R1 14B （INT4）", "Qwen3-14B（INT4）", "Llama 3.1-13B（INT8）" } },
                { 24,new List<string>() { "DeepSeek R1 32B （INT4）()", "Qwen3-32B（INT4）", "Llama 3.1-70B（INT8）" } },
                { 32,new List<string>() { "DeepSeek R1 70B（INT4）", "Qwen3-32B（INT4）", "Llama 3.1-70B（INT8）" } },
            };
        
        private double _gFlops;
        
        private double _tFlops;
        
        /// <summary>
        /// AI算力G
        /// </summary>
        public double GFlops
        {
            get
            {
                return _gFlops;
            }
            set
            {
                if (_gFlops == value)
                {
                    return;
                }
                _gFlops = value;
                OnPropertyChanged(nameof(GFlops));
                // Keeps TFlops in step with every accepted GFlops value, rounded to two decimals;
                // for example 12340 becomes 12.34.
                TFlops = Math.Round(_gFlops / 1000, 2);
            }
        }

        /// <summary>
        /// AI算力T
        /// </summary>
        public double TFlops
        {
            get
            {
                return _tFlops;
            }
            set
            {
                if (_tFlops == value)
                {
                    return;
                }
                _tFlops = value;
                OnPropertyChanged(nameof(TFlops));
            }
        }
        
        /// <summary>
        /// Created on first use by ShowAIMessageBoxView and reused on later calls, so Load is
        /// called again before each showing.
        /// </summary>
        private AIMessageBoxViewModel _AIMessageBoxViewModel;
        private AIMessageBoxViewModel AIMessageBoxViewModel
        {
            get
            {
                return _AIMessageBoxViewModel;
            }
            set
            {
                if (Equals(_AIMessageBoxViewModel, value))
                {
                    return;
                }
                _AIMessageBoxViewModel = value;
                OnPropertyChanged(nameof(AIMessageBoxViewModel));
            }
        }

        private BitmapImage _imageSource = new BitmapImage(new Uri("/Resource/Images/HardwareControl/AI/logo.png", UriKind.Relative));

        public BitmapImage ImageSource
        {
            get
            {
                return _imageSource;
            }
            set
            {
                if (Equals(_imageSource, value))
                {
                    return;
                }
                _imageSource = value;
                OnPropertyChanged(nameof(ImageSource));
            }
        }

        /// <summary>
        /// Makes OnViewLoaded load the config only once, even if the view is loaded again.
        /// </summary>
        private bool Inited = false;

        protected override void OnViewLoaded()
        {
            if (!Inited)
            {
                // InitConfig runs before SetTitle because SetTitle chooses its tier from the
                // GFlops value that the config load sets.
                InitConfig();
                SetTitle();
                Inited = true;
            }
        }

        public AIComputingPowerViewModel(IEventAggregator eventAggregator, IWindowManager windowManager, IViewModelFactory viewModelFactory,
            IConfigManager<SystemConfig> configManager,
            IiGameServerClient iiGameServerClient)
        {
            eventAggregator.Subscribe(this);
            this.eventAggregator = eventAggregator;
            this.windowManager = windowManager;
            this.viewModelFactory = viewModelFactory;
            this.configManager = configManager;
            this.nordeTiaServerClient = iiGameServerClient;
        }

        private string _AITitle;
        public string AITitle
        {
            get
            {
                return _AITitle;
            }
            set
            {
                if (string.Equals(_AITitle, value, StringComparison.Ordinal))
                {
                    return;
                }
                _AITitle = value;
                OnPropertyChanged(nameof(AITitle));
            }
        }

        /// <summary>
        /// Chooses one of four tiers by the current score, with upper bounds inclusive: 0 or below,
        /// up to 10000, up to 72999, and above; for example 5000 falls in the second tier (BS0015,
        /// logo2). The title comes from the Language resources, so calling this again after a
        /// language change refreshes it.
        /// </summary>
        private void SetTitle()
        {
            if (GFlops <= 0)
            {
                AITitle = Language.AIComputing_BS0018;
                ImageSource = new BitmapImage(new Uri("/Resource/Images/HardwareControl/AI/logo.png", UriKind.Relative));
            }
            else if (GFlops <= 10000)
            {
                AITitle = Language.AIComputing_BS0015;
                ImageSource = new BitmapImage(new Uri("/Resource/Images/HardwareControl/AI/logo2.png", UriKind.Relative));
            }
            else if (GFlops <= 72999)
            {
                AITitle = Language.AIComputing_BS0016;
                ImageSource = new BitmapImage(new Uri("/Resource/Images/HardwareControl/AI/logo3.png", UriKind.Relative));
            }
            else
            {
                AITitle = Language.AIComputing_BS0017;
                ImageSource = new BitmapImage(new Uri("/Resource/Images/HardwareControl/AI/logo4.png", UriKind.Relative));
            }
        }

        /// <summary>
        /// 加载配置
        /// </summary>
        private void InitConfig()
        {
            // Setting the property, not the field, also updates TFlops and raises change
            // notifications.
            GFlops = configManager.Config.GFlops;
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        private void SaveConfig(double GFlops)
        {
            configManager.Config.GFlops = GFlops;
            configManager.SaveConfig();
        }

        public void ShowAIMessageBoxView()
        {
            // When this login check returns true, the benchmark is not shown.
            if (EventMessages.ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator))
            {
                return;
            }

            if (AIMessageBoxViewModel == null)
            {
                AIMessageBoxViewModel = viewModelFactory.CreateAIMessageBoxViewModel();
            }

            // The main window is minimized while the modal dialog is open, and it is restored to
            // Normal after the dialog closes, whether or not a result was kept.
            AIMessageBoxViewModel.Load();
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
            windowManager.ShowDialog(AIMessageBoxViewModel);
            if (AIMessageBoxViewModel.IsRun)
            {
                // Only a finished run that beats the stored score is kept, so the saved value
                // never decreases through this path.
                if (AIMessageBoxViewModel.GFlops > GFlops)
                {
                    GFlops = AIMessageBoxViewModel.GFlops;
                    SaveConfig(AIMessageBoxViewModel.GFlops);
                    SetTitle();
                    if (ConstConfig.UserDto != null && AIMessageBoxViewModel != null && AIMessageBoxViewModel.nordeTiaCUDABenchMark_Result.DeviceName != null && AIMessageBoxViewModel.nordeTiaCUDABenchMark_Result.DeviceName.Length > 0)
                    {
                        // DeviceName is a char array; Trim removes '\0' padding from both ends
                        // before the name is sent.
                        var GpuName = new string(AIMessageBoxViewModel.nordeTiaCUDABenchMark_Result.DeviceName).Trim(new char[] { '\0' });
                        torveNex.Web.nordeTiaServer.Dtos.GpuHashRateDto GpuHashRateDto = new torveNex.Web.nordeTiaServer.Dtos.GpuHashRateDto();
                        GpuHashRateDto.UserId = ConstConfig.UserDto.UserId;
                        GpuHashRateDto.GpuName = GpuName;
                        GpuHashRateDto.HashRate = (float)GFlops;
                        // The upload runs on a thread-pool thread so the UI thread does not wait
                        // for the server call.
                        Task.Run(() =>
                        {
                            AddGpuHashRate(GpuHashRateDto);
                            return Task.CompletedTask;
                        });
                    }
                }
            }

            Application.Current.MainWindow.WindowState = WindowState.Normal;
        }

        private async void AddGpuHashRate(GpuHashRateDto GpuHashRateDto)
        {
            await nordeTiaServerClient.AddGpuHashRate(GpuHashRateDto);
        }
        public void Handle(LanguageChangedEventMessage message)
        {
            SetTitle();
        }

        public void Handle(SystemInfoEventMessage message)
        {
            if (message != null && message.SystemInfo != null)
            {
                var VideoMemory = message.SystemInfo.VideoMemory;
                // Takes the last matching entry the dictionary enumerates; with the entries in
                // their listed order, a memory of 10 matches keys 4 and 8 and picks the list for
                // 8. Below 4, no entry matches, so the default pair with a null Value comes back.
                var mode = Modes.Where(m => m.Key <= VideoMemory).LastOrDefault();
                if (mode.Value != null)
                {
                    SelectMode = mode.Value;
                }
            }
        }
    }
}
