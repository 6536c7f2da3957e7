/*
 * Hands the WeChat profile to the phone sign-in, which binds a phone number to it.
 */
using torveNex.Web.WebChat;

namespace torveNex.App.EventMessages
{
    public class WebChatBingPhoneEventMessage
    {
        public OAuthUser OAuthUser { get; set; }
    }
}
