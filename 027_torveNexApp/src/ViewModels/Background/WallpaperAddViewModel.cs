/*
 * A Stylet screen that lets the user pick or drag in an image, works on a temporary copy of it,
 * and on completion copies the final image into the application's wallpaper folder. SelectFile or
 * Window_Drop copies the chosen file into a temp folder and points ImageSourcePath, SaveImagePath
 * and ResultPath at that copy. PictureEditorComplete may then replace ResultPath with an edited
 * file. Complete or Close ends the dialog through RequestClose and leaves IsComplete and
 * ResultPath as its outcome.
 */
using System;
using System.Windows;
using Stylet;

namespace torveNex.App.ViewModels.Background
{
    public class WallpaperAddViewModel : Screen
    {
        private IWindowManager windowManager;
        private IEventAggregator eventAggregator;
        private string _ImageSourcePath;
        private string _SaveImagePath;
        private string _ResultPath;
        private bool _IsUpload;

        /// <summary>
        /// Plain public field, so it raises no change notification; it becomes true only after
        /// Complete has copied a file into the wallpaper folder.
        /// </summary>
        public bool IsComplete;

        /*窗口构造函数*/
        public WallpaperAddViewModel(IWindowManager windowManager)
        {
            this.windowManager = windowManager;
        }

        /*加载数据视图*/
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            // Resets every piece of state each time the view loads, so a reused instance does not
            // show the previous image or report an earlier result.
            IsComplete = false;
            ImageSourcePath = null;
            ResultPath = "";
            IsUpload = false;
        }

        #region 属性值

        /// <summary>
        /// ImageSourcePath属性
        /// </summary>
        public string ImageSourcePath
        {
            get { return this._ImageSourcePath; }
            set
            {
                // Ordinal comparison means assigning an identical string raises no PropertyChanged
                // event; the other string properties below follow the same pattern.
                if (string.Equals(this._ImageSourcePath, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._ImageSourcePath = value;
                this.OnPropertyChanged("ImageSourcePath");
            }
        }

        /// <summary>
        /// SaveImagePath属性
        /// </summary>
        public string SaveImagePath
        {
            get { return this._SaveImagePath; }
            set
            {
                if (string.Equals(this._SaveImagePath, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._SaveImagePath = value;
                this.OnPropertyChanged("SaveImagePath");
            }
        }

        /// <summary>
        /// ResultPath属性
        /// </summary>
        public string ResultPath
        {
            get { return this._ResultPath; }
            set
            {
                if (string.Equals(this._ResultPath, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._ResultPath = value;
                this.OnPropertyChanged("ResultPath");
            }
        }

        /// <summary>
        /// IsUpload属性
        /// </summary>
        public bool IsUpload
        {
            get { return this._IsUpload; }
            set
            {
                if (this._IsUpload == value)
                {
                    return;
                }
                this._IsUpload = value;
                this.OnPropertyChanged("IsUpload");
            }
        }

        #endregion

        #region 事件

        /*选择本地文件*/
        public void SelectFile()
        {
            var OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            OpenFileDialog.Title = Language.Login_BS0047;
            OpenFileDialog.Filter = @"Image|*.jpg;*.png;*.jpeg;";
            if (OpenFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var FileName = OpenFileDialog.FileName;
                if (string.IsNullOrEmpty(FileName))
                {
                    return;
                }
                var fInfo = new System.IO.FileInfo(FileName);
                // The limit is 5 * 1024 * 1024 = 5,242,880 bytes; a file of exactly that size is
                // accepted, and one byte more shows the message and stops.
                if (fInfo.Length > 5 * 1024 * 1024)
                {
                    WindowManagerEx.ShowMessageBoxEx(this.windowManager, Language.Background_BS0009, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430);
                    return;
                }
                var TmpPath = Environment.GetEnvironmentVariable("TMP") + "\\torveNex\\Wallpapers";
                if (!System.IO.Directory.Exists(TmpPath))
                {
                    System.IO.Directory.CreateDirectory(TmpPath);
                }
                // The name is the current time as 17 digits, down to milliseconds, plus the
                // original extension; File.Copy without overwrite throws if that name already
                // exists.
                var SaveFileName = TmpPath + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + System.IO.Path.GetExtension(FileName);
                System.IO.File.Copy(FileName, SaveFileName);
                // All paths refer to the temp copy, so the user's original file is never touched;
                // ResultPath starts as the unedited copy so Complete works even without editing.
                this.ImageSourcePath = SaveFileName;
                this.SaveImagePath = TmpPath + "\\";
                this.ResultPath = SaveFileName;
                this.IsUpload = true;
            }
        }

        /*OpacityValueChanged*/
        public void OpacityValueChanged()
        {

        }

        /*编辑图像处理回调*/
        public void PictureEditorComplete(object obj, Controls.PictureEditorEventArgs PictureEditorEventArgs)
        {
            // A null argument or an empty or missing path leaves ResultPath unchanged, so a failed
            // edit keeps the previous result.
            if (PictureEditorEventArgs == null || string.IsNullOrEmpty(PictureEditorEventArgs.FilePath))
            {
                return;
            }
            if (System.IO.File.Exists(PictureEditorEventArgs.FilePath))
            {
                this.ResultPath = PictureEditorEventArgs.FilePath;
            }
        }

        /*关闭*/
        public void Close()
        {
            // State is cleared before RequestClose, so anything reading this screen after it
            // closes sees IsComplete false and an empty ResultPath.
            this.ResultPath = "";
            this.ImageSourcePath = null;
            this.IsComplete = false;
            this.IsUpload = false;
            this.RequestClose();
        }

        /*完成*/
        public void Complete()
        {
            // The destination is the static wallpaper directory name from WallpaperViewModel,
            // appended to the application's base directory.
            var wallpaperPath = System.AppDomain.CurrentDomain.BaseDirectory + WallpaperViewModel.WallpaperDirStatic;
            if (!System.IO.Directory.Exists(wallpaperPath))
            {
                System.IO.Directory.CreateDirectory(wallpaperPath);
            }

            // Without a usable result file, Complete behaves exactly like Close: state is reset
            // and nothing is copied.
            if (string.IsNullOrEmpty(this.ResultPath) || !System.IO.File.Exists(this.ResultPath))
            {
                this.ResultPath = "";
                this.ImageSourcePath = null;
                this.IsComplete = false;
                this.IsUpload = false;
                this.RequestClose();
                return;
            }

            // A new GUID name keeps repeated additions from colliding; the extension comes from
            // ResultPath, so it follows the edited file if the editor produced one.
            var saveImagePath = wallpaperPath + "\\" + System.Guid.NewGuid().ToString() + System.IO.Path.GetExtension(this.ResultPath);
            System.IO.File.Copy(this.ResultPath, saveImagePath);
            // ResultPath is moved to the permanent copy and deliberately not cleared, so it
            // carries the saved wallpaper path along with IsComplete.
            this.ResultPath = saveImagePath;
            this.IsComplete = true;
            this.ImageSourcePath = null;
            this.RequestClose();
        }

        /*窗口拖放文件*/
        public void Window_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Each valid dropped file overwrites the previous one's state, so the last valid file
            // wins. A path that is not an existing file is skipped silently, while a non-image or
            // oversized file shows a message and abandons the remaining files.
            if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop))
            {
                var ImageData = (string[])e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop);
                foreach (var FileName in ImageData)
                {
                    if (System.IO.File.Exists(FileName))
                    {
                        var CapFile = FileName;
                        if (string.IsNullOrEmpty(CapFile))
                        {
                            return;
                        }
                        if (!Utils.Utils.IsImageFile(CapFile))
                        {
                            WindowManagerEx.ShowMessageBoxEx(this.windowManager, Language.Background_BS0018, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430);
                            return;
                        }
                        var fInfo = new System.IO.FileInfo(CapFile);
                        if (fInfo.Length > 5 * 1024 * 1024)
                        {
                            WindowManagerEx.ShowMessageBoxEx(this.windowManager, Language.Background_BS0009, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430);
                            return;
                        }
                        var TmpPath = Environment.GetEnvironmentVariable("TMP") + "\\torveNex\\Wallpapers";
                        if (!System.IO.Directory.Exists(TmpPath))
                        {
                            System.IO.Directory.CreateDirectory(TmpPath);
                        }
                        // Unlike SelectFile, the name adds a GUID after the timestamp, so several
                        // files dropped within the same millisecond still get distinct names.
                        var SaveFileName = TmpPath + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + Guid.NewGuid().ToString("N") + System.IO.Path.GetExtension(CapFile);
                        System.IO.File.Copy(CapFile, SaveFileName);
                        this.ImageSourcePath = SaveFileName;
                        this.SaveImagePath = TmpPath + "\\";
                        this.ResultPath = SaveFileName;
                        this.IsUpload = true;
                    }
                }
            }
        }

        #endregion
    }
}
