/*
 * Backs the lottery draw overlay. Show hands the drawn jackpot items to the view, makes the
 * overlay visible and sets IsTen for a ten-draw result. DrawOnce and DrawTen forward to callbacks
 * that the owner assigns, and Close only hides the overlay.
 */
using Stylet;
using System;
using System.Collections.Generic;
using torveNex.App.Views.PlayerClub.Jigsaw;
using torveNex.Web.nordeTiaServer.Dtos;

namespace torveNex.App.ViewModels.PlayerClub.Jigsaw
{
    public class LotteryViewModel : Screen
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

        public void Close()
        {
            IsShow = false;
        }

        /// <summary>
        /// View must already be attached and must be a LotteryView, because the items are loaded
        /// through that cast before the overlay turns visible.
        /// </summary>
        public void Show(List<JackpotDto> wallpaperChipDtos,int LotteryNum)
        {
            ((LotteryView)View).Load(wallpaperChipDtos);
            this.IsShow = true;
            // Only a count of exactly 10 sets IsTen; any other count, including 0, clears it.
            if (LotteryNum==10)
            {
                IsTen = true;
            }
            else
            {
                IsTen = false; 
            }
        }

        private bool isTen;
        public bool IsTen
        {
            get => isTen;
            set
            {
                if (isTen == value)
                {
                    return;
                }

                isTen = value;
                OnPropertyChanged(nameof(IsTen));
            }
        }

        /// <summary>
        /// Public fields set by the owner; when one is unassigned, the matching Draw method does
        /// nothing.
        /// </summary>
        public Action DrawOnceAction;
        public Action DrawTenAction;

        public void DrawOnce()
        {
            if (DrawOnceAction!=null)
            { DrawOnceAction(); }
        }
        public void DrawTen()
        {
            if (DrawTenAction != null)
            { DrawTenAction(); }
        }
    }
}
