/*
 * Turns a cropped picture into the file an LCD panel stores: a .pak (LCD4A, board LCD) or an
 * .h264 clip (LCD5A). The conversion is done by the LCD image packer beside the app
 * (ImageProcessor\torveNex.LCDImgPak.exe), which is not in this tree; like ClipImage's
 * ImageProcessor it is started and waited for. A failure is logged and shown.
 */
using System;
using System.Diagnostics;
using System.IO;
using Castle.Core.Logging;
using Stylet;
using torveNex.App;
using torveNex.App.ViewModels;

namespace torveNex.Utils
{
    public class LCDImgPakHelper
    {
        private readonly IWindowManager _windowManager;
        private readonly ILogger _logger;

        public LCDImgPakHelper(IWindowManager windowManager, ILogger logger)
        {
            _windowManager = windowManager;
            _logger = logger;
        }

        /// <summary>LCD4A: a .pak of the picture at its cropped size.</summary>
        public bool ClipImage(string srcPath, out string makeFile)
        {
            return Pack(srcPath, "pak", ".pak", out makeFile);
        }

        /// <summary>LCD5A: an 800x216 H.264 clip.</summary>
        public bool ClipImage_H264_800x216(string srcPath, out string makeFile)
        {
            return Pack(srcPath, "h264_800x216", ".h264", out makeFile);
        }

        /// <summary>The board LCD: a 268x800 .pak.</summary>
        public bool ClipImage_PAK_268x800(string srcPath, out string makeFile)
        {
            return Pack(srcPath, "pak_268x800", ".pak", out makeFile);
        }

        private bool Pack(string srcPath, string format, string extension, out string makeFile)
        {
            makeFile = Path.ChangeExtension(srcPath, extension);
            try
            {
                if (File.Exists(makeFile))
                    File.Delete(makeFile);
                using (var process = Process.Start(new ProcessStartInfo
                {
                    FileName = Directory.GetCurrentDirectory() + "\\ImageProcessor\\torveNex.LCDImgPak.exe",
                    Arguments = string.Format("{0} \"{1}\" \"{2}\"", format, srcPath, makeFile),
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    WorkingDirectory = Directory.GetCurrentDirectory()
                }))
                {
                    process.WaitForExit();
                }
                if (File.Exists(makeFile))
                    return true;
                _logger.Error("LCD image packing gave no file: " + makeFile);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
            }
            makeFile = "";
            Execute.OnUIThreadSync(() => _windowManager.ShowMessageBoxEx(Language.LCD_MS0011));
            return false;
        }
    }
}
