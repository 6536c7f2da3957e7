/*
 * Settings of the hardware page (HardwareControlViewModel), which takes its manager from the
 * container; the page keeps nothing in it yet.
 */
namespace torveNex.ConfigManager
{
    public class HardwareConfig : IConfig
    {
    }
}
