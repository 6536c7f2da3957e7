/*
 * Pairs a model type with its data; the constructor creates the LCD4DataMode, so it is not null
 * right after construction.
 */
namespace evreNia.Contracts.LCD
{
    public class LCD4DisplayMode
    {
        public LCD4DisplayMode()
        {
            this.LCD4DataMode = new LCD4DataMode();
        }

        public LCDModelType LCDModelType { get; set; }

        public LCD4DataMode LCD4DataMode { get; set; }
    }
}
