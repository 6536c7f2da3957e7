/*
 * Describes one daily task as returned to the app: its id, type, title, description, reward amount
 * and description, sort rank and creation time, plus three per-user flags. IsGet, IsPerform and
 * IsGetAward are set separately, and nothing in this type ties one flag to another.
 */
using System;

namespace torveNex.Web.nordeTiaServer.Dtos
{
    public class DailyTaskOut
    {
        public string Id { get; set; }

        /// <summary>
        /// 任务类型
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 任务标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 任务描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 奖励数量
        /// </summary>
        public int RewardNum { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatedTime { get; set; }

        /// <summary>
        /// 奖励描述
        /// </summary>
        public string RewardDescription { get; set; }


        /// <summary>
        /// 是否领取(true 已领取+false 未领取)
        /// </summary>
        public bool IsGet { get; set; }

        /// <summary>
        /// 是否执行(true 已执行+false 未执行)
        /// </summary>
        public bool IsPerform { get; set; }

        /// <summary>
        /// 是否领取奖励 (true 已领取奖励+false 未领取奖励)
        /// </summary>
        public bool IsGetAward { get; set; }
    }
}
