/*
 * Holds two show flags for the iridescence plan and experience panels, raising a property-change
 * notice when either actually changes. Close hides both panels and then raises
 * CloseIridescencePlan so the owner can react.
 */
using System.Windows;

namespace torveNex.App.ViewModels.GameLog
{
    public class IridescencePlanViewModel : Stylet.Screen
    {
        /// <summary>
        /// Raised only by Close, after both flags are already false, so handlers see the panels as
        /// hidden.
        /// </summary>
        public event RoutedEventHandler CloseIridescencePlan;

        /// <summary>
        /// 虹彩方案
        /// </summary>
        private bool _IsShowIdescencePlan;

        public bool IsShowIdescencePlan
        {
            get { return this._IsShowIdescencePlan; }
            set
            {
                // Assigning the current value returns early, so bindings are not notified when
                // nothing changed.
                if (this._IsShowIdescencePlan == value)
                {
                    return;
                }
                this._IsShowIdescencePlan = value;
                this.NotifyOfPropertyChange(() => this.IsShowIdescencePlan);
            }
        }

        /// <summary>
        /// 简历说明
        /// </summary>
        private bool _IsShowExperience;

        public bool IsShowExperience
        {
            get { return this._IsShowExperience; }
            set
            {
                if (this._IsShowExperience == value)
                {
                    return;
                }
                this._IsShowExperience = value;
                this.NotifyOfPropertyChange(() => this.IsShowExperience);
            }
        }

        public void Close()
        {
            IsShowIdescencePlan = false;
            IsShowExperience = false;
            RoutedEventArgs e = new RoutedEventArgs();
            // Passes this view model as the sender with plain routed event args.
            CloseIridescencePlan(this, e);
        }
    }
}
