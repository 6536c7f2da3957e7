/*
 * Holds one notice for binding: its id, type, play type, title, content, sort number, start flag
 * and start time. Every setter returns early when the value is unchanged, so assigning the same
 * data twice raises no notification. Strings are compared ordinally and the other values by value.
 */
using Stylet;
using System;

namespace torveNex.App.BindingModels
{
    public class NoticeViewModel : PropertyChangedBase
    {
        #region Id

        private string _id;

        /// <summary>
        /// Id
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

        #region Type

        /// <summary>
        /// Holds the enum's default value until set; PlayType starts the same way.
        /// </summary>
        private NoticeTypeEnum _type;

        /// <summary>
        /// 公告类型
        /// </summary>
        public NoticeTypeEnum Type
        {
            get => _type;
            set
            {
                if (_type == value) return;
                _type = value;
                NotifyOfPropertyChange(() => Type);
            }
        }
        #endregion

        #region PlayType

        private NoticePlayTypeEnum _playType;

        /// <summary>
        /// 公告播放类型
        /// </summary>
        public NoticePlayTypeEnum PlayType
        {
            get => _playType;
            set
            {
                if (_playType == value) return;
                _playType = value;
                NotifyOfPropertyChange(() => PlayType);
            }
        }
        #endregion

        #region Title

        private string _title;

        /// <summary>
        /// 公告标题
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }
        #endregion

        #region Content

        private string _content;

        /// <summary>
        /// 公告内容
        /// </summary>
        public string Content
        {
            get => _content;
            set
            {
                if (string.Equals(_content, value, StringComparison.Ordinal)) return;
                _content = value;
                NotifyOfPropertyChange(() => Content);
            }
        }
        #endregion

        #region Sort

        /// <summary>
        /// Defaults to 0 like any int field, so notices without an assigned sort number all share
        /// the same key.
        /// </summary>
        private int _sort;

        /// <summary>
        /// 排序方式
        /// </summary>
        public int Sort
        {
            get => _sort;
            set
            {
                if (_sort == value) return;
                _sort = value;
                NotifyOfPropertyChange(() => Sort);
            }
        }
        #endregion

        #region IsStart
        /// <summary>
        /// Defaults to false; the setter notifies only when the value actually flips.
        /// </summary>
        private bool _isStart;

        public bool IsStart
        {
            get => _isStart;
            set
            {
                if (_isStart == value) return;
                _isStart = value;
                NotifyOfPropertyChange(() => IsStart);
            }
        }

        #endregion

        #region StartDateTime

        /// <summary>
        /// Holds DateTime.MinValue until assigned.
        /// </summary>
        private DateTime _startDateTime;

        /// <summary>
        /// 启动时间
        /// </summary>
        public DateTime StartDateTime
        {
            get => _startDateTime;
            set
            {
                // DateTime.Equals compares ticks only and ignores Kind. Replacing a local time
                // with a UTC time of the same ticks is therefore treated as no change and raises
                // no notification.
                if (DateTime.Equals(_startDateTime, value)) return;
                _startDateTime = value;
                NotifyOfPropertyChange(() => StartDateTime);
            }
        }
        #endregion
    }
}
