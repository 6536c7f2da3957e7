/*
 * Message carrying Left and Top as doubles, both zero by default.
 */
using evreNia.Contracts.LED;

namespace dravoLia.Lite.EventMessages
{
    public class OsdLocationChangedMessage
    {
        public double Left { get; set; }
        public double Top { get; set; }
    }
}
