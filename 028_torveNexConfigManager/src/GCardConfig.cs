/*
 * JSON-persisted settings holding one integer Color, which is 0 when absent.
 */
namespace torveNex.ConfigManager
{
    public class GCardConfig : IConfig
    {
        public int Color { get; set; } = 0;
    }
}
