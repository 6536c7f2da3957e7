using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.GanePP;
using Stylet;

namespace torveNex.App.ViewModels.GameField
{
    /// <summary>
    /// The game field's frame-rate tab: the server's game catalogue with each game's maximum,
    /// minimum and mean frame rate, the recommended games marked, filtered by a search text.
    /// </summary>
    public class GameFPSViewModel : Screen
    {
        private readonly IiGameServerClient iiGameServerClient;
        private readonly ILanguageManager languageManager;
        private List<GameFPSInfo> allGameFPSInfos;

        public GameFPSViewModel(IiGameServerClient iiGameServerClient, ILanguageManager languageManager)
        {
            this.iiGameServerClient = iiGameServerClient;
            this.languageManager = languageManager;
        }

        private BindableCollection<GameFPSInfo> _GameFPSInfos = new BindableCollection<GameFPSInfo>();
        public BindableCollection<GameFPSInfo> GameFPSInfos
        {
            get { return _GameFPSInfos; }
            set
            {
                if (Equals(_GameFPSInfos, value)) return;
                _GameFPSInfos = value;
                OnPropertyChanged(nameof(GameFPSInfos));
            }
        }

        private string _SearchText = "";
        public string SearchText
        {
            get { return _SearchText; }
            set
            {
                if (string.Equals(_SearchText, value, StringComparison.Ordinal)) return;
                _SearchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        private bool _IsEN;
        public bool IsEN
        {
            get { return _IsEN; }
            set
            {
                if (_IsEN == value) return;
                _IsEN = value;
                OnPropertyChanged(nameof(IsEN));
            }
        }

        private bool _Loading;
        public bool Loading
        {
            get { return _Loading; }
            set
            {
                if (_Loading == value) return;
                _Loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }

        private bool _IsNullSearchGameFPS;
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

        protected override async void OnViewLoaded()
        {
            base.OnViewLoaded();
            IsEN = languageManager.CurrentLanguage == "en";
            // The catalogue is fetched until one fetch succeeds.
            if (allGameFPSInfos == null)
            {
                Loading = true;
                allGameFPSInfos = await LoadGameFPSInfos(iiGameServerClient, true);
                Loading = false;
            }
            Search();
        }

        /// <summary>
        /// The server's game catalogue as frame-rate entries, null when it cannot be had; with
        /// markHot, the recommended games are marked as the hottest.
        /// </summary>
        public static async Task<List<GameFPSInfo>> LoadGameFPSInfos(IiGameServerClient iiGameServerClient, bool markHot)
        {
            ResponseInfo<List<GameDto>> games = await iiGameServerClient.GetCheckGameList();
            if (games == null || games.Code != 0 || games.Data == null)
            {
                return null;
            }
            HashSet<string> hot = new HashSet<string>();
            if (markHot)
            {
                ResponseInfo<List<GameDto>> recGames = await iiGameServerClient.GetRecGames();
                if (recGames != null && recGames.Code == 0 && recGames.Data != null)
                {
                    hot.UnionWith(recGames.Data.Select(g => g.GameProcess));
                }
            }
            return games.Data.Select(g => new GameFPSInfo
            {
                cnname = g.GameName,
                enname = g.GameNameEn,
                process = g.GameProcess,
                forecast_fps = g.FPSMean,
                forecast_min_fps = g.FPSMin,
                forecast_max_fps = g.FPSMax,
                IsHottest = hot.Contains(g.GameProcess)
            }).ToList();
        }

        /// <summary>
        /// Shows the games whose Chinese or English name holds the trimmed text (all with no text).
        /// </summary>
        public void Search()
        {
            GameFPSInfos.Clear();
            if (allGameFPSInfos == null)
            {
                return;
            }
            string text = (SearchText ?? "").Trim();
            GameFPSInfos.AddRange(allGameFPSInfos.Where(g => text.Length == 0
                || (g.cnname ?? "").Contains(text) || (g.enname ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0));
            IsNullSearchGameFPS = GameFPSInfos.Count == 0;
        }
    }
}
