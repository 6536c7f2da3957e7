/*
 * Settings stored as registry string values, not as JSON; Language defaults to "zh-CN".
 */
namespace torveNex.ConfigManager
{
    public class RegConfig : IRegConfig
    {
        public string Language { get; set; } = "zh-CN";
        public string SCTSLastDate { get; set; }
    }
}
