using System;
using System.IO;
using System.Windows;

using Stylet;

using torveNex.App.Controls;
using torveNex.App.EventMessages;
using torveNex.App.Utils;

namespace torveNex.App.ViewModels.Background
{
    public class BackgroundViewModel : Screen
    {
        private IWindowManager windowManager;
        private IEventAggregator eventAggregator = null;

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            IsComplete = false;
            ImageSourcePath = null;
            ResultPath = string.Empty;
            IsUpload = false;
        }

        /// <summary>
        /// 圖片路徑
        /// </summary>
        private string imageSourcePath;
        public string ImageSourcePath
        {
            get => imageSourcePath;
            set
            {
                if (string.Equals(imageSourcePath, value, StringComparison.Ordinal)) return;
                imageSourcePath = value;
                NotifyOfPropertyChange(() => ImageSourcePath);
            }
        }

        #region ---- 进度条_背景亮度 ----
        private double backgroundOpacity = 0.7;
        public double BackgroundOpacity
        {
            get => backgroundOpacity;
            set
            {
                if (backgroundOpacity == value) return;
                backgroundOpacity = value;
                NotifyOfPropertyChange(() => BackgroundOpacity);
            }
        }
        #endregion

        #region ---- 进度条_亮度 ----
        private double allBackgroundOpacity = 1;
        public double AllBackgroundOpacity
        {
            get => allBackgroundOpacity;
            set
            {
                if (allBackgroundOpacity == value) return;
                allBackgroundOpacity = value;
                NotifyOfPropertyChange(() => AllBackgroundOpacity);
            }
        }
        #endregion

        #region ---- 当前保存路径 ----
        private string saveImagePath;
        public string SaveImagePath
        {
            get => saveImagePath;
            set
            {
                if (string.Equals(saveImagePath, value, StringComparison.Ordinal)) return;
                saveImagePath = value;
                NotifyOfPropertyChange(() => SaveImagePath);
            }
        }
        #endregion

        #region ---- 成果图 ----
        private string resultPath;
        public string ResultPath
        {
            get => resultPath;
            set
            {
                if (string.Equals(resultPath, value, StringComparison.Ordinal)) return;
                resultPath = value;
                NotifyOfPropertyChange(() => ResultPath);
            }
        }
        #endregion

        #region ---- 是否傳回本地背景 ----
        private bool isUpload = false;
        public bool IsUpload
        {
            get => isUpload;
            set
            {
                if (isUpload == value) return;
                isUpload = value;
                NotifyOfPropertyChange(() => IsUpload);
            }
        }
        #endregion

        #region ---- 构造函数 ----
        public BackgroundViewModel(IWindowManager windowManager, IEventAggregator eventAggregator)
        {
            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;
        }
        #endregion

        #region ---- 香簽檔功能 ----
        /// <summary>
        /// 選擇檔案
        /// </summary>
        public void SelectFile()
        {
            System.Windows.Forms.OpenFileDialog OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            OpenFileDialog.Title = Language.Login_BS0047;
            OpenFileDialog.Filter = "Image|*.jpg;*.png;*.jpeg;";
            if (OpenFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string FileName = OpenFileDialog.FileName;
                if (string.IsNullOrEmpty(FileName)) return;
                FileInfo fileInfo = new FileInfo(FileName);
                if (fileInfo.Length > 5242880)
                {
                    this.windowManager.ShowMessageBoxEx(Language.Background_BS0009, "");
                }
                else
                {
                    string path = $@"{Environment.GetEnvironmentVariable("TMP")}\torveNex\Background";
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    string newFilePath = $"{path}\\{DateTime.Now.ToString("yyyyMMddHHmmssfff")}{System.IO.Path.GetExtension(FileName)}";
                    File.Copy(FileName, newFilePath);
                    ImageSourcePath = newFilePath;
                    SaveImagePath = $"{path}\\";
                    ResultPath = newFilePath;
                    IsUpload = true;
                    eventAggregator.Publish(new BackgroundEventMessage() { FilePath = newFilePath, BackgroundOpacity = BackgroundOpacity, AllBackgroundOpacity = AllBackgroundOpacity });
                }
            }
        }

        /// <summary>
        /// 亮度改變
        /// </summary>
        public void OpacityValueChanged()
        {
            eventAggregator.Publish(new BackgroundEventMessage() { FilePath = ResultPath, BackgroundOpacity = BackgroundOpacity, AllBackgroundOpacity = AllBackgroundOpacity });
        }

        /// <summary>
        /// 圖片編輯器 Complete按鈕事件
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="PictureEditorEventArgs"></param>
        public void PictureEditorComplete(object obj, PictureEditorEventArgs PictureEditorEventArgs)
        {
            if (PictureEditorEventArgs == null || string.IsNullOrEmpty(PictureEditorEventArgs.FilePath)) return;
            if (System.IO.File.Exists(PictureEditorEventArgs.FilePath))
            {
                eventAggregator.Publish(new BackgroundEventMessage() { FilePath = PictureEditorEventArgs.FilePath, BackgroundOpacity = BackgroundOpacity, AllBackgroundOpacity = AllBackgroundOpacity });
                ResultPath = PictureEditorEventArgs.FilePath;
            }
        }

        public bool IsComplete = false; 

        public void Close()
        {
            ResultPath = string.Empty;
            ImageSourcePath = null;
            IsComplete = false;
            IsUpload = false;
            RequestClose();
        }
        public void Complete()
        {
            string path = $@"{System.AppDomain.CurrentDomain.BaseDirectory}\Resource\Backgrounds";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            if (string.IsNullOrEmpty(ResultPath) || !File.Exists(ResultPath))
            {
                ResultPath = string.Empty;
                ImageSourcePath = null;
                IsComplete = false;
                IsUpload = false;
                RequestClose();
                return;
            }
            string newFilePath = $"{path}\\{DateTime.Now.ToString("yyyyMMddHHmmssfff")}{System.IO.Path.GetExtension(ResultPath)}";
            File.Copy(ResultPath, newFilePath);
            ResultPath = newFilePath;
            IsComplete = true;
            ImageSourcePath = null;
            RequestClose();
        }
        #endregion

        public void Window_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop))
            {
                foreach (string i in (string[])e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop))
                {
                    if (System.IO.File.Exists(i))
                    {
                        string FileName = i;
                        if (string.IsNullOrEmpty(FileName)) return;
                        if (Utils.Utils.IsImageFile(FileName))
                        {
                            FileInfo fileInfo = new FileInfo(FileName);
                            if (fileInfo.Length > 5242880)
                            {
                                this.windowManager.ShowMessageBoxEx(Language.Background_BS0009, "");
                                return;
                            }
                            else
                            {
                                string path = $@"{Environment.GetEnvironmentVariable("TMP")}\torveNex\Background";
                                if (!Directory.Exists(path))
                                {
                                    Directory.CreateDirectory(path);
                                }
                                string newFilePath = $"{path}\\{DateTime.Now.ToString("yyyyMMddHHmmssfff")}_{Guid.NewGuid():N}{System.IO.Path.GetExtension(FileName)}";
                                File.Copy(FileName, newFilePath);
                                ImageSourcePath = newFilePath;
                                SaveImagePath = $"{path}\\";
                                ResultPath = newFilePath;
                                IsUpload = true;
                                eventAggregator.Publish(new BackgroundEventMessage() { FilePath = newFilePath, BackgroundOpacity = BackgroundOpacity, AllBackgroundOpacity = AllBackgroundOpacity });
                            }
                        }
                        else
                        {
                            this.windowManager.ShowMessageBoxEx(Language.Background_BS0018, "");
                            return;
                        }
                    }
                }
            }
        }
    }
}
