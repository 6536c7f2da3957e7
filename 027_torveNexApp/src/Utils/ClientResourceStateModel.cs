using torveNex.App.EventMessages;
using System;

namespace torveNex.App.Utils
{
    /// <summary>
    /// 客户端资源状态
    /// </summary>
    [Serializable]
    public class ClientResourceStateModel
    {
        /// <summary>
        /// 客户端事件消息
        /// </summary>
        public ClientResOutEventMessage EventMessage { get; set; }

        /// <summary>
        /// 依赖环境类型
        /// </summary>
        public ClientResourceEnum ResType { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// 是否需要检查
        /// </summary>
        public bool NeedCheck { get; set; }

        /// <summary>
        /// 资源路径
        /// </summary>
        public string LocalURI { get; set; }

        /// <summary>
        /// 是否存在
        /// </summary>
        public bool Exist { get; set; }

        /// <summary>
        /// 下载地址
        /// </summary>
        public string DownloadURL { get; set; }

        /// <summary>
        /// 依赖的依赖名称
        /// </summary>
        public string ResName { get; set; }
    }
}
