using System;

namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 游戏采集配置
    /// </summary>
    public class GameGatherDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 游戏中文名
        /// </summary>
        public string Game { get; set; }
        /// <summary>
        /// 游戏英文名
        /// </summary>
        public string GameEn { get; set; }
        /// <summary>
        /// 游戏进程
        /// </summary>
        public string GameProcess { get; set; }
        /// <summary>
        /// 窗口名称
        /// </summary>
        public string WindowName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreatedTime { get; set; }
    }
}
