/*
 * The user signed out.
 */
namespace torveNex.App.EventMessages
{
    public class LoginOutEventMessage
    {
        public bool LoginOut { get; set; }
    }
}
