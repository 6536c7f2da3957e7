namespace torveNex.Web.nordeTiaServer.Dtos.BBS
{
    /// <summary>
    /// 模块
    /// </summary>
    public class ModuleDto
    {
        /// <summary>
        /// 数据ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 模块名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 是否限制发言
        /// </summary>
        public bool IsLimitSpeech { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public string Sort { get; set; }

    }
}
