namespace iGCExtendsModels
{
    /// <summary>
    /// 发给扩展程序（壁纸）的消息，字段同 Reply
    /// </summary>
    public class ReplyNew
    {
        public string ExtendType { get; set; }
        public object Parameter { get; set; }
        public string Version { get; set; }
    }
}
