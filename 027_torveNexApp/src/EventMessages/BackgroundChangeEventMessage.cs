/*
 * Asks the gallery to switch to the named built-in background (a theme's background).
 */
namespace torveNex.App.EventMessages
{
    public class BackgroundChangeEventMessage
    {
        public string Name { get; set; }
    }
}
