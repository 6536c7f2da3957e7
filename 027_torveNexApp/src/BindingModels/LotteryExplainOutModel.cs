/*
 * Holds one prize entry, its name and its description, for display. Each setter compares ordinally
 * and raises a change notification only when the text actually differs, so "Prize" and "prize"
 * count as a change.
 */
using Stylet;
using System;

namespace torveNex.App.BindingModels
{
    public class LotteryExplainOutModel : PropertyChangedBase
    {
        private string _name;

        /// <summary>
        /// 奖项名称
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }

        private string _description;

        /// <summary>
        /// 奖项描叙
        /// </summary>
        public string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal)) return;
                _description = value;
                NotifyOfPropertyChange(() => Description);
            }
        }
    }
}
