/*
 * Describes one task inside a favorite achievement, with server fields plus fields used only by
 * the app. IsUnlock is a local flag that is translated into a TaskStatu value when it is set.
 * TaskStatu and UnlockTime go through UpdateProper, which raises PropertyChanged with the
 * property's name only when the stored value changes. All other properties are plain
 * auto-properties, so a bound view refreshes in place only for status and unlock time.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace torveNex.Web.nordeTiaServer.User
{
    /// <summary>
    /// 用户收藏任务实体
    /// </summary>
    public class UserFavoriteTaskDto : INotifyPropertyChanged
    {
        #region 属性
        /// <summary>
        /// 收藏夹任务ID
        /// </summary>
        public string FavoriteTaskId { get; set; }
        /// <summary>
        /// 任务类型
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 解锁静态码
        /// </summary>
        public string TradeName { get; set; }
        /// <summary>
        /// 详情（多个）
        /// </summary>
        public string Detail { get; set; }
        /// <summary>
        /// 成就任务名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 成就任务名称描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 激活成就奖励（积分）
        /// </summary>
        public int Reward { get; set; }
        /// <summary>
        /// 图标
        /// </summary>
        public string Icon { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 是否完成静态码(app本地使用)
        /// </summary>
        public bool IsUnlock
        {
            get => isUnlock;
            set
            {
                // The flag is stored without notification; listeners learn of the change only
                // through the TaskStatu update below.
                isUnlock = value;
                // true maps to TaskStatu.Completed and false to TaskStatu.Unclaimed, so setting the
                // flag always overwrites any status assigned earlier.
                if (isUnlock)
                {
                    TaskStatu = torveNex.Web.nordeTiaServer.User.TaskStatu.Completed;
                }
                else
                {
                    TaskStatu = torveNex.Web.nordeTiaServer.User.TaskStatu.Unclaimed;
                }
            }
        }
        /// <summary>
        /// 任务状态
        /// </summary>
        public TaskStatu TaskStatu
        {
            // Assigning TaskStatu directly leaves isUnlock untouched, so IsUnlock reports only the
            // last value given to it, not the current status.
            get => taskStatu;
            set => UpdateProper(ref taskStatu, value);
        }
        /// <summary>
        /// 任务解锁时间
        /// </summary>
        public string UnlockTime
        {
            // The time is kept as a string, and UpdateProper compares strings ordinally, so "2"
            // and "02" count as different values and both notify.
            get => unlockTime;
            set => UpdateProper(ref unlockTime, value);
        }
        /// <summary>
        /// SN码（仅限静态sn码类型）
        /// </summary>
        public string SNCode { get; set; }
        #endregion

        #region 属性定制--为刷新成就任务下的小红点
        //是否解锁(领取激活成就)
        bool isUnlock;
        //任务状态
        TaskStatu taskStatu;
        //任务解锁时间
        string unlockTime;
        //用于刷新UI控件的数据绑定(局部刷新)
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Same helper as in the achievement class: CallerMemberName supplies the caller's name,
        /// e.g. "UnlockTime" when it is called from that setter.
        /// </summary>
        protected void UpdateProper<T>(ref T properValue, T newValue, [CallerMemberName] string properName = "")
        {
            // An unchanged value returns early, so assigning TaskStatu the status it already holds
            // raises no event.
            if (Equals(properValue, newValue))
            {
                return;
            }

            properValue = newValue;
            // The null-conditional call skips raising the event when no handler is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(properName));
        }
        #endregion

        #region 扩展属性
        //产品名称
        public string ProductName { get; set; }

        /// <summary>
        /// 类型(1:主动成就，2:被动成就，3:特别成就)
        /// </summary>
        public int ProductType { get; set; }

        //sn码是否领取成就
        public bool AchievementExchangeStatus { get; set; }

        /// <summary>
        /// 头像框
        /// </summary>
        public string AwardFrame { get; set; }

        /// <summary>
        /// 领取该任务奖励的虚拟积分
        /// </summary>
        public int AwardPoint { get; set; }

        /// <summary>
        /// 领取该任务的奖励经验
        /// </summary>
        public int AwardExp { get; set; }

        /// <summary>
        /// 是否显示VIP二维码(任务为“绑定VIP”或“VIP专业版”时生效)
        /// </summary>
        public bool IsShowVipQrCode { get; set; }

        /// <summary>
        /// VIP二维码(任务为“绑定VIP”或“VIP专业版”时生效)
        /// </summary>
        public string FlgQrCode { get; set; }
        #endregion
    }
}
