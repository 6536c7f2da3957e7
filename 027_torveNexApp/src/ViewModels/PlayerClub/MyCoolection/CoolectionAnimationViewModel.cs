/*
 * Plays two animated GIFs in the collection view, starting the right one first and the left one
 * Sleep milliseconds later. Each image control reports its completion through
 * LeftAnimationCompleted or RightAnimationCompleted. Once both flags are set, either handler stops
 * and clears both animations and asks to close the screen. The URLs are used as relative URIs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using torveNex.App.Views.PlayerClub.MyCoolection;
using Stylet;
using XamlAnimatedGif;

namespace torveNex.App.ViewModels.PlayerClub.MyCoolection
{
    public class CoolectionAnimationViewModel : Screen
    {
        private string leftImageUrl;
        private string rightImageUrl;
        private int sleep;

        /// <summary>
        /// Sleep is the delay in milliseconds, passed straight to Thread.Sleep, between starting
        /// the right and the left animation.
        /// </summary>
        public CoolectionAnimationViewModel(string LeftImageUrl,string RightImageUrl,int Sleep)
        {
            this.LeftImageUrl = LeftImageUrl;
            this.RightImageUrl = RightImageUrl;
            this.Sleep = Sleep;
        }

        public string LeftImageUrl
        {
            get => leftImageUrl;
            set
            {
                if (string.Equals(leftImageUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                leftImageUrl = value;
                OnPropertyChanged(nameof(LeftImageUrl));
            }
        }

        public string RightImageUrl
        {
            get => rightImageUrl;
            set
            {
                if (string.Equals(rightImageUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                rightImageUrl = value;
                OnPropertyChanged(nameof(RightImageUrl));
            }
        }

        public int Sleep
        {
            get => sleep;
            set
            {
                if (sleep == value)
                {
                    return;
                }

                sleep = value;
                OnPropertyChanged(nameof(Sleep));
            }
        }
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // The wait runs on a pool thread so the UI stays responsive, while every change to the
            // controls goes back through Execute.OnUIThread. With Sleep = 800, the left GIF starts
            // about 800 ms after the right one.
            Task.Run(() =>
            {
                Execute.OnUIThread(() =>
                {
                    // The view is cast to CoolectionAnimationView, so this screen only works with
                    // that view type.
                    CoolectionAnimationView view = (CoolectionAnimationView)View;
                    AnimationBehavior.SetAutoStart(view.imageControl, true);
                    AnimationBehavior.SetSourceUri(view.imageControl, new Uri(RightImageUrl, UriKind.Relative));
                });

                Thread.Sleep(Sleep);

                Execute.OnUIThread(() =>
                {
                    CoolectionAnimationView view = (CoolectionAnimationView)View;
                    AnimationBehavior.SetAutoStart(view.imageControl1, true);
                    AnimationBehavior.SetSourceUri(view.imageControl1, new Uri(LeftImageUrl, UriKind.Relative));

                    // Resets only the left flag as its animation starts; the right animation may
                    // already have finished, and its completion is kept.
                    LeftCompleted = false;
                });
            });
        }

        /// <summary>
        /// Both must be true before closing. Each handler sets only its own flag, so the order in
        /// which the animations finish does not matter.
        /// </summary>
        bool LeftCompleted = false;
        bool RighttCompleted = false;

        /// <summary>
        /// Clears autostart and the source on both controls before RequestClose, so neither GIF
        /// keeps running after the screen closes.
        /// </summary>
        public void LeftAnimationCompleted()
        {
            LeftCompleted = true;
            if (LeftCompleted && RighttCompleted)
            {
                CoolectionAnimationView view = (CoolectionAnimationView)View;
                AnimationBehavior.SetAutoStart(view.imageControl, false);
                AnimationBehavior.SetAutoStart(view.imageControl1, false);
                AnimationBehavior.SetSourceUri(view.imageControl, null);
                AnimationBehavior.SetSourceUri(view.imageControl1, null);
                RequestClose();
            }
        }

        public void RightAnimationCompleted()
        {
            RighttCompleted = true;
            if (LeftCompleted && RighttCompleted)
            {
                CoolectionAnimationView view = (CoolectionAnimationView)View;
                AnimationBehavior.SetAutoStart(view.imageControl, false);
                AnimationBehavior.SetAutoStart(view.imageControl1, false);
                AnimationBehavior.SetSourceUri(view.imageControl, null);
                AnimationBehavior.SetSourceUri(view.imageControl1, null);
                RequestClose();
            }
        }
    }
}
