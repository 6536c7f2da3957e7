/*
 * Holds an EQ lighting mode and its byte array of gains for the water cooler.
 */
using evreNia.Notebook.Contracts.WaterCooling;

namespace evreNia.Notebook.Contracts.Bluetooth.WaterCooling
{
    #region EQ灯效设置参数

    public class EqSettings
    {
        public EnumEQModeCommand Mode { get; set; }
        public byte[] Gains { get; set; }
    }
    #endregion
}
