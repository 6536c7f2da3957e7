namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 查询成就兑换码
    /// </summary>
    public class AchievementCodeSearchDto
    {
        /// <summary>
        /// 成就兑换码
        /// </summary>
        public string AchievementCode { get; set; }
    }
}
