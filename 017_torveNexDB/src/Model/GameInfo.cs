using FreeSql.DataAnnotations;
using System;
using System.Collections.Generic;

namespace torveNex.DB.Model
{
    /// <summary>
    /// 游戏基础数据详细
    /// </summary>
    [Table(DisableSyncStructure = true)]
    public class GameDetailedInfo
    {
        /// <summary>
        /// 游戏表
        /// </summary>
        public GameInfo GameInfo { get; set; }
        /// <summary>
        /// 游戏测试报告
        /// </summary>
        public GameReportInfo GameReportInfo { get; set; }
        /// <summary>
        /// 游戏运行数据表
        /// </summary>
        public List<GameDataInfo> GameDataInfos { get; set; }
        /// <summary>
        /// 游戏硬件数据
        /// </summary>
        public HardwareConfigInfo HardwareConfigInfo { get; set; }
        /// <summary>
        /// 这个是邮箱发送的时候，选中的勾x
        /// </summary>
        public bool IsChecked { get; set; }
    }
    /// <summary>
    /// A wrapper around a single date, used for the list of days that have recorded sessions.
    /// </summary>
    public class DataTimeInfo
    {
        public DateTime DateTime { get; set; }
    }

    /// <summary>
    /// Flags that report a game starting or closing through GameStateInfoCallBackFunc.
    /// </summary>
    public class GameStateInfo
    {
        public bool StartGame { get; set; }
        public bool CloseGame { get; set; }
    }

    /// <summary>
    /// 游戏基础数据
    /// </summary>
    public class GameInfo
    {
        /// <summary>
        /// 游戏ID
        /// </summary>
        [Column(IsPrimary = true, IsNullable = false)]
        public string GameId { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// 游戏名称
        /// </summary>
        public string GameName { get; set; }
        /// <summary>
        /// 游戏Logo
        /// </summary>
        public string GameLogo { get; set; }
        /// <summary>
        /// 游戏进程
        /// </summary>
        public string GameProcess { get; set; }
        /// <summary>
        /// 游戏开始时间
        /// </summary> 
        public string CreateTime { get; set; }
        /// <summary>
        /// 游戏结束时间
        /// </summary> 
        public string EndTime { get; set; }
        /// <summary>
        /// 游戏测试日期
        /// </summary> 
        [Column(IsIgnore = true)]
        public string DateTime { get; set; }
        /// <summary>
        /// 游戏视觉增强方案
        /// </summary> 
        public bool IridescencePlan { get; set; }

    }
}
