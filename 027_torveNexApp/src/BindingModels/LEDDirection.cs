/*
 * Direction a lighting effect runs: Left is the default direction (0), Right the reverse (1).
 */
namespace torveNex.App.BindingModels
{
    public enum LEDDirection
    {
        Left,
        Right
    }
}
