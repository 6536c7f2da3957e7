/*
 * Bindable image entry that can produce a still frame from a video. Load passes FileUrl to
 * GetVideoFace. That method runs a bundled ffmpeg to write a JPEG into a ForumResources folder
 * under the working directory, then points ImageFile at it. A JPEG that already exists is reused
 * without starting ffmpeg.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Stylet;

namespace torveNex.App.BindingModels
{
    public class ImageModel : PropertyChangedBase
    {
        private string _fileUrl;
        public string FileUrl
        {
            get { return _fileUrl; }
            set
            {
                if (string.Equals(_fileUrl, value)) return;
                _fileUrl = value;
                NotifyOfPropertyChange(() => FileUrl);
            }
        }

        private string _imageFile;
        public string ImageFile
        {
            get { return _imageFile; }
            set
            {
                if (string.Equals(_imageFile, value)) return;
                _imageFile = value;
                NotifyOfPropertyChange(() => ImageFile);
            }
        }
        private bool _IsVideo;

        public bool IsVideo
        {
            get { return _IsVideo; }
            set
            {
                if (_IsVideo == value) return;
                _IsVideo = value;
                NotifyOfPropertyChange(() => IsVideo);
            }
        }

        public void Load()
        {
            GetVideoFace(FileUrl);
        }

        public string GetVideoFace(string videoFileName)
        {
            // The tool path and the output folder are both built from the current working
            // directory, not the executable's folder. Both move if the process changes directory.
            string ffmpegPath = System.IO.Directory.GetCurrentDirectory() + "\\SAVIConverter\\tools\\ffmpeg.exe";
            // Only the base file name keys the thumbnail. Two videos with the same name in
            // different folders therefore share one JPEG, and the second never gets its own frame.
            string prefixName = System.IO.Path.GetFileNameWithoutExtension(videoFileName);
            string dic = System.IO.Directory.GetCurrentDirectory() + "\\Resource\\ForumResources";
            if (!System.IO.Directory.Exists(dic))
            {
                System.IO.Directory.CreateDirectory(dic);
            }
            string imageFilePath = System.IO.Path.Combine(dic, prefixName + ".jpg");//设置导出的图片名称
            if (!File.Exists(imageFilePath))
            {
                // Embedded double quotes are escaped so the name stays one quoted argument, and a
                // null name becomes empty. In the arguments, -ss 1 takes the frame at one second
                // and -y overwrites existing output.
                string quotedVideoFileName = (videoFileName ?? string.Empty).Replace("\"", "\\\"");
                ProcessStartInfo processStart = new ProcessStartInfo(ffmpegPath)
                {
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    ErrorDialog = false,
                    RedirectStandardError = true,
                    Arguments = string.Format("-i \"{0}\" -y -f image2 -ss 1 \"{1}\"", quotedVideoFileName, imageFilePath)
                };
                var thumbCmd = Process.Start(processStart);
                // Standard error is redirected and read asynchronously so ffmpeg cannot stall on a
                // full error pipe. The lines read are not kept.
                thumbCmd.BeginErrorReadLine();
                // Waits at most 500 ms. If ffmpeg is still running, a background task waits for it
                // to finish, disposes it and raises the ImageFile notification again, so bound
                // images reload once the file is written.
                if (thumbCmd.WaitForExit(500))
                {
                    thumbCmd.Dispose();
                }
                else
                {
                    Task.Run(() =>
                    {
                        using (thumbCmd)
                        {
                            thumbCmd.WaitForExit();
                        }
                        NotifyOfPropertyChange(() => ImageFile);
                    });
                }
            }
            // ImageFile is set at once, possibly before the JPEG exists. The setter would not
            // notify a second time for the same path, which is why the background task raises the
            // notification itself.
            ImageFile = imageFilePath;
            return imageFilePath;
        }
    }
}
