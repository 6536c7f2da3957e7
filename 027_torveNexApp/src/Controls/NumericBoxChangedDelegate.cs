/*
 * Callback passing only the sender; the second namespace adds a three-value ProgressValueType
 * enum.
 */
namespace torveNex.App.Controls
{
    public delegate void NumericBoxChangedDelegate(object sender);
}

namespace torveNex.App.BindingModels
{
    public enum ProgressValueType
    {
        Normal,
        Load,
        Heat
    }
}
