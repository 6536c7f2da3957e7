using System.Drawing;

namespace torveNex.Utils
{
    /// <summary>
    /// 图片裁剪参数，序列化后交给 ImageProcessor
    /// </summary>
    public class ClipParam
    {
        public string SrcImagePath { get; set; }
        public string DstImagePath { get; set; }
        public Size DstSize { get; set; }
        public double Scale { get; set; }
        public double TranslateX { get; set; }
        public double TranslateY { get; set; }
        public double Rotate { get; set; }
        public string ThumbnailPath { get; set; }
        public Size ThumbnaiSize { get; set; }
    }
}
