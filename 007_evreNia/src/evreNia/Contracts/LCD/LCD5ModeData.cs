/*
 * Holds the settings for several LCD5 pages in one object, grouped by the section comments.
 * Members never set stay null, 0, or GpuLoad, the data type whose value is 0.
 */
namespace evreNia.Contracts.LCD
{
    //自定义 模式数据
    public class LCD5ModeData
    {
        //-----------------Custom-----------------------
        public string ImageSouce { get; set; }

        public string ImageName { get; set; }

        //-----------------CPU5-----------------------
        public LCD5DataType Data { get; set; }

        public LCD5DataType Data2 { get; set; }

        public int Fan { get; set; }

        //-----------------GPU3-----------------------
        public int GPUThemeModeype { get; set; }

        public int GPU3ModeType { get; set; }

        public int TimeModeType { get; set; }
    }
}
