/*
 * Hosts the game log, OSD settings and taskbar view models, all created through the factory in the
 * constructor. Selecting the game log tab (SelectedModelIndex equal to GameLogIndex) loads the
 * logged dates on a background task while Loading is true, and the date picker is shown only if
 * loading succeeds and that tab is still selected. GetDateTime is handed to GameLogViewModel.Load
 * and turns a list of logged dates, assumed to be in ascending order, into blackout ranges on the
 * view's DatePicker so that only those dates stay selectable.
 */
using torveNex.App.EventMessages;
using torveNex.App.ViewModels.MonitorLog;
using torveNex.App.Views;
using torveNex.ConfigManager.Configs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace torveNex.App.ViewModels
{
    public class MonitoringViewModel : Stylet.Screen
    {
        private ConfigManager.IConfigManager<GameLogConfig> configManager;

        /// <summary>
        /// Defaults to true until the first view load reads it from config; when true, every day
        /// before the first logged date is blacked out.
        /// </summary>
        bool IsLoadGameTime = true;
        public MonitoringViewModel(IViewModelFactory viewModelFactory, ConfigManager.IConfigManager<GameLogConfig> configManager)
        {
            this.configManager = configManager;
            this.GameLogViewModel = viewModelFactory.CreateGameLogViewModel();
            this.GameLogViewModel.Load(GetDateTime);
            this.OSDSettingViewModel = viewModelFactory.CreateOSDSettingViewModel();
            this.TaskbarViewModel = viewModelFactory.CreateTaskbarViewModel();
        }
        bool Inited = false;
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // The config value is read only once, so config changes made after the first view load
            // are not picked up here.
            if (!Inited)
            {
                IsLoadGameTime = configManager.Config.IsLoadGameTime;
                Inited = true;
            }
        }

        private OSDSettingViewModel _PerformanceMonitoringViewModel;

        public OSDSettingViewModel OSDSettingViewModel
        {
            get { return _PerformanceMonitoringViewModel; }
            private set
            {
                if (Equals(_PerformanceMonitoringViewModel, value)) return;
                _PerformanceMonitoringViewModel = value;
                NotifyOfPropertyChange(() => OSDSettingViewModel);
            }
        }



        private GameLogViewModel _GameLogViewModel;

        public GameLogViewModel GameLogViewModel
        {
            get { return _GameLogViewModel; }
            set
            {
                if (Equals(_GameLogViewModel, value)) return;
                _GameLogViewModel = value;
                NotifyOfPropertyChange(() => GameLogViewModel);
            }
        }

        private bool _IsShowDate;

        public bool IsShowDate
        {
            get { return _IsShowDate; }
            set
            {
                if (_IsShowDate == value)
                    return;
                _IsShowDate = value;
                NotifyOfPropertyChange(() => IsShowDate);
            }
        }

        private TaskbarViewModel _TaskbarViewModel;

        public TaskbarViewModel TaskbarViewModel
        {
            get { return _TaskbarViewModel; }
            set
            {
                if (Equals(_TaskbarViewModel, value)) return;
                _TaskbarViewModel = value;
                NotifyOfPropertyChange(() => TaskbarViewModel);
            }
        }

        private int selectedModelIndex;

        public int SelectedModelIndex
        {
            get { return selectedModelIndex; }
            set
            {
                if (selectedModelIndex == value)
                    return;
                selectedModelIndex = value;
                NotifyOfPropertyChange(() => SelectedModelIndex);
                // Every tab change hides the date picker first; it reappears only once dates are
                // known for the game log tab.
                IsShowDate = false;
                int index = GameLogIndex;
                if (selectedModelIndex == index)
                {
                    Loading = true;
                    // LoadDate runs off the UI thread. The tab is checked again afterwards because
                    // the user may have switched away meanwhile, for example selecting tab 2 and
                    // then tab 0 before the load returns true leaves the picker hidden. Exceptions
                    // are swallowed, and finally always clears Loading.
                    Task.Run(() =>
                    {
                        try
                        {
                            if (GameLogViewModel.LoadDate() && selectedModelIndex == GameLogIndex)
                            {
                                IsShowDate = true;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            Loading = false;
                        }
                    });
                }
            }
        }

        private bool _Loading;
        public bool Loading
        {
            get { return _Loading; }
            set
            {
                if (_Loading == value)
                    return;
                _Loading = value;
                NotifyOfPropertyChange(() => Loading);
            }
        }


        public void CalendarClosed()
        {
            GameLogViewModel.SelectDataTimeInfoedToDate();
        }

        public void GetDateTime(List<DateTime> dateTimes)
        {
            // Runs on the view's dispatcher because the DatePicker's blackout list belongs to the
            // UI thread; the ranges are cleared and rebuilt on each call.
            View.Dispatcher.Invoke(() =>
            {
                if (dateTimes != null && dateTimes.Count > 0)
                {
                    System.Windows.Controls.DatePicker dataPicker = ((MonitoringView)this.View).DatePicker;
                    dataPicker.BlackoutDates.Clear();
                    try
                    {
                        if (IsLoadGameTime)
                        {
                            // Blacks out everything from 1997-01-01 up to the day before the first
                            // logged date; a failure here is swallowed so the later ranges are
                            // still added.
                            dataPicker.BlackoutDates.Add(new System.Windows.Controls.CalendarDateRange()
                            {
                                Start = new DateTime(1997, 1, 1),
                                End = dateTimes.First().AddDays(-1)
                            });
                        }
                    }
                    catch (Exception)
                    {
                    }
                    if (dateTimes.Count > 1)
                    {
                        for (int i = 1; i < dateTimes.Count; i++)
                        {
                            // A gap longer than one day between neighbouring dates is blacked out:
                            // logged dates Mar 1, Mar 2 and Mar 5 give no range for the 1-day step
                            // and the range Mar 3 to Mar 4 for the 3-day step.
                            if ((dateTimes[i] - dateTimes[i - 1]).TotalDays > 1)
                            {
                                dataPicker.BlackoutDates.Add(new System.Windows.Controls.CalendarDateRange()
                                {
                                    Start = dateTimes[i - 1].AddDays(1),
                                    End = dateTimes[i].AddDays(-1)
                                });
                            }
                        }
                        // Everything after the last logged date is blacked out, in both the
                        // single-date and multi-date cases.
                        dataPicker.BlackoutDates.Add(new System.Windows.Controls.CalendarDateRange()
                        {
                            Start = dateTimes[dateTimes.Count - 1].AddDays(1),
                            End = new DateTime(2999, 1, 1)
                        });
                    }
                    else
                    {
                        dataPicker.BlackoutDates.Add(new System.Windows.Controls.CalendarDateRange()
                        {
                            Start = dateTimes[dateTimes.Count - 1].AddDays(1),
                            End = new DateTime(2999, 1, 1)
                        });
                    }

                    // The picker is shown only while the game log tab is selected.
                    if (selectedModelIndex == GameLogIndex)
                    {
                        IsShowDate = true;
                    }
                }
                else
                {
                    // A null or empty list hides the picker and leaves the previous blackout
                    // ranges untouched.
                    IsShowDate = false;
                }
            });
        }

        public void ShowGameLog()
        {
            GameLogViewModel.Show();

        }

        /// <summary>
        /// The SelectedModelIndex value that triggers date loading and allows the date picker to
        /// show.
        /// </summary>
        int GameLogIndex = 2;

    }
}
