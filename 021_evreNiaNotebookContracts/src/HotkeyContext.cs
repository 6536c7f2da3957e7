/*
 * Carries a hotkey's key string and an untyped payload, together with a settable Handled flag.
 */
namespace evreNia.Notebook.Contracts
{
    public class HotkeyContext
    {
        public string Key { get; set; }

        public object Data { get; set; }

        public bool Handled { get; set; }
    }
}
