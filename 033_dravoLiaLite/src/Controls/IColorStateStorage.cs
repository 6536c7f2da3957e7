/*
 * Contract for any object that can read and replace one ColorStateModel.
 */
using dravoLia.Lite.BindingModels;

namespace dravoLia.Lite.Controls
{
	public interface IColorStateStorage
	{
        ColorStateModel ColorState { get; set; }
    }
}
