/*
 * Plain holder for a topic's id, name, remarks, description and sort value. Unlike the other
 * binding models here, it raises no change notifications.
 */
namespace torveNex.App.BindingModels
{
    public class TopicViewModel
    {
        /// <summary>
        /// Leaves every string null and Sort at 0.
        /// </summary>
        public TopicViewModel() { }

        public TopicViewModel(string id, string topicName, string remarks, string description, int sort)
        {
            Id = id;
            TopicName = topicName;
            Remarks = remarks;
            Description = description;
            Sort = sort;
        }

        public string Id { get; set; }
        public string TopicName { get; set; }
        public string Remarks { get; set; }
        public string Description { get; set; }
        public int Sort { get; set; }

    }
}
