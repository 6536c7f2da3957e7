/*
 * Bindable paging state for a view: the current page starting at 1, a page size starting at 10, a
 * page count starting at 0, and two flags, NullData starting true and IsSimple starting false.
 * Each setter returns early on an equal value and otherwise raises PropertyChanged through Stylet,
 * so bindings update only on real changes. No setter checks ranges or links one value to another,
 * so Page, Size and PageCount stay whatever callers assign.
 */
using Stylet;

namespace torveNex.App.BindingModels
{
    public class PageMessage : PropertyChangedBase
    {
        /// <summary>
        /// The default of 1 makes the initial page 1 rather than 0.
        /// </summary>
        private int _page = 1;
        public int Page
        {
            get { return _page; }
            set
            {
                if (_page == value)
                    return;

                _page = value;
                NotifyOfPropertyChange(nameof(Page));
            }
        }

        private int _size = 10;
        public int Size
        {
            get { return _size; }
            set
            {
                if (_size == value)
                    return;

                _size = value;
                NotifyOfPropertyChange(nameof(Size));
            }
        }

        private int _pageCount;
        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                if (_pageCount == value)
                    return;

                _pageCount = value;
                NotifyOfPropertyChange(nameof(PageCount));
            }
        }

        private bool _nullData = true;
        public bool NullData
        {
            get { return _nullData; }
            set
            {
                if (_nullData == value)
                    return;

                _nullData = value;
                NotifyOfPropertyChange(nameof(NullData));
            }
        }

        private bool _isSimple = false;
        public bool IsSimple
        {
            get { return _isSimple; }
            set
            {
                if (_isSimple == value)
                    return;

                _isSimple = value;
                NotifyOfPropertyChange(nameof(IsSimple));
            }
        }
    }
}
