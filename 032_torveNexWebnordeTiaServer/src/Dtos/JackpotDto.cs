using System;

namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 壁纸碎片DTO
    /// </summary>
    public class JackpotDto
    {
        /// <summary>
        /// 数据ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 标识
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 奖品类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 奖励碎片
        /// </summary>
        public string AwardChip { get; set; }
        /// <summary>
        /// 头像框
        /// </summary>
        public string AvatarFrame { get; set; }
        /// <summary>
        /// 奖励积分
        /// </summary>
        public int AwardPoint { get; set; }
        /// <summary>
        /// 奖励经验
        /// </summary>
        public int AwardExp { get; set; }
        /// <summary>
        /// 等级
        /// </summary>
        public int Grade { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 是否重复抽取
        /// </summary>
        public bool IsRepeatExtract { get; set; }
        /// <summary>
        /// 抽取概率
        /// </summary>
        public int LotteryProb { get; set; }
    }
}
