namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// DrawV2输出模型
    /// </summary>
    public class DrawV2Out
    {
        /// <summary>
        /// 生成图片
        /// </summary>
        public string ResultImage { get; set; }
    }
}
