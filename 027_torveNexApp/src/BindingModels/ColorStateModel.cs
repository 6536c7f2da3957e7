/*
 * The colour state that IColorStateStorage hands in and out; no caller reads a member of it yet.
 */
namespace torveNex.App.BindingModels
{
    public class ColorStateModel
    {
    }
}
