using System;

namespace torveNex.Web.nordeTiaServer.Dtos.IntelligentControl
{
    /// <summary>
    /// 链接码出参
    /// </summary>
    public class LinkCodeOut
    {
        /// <summary>
        /// 链接码
        /// </summary>
        public string LinkCode { get; set; }

        /// <summary>
        /// 链接码二维码图片
        /// </summary>
        public string LinkQrCodeBase64String { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
    }
}
