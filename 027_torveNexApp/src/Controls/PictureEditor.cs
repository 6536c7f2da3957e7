/*
 * PictureEditor's save step: cuts the part of ImagePath that the frame (Rect) covers, scaled from
 * the editor's size to the picture's pixels, writes it as PNG to SaveImagePath and raises
 * PictureEditorComplete with that path.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace torveNex.App.Controls
{
    public partial class PictureEditor
    {
        private void SaveCroppedImage()
        {
            if (string.IsNullOrEmpty(ImagePath) || string.IsNullOrEmpty(SaveImagePath) || ActualWidth <= 0 || ActualHeight <= 0)
                return;
            var source = new BitmapImage();
            source.BeginInit();
            source.CacheOption = BitmapCacheOption.OnLoad;
            source.UriSource = new Uri(ImagePath, UriKind.RelativeOrAbsolute);
            source.EndInit();
            double scaleX = source.PixelWidth / ActualWidth, scaleY = source.PixelHeight / ActualHeight;
            var frame = Rect.Rect;
            int x = Math.Max(0, (int)(frame.X * scaleX)), y = Math.Max(0, (int)(frame.Y * scaleY));
            int width = Math.Min(source.PixelWidth - x, (int)(frame.Width * scaleX));
            int height = Math.Min(source.PixelHeight - y, (int)(frame.Height * scaleY));
            if (width <= 0 || height <= 0)
                return;
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(new CroppedBitmap(source, new Int32Rect(x, y, width, height))));
            using (var stream = File.Create(SaveImagePath))
                encoder.Save(stream);
            PictureEditorComplete?.Invoke(this, new PictureEditorEventArgs { FilePath = SaveImagePath });
        }
    }
}
