/*
 * Tells the account pages that the user signed out (LoginOut true) so they drop what they show.
 */
namespace torveNex.App.EventMessages
{
    public class LoginOutEventMessage
    {
        public bool LoginOut { get; set; }
    }
}
