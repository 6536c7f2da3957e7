/*
 * Holds one game's forecast frame rates from the FPS lookup, plus two app-side badge flags. Only
 * IsHottest and IsNew notify, through UpdateProper, which raises PropertyChanged just when the
 * value really changes. The lowercase name, process and forecast fields are plain auto-properties,
 * and the forecasts are strings.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace torveNex.Web.nordeTiaServer.GanePP
{
    public class GameFPSInfo : INotifyPropertyChanged
    {
        bool isHottest;

        bool isNew;

        /// <summary>
        /// CallerMemberName fills properName, so the IsNew setter reports "IsNew"; assigning an
        /// equal bool returns before any event.
        /// </summary>
        protected void UpdateProper<T>(ref T properValue, T newValue, [CallerMemberName] string properName = "")
        {
            if (Equals(properValue, newValue))
            {
                return;
            }

            properValue = newValue;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(properName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 游戏中文名
        /// </summary>
        public string cnname { get; set; }
        /// <summary>
        /// 游戏英文名
        /// </summary>
        public string enname { get; set; }
        /// <summary>
        /// 进程
        /// </summary>
        public string process { get; set; }
        /// <summary>
        /// 预计平均FPS
        /// </summary>
        public string forecast_fps { get; set; }
        /// <summary>
        /// 预计最小FPS
        /// </summary>
        public string forecast_min_fps { get; set; }
        /// <summary>
        /// 预计最大FPS
        /// </summary>
        public string forecast_max_fps { get; set; }
        /// <summary>
        /// 是否爆火游戏
        /// </summary>
        public bool IsHottest
        {
            get => isHottest;
            set => UpdateProper(ref isHottest, value);
        }
        /// <summary>
        /// 是否为新游戏
        /// </summary>
        public bool IsNew
        {
            get => isNew;
            set => UpdateProper(ref isNew, value);
        }
    }
}
