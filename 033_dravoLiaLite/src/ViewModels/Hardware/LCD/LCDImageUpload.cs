/*
 * The custom-picture upload that the LCD pages share. The picture is cut to the panel's size with
 * the user's zoom, move and turn (ImageClipModel) by the image processor, which also writes a
 * thumbnail; an animation is turned into the panel's format by the SAVI converter's script; and
 * the panel's upload is followed until it ends.
 */
using System;
using System.Diagnostics;
using Size = System.Drawing.Size;
using System.IO;
using System.Threading;
using torveNex.Contracts.LCD;
using torveNex.Utils;

namespace dravoLia.Lite.ViewModels.Hardware.LCD
{
    public static class LCDImageUpload
    {
        private static readonly string ImageProcessor = Directory.GetCurrentDirectory() + @"\ImageProcessor\torveNex.ImageProcessor.exe";
        private static readonly string SAVIConverter = Directory.GetCurrentDirectory() + @"\SAVIConverter\";

        /// <summary>
        /// 添加图片对话框: the chosen file, or null.
        /// </summary>
        public static string PickImage()
        {
            var dlg = new System.Windows.Forms.OpenFileDialog { Filter = "Image|*.jpg;*.png;*.gif;*.jpeg;*.bmp", Multiselect = false };
            return dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dlg.FileName : null;
        }

        public static bool IsGif(string file) => string.Equals(Path.GetExtension(file), ".gif", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Cuts source into target at size and writes the thumbnail; the error text when the image
        /// processor is missing or makes nothing, else null.
        /// </summary>
        public static string Clip(string source, string target, Size size, ImageClipModel clip, string thumbnail, Size thumbnailSize)
        {
            if (!File.Exists(ImageProcessor))
            {
                return Language.LCD4_BS0036;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            Directory.CreateDirectory(Path.GetDirectoryName(thumbnail));
            Utils.Utils.ClipImage(new ClipParam
            {
                SrcImagePath = source,
                DstImagePath = target,
                DstSize = size,
                Scale = clip.Scale,
                TranslateX = clip.TranslateX,
                TranslateY = clip.TranslateY,
                Rotate = clip.Rotate,
                ThumbnailPath = thumbnail,
                ThumbnaiSize = thumbnailSize
            });
            return File.Exists(target) ? null : Language.LCD4_BS0037;
        }

        /// <summary>
        /// Turns a GIF into the panel's animation: the converter's script in its folder reads input
        /// and writes output; output, or null when the converter is missing or makes nothing.
        /// </summary>
        public static string ToSavi(string gif, string input, string script, string output)
        {
            if (!File.Exists(SAVIConverter + script))
            {
                return null;
            }
            File.Copy(gif, input, true);
            File.Delete(output);
            using (var converter = Process.Start(new ProcessStartInfo { FileName = SAVIConverter + script, WorkingDirectory = SAVIConverter, UseShellExecute = false, CreateNoWindow = true }))
            {
                converter.WaitForExit();
            }
            return File.Exists(output) ? output : null;
        }

        /// <summary>
        /// Follows the panel's upload, reporting its percent; its result, 0 when it succeeded.
        /// </summary>
        public static int Follow(Func<UploadResultInfo> result, Action<double> percent)
        {
            UploadResultInfo info;
            do
            {
                Thread.Sleep(300);
                info = result();
                percent(info.UploadPercent);
            }
            while (info.UploadResult < 0);
            return info.UploadResult;
        }

        /// <summary>
        /// The text for a failed upload.
        /// </summary>
        public static string Failed(int result) => Language.UpdateFW_MS0021 + " Code:" + result;
    }
}
