/*
 * Handler signature for value changes, taking the sender and a ValueEventArgs.
 */
namespace dravoLia.Lite.Controls
{
		public delegate void ValueChangedDelegate(object sender, ValueEventArgs eventArgs);
}
