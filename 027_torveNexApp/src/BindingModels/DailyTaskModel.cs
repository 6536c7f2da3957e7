/*
 * One daily task on the daily task page: what it asks, what it gives (RewardNum lottery draws),
 * and the user's state of it (IsPerform done, IsGetAward reward taken).
 */
using System;

namespace torveNex.App.BindingModels
{
    public class DailyTaskModel
    {
        public DailyTaskModel(string id, int type, string title, string description, int sort, DateTime createdTime
            , string rewardDescription, bool isGet, bool isPerform, bool isGetAward, int rewardNum)
        {
            Id = id;
            Type = type;
            Title = title;
            Description = description;
            Sort = sort;
            CreatedTime = createdTime;
            RewardDescription = rewardDescription;
            IsGet = isGet;
            IsPerform = isPerform;
            IsGetAward = isGetAward;
            RewardNum = rewardNum;
        }

        public string Id { get; }
        public int Type { get; }
        public string Title { get; }
        public string Description { get; }
        public int Sort { get; }
        public DateTime CreatedTime { get; }
        public string RewardDescription { get; }
        public bool IsGet { get; }
        public bool IsPerform { get; }
        public bool IsGetAward { get; }
        public int RewardNum { get; }
        /// <summary>Done and its reward not yet taken: the reward button is enabled</summary>
        public bool CanGetAward => IsPerform && !IsGetAward;
    }
}
