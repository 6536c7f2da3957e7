/*
 * The app background changed: the image file and its opacity, and the opacity of the whole background.
 */
namespace torveNex.App.EventMessages
{
    public class BackgroundEventMessage
    {
        public string FilePath { get; set; }

        public double BackgroundOpacity { get; set; }

        public double AllBackgroundOpacity { get; set; }
    }
}
