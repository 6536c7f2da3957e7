/*
 * Bindable record for one forum rule entry, holding only text fields. Each setter skips a value
 * equal to the stored one, with null counting as equal to null. Otherwise it stores the value and
 * raises a Stylet change notification for that property alone.
 */
using Stylet;

namespace torveNex.App.BindingModels
{
    public class ForumRuleModel : PropertyChangedBase
    {
        private string _Id;
        public string Id
        {
            get { return _Id; }
            set
            {
                // The static string.Equals uses ordinal value comparison, so reassigning the same
                // text raises no notification for Id.
                if (string.Equals(_Id, value)) return;

                _Id = value;
                NotifyOfPropertyChange(() => Id);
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
        private string _Content;
        public string Content
        {
            get { return _Content; }
            set
            {
                if (string.Equals(_Content, value)) return;

                _Content = value;
                NotifyOfPropertyChange(() => Content);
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




        private string _Description;
        public string Description
        {
            get { return _Description; }
            set
            {
                if (string.Equals(_Description, value)) return;
                _Description = value;
                NotifyOfPropertyChange(() => Description);
            }
        }
        /// <summary>
        /// Sort is stored as text, not a number. Ordering these values as strings puts "10" before
        /// "9", because the comparison goes character by character.
        /// </summary>
        private string _Sort;
        public string Sort
        {
            get { return _Sort; }
            set
            {
                if (string.Equals(_Sort, value)) return;
                _Sort = value;
                NotifyOfPropertyChange(() => Sort);
            }
        }
    }
}
