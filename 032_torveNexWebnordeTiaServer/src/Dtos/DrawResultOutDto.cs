using System;

namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// DrawResult出参
    /// </summary>
    public class DrawResultOutDto
    {
        /// <summary>
        /// 列表Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 图片生成任务Id
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// 缩略图
        /// </summary>
        public string Thumbnail { get; set; }

        /// <summary>
        /// 图片唯一Id
        /// </summary>
        public string ImageId { get; set; }

        /// <summary>
        /// 图片收缩比例
        /// </summary>
        public string Scale { get; set; }

        /// <summary>
        /// 图片能配置后续按钮
        /// </summary>
        public string AbleActions { get; set; }

        /// <summary>
        /// 失败原因
        /// </summary>
        public string FailReason { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 预估处理时间(单位秒)
        /// </summary>
        public int Loading { get; set; }

    }
}
