namespace evreNia.LCD.CSharp.Model
{
    using evreNia.Contracts.LCD;
    using LCD_IC_VERSION = evreNia.Contracts.LCD.LCD_IC_VERSION;

    /// <summary>
    /// Lcd com port model.
    /// </summary>
    public class LCDCommModel
    {
        /// <summary>
        /// Gets or sets com portname.
        /// </summary>
        public string ComPortName { get; set; }

        /// <summary>
        /// Gets or sets lcd version.
        /// </summary>
        public LCD_IC_VERSION LCDVersion { get; set; }
    }

    /// <summary>
    /// Lcd command model.
    /// </summary>
    public class LCDCmdModel
    {
        /// <summary>
        /// Gets or sets the device name command.
        /// </summary>
        public byte[] DeviceNameCmd { get; set; }

        /// <summary>
        /// Gets or sets communication model.
        /// </summary>
        public LCDCommModel CommModel { get; set; } = new LCDCommModel();
    }
}
