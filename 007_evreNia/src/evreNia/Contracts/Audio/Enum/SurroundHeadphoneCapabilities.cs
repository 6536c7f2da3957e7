/*
 * Pairs the surround mode bits with the room-size bits a headphone supports; both start at 0
 * (UnSupported) on a new instance.
 */
namespace evreNia.Contracts.Audio.Enum
{
    public class SurroundHeadphoneCapabilities
    {
        public EnumSurroundHeadphoneMode SupportedMode { get; set; }
        public EnumSurroundHeadphoneRoomSize SupportedRoomSize { get; set; }
    }
}
