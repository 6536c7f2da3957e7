/*
 * Internal callback type that passes one message string to its handler.
 */
namespace dravoLia.Lite.ViewModels.Setting.UpdateFW
{
		internal delegate void UpdateMessageDelegate(string msg);
}
