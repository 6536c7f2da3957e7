using iGCExtendsAPI.Socket;
using iGCExtendsModels;
using iGCExtendsModels.VPet;
using Newtonsoft.Json;

namespace iGCExtendsAPI.VPet
{
    /// <summary>
    /// The app's link to the pet process (127.0.0.1:50627): pet messages go to Manage, replies go
    /// back over the same socket.
    /// </summary>
    public class nordeTiaControlCenter : IControlCenter
    {
        private readonly Manage.Manage manage;

        public SocketClient SocketClient { get; } = new SocketClient("127.0.0.1", 50627);

        public nordeTiaControlCenter()
        {
            manage = new Manage.Manage(SocketClient);
            SocketClient.MessageReceived += SocketClient_MessageReceived;
        }

        private void SocketClient_MessageReceived(object sender, string Message)
        {
            var reply = JsonConvert.DeserializeObject<Reply>(Message);
            if (reply?.Parameter == null) return;
            var response = JsonConvert.DeserializeObject<Response>(reply.Parameter.ToString());
            if (response.Action == ReplyAction.Chat)
            {
                manage.UserMessageFlow(response);
            }
            else if (response.Action == ReplyAction.AdventureInfo)
            {
                manage.AdventureFlow(response);
            }
        }

        public void Init()
        {
            SocketClient.Start();
        }

        public void Close()
        {
            SocketClient.Stop();
        }

        public bool IsConnect()
        {
            return SocketClient.IsConnected;
        }

        public void Communicate(Reply Reply)
        {
            // Only replies for the pet (ExtendType "0") are sent.
            if (Reply != null && SocketClient.IsConnected && Reply.ExtendType == "0")
            {
                SocketClient.Send(Reply);
            }
        }
    }
}
