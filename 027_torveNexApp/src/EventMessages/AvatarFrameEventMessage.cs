/*
 * Carries the address of the avatar frame the user set as default.
 */
namespace torveNex.App.EventMessages
{
    public class AvatarFrameEventMessage
    {
        public string AvatarFrameUrl { get; set; }
    }
}
