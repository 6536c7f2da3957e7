namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 成就兑换码
    /// </summary>
    public class AchievementCodeDto
    {
        /// <summary>
        /// 成就ID
        /// </summary> 
        public int ClassNo { get; set; }

        /// <summary>
        /// 成就类型
        /// </summary>
        public string AchievementType { get; set; }

        /// <summary>
        /// 成就兑换码
        /// </summary>
        public string AchievementCode { get; set; }

        /// <summary>
        /// 成就任务名称
        /// </summary>
        public string TradeName { get; set; }

        /// <summary>
        /// 详情（多个）
        /// </summary>
        public string Detail { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

    }
}
