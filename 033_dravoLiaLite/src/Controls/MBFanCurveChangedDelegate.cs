/*
 * Has the same shape as FanCurveChangedDelegate but is a distinct, non-interchangeable delegate
 * type.
 */
namespace dravoLia.Lite.Controls
{
		public delegate void MBFanCurveChangedDelegate(object sender, FanCurveEventArgs eventArgs);
}
