/*
 * Reads and writes this family's LED configuration, extending the white LED control contract.
 */
namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 灯控制
    /// </summary>
    public interface IQuanta_26LEDControl : IWhiteLEDControl
    {
        Quanta_26LEDConfig GetLEDInfo();

        void SetLEDInfo(Quanta_26LEDConfig input);
    }
}
