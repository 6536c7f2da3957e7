/*
 * Base class that exposes three events: text received, connection closed and connection opened.
 * Each event is raised through a protected method that does nothing when no handler is attached.
 */
namespace iGCExtendsAPI.Socket
{
    public abstract class SocketBase
    {
        public delegate void MessageEventHandler(object sender, string Message);
        public delegate void ConCloseMessagesHandler(object sender);

        public event MessageEventHandler MessageReceived;

        protected void OnMessageReceived(object sender, string Message)
        {
            if (MessageReceived != null) { MessageReceived(sender, Message); }
        }
        public event ConCloseMessagesHandler ConnectionClose;

        protected void OnConnectionClose(object sender)
        {
            if (ConnectionClose != null) { ConnectionClose(sender); }
        }

        /// <summary>
        /// This event reuses the close delegate, so its handlers receive only a sender and no
        /// message.
        /// </summary>
        public event ConCloseMessagesHandler Connectioned;
        protected void OnConnectioned(object sender)
        {
            if (Connectioned != null) { Connectioned(sender); }
        }

    }
}
