/*
 * Handler signature for color changes, taking the sender and a ColorEventArgs.
 */
namespace dravoLia.Lite.Controls
{
		public delegate void ColorChangedDelegate(object sender, ColorEventArgs eventArgs);
}
