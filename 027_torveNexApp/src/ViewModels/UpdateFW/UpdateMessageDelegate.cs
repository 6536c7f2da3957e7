/*
 * Internal callback signature that passes a single message string.
 */
namespace torveNex.App.ViewModels.UpdateFW
{
    internal delegate void UpdateMessageDelegate(string msg);
}
