using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace torveNex.Utils
{
    /// <summary>
    /// Image helpers for the LCD uploads: whether a file is an animated GIF, and a picture turned
    /// into the 16-bit (RGB565) bitmap the panels take.
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>True when the file starts with a GIF signature.</summary>
        public static bool IsGif(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return false;
            var header = new byte[6];
            using (var stream = File.OpenRead(filePath))
                if (stream.Read(header, 0, 6) < 6)
                    return false;
            string signature = System.Text.Encoding.ASCII.GetString(header);
            return signature == "GIF87a" || signature == "GIF89a";
        }

        /// <summary>Writes the image as a 16-bit RGB565 BMP file.</summary>
        public static void ToBMP565(Image image, string filePath)
        {
            using (var bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format16bppRgb565))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                    graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                bitmap.Save(filePath, ImageFormat.Bmp);
            }
        }
    }
}
