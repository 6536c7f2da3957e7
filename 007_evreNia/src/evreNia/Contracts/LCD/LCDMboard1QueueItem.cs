/*
 * One board LCD entry: a content type, an optional image and up to two readings. Readings left
 * unset stay Null (0).
 */
namespace evreNia.Contracts.LCD
{
    public class LCDMboard1QueueItem
    {
        public LCDMboard1ContentType Type { get; set; }

        public string ImageSouce { get; set; }

        public string ImageName { get; set; }

        public LCDMboard1DataType Data1 { get; set; }

        public LCDMboard1DataType Data2 { get; set; }
    }
}
