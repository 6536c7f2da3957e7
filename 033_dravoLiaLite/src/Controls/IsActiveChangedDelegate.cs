/*
 * Handler signature for active-state changes, taking the sender and an IsActiveChangedEventArgs.
 */
namespace dravoLia.Lite.Controls
{
		public delegate void IsActiveChangedDelegate(object sender, IsActiveChangedEventArgs eventArgs);
}
