/*
 * Pairs a page type with its data; the constructor creates the LCD5ModeData, so it is not null
 * right after construction.
 */
namespace evreNia.Contracts.LCD
{
    public class LCD5DisplayMode
    {
        public LCD5DisplayMode()
        {
            this.LCD5ModeData = new LCD5ModeData();
        }

        public LCD5ModeType LCD5ModeType { get; set; }

        public LCD5ModeData LCD5ModeData { get; set; }
    }
}
