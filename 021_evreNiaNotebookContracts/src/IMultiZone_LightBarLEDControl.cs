/*
 * Reads and writes a light bar zone configuration, extending the white LED control contract.
 */
namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 键盘& Logo
    /// </summary>
    public interface IMultiZone_LightBarLEDControl : IWhiteLEDControl
    {
        MultiZone_LightBarConfig GetMultiZone_LightBarLEDInfo();

        void SetMultiZone_LightBarLEDInfo(MultiZone_LightBarConfig input);
    }
}
