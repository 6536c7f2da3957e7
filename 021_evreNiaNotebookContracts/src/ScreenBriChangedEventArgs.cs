/*
 * Event data carrying a screen brightness value as a signed integer.
 */
namespace evreNia.Notebook.Contracts
{
    public class ScreenBriChangedEventArgs : System.EventArgs
    {
        public int Brightness { get; set; }
    }
}
