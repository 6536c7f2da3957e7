/*
 * Gives a forum attachment (a local file path, a URL, a numeric file type and an index)
 * change-notifying properties for the view, and creates a preview image for video files. Load
 * passes FilePath to GetVideoFace. GetVideoFace either reuses a cached JPEG or runs the bundled
 * ffmpeg to grab a frame, and in both cases points ImageFile at the image path. ImageFile stays
 * null until Load or GetVideoFace runs, and the constructor never sets IsVideo.
 */
using Stylet;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using NLog;

namespace torveNex.App.ViewModels.PlayerClub.Forum
{
    public class CheckedBindingModel : PropertyChangedBase
    {
        private int index;
        private string filePath;
        private string imageFile;
        private string fileUrl;
        private bool isVideo;
        private int fileType;
        /// <summary>
        /// Assigns through the properties, so each setter's equality check and change notification
        /// run, even during construction.
        /// </summary>
        public CheckedBindingModel(int index, string filePath, string fileUrl, int FileType)
        {
            Index = index;
            FilePath = filePath;
            FileUrl = fileUrl;
            this.FileType = FileType;
        }

        public int Index
        {
            get => index;
            set
            {
                if (index == value)
                {
                    return;
                }

                index = value;
                NotifyOfPropertyChange(nameof(Index));
            }
        }

        public string FilePath
        {
            get => filePath;
            set
            {
                if (string.Equals(filePath, value, StringComparison.Ordinal))
                {
                    return;
                }

                filePath = value;
                NotifyOfPropertyChange(nameof(FilePath));
            }
        }

        public string ImageFile
        {
            get => imageFile;
            set
            {
                if (string.Equals(imageFile, value, StringComparison.Ordinal))
                {
                    return;
                }

                imageFile = value;
                NotifyOfPropertyChange(nameof(ImageFile));
            }
        }

        public string FileUrl
        {
            get => fileUrl;
            set
            {
                if (string.Equals(fileUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                fileUrl = value;
                NotifyOfPropertyChange(nameof(FileUrl));
            }
        }

        public bool IsVideo
        {
            get => isVideo;
            set
            {
                if (isVideo == value)
                {
                    return;
                }

                isVideo = value;
                NotifyOfPropertyChange(nameof(IsVideo));
            }
        }

        public int FileType
        {
            get => fileType;
            set
            {
                if (fileType == value)
                {
                    return;
                }

                fileType = value;
                NotifyOfPropertyChange(nameof(FileType));
            }
        }

        /// <summary>
        /// Ignores the returned path; the result reaches bindings through ImageFile, which
        /// GetVideoFace sets.
        /// </summary>
        public void Load()
        {
            GetVideoFace(FilePath);
        }

        /// <summary>
        /// 获取视频的预览图
        /// </summary>
        /// <returns>显示帧截图的方位</returns>
        public string GetVideoFace(string videoFileName)
        {
            // Both the ffmpeg location and the output folder depend on the process's current
            // directory, not the executable's folder.
            string ffmpegFileName = Directory.GetCurrentDirectory() + "\\SAVIConverter\\tools\\ffmpeg.exe";
            string videoName = Path.GetFileNameWithoutExtension(videoFileName);
            string outputPath = Directory.GetCurrentDirectory() + "\\Resource\\ForumResources";
            if (!Directory.Exists(outputPath))
            {
                Directory.CreateDirectory(outputPath);
            }

            // The image is named after the video's file name without its extension, so
            // "C:\clips\match.mp4" maps to "<current dir>\Resource\ForumResources\match.jpg".
            // Videos with the same base name in different folders share one image.
            string imageFileName = Path.Combine(outputPath, videoName + ".jpg");
            // An existing image is reused as it is, and no ffmpeg process is started for it.
            if (!File.Exists(imageFileName))
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(ffmpegFileName);
                startInfo.UseShellExecute = false;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;//不显示窗口
                startInfo.CreateNoWindow = true;
                startInfo.ErrorDialog = false;
                // Standard error is redirected and read asynchronously by BeginErrorReadLine, so
                // ffmpeg's progress output drains while it runs and is discarded.
                startInfo.RedirectStandardError = true;
                // "-y" overwrites the target, "-f image2" writes a single still image, and "-ss 1"
                // takes the frame at the one-second mark.
                startInfo.Arguments = string.Format("-i \"{0}\" -y -f image2 -ss 1 \"{1}\"", videoFileName, imageFileName);
                Process              p = Process.Start(startInfo);
                p.BeginErrorReadLine();
                // Waits at most 500 ms, so ImageFile may point to a file ffmpeg has not finished
                // writing yet; it is notified again once ffmpeg exits.
                if (p.WaitForExit(500))
                {
                    p.Dispose();
                }
                else
                {
                    // The background task owns the process from here and disposes it after ffmpeg
                    // exits.
                    Task.Run(() =>
                    {
                        using (p)
                        {
                            p.WaitForExit();
                        }
                        // Raised by hand because the ImageFile setter would skip an unchanged
                        // path; bindings then reload the now-complete image.
                        NotifyOfPropertyChange(nameof(ImageFile));
                    });
                }

            }
            ImageFile = imageFileName;
            return imageFileName;
        }
    }

}
