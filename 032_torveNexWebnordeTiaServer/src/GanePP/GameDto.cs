/*
 * Describes one game in the server's list: its names, the process and window name used to
 * recognise it, a logo, maximum, minimum and mean FPS, and two sort fields. The FPS figures are
 * strings, so any arithmetic on them needs parsing first.
 */
namespace torveNex.Web.nordeTiaServer.GanePP
{
    public class GameDto
    {
        /// <summary>
        /// 游戏名称
        /// </summary>
        public string GameName { get; set; }
        /// <summary>
        /// 游戏英文名称
        /// </summary>
        public string GameNameEn { get; set; }
        /// <summary>
        /// 游戏进程
        /// </summary>
        public string GameProcess { get; set; }
        /// <summary>
        /// 窗口名称
        /// </summary>
        public string WindowName { get; set; }
        /// <summary>
        /// 游戏Logo
        /// </summary>
        public string Logo { get; set; }
        /// <summary>
        /// FPS-MAX
        /// </summary>
        public string FPSMax { get; set; }
        /// <summary>
        /// FPS-MIN
        /// </summary>
        public string FPSMin { get; set; }
        /// <summary>
        /// FPS-MEAN
        /// </summary>
        public string FPSMean { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 排序值
        /// </summary>
        public int SortLevel { get; set; }
    }
}
