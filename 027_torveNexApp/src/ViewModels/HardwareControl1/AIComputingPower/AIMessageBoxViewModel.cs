using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;

using Stylet;

using evreNia.Contracts.CUDA;
using evreNia.NVAPI.CSharp;

namespace torveNex.App.ViewModels.HardwareControl1.AIComputingPower
{
    public class AIMessageBoxViewModel : Screen
    {
        private IWindowManager windowManager = null;

        public AIMessageBoxViewModel(IWindowManager windowManager)
        {
            this.windowManager = windowManager;
        }

        private bool isFlow0 = true;
        public bool Flow0
        {
            get => isFlow0;
            set
            {
                if (isFlow0 == value) return;
                isFlow0 = value;
                NotifyOfPropertyChange(() => Flow0);
            }
        }
        private bool isFlow1 = false;
        public bool Flow1
        {
            get => isFlow1;
            set
            {
                if (isFlow1 == value) return;
                isFlow1 = value;
                NotifyOfPropertyChange(() => Flow1);
            }
        }
        private bool isFlow2 = false;
        public bool Flow2
        {
            get => isFlow2;
            set
            {
                if (isFlow2 == value) return;
                isFlow2 = value;
                NotifyOfPropertyChange(() => Flow2);
            }
        }
        private bool isFlow3 = false;
        public bool Flow3
        {
            get => isFlow3;
            set
            {
                if (isFlow3 == value) return;
                isFlow3 = value;
                NotifyOfPropertyChange(() => Flow3);
            }
        }

        private BitmapImage imageSource = new BitmapImage(new Uri("/Resource/Images/HardwareControl/AI/logo1.png", UriKind.Relative));
        public BitmapImage ImageSource
        {
            get => imageSource;
            set
            {
                if (Object.Equals(imageSource, value)) return;
                imageSource = value;
                NotifyOfPropertyChange(() => ImageSource);
            }
        }

        private int selectedIndex = 0;
        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if (selectedIndex == value) return;
                selectedIndex = value;
                NotifyOfPropertyChange(() => SelectedIndex);
                if (SelectedIndex == 0)
                {
                    Flow0 = true;
                    Flow3 = Flow2 = Flow1 = false;
                }
                else if (SelectedIndex == 1)
                {
                    Flow1 = true;
                    Flow3 = Flow2 = Flow0 = false;
                }
                else if (SelectedIndex == 2)
                {
                    Flow2 = true;
                    Flow3 = Flow1 = Flow0 = false;
                }
                else if (SelectedIndex == 3)
                {
                    Flow3 = true;
                    Flow2 = Flow1 = Flow0 = false;
                }

            }
        }

        private double gFlops = 0;
        public double GFlops
        {
            get => gFlops;
            set
            {
                if (gFlops == value) return;
                gFlops = value;
                NotifyOfPropertyChange(() => GFlops);
                TFlops = Math.Round(gFlops / 1000, 2);
            }
        }
        private double tFlops = 0;
        public double TFlops
        {
            get => tFlops;
            set
            {
                if (tFlops == value) return;
                tFlops = value;
                NotifyOfPropertyChange(() => TFlops);
            }
        }
        private double progressBarValue = 0;
        public double ProgressBarValue
        {
            get => progressBarValue;
            set
            {
                if (progressBarValue == value) return;
                progressBarValue = value;
                NotifyOfPropertyChange(() => ProgressBarValue);
            }
        }

        private nordeTiaCUDABenchMark nordeTiaCUDABenchMark = null;
        private System.Threading.Timer Timer = null;
        private bool Inited = false;
        private bool isRun = false;
        public bool IsRun
        {
            get => isRun;
            set
            {
                if (isRun == value) return;
                isRun = value;
                NotifyOfPropertyChange(() => IsRun);
            }
        }
        private bool isEnabledClose = true;
        public bool IsEnabledClose
        {
            get => isEnabledClose;
            set
            {
                if (isEnabledClose == value) return;
                isEnabledClose = value;
                NotifyOfPropertyChange(() => IsEnabledClose);
            }
        }
        private string aITitle = string.Empty;
        public string AITitle
        {
            get => aITitle;
            set
            {
                if (string.Equals(aITitle, value, StringComparison.Ordinal)) return;
                aITitle = value;
                NotifyOfPropertyChange(() => AITitle);
            }
        }

        protected override void OnViewLoaded()
        {
            if (!Inited)
            {
                if (Timer == null)
                {
                    #region ---- PageChangedTimer ----
                    Timer = new System.Threading.Timer(PageChangedTimerCallback/*功能函數名*/);
                    #endregion
                }
                #region ---- 初始化完成 ----
                Inited = true;
                #endregion
            }
        }

        public void Load()
        {
            IsEnabledClose = true;
            IsRun = false;
            ProgressBarValue = 0;
            List<NvCard> cards = NvCard.EnumNvCard();
            if (cards != null)
            {
                if (cards.Count > 0)
                {
                    if (nordeTiaCUDABenchMark == null)
                    {
                        nordeTiaCUDABenchMark = new nordeTiaCUDABenchMark();
                    }
                    nordeTiaCUDABenchMark.Init();
                    this.SelectedIndex = 1;
                }
                else
                {
                    this.SelectedIndex = 0;
                }
            }
            else
            {
                this.SelectedIndex = 0;
            }
        }

        public void StartingPower()
        {
            SelectedIndex = 2;
            IsEnabledClose = false;
            this.Timer.Change(500, -1);
        }
        public void PowerFinish()
        {
            SelectedIndex = 3;
        }

        public void PageChangedTimerCallback(object state)
        {
            int Code = StartiGameCUDABenchMark();
            Execute.OnUIThreadSync(() =>
            {
                if (Code == -100 || Code == -1)
                {
                    this.windowManager.ShowMessageBoxEx(Language.AIComputing_BS0012, "");
                    this.RequestClose();
                }
                else if (Code == -2)
                {
                    this.windowManager.ShowMessageBoxEx(Language.AIComputing_BS0013, "");
                    this.RequestClose();
                }
                else if (Code == -3)
                {
                    this.windowManager.ShowMessageBoxEx(Language.AIComputing_BS0014, "");
                    this.RequestClose();
                }
                else if (Code > 0)
                {
                    GFlops = Code;
                    PowerFinish();
                    IsRun = true;
                }
                SetTitle();
                ProgressBarValue = 0;
                IsEnabledClose = true;
            });
        }

        /// <summary>
        /// 執行 AI 算力測試
        /// </summary>
        /// <returns></returns>
        private int StartiGameCUDABenchMark()
        {
            #region ---- GPU數量 ----
            if (nordeTiaCUDABenchMark.nordeTiaCUDABenchMark_DeviceCount <= 0)
            {
                return nordeTiaCUDABenchMark.nordeTiaCUDABenchMark_DeviceCount;
            }
            #endregion

            double BestGFlops = 0;
            for(int i = 0; i < nordeTiaCUDABenchMark.nordeTiaCUDABenchMark_DeviceCount; i++)
            {
                ProgressBarValue = 0;
                double MaxGFlops = 0;
                double GFlops = 0;
                for (int j = 1; j <= 10; j++)
                {
                    GFlops = nordeTiaCUDABenchMark.DeviceBenchMark(i, ref nordeTiaCUDABenchMark_Result);
                    if (GFlops <= 0)
                    {
                        return (int)GFlops;
                    }
                    else
                    {
                        MaxGFlops = Math.Max(GFlops, MaxGFlops);
                    }
                    Execute.OnUIThreadSync(() =>
                    {
                        ProgressBarValue = j * 10;
                    });
                    Thread.Sleep(10);
                }
                BestGFlops = Math.Max(BestGFlops, MaxGFlops);
            }
            if (BestGFlops > 0)
            {
                return Convert.ToInt32(BestGFlops);
            }
            return -100;
        }

        /// <summary>
        /// 設置標題
        /// </summary>
        private void SetTitle()
        {
            if (GFlops <= 0)
            {
                AITitle = Language.AIComputing_BS0018;
                ImageSource = new BitmapImage(new Uri("/Resource/Images/HardwareControl/AI/logo7.png", UriKind.Relative));
            }
            else if (GFlops <= 10000)
            {
                AITitle = Language.AIComputing_BS0015;
                ImageSource = new BitmapImage(new Uri("/Resource/Images/HardwareControl/AI/logo6.png", UriKind.Relative));
            }
            else if (GFlops <= 72999)
            {
                AITitle = Language.AIComputing_BS0016;
                ImageSource = new BitmapImage(new Uri("/Resource/Images/HardwareControl/AI/logo5.png", UriKind.Relative));
            }
            else
            {
                AITitle = Language.AIComputing_BS0017;
                ImageSource = new BitmapImage(new Uri("/Resource/Images/HardwareControl/AI/logo1.png", UriKind.Relative));
            }
        }

        /// <summary>
        /// 關閉本視窗
        /// </summary>
        public void Close()
        {
            ProgressBarValue = 0;
            RequestClose();
        }

        public nordeTiaCUDABenchMark_Result nordeTiaCUDABenchMark_Result;
    }
}
