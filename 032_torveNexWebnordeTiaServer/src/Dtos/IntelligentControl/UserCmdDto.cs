using System;

namespace torveNex.Web.nordeTiaServer.Dtos.IntelligentControl
{
    /// <summary>
    /// 用户指令出参
    /// </summary>
    public class UserCmdDto
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 指令
        /// </summary>
        public int Cmd { get; set; }

        /// <summary>
        /// 开关状态
        /// </summary>
        public int SwitchState { get; set; }

        /// <summary>
        /// 是否已执行
        /// </summary>
        public bool IsExecute { get; set; }

        /// <summary>
        /// 执行时间
        /// </summary>
        public DateTime? ExecuteTime { get; set; }

        /// <summary>
        /// 各APP执行进度
        /// </summary>
        public string AppProgress { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 指令时间
        /// </summary>
        public DateTime SendTime { get; set; }

        /// <summary>
        /// 路由Mac
        /// </summary>
        public string MacAddress { get; set; }
    }
}
