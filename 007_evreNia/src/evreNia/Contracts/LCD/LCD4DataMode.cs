/*
 * Content for one LCD4 slot: an image source and name, the CPU and GPU check kinds and data kinds,
 * and a ConcentrationType. A new instance has null strings and every enum at 0, which is None in
 * each.
 */
namespace evreNia.Contracts.LCD
{
    public class LCD4DataMode
    {
        public string ImageSouce { get; set; }

        public string ImageName { get; set; }

        public LCDCheckType CPULCDCheckType { get; set; }

        public LCDCheckDataType CPULCDCheckDataType { get; set; }

        public LCDCheckType GPULCDCheckType { get; set; }

        public LCDCheckDataType GPULCDCheckDataType { get; set; }

        public ConcentrationType ConcentrationType { get; set; }
    }
}
