namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// DrawResult入参
    /// </summary>
    public class DrawDto
    {
        /// <summary>
        /// 图片生成任务Id
        /// </summary>
        public string TaskId { get; set; }
    }
}
