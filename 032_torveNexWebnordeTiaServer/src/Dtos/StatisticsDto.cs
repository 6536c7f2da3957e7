using System;
using System.ComponentModel.DataAnnotations;

namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 账户统计
    /// </summary>
    public class StatisticsDto
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        [Required]
        public string UserId { get; set; } = "";
        /// <summary>
        /// 统计动作
        /// </summary>
        [Required]
        public StatisticsActionEnum Action { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
