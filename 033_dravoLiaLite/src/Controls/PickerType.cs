/*
 * Selects one of two color models, HSV or HSL, numbered 0 and 1.
 */
namespace dravoLia.Lite.Controls
{
		public enum PickerType
		{
				HSV,
				HSL,
		}
}
