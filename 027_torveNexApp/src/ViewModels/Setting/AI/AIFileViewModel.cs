/*
 * Backs a settings screen that keeps a gallery of custom reference images for AI drawing. Entries
 * are loaded once from the AIDrawConfig store on first view load and shown in CusImages, which
 * ends with a null slot. They are written back through SaveConfig after each add or delete. Adding
 * an image runs in order: a file is picked or dropped and copied into the app's Resource\AI\Image
 * folder, then the editor reports its output through PictureEditorComplete, then Save turns that
 * output into a new entry. IsMapStorage, IsLoadImage and IsEditImage choose the visible panel, and
 * every method that sets them leaves exactly one true.
 */
namespace torveNex.App.ViewModels.Setting.AI
{
    using torveNex.App.Controls;
    using torveNex.App.Utils;
    using torveNex.ConfigManager;
    using torveNex.ConfigManager.Configs;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Forms;
    using Application = System.Windows.Application;
    using DialogResult = System.Windows.Forms.DialogResult;
    using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
    using Window = System.Windows.Window;

    public class AIFileViewModel : global::Stylet.Screen
    {
        /// <summary>
        /// 配置管理组件
        /// </summary>
        private readonly IConfigManager<AIDrawConfig> configManager;
        /// <summary>
        /// Used to show the message boxes raised when a dropped file is not an image or when Save
        /// finds no edited file.
        /// </summary>
        private readonly global::Stylet.IWindowManager windowManager;

        /// <summary>
        /// The three mode flags below act as one state: gallery (IsMapStorage), file selection
        /// (IsLoadImage) and editing (IsEditImage).
        /// </summary>
        private bool isMapStorage = true;
        private bool isLoadImage;
        private bool isEditImage;
        private global::Stylet.BindableCollection<AICusImage> cusImages = new global::Stylet.BindableCollection<AICusImage>();
        private AICusImage selectedCusImage;
        private string filePath;
        /// <summary>
        /// Folder that picked and dropped images are copied into; it is created on demand before
        /// each copy.
        /// </summary>
        private string copyPath = AppDomain.CurrentDomain.BaseDirectory + "\\Resource\\AI\\Image";
        /// <summary>
        /// Guards InitConfig so that repeated view loads do not add the stored entries to CusImages
        /// a second time.
        /// </summary>
        private bool Inited;
        private string imageSourcePath;
        private string saveImagePath;
        /// <summary>
        /// Path of the file produced by the picture editor; Save only accepts it while the file
        /// exists, and clears it after a successful save.
        /// </summary>
        private string saveFilePath="";
        public event EventHandler SelectedImageEvent;

        public AIFileViewModel(IConfigManagerFactory configManagerFactory, global::Stylet.IWindowManager windowManager)
        {
            // The config manager loads and saves the AIDrawConfig stored at the path that
            // SpecialPath builds from the key "AIDrawImage".
            configManager = configManagerFactory.CreateConfigManager<AIDrawConfig>(SpecialPath.GetConfigPath<AIDrawConfig>("AIDrawImage"));
            this.windowManager = windowManager;

        }
        #region 界面配置

        public bool IsMapStorage
        {
            get
            {
                return isMapStorage;
            }
            set
            {
                if (isMapStorage == value)
                {
                    return;
                }
                isMapStorage = value;
                this.OnPropertyChanged(nameof(IsMapStorage));
            }
        }

        public bool IsLoadImage
        {
            get
            {
                return isLoadImage;
            }
            set
            {
                if (isLoadImage == value)
                {
                    return;
                }
                isLoadImage = value;
                this.OnPropertyChanged(nameof(IsLoadImage));
            }
        }

        public bool IsEditImage
        {
            get
            {
                return isEditImage;
            }
            set
            {
                if (isEditImage == value)
                {
                    return;
                }
                isEditImage = value;
                this.OnPropertyChanged(nameof(IsEditImage));
            }
        }
        public global::Stylet.BindableCollection<AICusImage> CusImages
        {
            get
            {
                return cusImages;
            }
            set
            {
                // AICusImage does not override Equals, so this compares references and a new
                // collection always raises the notification.
                if (Equals(cusImages, value))
                {
                    return;
                }
                cusImages = value;
                OnPropertyChanged(nameof(CusImages));
            }
        }
        public AICusImage SelectedCusImage
        {
            get
            {
                return selectedCusImage;
            }
            set
            {
                // Reference comparison, so a different AICusImage instance with the same path
                // still counts as a change.
                if (Equals(selectedCusImage, value))
                {
                    return;
                }
                selectedCusImage = value;
                OnPropertyChanged(nameof(SelectedCusImage));
            }
        }
        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                if (string.Equals(filePath, value, StringComparison.Ordinal))
                {
                    return;
                }
                filePath = value;
                OnPropertyChanged(nameof(FilePath));
            }
        }
        /// <summary>
        /// Runs on every view load. It first resets to gallery mode, then makes sure CusImages ends
        /// with exactly one null slot.
        /// </summary>
        protected override void OnViewLoaded()
        {
            if (!Inited)
            {
                InitConfig();
                Inited = true;
            }
            IsMapStorage = true;
            IsLoadImage = false;
            IsEditImage = false;
            // With no stored images the screen opens straight on file selection, holding only the
            // null slot.
            if (CusImages.Count == 0)
            {
                IsMapStorage = false;
                IsLoadImage = true;
                IsEditImage = false;
                CusImages.Add(null);
            }
            else
            {
                // Adds the slot only if it is missing, so reloading the view does not stack
                // several nulls at the end.
                if (CusImages.LastOrDefault() != null)
                {
                    CusImages.Add(null);
                }
                SelectedCusImage = CusImages.FirstOrDefault();
            }
        }
        #endregion
        #region 资源配置

        /// <summary>
        /// Copies stored entries into CusImages, keeping only those whose thumbnail file still
        /// exists on disk. Only ThumbnailPath and Keyword are carried over.
        /// </summary>
        private void InitConfig()
        {
            if (configManager.Config.AICusImages != null && configManager.Config.AICusImages.Count > 0)
            {
                foreach (var image in configManager.Config.AICusImages)
                {
                    if (System.IO.File.Exists(image.ThumbnailPath))
                    {
                        CusImages.Add(new AICusImage()
                        {
                            ThumbnailPath = image.ThumbnailPath,
                            Keyword = image.Keyword
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the stored list from CusImages, leaving out null slots. With only the null slot
        /// present, an empty list is written. Nothing is saved when CusImages is null or empty.
        /// </summary>
        private void SaveConfig()
        {
            if (CusImages != null && CusImages.Count > 0)
            {
                configManager.Config.AICusImages = new List<AICusImageModel>();
                foreach (var cusImage in CusImages)
                {
                    if (cusImage != null)
                    {
                        configManager.Config.AICusImages.Add(new AICusImageModel()
                        {
                            ThumbnailPath = cusImage.ThumbnailPath,
                            Keyword = cusImage.Keyword
                        });
                    }
                }
                configManager.SaveConfig();
            }
        }
        #endregion

        #region 选择文件界面
        public string ImageSourcePath { get => imageSourcePath; set {
                if (string.Equals(imageSourcePath, value, StringComparison.Ordinal))
                {
                    return;
                }
                imageSourcePath = value;
                OnPropertyChanged(nameof(ImageSourcePath));
            }
        }
        public string SaveImagePath { get => saveImagePath; set { 
                if (string.Equals(saveImagePath, value, StringComparison.Ordinal))
                {
                    return;
                }
                saveImagePath = value;
                OnPropertyChanged(nameof(SaveImagePath));
            }
        }
        /// <summary>
        /// Opens a file dialog limited to jpg, png and jpeg. It copies the chosen file into
        /// copyPath and switches to the editor with the copy as its source.
        /// </summary>
        public async void SelectedImage()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = Language.Login_BS0047;
            openFileDialog.Filter = "Image|*.jpg;*.png;*.jpeg;";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                FilePath = openFileDialog.FileName;
                if (string.IsNullOrEmpty(FilePath))
                {
                    return;
                }
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(FilePath);
                long size = fileInfo.Length;
                if (System.IO.File.Exists(FilePath))
                {
                    if (!System.IO.Directory.Exists(copyPath))
                    {
                        System.IO.Directory.CreateDirectory(copyPath);
                    }
                    // The new name is the current time from year down to milliseconds (17 digits)
                    // plus the original extension, so repeated picks of the same file give
                    // separate copies.
                    string newPath = copyPath + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + System.IO.Path.GetExtension(FilePath);
                    System.IO.File.Copy(FilePath, newPath);
                    ImageSourcePath = newPath;
                    // The editor is given the target folder with a trailing backslash.
                    SaveImagePath = copyPath + "\\";
                    IsMapStorage = false;
                    IsLoadImage = false;
                    IsEditImage = true;
                }
            }
        }
        public void AddImage()
        {
            IsMapStorage = false;
            IsLoadImage = true;
            IsEditImage = false;
        }
        /// <summary>
        /// Handles files dropped on the window. Each existing file is checked and copied in turn,
        /// and each copy overwrites ImageSourcePath, so with several files the last one reaches the
        /// editor.
        /// </summary>
        public void Window_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                string[] fileNames = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
                foreach (var filePath in fileNames)
                {
                    if (System.IO.File.Exists(filePath))
                    {
                        // A non-image file stops the loop with a message. Files earlier in the
                        // drop have already been copied by then.
                        if (!Utils.IsImageFile(filePath))
                        {
                            windowManager.ShowMessageBoxEx(Language.Background_BS0018, "");
                            return;
                        }
                        if (!System.IO.Directory.Exists(copyPath))
                        {
                            System.IO.Directory.CreateDirectory(copyPath);
                        }
                        // Adds a 32-character GUID after the millisecond timestamp, because
                        // several files from one drop can be copied within the same millisecond.
                        string newPath = copyPath + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + Guid.NewGuid().ToString("N") + System.IO.Path.GetExtension(filePath);
                        System.IO.File.Copy(filePath, newPath);

                        ImageSourcePath = newPath;
                        SaveImagePath = copyPath + "\\";
                        IsMapStorage = false;
                        IsLoadImage = false;
                        IsEditImage = true;
                    }
                }
            }
        }
        /// <summary>
        /// Removes a gallery entry by reference and saves. The command argument must be an
        /// AICusImage already in CusImages, otherwise nothing happens.
        /// </summary>
        public void DeleteImage(object o)
        {
            var image = o as AICusImage;
            if (image == null)
            {
                return;
            }
            if (CusImages.Contains(image))
            {
                string path = image.ThumbnailPath;
                CusImages.Remove(image);
                // Restores the trailing null slot if the removed entry had been followed by
                // nothing, keeping the slot at the end.
                if (CusImages.Count > 0)
                {
                    if (CusImages.Last() != null)
                    {
                        CusImages.Add(null);
                    }
                }
                SaveConfig();
            }
        }
        /// <summary>
        /// Clears the editor paths before asking the parent conductor to close this screen, so a
        /// reopened editor starts with no source image.
        /// </summary>
        public void Close()
        {
            ImageSourcePath = "";
            SaveImagePath = "";
            this.RequestClose();
        }
        #endregion

        #region 画图
        /// <summary>
        /// Passes the selected gallery entry to subscribers, with the entry as the sender. Nothing
        /// is raised while no entry is selected.
        /// </summary>
        public void UploadImage()
        {
            if (SelectedCusImage != null)
            {
                SelectedImageEvent(SelectedCusImage, new EventArgs() { }) ;
            }
        }
        /// <summary>
        /// Records the editor's output path for Save to use. Empty or missing event data leaves the
        /// previous value in place.
        /// </summary>
        public void PictureEditorComplete(object obj, PictureEditorEventArgs PictureEditorEventArgs)
        {
            if (PictureEditorEventArgs == null || string.IsNullOrEmpty(PictureEditorEventArgs.FilePath))
            {
                return;
            }
            saveFilePath = PictureEditorEventArgs.FilePath;
        }
        /// <summary>
        /// Turns the edited file into a gallery entry. If the file is missing, it returns to file
        /// selection with a message.
        /// </summary>
        public void Save()
        {

            if (System.IO.File.Exists(saveFilePath))
            {
                AICusImage aICusImage = new AICusImage()
                {
                    ThumbnailPath = saveFilePath
                };
                // The new entry takes the place of the trailing null slot, and a fresh null is
                // appended. For example, [a, null] becomes [a, new, null].
                CusImages[CusImages.Count - 1] = aICusImage;
                CusImages.Add(null);
                IsMapStorage = true;
                IsLoadImage = false;
                IsEditImage = false;
                SelectedCusImage = aICusImage;
                ImageSourcePath = "";
                SaveImagePath = "";
                // Clearing the path means a second Save without a new edit fails the existence
                // check.
                saveFilePath = "";
                SaveConfig();

            }
            else
            {
                IsMapStorage = false;
                IsLoadImage = true;
                IsEditImage = false;
                windowManager?.ShowMessageBoxEx(Language.AI_BS0035, "");

            }
        }
        #endregion
        /// <summary>
        /// Gallery entry. Only ThumbnailPath and Keyword are read from and written to the stored
        /// config; a null in CusImages stands for the empty slot at the end.
        /// </summary>
        public class AICusImage
        {
            public string Id { get; set; }
            public string ThumbnailPath { get; set; }

            public string Keyword { get; set; }
            public bool Load { get; set; }
        }
    }
}
