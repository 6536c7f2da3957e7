/*
 * Handler signature for fan-curve changes, taking the sender and a FanCurveEventArgs.
 */
namespace dravoLia.Lite.Controls
{
		public delegate void FanCurveChangedDelegate(object sender, FanCurveEventArgs eventArgs);
}
