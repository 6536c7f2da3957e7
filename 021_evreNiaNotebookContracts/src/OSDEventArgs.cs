/*
 * Event data for an on-screen display: whether to show it, its type, its screen location and its
 * text.
 */
namespace evreNia.Notebook.Contracts
{
    public sealed class OSDEventArgs : System.EventArgs
    {
        public bool IsShow { get; set; }

        public EnumOSDType OSDType { get; set; }

        public EnumOSDLocation Location { get; set; }

        public string OSDStr { get; set; }
    }
}
