namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 逐键独立 灯 控制
    /// </summary>
    public interface IPerkeyLEDControl : IWhiteLEDControl
    {
        /// <summary>
        /// Per-key lighting state, in addition to the white LED control.
        /// </summary>
        PerkeyLEDConfig GetPerkeyLEDInfo();

        void SetLEDInfo(PerkeyLEDConfig input);
    }
}
