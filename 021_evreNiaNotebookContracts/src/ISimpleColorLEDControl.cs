using evreNia.Notebook.Contracts.Enum;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// Simple Color LED控制
    /// </summary>
    public interface ISimpleColorLEDControl : IWhiteLEDControl
    {

        /// <summary>
        /// 获取Simple Color LED
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        EnumAura GetSimpleColorLED(EnumLEDModule module,out uint bri, out ColorInfo color);

        /// <summary>
        /// 设置Simple Color LED
        /// </summary>
        /// <param name="module"></param>
        /// <param name="enumAura"></param>
        void SetSimpleColorLED(EnumLEDModule module, EnumAura enumAura,uint bri, ColorInfo color);
    }
}
