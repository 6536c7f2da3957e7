/*
 * Handler signature for speed changes, taking the sender and a SpeedEventArgs.
 */
namespace dravoLia.Lite.Controls
{
		public delegate void SpeedChangedDelegate(object sender, SpeedEventArgs eventArgs);
}
