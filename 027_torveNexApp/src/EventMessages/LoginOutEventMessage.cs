/*
 * The user logged out.
 */
namespace torveNex.App.EventMessages
{
    public class LoginOutEventMessage
    {
        public bool LoginOut { get; set; }
    }
}
