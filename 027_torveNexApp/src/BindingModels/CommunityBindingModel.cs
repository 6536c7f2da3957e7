using Stylet;
using System.Windows;

namespace torveNex.App.BindingModels
{
    /// <summary>
    /// 公告类型枚举
    /// </summary>
    public enum NoticeTypeEnum
    {
        /// <summary>
        /// 系统维护
        /// </summary>
        SystemMaintenance = 1,
        /// <summary>
        /// 活动通知
        /// </summary>
        EventNotification = 2,
        /// <summary>
        /// 重要通知
        /// </summary>
        ImportantNotice = 3,
        /// <summary>
        /// 其他通知
        /// </summary>
        OtherNotice = 4
    }

    /// <summary>
    /// 公告播放类型枚举
    /// </summary>
    public enum NoticePlayTypeEnum
    {
        /// <summary>
        /// 仅播放一次
        /// </summary>
        PlayOnceOnly = 1,
        /// <summary>
        /// 每小时播放
        /// </summary>
        HourlyPlay = 2,
        /// <summary>
        /// 每日播报
        /// </summary>
        DailyBroadcast = 3
    }

    /// <summary>
    /// 帖子标签枚举
    /// </summary>
    public enum PostTagEnum
    {
        /// <summary>
        /// Zero means no tag, so an unset value reads as untagged.
        /// </summary>
        无 = 0,
        置顶 = 1,
        特殊 = 2,
        推荐 = 3,
        官方 = 4,
        火热 = 5,
        活动 = 6,
        精华 = 7
    }
}
