/*
 * Holds one advertisement as the app receives it: title, picture, two link targets with
 * InternalLinkType choosing how InternalLink opens, a display rank in Sort, an optional stay time
 * and a click count. It has no behaviour; ordering, timing and link handling are left to the code
 * that reads these fields.
 */
namespace torveNex.Web.nordeTiaServer.Entity
{
    public class AdvertisingDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 官方渠道链接
        /// </summary>
        public string AdjustLink { get; set; }
        /// <summary>
        /// 内部链接
        /// </summary>
        public string InternalLink { get; set; }
        /// <summary>
        /// 图片
        /// </summary>
        public string Picture { get; set; }
        /// <summary>
        /// 排序（先按照排序正序，再按照创建时间倒序）
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 广告停留时间（不为0时启用，单位：秒）
        /// </summary>
        public int StayTime { get; set; }
        /// <summary>
        /// 广告点击次数
        /// </summary>
        public int Clicks { get; set; }
        /// <summary>
        /// 内部链接类型：0为内部链接；1为外部游览器打开
        /// </summary>
        public int InternalLinkType { get; set; }
    }
}
