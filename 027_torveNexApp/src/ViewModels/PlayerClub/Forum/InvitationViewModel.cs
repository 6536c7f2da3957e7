/*
 * Drives a forum post editor: the user picks a module, up to five topics and attachment files,
 * then submits a title and body to the game server. Topics move between an available list and a
 * selected list, and the selected count drives IsTopicNull. UploadImage copies each chosen file
 * into a local folder and queues it. UploadPosting first sends each queued file through PutFile,
 * then posts the post with the returned URLs and closes the screen on success. OnViewLoaded resets
 * the form on every showing, and IsVerify tells the caller whether the screen closed after a
 * successful post.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Stylet;
using torveNex.Web.nordeTiaServer;
using System.Windows.Forms;
using System.IO;
using System.Collections.Concurrent;
using torveNex.Web.nordeTiaServer.Dtos.BBS;
using torveNex.App.BindingModels;
using System.Windows;

namespace torveNex.App.ViewModels.PlayerClub.Forum
{
    public class InvitationViewModel : Stylet.Screen
    {

        /// <summary>
        /// Server client used for the topic list, file uploads and the final post request.
        /// </summary>
        private IiGameServerClient iiGameServerClient;

        /// <summary>
        /// Used for every message box shown by this screen and passed through to WindowManagerEx.
        /// </summary>
        private IWindowManager windowManager;


        public InvitationViewModel(IiGameServerClient iiGameServerClient,
            IWindowManager windowManager)
        {
            this.iiGameServerClient = iiGameServerClient;
            this.windowManager = windowManager;
        }


        /// <summary>
        /// Runs each time the view loads, so the same instance can be reopened and start with an
        /// empty form.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            // On the first load, the topics are fetched and the handler is attached once, so
            // reopening neither duplicates topics nor subscribes twice.
            if (!Inited)
            {
                GetTopicList();
                SelectedTopicViewModels.CollectionChanged += SelectedTopicViewModels_CollectionChanged;
                Inited = true;
            }
            else
            {
                // On later loads, topics picked last time go back into the available list so they
                // can be chosen again.
                if (SelectedTopicViewModels.Count > 0)
                {
                    TopicViewModels.AddRange(SelectedTopicViewModels);
                    SelectedTopicViewModels.Clear();
                }

            }
            // Clears a Loading flag that a previous post could have left set, then restores the
            // combined image and video filter and empties every field and attachment.
            Loading = false;

            Filter = "Image|*.jpg;*.png;*.jpeg;*.mp4;*.mov";
            FilePath = "";
            Title = "";
            Content = "";
            this.CheckedBindingModel = null;
            CheckedBindingModels.Clear();
        }

        /// <summary>
        /// Keeps IsTopicNull equal to "no topic selected", whichever way the selected list changed.
        /// </summary>
        private void SelectedTopicViewModels_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (SelectedTopicViewModels.Count == 0)
            {
                IsTopicNull = true;
            }
            else
            {
                IsTopicNull = false;
            }
        }



        private BindableCollection<ModuleBindingModel> moduleBindingModels = new BindableCollection<ModuleBindingModel>();

        public BindableCollection<ModuleBindingModel> ModuleBindingModels
        {
            get { return moduleBindingModels; }
            set
            {
                if (object.Equals(moduleBindingModels, value))
                {
                    return;
                }
                moduleBindingModels = value;
                NotifyOfPropertyChange("ModuleBindingModels");
            }
        }

        private ModuleBindingModel selectedModule;

        public ModuleBindingModel SelectedModule
        {
            get { return selectedModule; }
            set
            {
                if (object.Equals(selectedModule, value))
                {
                    return;
                }
                selectedModule = value;
                NotifyOfPropertyChange("SelectedModule");
            }
        }

        /// <summary>
        /// Set to true after a successful post and to false by Close, so whoever opened the screen
        /// can tell a post from a cancel.
        /// </summary>
        private bool isVerify;

        public bool IsVerify
        {
            get { return isVerify; }
            set
            {
                if (isVerify == value)
                {
                    return;
                }
                isVerify = value;
                NotifyOfPropertyChange("IsVerify");
            }
        }



        /// <summary>
        /// If the list has items, SelectedModule becomes the given module, or the first item when
        /// none is given. With a null or empty list, SelectedModule keeps its old value while the
        /// list is still replaced.
        /// </summary>
        public void SetModuleBindingModels(BindableCollection<ModuleBindingModel> moduleBindingModels,
            ModuleBindingModel selectedModuleBindingModel)
        {
            if (moduleBindingModels != null && moduleBindingModels.Count > 0)
            {
                if (selectedModuleBindingModel == null)
                {
                    SelectedModule = moduleBindingModels.FirstOrDefault();
                }
                else
                {
                    SelectedModule = selectedModuleBindingModel;
                }
            }
            this.ModuleBindingModels = moduleBindingModels;
        }


        /// <summary>
        /// Path of the file most recently chosen in the open dialog.
        /// </summary>
        private string FilePath = "";
        /// <summary>
        /// Dialog filter that narrows to one kind of file once an attachment is queued and widens
        /// again when all are deleted.
        /// </summary>
        private string filter = "Image|*.jpg;*.png;*.jpeg;*.mp4;*.mov";

        public string Filter
        {
            get { return filter; }
            set
            {
                if (string.Equals(filter, value, StringComparison.Ordinal))
                {
                    return;
                }
                filter = value;
                NotifyOfPropertyChange("Filter");
            }
        }


        //当前上传图片所在的文件夹
        private string CopyPath = AppDomain.CurrentDomain.BaseDirectory + "\\Resource\\Forum";

        /// <summary>
        /// Attachment rules: a post holds either one video or up to nine images. The size and type
        /// checks run before the file is copied locally and queued.
        /// </summary>
        public async void UploadImage()
        {
            // Once any video is queued, no further file is accepted, whether image or video.
            if (CheckedBindingModels.Where(i => i.IsVideo == true).ToList().Count >= 1)
            {
                WindowManagerEx.ShowMessageBoxEx(windowManager,"添加的视频超出限制", "", MessageBoxButton.OK);
                return;
            }

            // Nine queued images is the cap, so the tenth attempt is refused.
            if (CheckedBindingModels.Where(i => i.IsVideo == false).ToList().Count >= 9)
            {
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Forum_BS0027, "", MessageBoxButton.OK);
                return;
            }

            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Title = Language.Login_BS0047;
            openFile.Filter = Filter;
            if (openFile.ShowDialog() == DialogResult.OK)
            {
                FilePath = openFile.FileName;
                if (string.IsNullOrEmpty(FilePath))
                {
                    return;
                }



                var fileInfo = new FileInfo(FilePath);
                var llsize = fileInfo.Length;
                var extension = System.IO.Path.GetExtension(FilePath);
                var fileType= 1;
                // The extension alone decides the kind. The file type is 1 for images and 2 for
                // .mp4/.mov, and this value later goes to the server as FileClass.
                if( extension.ToLower()==".mp4"|| extension.ToLower() == ".mov")
                {
                    // 200 * 1024 * 1024 = 209,715,200 bytes, so a video of exactly that size is
                    // already refused (>=).
                    if(llsize>= 200 * 1024 * 1024)
                    {
                        WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Forum_BS0030, "", MessageBoxButton.OK);
                        return;
                    }
                    fileType = 2;
                    // After a video is accepted the filter offers only videos, though the count
                    // check above blocks any further pick anyway.
                    Filter = "Image|*.mp4;*.mov";
                }
                else
                {
                    // Images may be up to 5 * 1024 * 1024 = 5,242,880 bytes inclusive. One byte
                    // more is refused.
                    if (llsize > 5 * 1024 * 1024)
                    {
                        WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Forum_BS0024, "", MessageBoxButton.OK);
                        return;
                    }
                    // After the first image, the dialog shows only image types, so images and a
                    // video can't be mixed through the dialog.
                    Filter = "Image|*.jpg;*.png;*.jpeg";
                }

                if (System.IO.File.Exists(FilePath))
                {
                    if (!Directory.Exists(CopyPath))
                    {
                        Directory.CreateDirectory(CopyPath);
                    }

                    // The copy is named with a millisecond timestamp plus the original extension,
                    // so the source file name is not reused.
                    var dataTime = DateTime.Now.ToString("yyyyMMddHHmmssfff");

                    string path = CopyPath + "\\" + dataTime + System.IO.Path.GetExtension(FilePath);
                    System.IO.File.Copy(FilePath, path);
                    // The first constructor argument is the 1-based position at queue time (Count
                    // + 1).
                    var checkedBindingModel = new CheckedBindingModel(CheckedBindingModels.Count + 1, path, "", fileType);
                    if (extension.ToLower() == ".mp4" || extension.ToLower() == ".mov")
                    {
                        checkedBindingModel.IsVideo = true;
                        // Videos get IsVideo set before Load is called on the model. Images just
                        // expose the copied path as ImageFile.
                        checkedBindingModel.Load();
                    }
                    else
                    {
                        checkedBindingModel.ImageFile = path;
                    }
               
                    CheckedBindingModels.Add(checkedBindingModel);
                }
            }
        }

        private BindableCollection<CheckedBindingModel> checkedBindingModels = new BindableCollection<CheckedBindingModel>();

        public BindableCollection<CheckedBindingModel> CheckedBindingModels
        {
            get { return checkedBindingModels; }
            set
            {
                if (object.Equals(checkedBindingModels, value))
                {
                    return;
                }
                checkedBindingModels = value;
                NotifyOfPropertyChange("CheckedBindingModels");
            }
        }

        /// <summary>
        /// Starts true because no topic is selected before the first load.
        /// </summary>
        private bool isTopicNull = true;

        public bool IsTopicNull
        {
            get { return isTopicNull; }
            set
            {
                if (isTopicNull == value)
                {
                    return;
                }
                isTopicNull = value;
                NotifyOfPropertyChange("IsTopicNull");
            }
        }

        private BindableCollection<TopicViewModel> selectedTopicViewModels = new BindableCollection<TopicViewModel>();

        public BindableCollection<TopicViewModel> SelectedTopicViewModels
        {
            get { return selectedTopicViewModels; }
            set
            {
                if (object.Equals(selectedTopicViewModels, value))
                {
                    return;
                }
                selectedTopicViewModels = value;
                NotifyOfPropertyChange("SelectedTopicViewModels");
            }
        }

        private BindableCollection<TopicViewModel> topicViewModels = new BindableCollection<TopicViewModel>();

        public BindableCollection<TopicViewModel> TopicViewModels
        {
            get { return topicViewModels; }
            set
            {
                if (object.Equals(topicViewModels, value))
                {
                    return;
                }
                topicViewModels = value;
                NotifyOfPropertyChange("TopicViewModels");
            }
        }



        private CheckedBindingModel checkedBindingModel;

        public CheckedBindingModel CheckedBindingModel
        {
            get { return checkedBindingModel; }
            set
            {
                if (object.Equals(checkedBindingModel, value))
                {
                    return;
                }
                checkedBindingModel = value;
                NotifyOfPropertyChange("CheckedBindingModel");
            }
        }



        /// <summary>
        /// Uploads one local file and returns its server URL, or an empty string on any failure.
        /// UploadPosting treats an empty result as "leave this file out".
        /// </summary>
        private async Task<string> PutFile(string file)
        {

            var extension = System.IO.Path.GetExtension(file);

            var fileType = 1;

            // The same extension rule as UploadImage picks the type sent with the upload: 2 for
            // .mp4/.mov, 1 otherwise.
            if (extension.ToLower() == ".mp4" || extension.ToLower() == ".mov")
            {
                fileType = 2;
            }


            var responseInfo = await iiGameServerClient.PutFile(file, fileType);
            if (responseInfo != null)
            {
                // Success needs both Code 0 and Success. A successful reply with empty Data still
                // falls through to the empty return.
                if (responseInfo.Code == 0 && responseInfo.Success)
                {
                    if (!string.IsNullOrEmpty(responseInfo.Data))
                    {
                        return responseInfo.Data;
                    }
                }
                else
                {
                    // Code 10025 gets its own localized message. Other failures show the server's
                    // message if there is one, or nothing.
                    if (responseInfo.Code == 10025)
                    {
                        WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Forum_BS0029, "", MessageBoxButton.OK);
                    }
                    else if (!string.IsNullOrEmpty(responseInfo.Message))
                    {
                        WindowManagerEx.ShowMessageBoxEx(windowManager, responseInfo.Message, "", MessageBoxButton.OK);
                    }

                }
            }
            return "";
        }

        #region 属性值

        private string title;

        public string Title
        {
            get { return title; }
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                {
                    return;
                }
                title = value;
                NotifyOfPropertyChange("Title");
            }
        }

        private string content;

        public string Content
        {
            get { return content; }
            set
            {
                if (string.Equals(content, value, StringComparison.Ordinal))
                {
                    return;
                }
                content = value;
                NotifyOfPropertyChange("Content");
            }
        }

        private bool loading = false;

        public bool Loading
        {
            get { return loading; }
            set
            {
                if (loading == value)
                {
                    return;
                }
                loading = value;
                NotifyOfPropertyChange("Loading");
            }
        }
        #endregion

        /// <summary>
        /// Checks title, body, logged-in user and module in that order, and only the first two tell
        /// the user what is missing. Uploads the files one at a time, then sends the post.
        /// </summary>
        public async void UploadPosting()
        {
            if (string.IsNullOrWhiteSpace(Title))
            {
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Forum_BS0015, "", MessageBoxButton.OK);
                return;
            }
            if (string.IsNullOrWhiteSpace(Content))
            {
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Forum_BS0016, "", MessageBoxButton.OK);
                return;
            }

            if (ConstConfig.UserDto == null)
            {
                return;
            }

            if (SelectedModule == null)
            {
                return;
            }

            // Guards against a second click while a post is in progress. Loading is cleared at the
            // end whatever the server answered.
            if (Loading)
            {
                return;
            }
            Loading = true;
            //上传帖子
            var postingInputDto = new PostInputDto();
            postingInputDto.ModuleId = SelectedModule.Id;
            postingInputDto.UserId = ConstConfig.UserDto.UserId;
            postingInputDto.Title = Title;
            postingInputDto.Content = Content;
            // Joins the selected topic names with commas. With topics "A" and "B", the loop builds
            // "A,B," and the Substring below trims it to "A,B". With no topics, Topic keeps
            // whatever PostInputDto gives it.
            foreach (var item in SelectedTopicViewModels)
            {
                postingInputDto.Topic += item.TopicName + ",";
            }
            if (!string.IsNullOrWhiteSpace(postingInputDto.Topic))
            {
                postingInputDto.Topic = postingInputDto.Topic.Substring(0, postingInputDto.Topic.Length - 1);
            }
            postingInputDto.Pictures = new List<KeyValueModel>();

            //上传资源文件
            foreach (var item in CheckedBindingModels)
            {
                var fileUrl = await PutFile(item.FilePath);
                item.FileUrl = fileUrl;
            }



            // Keys are numbered from the attachments actually added. If the second of three files
            // fails, the other two get keys 1 and 2, with no gap.
            foreach (var item in CheckedBindingModels)
            {
                if (!string.IsNullOrEmpty(item.FileUrl))
                {
                    var keyValueModel = new KeyValueModel();
                    keyValueModel.Key = postingInputDto.Pictures.Count + 1;
                    keyValueModel.Value = item.FileUrl;
                    keyValueModel.FileClass = item.FileType.ToString();
                    postingInputDto.Pictures.Add(keyValueModel);
                }
            }



            var response = await iiGameServerClient.Posting(postingInputDto);
            if (response != null)
            {
                // On success IsVerify is set before RequestClose, so the caller sees true once the
                // screen closes. On failure the screen stays open with all inputs kept.
                if (response.Code == 0 && response.Success)
                {
                    WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Forum_BS0017, "", MessageBoxButton.OK);
                    IsVerify = true;
                    RequestClose();
                }
                else if (!string.IsNullOrEmpty(response.Message))
                {
                    WindowManagerEx.ShowMessageBoxEx(windowManager, response.Message, "", MessageBoxButton.OK);
                }
            }
            Loading = false;
        }

        private bool Inited;

        /// <summary>
        /// Appends the server's topics to the available list without clearing it first. On a failed
        /// or null reply the list stays as it was.
        /// </summary>
        public async void GetTopicList()
        {
            var response = await iiGameServerClient.GetTopicList();
            if (response != null && response.Code == 0 && response.Success)
            {
                foreach (var item in response.Data)
                {
                    TopicViewModels.Add(new TopicViewModel(item.Id, item.TopicName, item.Remarks, item.Description, item.Sort));
                }
            }


        }

        /// <summary>
        /// Moves a topic from the available list to the selected list. When five are already
        /// selected the call does nothing, which sets the five-topic limit.
        /// </summary>
        public void SelectedTopicViewModel(TopicViewModel topicViewModel)
        {
            if (SelectedTopicViewModels.Count < 5)
            {
                SelectedTopicViewModels.Add(topicViewModel);
                TopicViewModels.Remove(topicViewModel);
            }

        }

        /// <summary>
        /// Moves a topic back only if it is currently selected, so a topic can't end up twice in
        /// the available list this way.
        /// </summary>
        public void CancelTopicViewModel(TopicViewModel topicViewModel)
        {
            if (SelectedTopicViewModels.Contains(topicViewModel))
            {
                SelectedTopicViewModels.Remove(topicViewModel);
                TopicViewModels.Add(topicViewModel);
            }

        }

        /// <summary>
        /// Removes the attachment currently selected in the view. Once none remain, the filter
        /// again offers both images and videos, so the user can pick either kind.
        /// </summary>
        public void DeleteImage(){
            if(CheckedBindingModel!=null)
            {
                CheckedBindingModels.Remove(CheckedBindingModel);
            }

            if(CheckedBindingModels.Count == 0)
            {
                Filter = "Image|*.jpg;*.png;*.jpeg;*.mp4;*.mov";
            }

        }

        /// <summary>
        /// Closes without posting, with IsVerify false so the caller sees a cancel.
        /// </summary>
        public void Close()
        {
            IsVerify = false;
            RequestClose();
        }

    }

}
