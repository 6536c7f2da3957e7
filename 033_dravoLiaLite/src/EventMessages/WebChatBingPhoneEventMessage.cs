/*
 * Message wrapping one OAuthUser object, which stays null until it is assigned.
 */
using torveNex.Web.WebChat;
using dravoLia.Lite.BindingModels;
using evreNia.Contracts.LED;

namespace dravoLia.Lite.EventMessages
{
    public class WebChatBingPhoneEventMessage
    {

        public OAuthUser OAuthUser { get; set; }
    }
}
