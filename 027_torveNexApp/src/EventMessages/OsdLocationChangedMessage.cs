/*
 * Carries a new OSD position as Left and Top values.
 */
namespace torveNex.App.EventMessages
{
    public class OsdLocationChangedMessage
    {
        public double Left { get; set; }
        public double Top { get; set; }
    }
}
