/*
 * Carries the user's data after the user edited it on the account page.
 */
using torveNex.Web.nordeTiaServer;

namespace torveNex.App.EventMessages
{
    public class EditUserInfoEventMessage
    {
        public UserDto UserDto { get; set; }
    }
}
