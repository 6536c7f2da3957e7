/*
 * Records one game session for a user: the player, the game and its process, the start and end
 * times, the hardware it ran on and the measured performance report. Duration is not stored; it is
 * EndTime minus StartTime, so a start one and a half hours before the end gives 90 minutes.
 */
using System;

namespace torveNex.Web.nordeTiaServer.Dtos
{
    public class UserGameDto
    {
        /// <summary>
        /// 用户id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 用户昵称
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// 游戏名称
        /// </summary>
        public string GameName { get; set; }

        /// <summary>
        /// 游戏进程名
        /// </summary>
        public string GameProcess { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 游戏硬件配置
        /// </summary>
        public UserGameHardwareConfigDto UserGameHardwareConfig { get; set; }

        /// <summary>
        /// 游戏影响报告
        /// </summary>
        public UserGameReportDto UserGameReport { get; set; }
    }
}
