/*
 * Holds one feature module's id, name, remarks, description, sort key and IsLimitSpeech flag for
 * binding. All values come in through the constructor and can be changed later through setters.
 * Those setters raise a notification only when the value really differs, with strings compared
 * ordinally.
 */
using Stylet;
using System;

namespace torveNex.App.BindingModels
{
    public class ModuleBindingModel : PropertyChangedBase
    {

        /// <summary>
        /// Assigns through the setters rather than the fields. A null argument leaves the matching
        /// property null without a notification, because null equals the unset field. Each other
        /// argument raises one, though nothing is listening yet during construction.
        /// </summary>
        public ModuleBindingModel(string id, string name, string remarks, string description, string sort, bool isLimitSpeech)
        {
            Id = id;
            Name = name;
            Remarks = remarks;
            Description = description;
            Sort = sort;
            IsLimitSpeech = isLimitSpeech;
        }

        #region Id

        private string _id;

        /// <summary>
        /// 模块Id
        /// </summary>
        public string Id
        {
            get => _id;
            set
            {
                if (string.Equals(_id, value, StringComparison.Ordinal)) return;
                _id = value;
                NotifyOfPropertyChange(() => Id);
            }
        }

        #endregion

        #region Name

        private string _name;

        /// <summary>
        /// 模块名称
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

        #endregion

        #region Remarks

        private string _remarks;

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks
        {
            get => _remarks;
            set
            {
                if (string.Equals(_remarks, value, StringComparison.Ordinal)) return;
                _remarks = value;
                NotifyOfPropertyChange(() => Remarks);
            }
        }

        #endregion

        #region Description

        private string _descripton;

        /// <summary>
        /// 模块描述
        /// </summary>
        public string Description
        {
            get => _descripton;
            set
            {
                if (string.Equals(_descripton, value, StringComparison.Ordinal)) return;
                _descripton = value;
                NotifyOfPropertyChange(() => Description);
            }
        }

        #endregion

        #region IsLimitSpeech

        private bool _isLimitSpeech;

        public bool IsLimitSpeech
        {
            get => _isLimitSpeech;
            set
            {
                if (_isLimitSpeech == value) return;
                _isLimitSpeech = value;
                NotifyOfPropertyChange(() => IsLimitSpeech);
            }
        }

        #endregion


        #region Sort

        /// <summary>
        /// Held as text, so the setter treats "01" and "1" as different values and notifies for
        /// each. Ordering by this value compares text unless it is parsed first; for example, "10"
        /// comes before "9" ordinally.
        /// </summary>
        private string _sort;

        public string Sort
        {
            get => _sort;
            set
            {
                if (string.Equals(_sort, value, StringComparison.Ordinal)) return;
                _sort = value;
                NotifyOfPropertyChange(() => Sort);
            }
        }

        #endregion
    }
}
