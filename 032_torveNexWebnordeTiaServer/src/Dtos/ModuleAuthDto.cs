namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 模块授权信息
    /// </summary>
    public class ModuleAuthDto
    {
        /// <summary>
        /// 是否禁发言
        /// </summary>
        public bool IsPosted { get; set; }

        /// <summary>
        /// 是否禁回复
        /// </summary>
        public bool IsSpeech { get; set; }

    }
}
