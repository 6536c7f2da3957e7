/*
 * Shows the prize pool's probability descriptions as a panel toggled through IsShow. The first
 * time the view loads, it asks the game server client for the lottery explanation. It then refills
 * LotteryExplainOutModels with each entry's name and description. Show and Close only flip IsShow,
 * so reopening the panel never refetches.
 */
using torveNex.App.BindingModels;
using torveNex.App.Views.PlayerClub.Jigsaw;
using torveNex.Web.nordeTiaServer;
using Stylet;
using System;
using torveNex.Web.nordeTiaServer.Dtos;

namespace torveNex.App.ViewModels.PlayerClub.Jigsaw
{
    public class PrizePoolDescriptionViewModel : Screen
    {
        private bool isShow;

        public bool IsShow
        {
            get => isShow;
            set
            {
                if (isShow == value)
                {
                    return;
                }

                isShow = value;
                OnPropertyChanged(nameof(IsShow));
            }
        }
        private IiGameServerClient iiGameServerClient;

        private  BindableCollection<LotteryExplainOutModel> lotteryExplainOutModels = new BindableCollection<LotteryExplainOutModel>();

        public PrizePoolDescriptionViewModel(IiGameServerClient iiGameServerClient)
        {
            this.iiGameServerClient = iiGameServerClient;
        }
        /// <summary>
        /// Set after the first load so the request is sent once per instance, even if the view is
        /// reloaded.
        /// </summary>
        bool Inited;
        protected override void OnViewLoaded()
        {
            if (!Inited)
            {
                GetLotteryExplain();
                Inited = true;
            }
        }

        public BindableCollection<LotteryExplainOutModel> LotteryExplainOutModels
        {
            get => lotteryExplainOutModels;
            set
            {
                if (Equals(lotteryExplainOutModels, value))
                {
                    return;
                }

                lotteryExplainOutModels = value;
                OnPropertyChanged(nameof(LotteryExplainOutModels));
            }
        }

        /// <summary>
        /// 获取奖池概率
        /// </summary>
        private async void GetLotteryExplain()
        {
            try
            {
                var res = await iiGameServerClient?.GetLotteryExplain();
                // Only a response with Code 0, Success set and non-null Data replaces the list.
                // Anything else keeps the previous entries.
                if (res!=null && res.Code == 0 && res.Success && res.Data!=null)
                {
                    // Cleared and refilled in place, so the bound collection instance never
                    // changes and only its item notifications fire.
                    LotteryExplainOutModels.Clear(); 
                    foreach (var item in res.Data)
                    {
                        LotteryExplainOutModels.Add(new LotteryExplainOutModel { Description=item.Description,Name=item.Name});
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        public void Close()
        {
            IsShow = false;
        }

        public void Show()
        {
            IsShow = true;
        }
    }
}
