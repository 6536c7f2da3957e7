/*
 * Bindable record for one votable function entry. It holds text fields, icon strings, a maximum,
 * two integer vote counters, a brush and several flags. Every setter returns early when the new
 * value equals the stored one. Otherwise it stores the value and raises a Stylet property-change
 * notification, so assigning the same value twice causes no extra refresh. No property depends on
 * another: no setter recomputes a counter, clamps a vote against MaxValue or touches a second
 * property.
 */
using System.Windows.Media;
using Stylet;

namespace torveNex.App.BindingModels
{
    public class FunctionModel : PropertyChangedBase
    {

        private string _FunctionVoteId;
        public string FunctionVoteId
        {
            get { return _FunctionVoteId; }
            set
            {
                if (string.Equals(_FunctionVoteId, value)) return;
                _FunctionVoteId = value;
                NotifyOfPropertyChange(() => FunctionVoteId);
            }
        }
        private string _Title;
        public string Title
        {
            get { return _Title; }
            set
            {
                if (string.Equals(_Title, value)) return;
                _Title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }
        private string _Icon;
        public string Icon
        {
            get { return _Icon; }
            set
            {
                if (string.Equals(_Icon, value)) return;
                _Icon = value;
                NotifyOfPropertyChange(() => Icon);
            }
        }
        private string _XcxIcon;
        public string XcxIcon
        {
            get { return _XcxIcon; }
            set
            {
                if (string.Equals(_XcxIcon, value)) return;
                _XcxIcon = value;
                NotifyOfPropertyChange(() => XcxIcon);
            }
        }
        /// <summary>
        /// MaxValue and VoteNumber are stored independently. No setter here keeps VoteNumber inside
        /// 0..MaxValue, so any such limit has to be applied by whoever assigns them.
        /// </summary>
        private int _MaxValue;
        public int MaxValue
        {
            get { return _MaxValue; }
            set
            {
                if (_MaxValue == value) return;
                _MaxValue = value;
                NotifyOfPropertyChange(() => MaxValue);
            }
        }
        private int _VoteNumber;
        public int VoteNumber
        {
            get { return _VoteNumber; }
            set
            {
                if (_VoteNumber == value) return;
                _VoteNumber = value;
                NotifyOfPropertyChange(() => VoteNumber);
            }
        }
        /// <summary>
        /// VoteNumberStr holds an int and is set separately from VoteNumber. Neither setter updates
        /// the other, so both must be assigned for the two to match.
        /// </summary>
        private int _VoteNumberStr;
        public int VoteNumberStr
        {
            get { return _VoteNumberStr; }
            set
            {
                if (_VoteNumberStr == value) return;
                _VoteNumberStr = value;
                NotifyOfPropertyChange(() => VoteNumberStr);
            }
        }
        /// <summary>
        /// The brush is stored as given, and null is accepted.
        /// </summary>
        private SolidColorBrush _PathSolidColorBrush;
        public SolidColorBrush PathSolidColorBrush
        {
            get { return _PathSolidColorBrush; }
            set
            {
                // object.Equals treats null and null as equal. Clearing the brush twice therefore
                // raises at most one notification.
                if (object.Equals(_PathSolidColorBrush, value)) return;
                _PathSolidColorBrush = value;
                NotifyOfPropertyChange(() => PathSolidColorBrush);
            }
        }
        /// <summary>
        /// IsVote and IsToDayVote are separate flags. Setting either one leaves the other
        /// unchanged.
        /// </summary>
        private bool _IsVote;
        public bool IsVote
        {
            get { return _IsVote; }
            set
            {
                if (_IsVote == value) return;
                _IsVote = value;
                NotifyOfPropertyChange(() => IsVote);
            }
        }
        private int _Sort;
        public int Sort
        {
            get { return _Sort; }
            set
            {
                if (_Sort == value) return;
                _Sort = value;
                NotifyOfPropertyChange(() => Sort);
            }
        }
        private string _Remarks;
        public string Remarks
        {
            get { return _Remarks; }
            set
            {
                if (string.Equals(_Remarks, value)) return;
                _Remarks = value;
                NotifyOfPropertyChange(() => Remarks);
            }
        }

        private bool _IsToDayVote;
        public bool IsToDayVote
        {
            get { return _IsToDayVote; }
            set
            {
                if (_IsToDayVote == value) return;
                _IsToDayVote = value;
                NotifyOfPropertyChange(() => IsToDayVote);
            }
        }
    }
}
