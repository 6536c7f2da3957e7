/*
 * Bindable header for a post's reply view: post id, module name and id, title, reply total, the
 * reply list and an optional topic list. The constructor fills every field except Topics through
 * the property setters, so Topics stays null until SetTopics receives non-blank text. String
 * setters use string.Equals, an ordinal comparison that also treats two nulls as equal, and
 * collection setters return early when Equals matches the stored instance.
 */
using Stylet;

namespace torveNex.App.BindingModels
{
    public class PostReplyBindingModel : PropertyChangedBase
    {
        private string _postId;
        public string PostId
        {
            get { return _postId; }
            set
            {
                if (string.Equals(_postId, value))
                    return;

                _postId = value;
                NotifyOfPropertyChange(nameof(PostId));
            }
        }

        private string _moduleName;
        public string ModuleName
        {
            get { return _moduleName; }
            set
            {
                if (string.Equals(_moduleName, value))
                    return;

                _moduleName = value;
                NotifyOfPropertyChange(nameof(ModuleName));
            }
        }

        private string _moduleId;
        public string ModuleId
        {
            get { return _moduleId; }
            set
            {
                if (string.Equals(_moduleId, value))
                    return;

                _moduleId = value;
                NotifyOfPropertyChange(nameof(ModuleId));
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                if (string.Equals(_title, value))
                    return;

                _title = value;
                NotifyOfPropertyChange(nameof(Title));
            }
        }

        private int _total;
        public int Total
        {
            get { return _total; }
            set
            {
                if (_total == value)
                    return;

                _total = value;
                NotifyOfPropertyChange(nameof(Total));
            }
        }

        private BindableCollection<TopicViewModel> _topics;
        public BindableCollection<TopicViewModel> Topics
        {
            get { return _topics; }
            set
            {
                // Assigning the instance already held returns here without a notification; changes
                // to the items inside reach bindings through BindableCollection's own events
                // instead.
                if (Equals(_topics, value))
                    return;

                _topics = value;
                NotifyOfPropertyChange(nameof(Topics));
            }
        }

        /// <summary>
        /// Splits the comma-separated text into one TopicViewModel per piece and replaces Topics
        /// with a new collection, so the Topics notification fires. Pieces are not trimmed and
        /// empty ones are kept: "a, b,,c" yields "a", " b", "" and "c". Null, empty or
        /// whitespace-only input leaves the current Topics untouched, null included.
        /// </summary>
        public void SetTopics(string topics)
        {
            if (!string.IsNullOrWhiteSpace(topics))
            {
                string[] t_topics = topics.Split(',');
                if (t_topics.Length > 0)
                {
                    Topics = new BindableCollection<TopicViewModel>();
                    foreach (var item in t_topics)
                    {
                        Topics.Add(new TopicViewModel() { TopicName = item });
                    }
                }
            }
        }

        private BindableCollection<PostReplyContentBindingModel> _postReplyList;
        public BindableCollection<PostReplyContentBindingModel> PostReplyList
        {
            get { return _postReplyList; }
            set
            {
                if (Equals(_postReplyList, value))
                    return;

                _postReplyList = value;
                NotifyOfPropertyChange(nameof(PostReplyList));
            }
        }

        /// <summary>
        /// Every value goes through its setter rather than the field; PostReplyList keeps the
        /// caller's collection instance, so later edits to that collection show up in this model.
        /// </summary>
        public PostReplyBindingModel(string postId, string moduleName, string moduleId, string title, int total, BindableCollection<PostReplyContentBindingModel> postReplyList)
        {
            PostId = postId;
            ModuleName = moduleName;
            ModuleId = moduleId;
            Title = title;
            Total = total;
            PostReplyList = postReplyList;
        }
    }
}
