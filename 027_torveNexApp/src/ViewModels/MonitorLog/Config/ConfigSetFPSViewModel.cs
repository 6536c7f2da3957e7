/*
 * Backs a dialog for choosing up to six games whose frame rate will be set. The owner fills it
 * through SetFPSList with the full game catalogue and the current selection. Recommended games
 * from the server are matched against that catalogue to show a hot list. Typing in the search box
 * is debounced through a one-shot timer before matching by name. Adding from the hot or search
 * lists, or selecting an entry to remove it, edits GameFPSInfos. Confirm notifies the owner
 * through ExitEdit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.GanePP;
using Stylet;

namespace torveNex.App.ViewModels.MonitorLog.Config
{
    public class ConfigSetFPSViewModel : Screen
    {
        //定时Timer
        private Timer Timer;
        /// <summary>
        /// Work the timer runs when it fires; SearchTextChanged sets it to Search before starting
        /// the timer.
        /// </summary>
        private Action Action;

        /// <summary>
        /// Guards the clear-and-refill of GameFPSInfos in SetFPSList.
        /// </summary>
        private readonly object lockobject = new object();
        private readonly IiGameServerClient iiGameServerClient;

        public ConfigSetFPSViewModel(IiGameServerClient iiGameServerClient)
        {
            // A Timer built with only a callback does not start until Change is called, so Action
            // is assigned before the first tick.
            Timer = new Timer(PageChangedTimerCallback);
            this.iiGameServerClient = iiGameServerClient;
        }

        /// <summary>
        /// Set after the first successful await so the recommended games are fetched once per view
        /// model, not on every load.
        /// </summary>
        private bool Inited;

        private bool _isEN;
        private List<GameFPSInfo> AllGameFPSInfos;
        private List<GameDto> HotGames;

        protected override async void OnViewLoaded()
        {
            if (!Inited)
            {
                await GetHotGames();
                Inited = true;
            }
            SearchText = "";
            SearchGameFPSInfos?.Clear();
            HotGameFPSInfos?.Clear();
            // Rebuilds the hot list from the stored catalogue, because HotGames may only be
            // available after SetFPSList already ran.
            if (AllGameFPSInfos != null)
            {
                if (HotGames != null)
                {
                    foreach (var game in HotGames)
                    {
                        // A recommended game is matched to the catalogue by process name and shown
                        // only when exactly one entry matches. Zero or two matches leave it out.
                        var r = AllGameFPSInfos.Where(a => a.process == game.GameProcess)?.ToList();
                        if (r != null && r.Count == 1)
                        {
                            HotGameFPSInfos.Add(r.First());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and calls whatever Action currently holds.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            Action();
        }

        public bool IsEN
        {
            get { return _isEN; }
            set
            {
                if (_isEN == value) return;
                _isEN = value;
                OnPropertyChanged(nameof(IsEN));
            }
        }

        /// <summary>
        /// Called by the owner before showing the view. The selected entries are copied into this
        /// model's own collection, so adding or removing here does not change the collection object
        /// passed in.
        /// </summary>
        public void SetFPSList(List<GameFPSInfo> AllGameFPSInfos, BindableCollection<GameFPSInfo> GameFPSInfos, bool IsEN)
        {
            this.IsEN = IsEN;
            SearchText = "";
            SearchGameFPSInfos?.Clear();
            this.AllGameFPSInfos = AllGameFPSInfos;

            #region 设置添加待设置帧率游戏
            lock (lockobject)
            {
                this.GameFPSInfos.Clear();
                // Null entries from the caller are dropped.
                foreach (var item in GameFPSInfos)
                {
                    if (item != null)
                    {
                        this.GameFPSInfos.Add(item);
                    }
                }
            }
            #endregion

            #region 设置热门游戏
            // Same matching as OnViewLoaded; it stays empty until HotGames has been fetched.
            HotGameFPSInfos?.Clear();
            if (AllGameFPSInfos != null)
            {
                if (HotGames != null)
                {
                    foreach (var game in HotGames)
                    {
                        var r = AllGameFPSInfos.Where(a => a.process == game.GameProcess)?.ToList();
                        if (r != null && r.Count == 1)
                        {
                            HotGameFPSInfos.Add(r.First());
                        }
                    }
                }
            }
            #endregion
        }

        private BindableCollection<GameFPSInfo> _GameFPSInfos = new BindableCollection<GameFPSInfo>();
        public BindableCollection<GameFPSInfo> GameFPSInfos
        {
            get { return _GameFPSInfos; }
            set
            {
                if (Equals(_GameFPSInfos, value))
                {
                    return;
                }

                _GameFPSInfos = value;
                OnPropertyChanged(nameof(GameFPSInfos));
            }
        }

        private BindableCollection<GameFPSInfo> _SearchGameFPSInfos = new BindableCollection<GameFPSInfo>();
        public BindableCollection<GameFPSInfo> SearchGameFPSInfos
        {
            get { return _SearchGameFPSInfos; }
            set
            {
                if (Equals(_SearchGameFPSInfos, value))
                {
                    return;
                }

                _SearchGameFPSInfos = value;
                OnPropertyChanged(nameof(SearchGameFPSInfos));
            }
        }

        private BindableCollection<GameFPSInfo> _HotGameFPSInfos = new BindableCollection<GameFPSInfo>();
        public BindableCollection<GameFPSInfo> HotGameFPSInfos
        {
            get { return _HotGameFPSInfos; }
            set
            {
                if (Equals(_HotGameFPSInfos, value))
                {
                    return;
                }

                _HotGameFPSInfos = value;
                OnPropertyChanged(nameof(HotGameFPSInfos));
            }
        }

        /// <summary>
        /// Stores the recommended games only when the response has code 0 and data. Any other reply
        /// sets HotGames to null, which leaves the hot list empty. The returned value is always
        /// null.
        /// </summary>
        public async Task<object> GetHotGames()
        {
            ResponseInfo<List<GameDto>> hotGames = await iiGameServerClient.GetRecGames();
            if (hotGames != null && hotGames.Code == 0 && hotGames.Data != null)
            {
                HotGames = hotGames.Data;
            }
            else
            {
                HotGames = null;
            }
            return null;
        }

        private string _SearchText = "";
        public string SearchText
        {
            get { return _SearchText; }
            set
            {
                if (string.Equals(_SearchText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _SearchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        /// <summary>
        /// Debounces typing. Each call pushes the one-shot timer back to 500 ms with no repeat, so
        /// a quick burst of keystrokes runs Search once, 500 ms after the last change.
        /// </summary>
        public void SearchTextChanged()
        {
            Action = Search;
            //重启定时器
            if (Timer != null)
                Timer.Change(500, -1);
        }

        private bool _IsNullSearchGameFPS = false;
        public bool IsNullSearchGameFPS
        {
            get { return _IsNullSearchGameFPS; }
            set
            {
                if (_IsNullSearchGameFPS == value) return;
                _IsNullSearchGameFPS = value;
                OnPropertyChanged(nameof(IsNullSearchGameFPS));
            }
        }

        /// <summary>
        /// Matches the trimmed text against the English or Chinese name with a case-sensitive
        /// substring test, and shows at most six results.
        /// </summary>
        private void Search()
        {
            IsNullSearchGameFPS = false;
            List<GameFPSInfo> Games = null;

            if (!string.IsNullOrEmpty(SearchText))
            {
                Games = AllGameFPSInfos.Where(a => a.enname.Contains(SearchText.Trim()) || a.cnname.Contains(SearchText.Trim())).ToList();
            }
            else
            {
                // Empty text clears the results and leaves the "not found" flag false, so no
                // message appears for an empty box.
                SearchGameFPSInfos.Clear();
                return;
            }
            SearchGameFPSInfos.Clear();
            if (Games != null && Games.Count > 0)
            {
                foreach (var item in Games)
                {
                    // Stops once six results are shown. For example, ten matches display only the
                    // first six in catalogue order.
                    if (SearchGameFPSInfos.Count >= 6)
                        return;
                    SearchGameFPSInfos.Add(item);
                }
            }
            else
            {
                //搜索内容为空 显示查找不到
                IsNullSearchGameFPS = true;
            }
        }

        /// <summary>
        /// Adds the hot entry whose Chinese or English name equals the given text. Nothing is added
        /// once six games are already chosen.
        /// </summary>
        public void AddHotFPSToGameFPSInfos(string cnname)
        {
            if (GameFPSInfos.Count >= 6) return;
            var temp = HotGameFPSInfos.Where(g => g.cnname == cnname || g.enname == cnname).ToList();
            if (temp != null && temp.Count > 0)
            {
                foreach (var item in temp)
                {
                    // Skips an entry whose Chinese name already appears as the Chinese or English
                    // name of a chosen game, so the same game is not added twice.
                    if (item != null && GameFPSInfos.Where(g => g?.cnname == item?.cnname || g?.enname == item?.cnname).ToList().Count == 0)
                        GameFPSInfos.Add(item);
                }
            }
        }

        /// <summary>
        /// Same as AddHotFPSToGameFPSInfos, but takes the entry from the current search results.
        /// </summary>
        public void AddFPSToGameFPSInfos(string cnname)
        {
            if (GameFPSInfos.Count >= 6) return;
            var temp = SearchGameFPSInfos.Where(g => g.cnname == cnname || g.enname == cnname).ToList();
            if (temp != null && temp.Count > 0)
            {
                foreach (var item in temp)
                {
                    if (GameFPSInfos.Where(g => g.cnname == item.cnname || g.enname == item.cnname).ToList().Count == 0)
                        GameFPSInfos.Add(item);
                }
            }
        }

        private GameFPSInfo _SelectedGameFPSInfo;
        public GameFPSInfo SelectedGameFPSInfo
        {
            get { return _SelectedGameFPSInfo; }
            set
            {
                if (Equals(_SelectedGameFPSInfo, value))
                {
                    return;
                }

                _SelectedGameFPSInfo = value;
                OnPropertyChanged(nameof(SelectedGameFPSInfo));
            }
        }

        /// <summary>
        /// Selecting an entry in the chosen list acts as a remove. The Contains check ignores
        /// selections that are not in the list.
        /// </summary>
        public void FPSSelectionChanged()
        {
            if (SelectedGameFPSInfo != null && GameFPSInfos.Contains(SelectedGameFPSInfo))
                GameFPSInfos.Remove(SelectedGameFPSInfo);
        }

        /// <summary>
        /// Hides the window instead of closing it, so the same view can be shown again with its
        /// state kept.
        /// </summary>
        public void Close()
        {
            if (View != null)
            {
                ((System.Windows.Window)View).Hide();
            }
        }

        /// <summary>
        /// Set by the owner so it can read GameFPSInfos once editing is confirmed.
        /// </summary>
        public Action ExitEdit;
        public void Confirm()
        {
            // Invoked before hiding so the owner receives the choice while the view is still open.
            ExitEdit?.Invoke();
            if (View != null)
            {
                ((System.Windows.Window)View).Hide();
            }
        }
    }
}
