/*
 * Builds a reply to a forum post from text plus at most one attached file, then sends it to the
 * game server. UploadImage validates a chosen file, copies it into a local Forum folder and adds
 * it to CheckedBindingModels. UploadPostReply uploads each attachment through PutFile, collects
 * the returned URLs and posts the reply. SetPostingBindingMode must be called first, or posting
 * returns silently. IsVerify tells the opener whether the window closed after a successful post.
 */
using Newtonsoft.Json;
using Stylet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Window = System.Windows.Window;
using torveNex.App.BindingModels;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;
using torveNex.Web.nordeTiaServer.Dtos.BBS;
using MessageBox = System.Windows.MessageBox;

namespace torveNex.App.ViewModels.PlayerClub.Forum
{
    public class PostReplyViewModel : Screen
    {
        private readonly IiGameServerClient iiGameServerClient;
        private readonly IWindowManager windowManager;

        public PostReplyViewModel(IiGameServerClient iiGameServerClient, IWindowManager windowManager)
        {
            this.iiGameServerClient = iiGameServerClient;
            this.windowManager = windowManager;
        }

        /// <summary>
        /// Clears text, attachments and the busy flag on each load, so a reused instance starts
        /// empty.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            Loading = false;
            FilePath = "";
            Content = "";
            CheckedBindingModel = null;
            // Clears the collection in place rather than replacing it, so the bound view keeps the
            // same collection instance.
            CheckedBindingModels.Clear();
        }

        private BindableCollection<CheckedBindingModel> _CheckedBindingModels = new BindableCollection<CheckedBindingModel>();
        public BindableCollection<CheckedBindingModel> CheckedBindingModels
        {
            get => _CheckedBindingModels;
            set
            {
                if (Equals(_CheckedBindingModels, value))
                {
                    return;
                }

                _CheckedBindingModels = value;
                NotifyOfPropertyChange(() => CheckedBindingModels);
            }
        }


        private CheckedBindingModel _CheckedBindingModel = null;
        public CheckedBindingModel CheckedBindingModel
        {
            get => _CheckedBindingModel;
            set
            {
                if (Equals(_CheckedBindingModel, value))
                {
                    return;
                }

                _CheckedBindingModel = value;
                NotifyOfPropertyChange(() => CheckedBindingModel);
            }
        }

        /// <summary>
        /// Holds the last chosen source path; only OnViewLoaded and UploadImage set it.
        /// </summary>
        private String FilePath = "";

        /// <summary>
        /// The post being replied to; its Id becomes the reply's PostId.
        /// </summary>
        private PostingBindingMode PostingBindingMode;

        public void SetPostingBindingMode(PostingBindingMode PostingBindingMode)
        {
            this.PostingBindingMode = PostingBindingMode;
        }

        /// <summary>
        /// Local folder under the application base directory where chosen files are copied before
        /// upload.
        /// </summary>
        private string CopyPath = AppDomain.CurrentDomain.BaseDirectory + "\\Resource\\Forum";
        public async void UploadImage()
        {
            // Only one attachment is allowed, so with an empty list the new item's index at 186 is
            // always 1.
            if (this.CheckedBindingModels.Count >= 1)
            {
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Forum_BS0027, "", MessageBoxButton.OK);
                return;
            }

            var OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            OpenFileDialog.Title = Language.Login_BS0047;
            OpenFileDialog.Filter = "Image|*.jpg;*.png;*.jpeg";
            if (OpenFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FilePath = OpenFileDialog.FileName;
                if (string.IsNullOrEmpty(FilePath))
                {
                    return;
                }
                long FileLength = new FileInfo(FilePath).Length;
                string Extension = System.IO.Path.GetExtension(FilePath);
                int FileType = 1;//1：图片，2：视频
                // A .mp4 or .mov extension counts as video with a 209,715,200-byte (200 MB) cap;
                // any other extension counts as an image with a 5,242,880-byte (5 MB) cap.
                if (Extension.ToLower() == ".mp4" || Extension.ToLower() == ".mov")
                {
                    if (FileLength > 200 * 1024 * 1024)
                    {
                        WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Forum_BS0030, "", MessageBoxButton.OK);
                        return;
                    }
                    FileType = 2;
                }
                else
                {
                    if (FileLength > 5 * 1024 * 1024)
                    {
                        WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Forum_BS0024, "", MessageBoxButton.OK);
                        return;
                    }
                }

                if (File.Exists(FilePath))
                {
                    if (!Directory.Exists(CopyPath))
                    {
                        Directory.CreateDirectory(CopyPath);
                    }
                    // The copy is named from the current time down to the millisecond, plus the
                    // source extension.
                    string NewFilePath = CopyPath + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + System.IO.Path.GetExtension(FilePath);
                    File.Copy(FilePath, NewFilePath);
                    CheckedBindingModel checkedBindingModel = new CheckedBindingModel(this.CheckedBindingModels.Count + 1, NewFilePath, "", FileType);
                    // A video item is flagged and loaded, while an image item gets the copied path
                    // as its preview file.
                    if (Extension.ToLower() == ".mp4" || Extension.ToLower() == ".mov")
                    {
                        checkedBindingModel.IsVideo = true;
                        checkedBindingModel.Load();
                    }
                    else
                    {
                        checkedBindingModel.ImageFile = NewFilePath;
                    }
                    CheckedBindingModels.Add(checkedBindingModel);
                }
            }
        }

        private String _Content;
        public string Content
        {
            get => this._Content;
            set
            {
                if (string.Equals(this._Content, value, StringComparison.Ordinal)) return;
                this._Content = value;
                this.NotifyOfPropertyChange(() => this.Content);
            }
        }


        /// <summary>
        /// Returns the server URL for the uploaded file, or an empty string if the response is
        /// null, unsuccessful or carries no data. Callers treat an empty result as a failed upload.
        /// </summary>
        private async Task<string> PutFile(string file)
        {
            String Extension = System.IO.Path.GetExtension(file);
            int FileType = 1;
            // Uses the same extension rule as UploadImage: 2 for .mp4 or .mov, otherwise 1.
            if (Extension.ToLower() == ".mp4" || Extension.ToLower() == ".mov")
            {
                FileType = 2;
            }
            ResponseInfo<string> Info = await iiGameServerClient.PutFile(file, FileType);
            if (Info != null)
            {
                if (Info.Code == 0 && Info.Success)
                {
                    if (!string.IsNullOrEmpty(Info.Data))
                    {
                        return Info.Data;
                    }
                }
                else
                {
                    // Server code 10025 gets its own localized message; any other failure shows
                    // the server's message if it sent one.
                    if (Info.Code == 10025)
                    {
                        WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Forum_BS0029, "", MessageBoxButton.OK);
                    }
                    else if (!string.IsNullOrEmpty(Info.Message))
                    {
                        WindowManagerEx.ShowMessageBoxEx(windowManager, Info.Message, "", MessageBoxButton.OK);
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Set true only after a successful post and false by Close, so the opener can tell a
        /// posted reply from a cancel.
        /// </summary>
        public Boolean IsVerify = false;

        private bool _Loading;
        public bool Loading
        {
            get => this._Loading;
            set
            {
                if (this._Loading == value) return ;
                this._Loading = value;
                this.NotifyOfPropertyChange(() => this.Loading);
            }
        }
        /// <summary>
        /// Guards run in order: empty or whitespace text shows a warning, while a missing user, a
        /// missing post or a send already in progress return silently.
        /// </summary>
        public async void UploadPostReply()
        {
            if (string.IsNullOrWhiteSpace(this.Content))
            {
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Forum_BS0022, "", MessageBoxButton.OK);
                return;
            }
            if (ConstConfig.UserDto == null)
            {
                return;
            }
            if (PostingBindingMode == null)
            {
                return;
            }
            if (Loading)
            {
                return;
            }
            try
            {
                // Set before any await so a second click while uploading hits the guard at 274.
                Loading = true;

                PostReplyInputDto PostReplyInptDto = new PostReplyInputDto();
                PostReplyInptDto.PostId = PostingBindingMode.Id;
                PostReplyInptDto.UserId = ConstConfig.UserDto.UserId;
                PostReplyInptDto.Content = Content;
                PostReplyInptDto.Pictures = new List<KeyValueModel>();

                // Uploads run one after another, and each result is stored on its item before the
                // picture list is built.
                foreach (CheckedBindingModel item in CheckedBindingModels)
                {
                    item.FileUrl = await PutFile(item.FilePath);
                }
                // Items with an empty FileUrl failed to upload and are skipped. Keys count only
                // the items that succeeded, so if the first of two fails, the second gets Key 1.
                foreach (CheckedBindingModel item in CheckedBindingModels)
                {
                    if (!string.IsNullOrEmpty(item.FileUrl))
                    {
                        KeyValueModel Value = new KeyValueModel();
                        Value.Key = PostReplyInptDto.Pictures.Count + 1;
                        Value.Value = item.FileUrl;
                        // FileClass carries the numeric file type as text, "1" for an image or "2"
                        // for a video.
                        Value.FileClass = item.FileType.ToString();
                        PostReplyInptDto.Pictures.Add(Value);
                    }
                }
                ResponseInfo<String> Info = await iiGameServerClient.PostReply(PostReplyInptDto);
                if (Info != null)
                {
                    if (Info.Code == 0 && Info.Success)
                    {
                        WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Forum_BS0020, "", MessageBoxButton.OK);
                        IsVerify = true;
                        // The return inside try still runs the finally block, so Loading is reset
                        // even when the window closes.
                        this.RequestClose();
                        return;
                    }
                    if (!string.IsNullOrEmpty(Info.Message))
                    {
                        WindowManagerEx.ShowMessageBoxEx(windowManager, Info.Message, "", MessageBoxButton.OK);
                    }
                }
            }
            finally
            {
                // Resets the busy flag after success, failure or an exception, so posting can be
                // retried.
                Loading = false;
            }
        }
        public void DeleteImage()
        {
            // Does nothing when no attachment is selected.
            if (this.CheckedBindingModel != null)
            {
                CheckedBindingModels.Remove(this.CheckedBindingModel);
            }
        }
        public void Close()
        {
            // Marks the close as a cancel before closing, so the opener does not treat it as a
            // posted reply.
            IsVerify = false;
            this.RequestClose();
        }
    }
}
