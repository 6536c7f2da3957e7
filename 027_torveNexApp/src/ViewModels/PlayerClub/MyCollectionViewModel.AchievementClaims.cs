/*
 * The collection page's matching of the loaded achievements with the claims this machine's
 * products give (ConstConfig.AchievementInfos): a task a claim matches gets the claim's serial
 * number, so its unlock button can redeem it, and each claim is offered to the server
 * (LoadEquipment(AchievementInfo)). Then each achievement counts its tasks, the unlocked ones and
 * the claimable ones (its red dot), and the first achievement is selected.
 */
using System.Linq;
using Stylet;

namespace torveNex.App.ViewModels.PlayerClub
{
    public partial class MyCollectionViewModel
    {
        private void LoadEquipment()
        {
            var achievementInfos = ConstConfig.AchievementInfos.ToList();
            AchievementCount = 0;
            foreach (var achievement in UserFavoriteAchievementDtos)
            {
                var tasks = achievement.UserFavoriteTask ?? new System.Collections.Generic.List<Web.nordeTiaServer.User.UserFavoriteTaskDto>();
                foreach (var task in tasks)
                {
                    var claim = achievementInfos.FirstOrDefault(a => a.ClassNo == achievement.ClassNo && a.Type == task.Type && a.Detail == task.Detail
                        && string.Equals(a.TradeName, task.TradeName, System.StringComparison.OrdinalIgnoreCase));
                    if (claim != null)
                    {
                        task.SNCode = claim.SNCode;
                    }
                }
                achievement.TaskCount = tasks.Count;
                achievement.AccomplishFavoriteTaskQty = tasks.Count(t => t.IsUnlock);
                achievement.Proportion = tasks.Count == 0 ? 0 : (double)achievement.AccomplishFavoriteTaskQty / tasks.Count;
                achievement.IsComplete = tasks.Count > 0 && achievement.AccomplishFavoriteTaskQty == tasks.Count;
                achievement.UnclaimedTask = tasks.Count(t => !t.IsUnlock && !string.IsNullOrEmpty(t.SNCode));
                AchievementCount += achievement.UnclaimedTask;
            }
            foreach (var claim in achievementInfos)
            {
                LoadEquipment(claim);
            }
            Execute.OnUIThread(() =>
            {
                if (SelectedUserFavoriteAchievementDto == null || !UserFavoriteAchievementDtos.Contains(SelectedUserFavoriteAchievementDto))
                {
                    SelectedUserFavoriteAchievementDto = UserFavoriteAchievementDtos.FirstOrDefault();
                }
                AchievementSelectionChanged();
            });
        }
    }
}
