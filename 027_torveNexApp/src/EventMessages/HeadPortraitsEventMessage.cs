/*
 * Carries the address of the avatar the user chose.
 */
namespace torveNex.App.EventMessages
{
    public class HeadPortraitsEventMessage
    {
        public string HeadImgUrl { get; set; }
    }
}
