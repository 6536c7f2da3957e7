/*
 * Holds one achievement in the user's favorites with its task list, and raises PropertyChanged so
 * a bound UI can refresh single fields. The identity and text properties are plain auto-properties
 * and never notify. The other properties go through UpdateProper, which stores the value and
 * raises the event only when the value really changes. Setting UnclaimedTask drives Visibility,
 * the red-dot flag, so callers set the count and the flag follows.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace torveNex.Web.nordeTiaServer.User
{
    /// <summary>
    /// 用户收藏成就实体
    /// </summary>
    public class UserFavoriteAchievementDto : INotifyPropertyChanged
    {
        #region 属性
        /// <summary>
        /// 成就ID
        /// </summary>
        public int ClassNo { get; set; }
        /// <summary>
        /// 成就名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 成就描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 图标
        /// </summary>
        public string Icon { get; set; }
        /// <summary>
        /// 已完成任务
        /// </summary>
        public int AccomplishFavoriteTaskQty
        {
            get => accomplishFavoriteTaskQty;
            set => UpdateProper(ref accomplishFavoriteTaskQty, value);
        }
        /// <summary>
        /// 类型(1:主动成就，2:被动成就，3:特别成就)
        /// </summary>
        public int ProductType { get; set; }

        /// <summary>
        /// 未领取任务数量（小红点）
        /// </summary>
        public int UnclaimedTask
        {
            get => unclaimedTask;
            set
            {
                // The count is stored without any notification; listeners only hear about the
                // Visibility change that follows.
                unclaimedTask = value;
                // Any positive count turns the dot on: 3 gives true, while 0 or a negative count
                // gives false.
                if (unclaimedTask > 0)
                {
                    Visibility = true;
                }
                else
                {
                    Visibility = false;
                }
            }
        }
        /// <summary>
        /// 是否开启小红点
        /// </summary>
        public bool Visibility
        {
            get => visibility;
            set => UpdateProper(ref visibility, value);
        }
        /// <summary>
        /// 任务数量
        /// </summary>
        public int TaskCount
        {
            get => taskCount;
            set => UpdateProper(ref taskCount, value);
        }
        /// <summary>
        /// 成就任务完成比例
        /// </summary>
        public double Proportion
        {
            get => proportion;
            set => UpdateProper(ref proportion, value);
        }
        /// <summary>
        /// 是否已完成
        /// </summary>
        public bool IsComplete
        {
            get => isComplete;
            set => UpdateProper(ref isComplete, value);
        }
        /// <summary>
        /// 成就任务明细
        /// </summary>
        public List<UserFavoriteTaskDto> UserFavoriteTask
        {
            get => userFavoriteTask;
            // List<T> uses reference equality, so assigning the same list instance again raises no
            // event, even after its items change; only a different instance notifies.
            set => UpdateProper(ref userFavoriteTask, value);
        }
        #endregion

        #region 属性定制--为刷新成就任务下的小红点
        int accomplishFavoriteTaskQty;
        //未领取任务数量
        int unclaimedTask;
        //是否开启小红点
        bool visibility;
        //任务数量
        int taskCount;
        // 任务完成占比
        double proportion;
        // 是否完成
        bool isComplete;
        //收藏任务集合
        List<UserFavoriteTaskDto> userFavoriteTask;
        //用于刷新UI控件的数据绑定(局部刷新)
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills properName, so a call from inside the TaskCount setter reports
        /// "TaskCount".
        /// </summary>
        protected void UpdateProper<T>(ref T properValue, T newValue, [CallerMemberName] string properName = "")
        {
            // Equals(object, object) handles null on either side and compares the boxed values, so
            // setting Proportion from 0.5 to 0.5 returns here without an event.
            if (Equals(properValue, newValue))
            {
                return;
            }

            // The field is written before the event so handlers that read the property already see
            // the new value.
            properValue = newValue;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(properName));
        }
        #endregion
    }
}
