/*
 * The forum's reply page: the notices of replies and likes on the user's posts (MyRemindViewModel,
 * whose view it shows), with the count of new replies the forum passes in SetRemind. The forum
 * opens the post of SelectedUserReplyRemindViewModel on SkipClick.
 */
using Stylet;
using torveNex.App.BindingModels;
using torveNex.Web.nordeTiaServer;

namespace torveNex.App.ViewModels.PlayerClub.Forum
{
    public class ReplyViewModel : MyRemindViewModel
    {
        public ReplyViewModel(IiGameServerClient iiGameServerClient, IWindowManager windowManager) : base(iiGameServerClient, windowManager)
        {
        }

        public UserRemindListModel SelectedUserReplyRemindViewModel => SelectedUserRemindListModel;

        private string remind;
        public string Remind { get => remind; set => SetAndNotify(ref remind, value); }

        private bool isRemindEnabled;
        public bool IsRemindEnabled { get => isRemindEnabled; set => SetAndNotify(ref isRemindEnabled, value); }

        /// <summary>
        /// Takes the new-reply count and fetches the notices again.
        /// </summary>
        public void SetRemind(string remind, bool isRemindEnabled)
        {
            Remind = remind;
            IsRemindEnabled = isRemindEnabled;
            GetUserRemindList();
        }
    }
}
