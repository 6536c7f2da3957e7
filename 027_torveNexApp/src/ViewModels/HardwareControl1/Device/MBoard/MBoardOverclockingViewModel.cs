/*
 * Screen for Intel CPU overclocking that shows per-core monitor data and offers three tuning
 * presets, all through the shared MBoardServices.Intel instance. A one-second timer, started on
 * the first view load, polls the wrapper on a thread-pool thread and merges the results into
 * CPUMonitorModels on the UI thread. The preset commands set Loading, run the preset on a
 * background task and clear Loading after a fixed ten-second wait. Each change of Loading is also
 * raised through LoadEffect.
 */
using torveNex.App.BindingModels;
using torveNex.App.ViewModelInterface;
using Stylet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace torveNex.App.ViewModels.HardwareControl1.Device.MBoard
{
    public class MBoardOverclockingViewModel : Screen, IMBoardOverclockingViewModel
    {
        public MBoardOverclockingViewModel()
        {

        }

        private System.Timers.Timer timer;
        private bool IsInit = false;
        protected override void OnViewLoaded()
        {
            // The view can load more than once; the flag stops a second timer from being created.
            if (IsInit == false)
            {
                if (timer == null)
                {
                    timer = new System.Timers.Timer(1000);
                    timer.Elapsed += Timer_Elapsed;
                    timer.Start();
                }
                this.IsInit = true;
            }
        }


        private BindableCollection<CPUMonitorModel> _CPUMonitorModels = new BindableCollection<CPUMonitorModel>();
        public BindableCollection<CPUMonitorModel> CPUMonitorModels
        {
            get => _CPUMonitorModels;
            set
            {
                if (Equals(_CPUMonitorModels, value)) return;

                _CPUMonitorModels = value;
                NotifyOfPropertyChange(() => CPUMonitorModels);
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Skips polling while the view is hidden, though the timer keeps firing.
            if (!this.View.IsVisible)
            {
                return;
            }

            // Locking on the collection stops two ticks from polling at once if one runs longer
            // than a second. The UI-thread merge below is only queued and may run after the lock
            // is released.
            lock (CPUMonitorModels)
            {
                MBoardServices.Intel.GetMonitorData();
                List<CPU_Monitor_Data> Data = MBoardServices.Intel.GetCPU_Monitor_Data();
                if (Data != null && Data.Count > 0)
                {
                    Execute.OnUIThreadAsync(() =>
                    {
                        foreach (var item in Data)
                        {
                            // Rows are matched by core name. Exactly one match is updated in
                            // place; zero or several matches add a new row.
                            List<CPUMonitorModel> models = CPUMonitorModels.Where(c => c.Name == item.Name.ToString()).ToList();
                            if (models.Count == 1)
                            {
                                CPUMonitorModel cPUMonitorModel = models.FirstOrDefault();
                                if (cPUMonitorModel != null)
                                {
                                    // Values are rounded to two decimals, e.g. a frequency of
                                    // 4799.456 becomes 4799.46.
                                    cPUMonitorModel.SetCPUMonitorModel(item.Name, Math.Round(item.CoreTemperature, 2), Math.Round(item.CoreFrequency, 2), Math.Round(item.CoreVoltage, 2), Math.Round(item.CoreUtilization, 2));
                                }
                            }
                            else
                            {
                                CPUMonitorModels.Add(new CPUMonitorModel(item.Name, Math.Round(item.CoreTemperature, 2), Math.Round(item.CoreFrequency, 2), Math.Round(item.CoreVoltage, 2), Math.Round(item.CoreUtilization, 2)));
                            }
                        }
                    });
                }
            }
        }
        public event LoadEffect LoadEffect;

        private bool loading;
        public bool Loading
        {
            get => loading;
            set
            {
                if (loading == value) return;
                loading = value;
                NotifyOfPropertyChange(() => Loading);
                // Fires only on an actual change and passes the new state.
                LoadEffect?.Invoke(loading);
            }
        }
        public void SetTuningLow()
        {
            Loading = true;
            // The SDK call and the wait run off the UI thread, and Loading is reset from the
            // task's thread.
            Task.Run(() =>
            {
                MBoardServices.Intel.SetTuningLow();
                //10秒切换时间
                Thread.Sleep(10000);
                // Cleared after the fixed wait, whatever the preset call returned.
                Loading = false;
            });
        }

        public void SetTuningMid()
        {
            Loading = true;
            Task.Run(() =>
            {
                MBoardServices.Intel.SetTuningMid();
                //10秒切换时间
                Thread.Sleep(10000);
                Loading = false;
            });
        }

        public void SetTuningHigth()
        {
            Loading = true;
            Task.Run(() =>
            {
                MBoardServices.Intel.SetTuningHigth();
                //10秒切换时间
                Thread.Sleep(10000);
                Loading = false;
            });
        }
    }
}
