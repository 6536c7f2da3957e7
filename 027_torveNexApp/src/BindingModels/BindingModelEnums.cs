/*
 * Declares a color-state storage interface, a two-value power card action enum and a three-value
 * progress enum.
 */
namespace torveNex.App.BindingModels
{
    public interface IColorStateStorage
    {
        ColorStateModel ColorState { get; set; }
    }

    public enum PowerCardClientActionEnum
    {
        Heartbeat,
        PowerOn
    }

    public enum ProgressType
    {
        Download,
        Downloading,
        Open
    }
}
