namespace iGCExtendsModels
{
    /// <summary>
    /// 扩展程序之间传递的消息
    /// </summary>
    public class Reply
    {
        public string ExtendType { get; set; }
        public object Parameter { get; set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// 扩展程序控制中心
    /// </summary>
    public interface IControlCenter
    {
        void Init();
        void Close();
        bool IsConnect();
        void Communicate(Reply Reply);
    }
}
