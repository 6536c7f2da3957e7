/*
 * Holds one service entry as bindable properties: id, title, numeric type and its text, remarks,
 * description, sort value and creation time. Every setter compares the incoming value with the
 * backing field and returns early on a match. Otherwise it stores the value and then raises a
 * notification through Stylet's PropertyChangedBase, using the property's own name. Nothing is
 * validated or computed, and no property sets another, so ServiceType and ServiceTypeText can
 * disagree unless the caller sets both.
 */
using Stylet;
using System;

namespace torveNex.App.BindingModels
{
    public class ServiceNotModel : PropertyChangedBase
    {
        private string _Id;
        public string Id
        {
            get => _Id;
            set
            {
                // Ordinal comparison treats "A" and "a" as different, so a change in case alone
                // still notifies. Null against null counts as equal, so nothing is raised.
                if (string.Equals(_Id, value, StringComparison.Ordinal))
                    return;
                _Id = value;
                // The notification comes after the assignment so that handlers reading Id already
                // see the new value.
                NotifyOfPropertyChange(nameof(Id));
            }
        }


        private string _Title;
        public string Title
        {
            get => _Title;
            set
            {
                if (string.Equals(_Title, value, StringComparison.Ordinal))
                    return;
                _Title = value;
                NotifyOfPropertyChange(nameof(Title));
            }
        }

        /// <summary>
        /// Starts at 0, so a new instance reports type 0 while ServiceTypeText is still null.
        /// </summary>
        private int _ServiceType = 0;

        public int ServiceType
        {
            get { return _ServiceType; }
            set
            {
                if(_ServiceType == value)
                {
                    return;
                }
                _ServiceType = value;
                NotifyOfPropertyChange(nameof(ServiceType));
            }
        }


        private string _ServiceTypeText;
        public string ServiceTypeText
        {
            get => _ServiceTypeText;
            set
            {
                if (string.Equals(_ServiceTypeText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _ServiceTypeText = value;
                NotifyOfPropertyChange(nameof(ServiceTypeText));
            }
        }


        private string _Remarks;
        public string Remarks
        {
            get => _Remarks;
            set
            {
                if (string.Equals(_Remarks, value, StringComparison.Ordinal))
                    return;
                _Remarks = value;
                NotifyOfPropertyChange(nameof(Remarks));
            }
        }

        private string _Description;
        public string Description
        {
            get => _Description;
            set
            {
                if (string.Equals(_Description, value, StringComparison.Ordinal))
                    return;
                _Description = value;
                NotifyOfPropertyChange(nameof(Description));
            }


        }

        /// <summary>
        /// Sort is stored exactly as given. Nothing here orders entries by it or checks it against
        /// other entries.
        /// </summary>
        private int _Sort;
        public int Sort {
            get => _Sort;
            set {
                if(_Sort == value)
                {
                    return;
                }
                _Sort = value;
                NotifyOfPropertyChange(nameof(Sort));
            }
        }

        private DateTime _CreatedTime;
        public DateTime CreatedTime {
            get => _CreatedTime;
            set
            {
                // DateTime equality compares ticks only. A value with the same ticks but a
                // different Kind, such as Utc instead of Local, is treated as unchanged and is not
                // stored.
                if (DateTime.Equals(_CreatedTime, value))
                {
                    return;
                }
                _CreatedTime = value;
                NotifyOfPropertyChange(nameof(CreatedTime));

            }
        }

    }
}
