/*
 * Drives a settings panel that turns a picture the user picks locally into an AI-generated avatar,
 * and can upload a result as the account's profile picture. On the first view load it restores
 * saved results from the AIDrawConfig file, subscribes to the shared picker dialog's selection
 * event and fetches draw themes. Every load refreshes the draw counts. AIHeadPortrait validates
 * the input, inserts a loading placeholder at the head of AIImages and runs CreateAIHeadPortrait
 * on a worker thread; that method swaps the placeholder for the saved PNG and persists the list.
 * Save and EditUserInfoAsync upload the selected result and broadcast the new avatar URL.
 */
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;
using Stylet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.App.ViewModels.Setting.AI;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;

namespace torveNex.App.ViewModels.Setting
{
    /// <inheritdoc />
    /// <summary>
    /// AI头像面板
    /// </summary>
    public class AIHeadPortraitViewModel : Screen
    {
        /// <summary>
        /// Server client used for themes, draw counts, drawing, statistics and uploads; every
        /// network call in this class goes through it.
        /// </summary>
        private readonly IiGameServerClient iiGameServerClient;
        /// <summary>
        /// Used both for the login check and to publish HeadPortraitsEventMessage after an avatar
        /// upload.
        /// </summary>
        private readonly IEventAggregator eventAggregator;
        private Castle.Core.Logging.ILogger logger;
        private readonly IWindowManager windowManager;
        /// <summary>
        /// One picker dialog instance is created in the constructor and reused for every ShowAIFile
        /// call, so its SelectedImageEvent handler must be attached only once.
        /// </summary>
        private readonly AIFileViewModel AIFileViewMode;
        /// <summary>
        /// Backs the persisted list of generated images: InitConfig reads it and SaveConfig
        /// rewrites it.
        /// </summary>
        private readonly IConfigManager<AIDrawConfig> configManager;
        /// <summary>
        /// Guards the one-time setup in OnViewLoaded, so later view loads neither re-read the
        /// config nor attach the selection handler again.
        /// </summary>
        private bool Inited;

        public AIHeadPortraitViewModel(IiGameServerClient iiGameServerClient, IEventAggregator eventAggregator,
            IWindowManager windowManager, IViewModelFactory viewModelFactory,
            IConfigManagerFactory configManagerFactory)
        {
            this.iiGameServerClient = iiGameServerClient;
            this.eventAggregator = eventAggregator;
            this.windowManager = windowManager;
            this.AIFileViewMode = viewModelFactory.CreateAIFileView();
            configManager = configManagerFactory.CreateConfigManager<AIDrawConfig>(SpecialPath.GetConfigPath<AIDrawConfig>(""));
        }

        /// <summary>
        /// Generated results, newest first. While a draw is running, index 0 holds a placeholder
        /// with an empty ThumbnailPath.
        /// </summary>
        private BindableCollection<AIFileViewModel.AICusImage> aiImages = new BindableCollection<AIFileViewModel.AICusImage>();
        public BindableCollection<AIFileViewModel.AICusImage> AIImages
        {
            get => aiImages;
            set
            {
                if (Equals(aiImages, value)) return;
                aiImages = value;
                OnPropertyChanged(nameof(AIImages));
            }
        }

        private BindableCollection<DrawThemeConfigModel> drawThemeConfigModels = new BindableCollection<DrawThemeConfigModel>();
        public BindableCollection<DrawThemeConfigModel> DrawThemeConfigModels
        {
            get => drawThemeConfigModels;
            set
            {
                if (Equals(drawThemeConfigModels, value)) return;
                drawThemeConfigModels = value;
                OnPropertyChanged(nameof(DrawThemeConfigModels));
            }
        }

        private DrawThemeConfigModel selectedDrawThemeConfig;

        public DrawThemeConfigModel SelectedDrawThemeConfig
        {
            get => selectedDrawThemeConfig;
            set
            {
                if (Equals(selectedDrawThemeConfig, value)) return;
                selectedDrawThemeConfig = value;
                OnPropertyChanged(nameof(SelectedDrawThemeConfig));
            }
        }

        private bool isHaveAIImage;
        public bool IsHaveAIImage
        {
            get => isHaveAIImage;
            set
            {
                if (isHaveAIImage == value) return;
                isHaveAIImage = value;
                OnPropertyChanged(nameof(IsHaveAIImage));
            }
        }

        private string aiTitle = "";
        public string AITitle
        {
            get => aiTitle;
            set
            {
                if (string.Equals(aiTitle, value, StringComparison.Ordinal)) return;
                aiTitle = value;
                OnPropertyChanged(nameof(AITitle));
                // Keeps the bound character count in step with the title. Null or empty gives 0,
                // so clearing the title after a draw resets the counter.
                AITitleLenth = string.IsNullOrEmpty(aiTitle) ? 0 : aiTitle.Length;
            }
        }

        private int aiTitleLenth;
        public int AITitleLenth
        {
            get => aiTitleLenth;
            set
            {
                if (aiTitleLenth == value) return;
                aiTitleLenth = value;
                OnPropertyChanged(nameof(AITitleLenth));
            }
        }

        private bool isSelectedImage;
        public bool IsSelectedImage
        {
            get => isSelectedImage;
            set
            {
                if (isSelectedImage == value) return;
                isSelectedImage = value;
                OnPropertyChanged(nameof(IsSelectedImage));
            }
        }

        private AIFileViewModel.AICusImage cusImage;
        public AIFileViewModel.AICusImage CusImage
        {
            get => cusImage;
            set
            {
                if (Equals(cusImage, value)) return;
                cusImage = value;
                OnPropertyChanged(nameof(CusImage));
                // A non-null source image turns IsSelectedImage on. ClearImage and a successful
                // draw set CusImage to null, which turns it off.
                IsSelectedImage = cusImage != null;
            }
        }

        /// <summary>
        /// 视图加载时
        /// </summary>
        protected override async void OnViewLoaded()
        {
            // The first load restores history, selects the newest item and loads themes; later
            // loads go straight to the draw-count refresh.
            if (!Inited)
            {
                InitConfig();
                //是否有图片
                if (AIImages.Count > 0)
                {
                    SelectedCusImage = AIImages.FirstOrDefault();
                    IsHaveAIImage = true;
                }
                else
                {
                    IsHaveAIImage = false;
                }
                // Attached only here, because the dialog instance is shared; a second subscription
                // would run the handler twice per pick.
                AIFileViewMode.SelectedImageEvent += AIFileViewMode_SelectedImageEvent;
                //获取绘图主题类型
                await GetDrawThemeConfig(1);
                Inited = true;
            }
            //获取次数
            if (ConstConfig.UserDto != null)
            {
                // Runs on every load, not only the first, so the counts are fetched again each
                // time the panel is shown. It is skipped when no user is logged in.
                GetDrawNumber(ConstConfig.UserDto.UserId);
            }
        }

        private void InitConfig()
        {
            // Restores only entries whose thumbnail file still exists on disk. Missing files are
            // dropped silently and vanish from the config the next time SaveConfig rewrites it.
            if (configManager.Config.AICusImages != null && configManager.Config.AICusImages.Count > 0)
            {
                foreach (var item in configManager.Config.AICusImages)
                {
                    if (File.Exists(item.ThumbnailPath))
                    {
                        AIImages.Add(new AIFileViewModel.AICusImage()
                        {
                            ThumbnailPath = item.ThumbnailPath,
                            Keyword = item.Keyword
                        });
                    }
                }
            }
        }

        private void SaveConfig()
        {
            // An empty list never overwrites the config, so in that case the previously saved
            // entries stay on disk.
            if (AIImages != null && AIImages.Count > 0)
            {
                // The stored list is replaced wholesale rather than merged, so the saved order
                // mirrors AIImages, newest first.
                configManager.Config.AICusImages = new List<AICusImageModel>();
                foreach (var item in AIImages)
                {
                    configManager.Config.AICusImages.Add(new AICusImageModel()
                    {
                        ThumbnailPath = item.ThumbnailPath,
                        Keyword = item.Keyword
                    });
                }
                configManager.SaveConfig();
            }
        }

        /// <summary>
        /// 选择的AI图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AIFileViewMode_SelectedImageEvent(object sender, EventArgs e)
        {
            // The picker passes the chosen image as sender, and a sender of any other type would
            // throw on the cast. A pick also closes the shared dialog.
            if(sender!=null)
            {
                CusImage= (AIFileViewModel.AICusImage)sender;
                AIFileViewMode?.RequestClose();
            }
        }

        /// <summary>
        /// 清空图片
        /// </summary>
        public void ClearImage()
        {
            CusImage = null;
        }

        /// <summary>
        /// 本地Ai文件
        /// </summary>
        public void ShowAIFile()
        {
            // Modal: this returns once the selection handler calls RequestClose or the user closes
            // the dialog.
            windowManager?.ShowDialog(AIFileViewMode);
        }

        /// <summary>
        /// GIF显示隐藏
        /// </summary>
        private bool loading;

        /// <summary>
        /// Drives the GIF while a draw is pending. AIHeadPortrait sets it; the draw's finally block
        /// and CusImageSelectionChanged clear it.
        /// </summary>
        public bool Loading
        {
            get => loading;
            set
            {
                if (loading == value) return;
                loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }

        /// <summary>
        /// Turned off for the duration of a draw and turned back on only in the finally block of
        /// CreateAIHeadPortrait.
        /// </summary>
        private bool isEnabled = true;
        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// Mapped to the request's Gender field: true sends "1" and false sends "2".
        /// </summary>
        private bool isBoy = true;
        public bool IsBoy
        {
            get => isBoy;
            set
            {
                if (isBoy == value) return;
                isBoy = value;
                OnPropertyChanged(nameof(IsBoy));
            }
        }

        /// <summary>
        /// 上传
        /// </summary>
        public void AIHeadPortrait()
        {
            //显示登录界面
            if (ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator))
            {
                return;
            }
            // Checks run in this order: login, theme chosen, theme keyword array non-empty, then
            // source image and user. The first failing check ends the call, and only the two theme
            // checks show a message.
            if (SelectedDrawThemeConfig == null)
            {
                //提示选择模板
                windowManager?.ShowMessageBoxEx(Language.AI_BS0031, "");
                return;
            }
            // This checks the selected theme's split keyword array, not AITitle, so the user's own
            // prompt may be empty.
            if (SelectedDrawThemeConfig.Keyword == null || SelectedDrawThemeConfig.Keyword.Length == 0)
            {
                //提示添加描述
                windowManager?.ShowMessageBoxEx(Language.AI_BS0032, "");
                return;
            }
            if (CusImage == null || ConstConfig.UserDto == null)
            {
                return;
            }
            // From here the controls stay locked until the finally block of CreateAIHeadPortrait
            // runs.
            Loading = true;
            IsEnabled = false;
            //显示GIF
            AIImages.Insert(0, new AIFileViewModel.AICusImage() { Load = true, Keyword = AITitle });
            //是否有图片
            if (AIImages.Count > 0)
            {
                // The placeholder just inserted makes the count at least 1, so this branch always
                // runs and selects the placeholder.
                IsHaveAIImage = true;
                SelectedCusImage = AIImages.FirstOrDefault();
            }
            //获得选择图片
            if (CusImage != null)
            {
                //当前账户
                if (ConstConfig.UserDto != null)
                {
                    // The draw runs on the thread pool. The async void method returns at its first
                    // await, so nothing here waits for the result; its collection and flag updates
                    // are sent back to the UI thread through Execute.
                    Task.Run(() =>
                    {
                        CreateAIHeadPortrait(ConstConfig.UserDto.UserId, CusImage.ThumbnailPath, AITitle);
                    });
                }
            }
        }

        /// <summary>
        /// The default of 5 is shown only until GetDrawNumber receives the server's counts.
        /// </summary>
        private int drawNumber = 5;
        public int DrawNumber
        {
            get => drawNumber;
            set
            {
                if (drawNumber == value) return;
                drawNumber = value;
                OnPropertyChanged(nameof(DrawNumber));
            }
        }

        private int userDrawNumber = 5;

        /// <summary>
        /// Holds the server's DrawNumber minus its UserDrawNumber, not a raw server value.
        /// </summary>
        public int UserDrawNumber
        {
            get => userDrawNumber;
            set
            {
                if (userDrawNumber == value) return;
                userDrawNumber = value;
                OnPropertyChanged(nameof(UserDrawNumber));
            }
        }

        /// <summary>
        /// AI绘画头像
        /// </summary>
        public async void CreateAIHeadPortrait(string userId, string File, string aiTitle)
        {
            try
            {
                //风格
                int styleRandm = new Random().Next(1, Convert.ToInt32(SelectedDrawThemeConfig.StyleIndex));
                // The style sent is random, and Random.Next excludes its upper bound. A StyleIndex
                // of 4 yields 1, 2 or 3, and a StyleIndex of 1 yields 1. A non-numeric StyleIndex
                // or one below 1 throws and ends in the catch.
                DrawV2Input drawV2Input = new DrawV2Input
                {
                    UserId = userId,
                    Base64Image = Utils.Utils.ImageToBase64(File),
                    StyleIndex = styleRandm.ToString(),
                    Gender = IsBoy ? "1" : "2",
                    ModelId = SelectedDrawThemeConfig.ModelId,
                    Prompt = aiTitle,
                };

                // Success with a non-blank image saves and shows it. Code 10028 gets its own
                // message, and any other failure shows the server message if there is one. A null
                // response, a success with a blank image, or a failure without a message falls
                // through to the generic AI_BS0024 message.
                var response = await iiGameServerClient?.DrawV2(drawV2Input);

                if (response != null)
                {
                    if (response.Code == 0 && response.Success)
                    {
                        if (!string.IsNullOrWhiteSpace(response.Data.ResultImage))
                        {
                            //刷新UI
                            Execute.OnUIThreadSync(() =>
                            {
                                //保存转换后的图片
                                var outPath = Directory.GetCurrentDirectory() + @"\Resource\AI\Out";
                                // Results go to Resource\AI\Out under the process's current
                                // directory, which is created on first use.
                                if (!Directory.Exists(outPath))
                                {
                                    Directory.CreateDirectory(outPath);
                                }
                                // Each file is named by the local timestamp down to milliseconds,
                                // so successive results sort by creation time.
                                var outFile = outPath + @"\" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".png";
                                response.Data.ResultImage.SaveBase64AsImage(outFile);
                                // The placeholder at index 0 is replaced only if the decoded file
                                // exists. Otherwise it stays until the finally block removes it,
                                // and no message is shown.
                                if (System.IO.File.Exists(outFile))
                                {
                                    //替换图片
                                    AIImages[0] = new AIFileViewModel.AICusImage()
                                    {
                                        ThumbnailPath = outFile,
                                        Keyword = aiTitle
                                    };
                                    // Clearing CusImage and AITitle resets the form for the next
                                    // draw; SaveConfig then persists the list with the new result
                                    // first.
                                    CusImage = null;
                                    AITitle = "";
                                    //保存配置
                                    SaveConfig();
                                }
                            });
                            //添加统计
                            await iiGameServerClient.AddStatistics(new StatisticsDto()
                            {
                                UserId = ConstConfig.UserDto.UserId,
                                Action = StatisticsActionEnum.AIDrawV2AddToDesktop
                            });
                            // Returning here skips the generic error message, but the finally
                            // block still runs.
                            return;
                        }
                    }
                    else
                    {
                        //重试次数过多
                        if (response.Code == 10028)
                        {
                            windowManager?.ShowMessageBoxEx(Language.AI_BS0033, "");
                            return;
                        }
                        if (!string.IsNullOrWhiteSpace(response.Message))
                        {
                            windowManager?.ShowMessageBoxEx(response.Message, "");
                            return;
                        }
                    }
                }
                //提示请求错误
                windowManager?.ShowMessageBoxEx(Language.AI_BS0024, "");
            }
            catch (Exception ex)
            {
                // Exceptions from the style parse, the Base64 conversion, the request, file I/O or
                // the statistics call all end here, and the generic error is shown on the UI
                // thread.
                logger?.Error("AI draw failed", ex);
                //提示请求错误
                Execute.OnUIThread(() => windowManager?.ShowMessageBoxEx(Language.AI_BS0024, ""));
            }
            finally
            {
                //获取次数
                GetDrawNumber(userId);
                //刷新UI
                Execute.OnUIThreadSync(() =>
                {
                    // The count refresh above runs whether or not the draw succeeded. This step
                    // removes every entry without a path, which is the placeholder after a
                    // failure; after a success the placeholder was already replaced, so nothing is
                    // removed.
                    AIImages.RemoveRange(AIImages.Where(a => string.IsNullOrWhiteSpace(a.ThumbnailPath)).ToList());
                    Loading = false;
                    if (AIImages.Count > 0)
                    {
                        // Reselects the first entry, which is either the new result or, once the
                        // placeholder is gone, the previous newest item.
                        SelectedCusImage = AIImages.FirstOrDefault();
                        IsHaveAIImage = true;
                    }
                    else
                    {
                        IsHaveAIImage = false;
                    }
                    IsEnabled = true;
                });
            }
        }

        /// <summary>
        /// 上传AI 图片
        /// </summary>
        private async Task<string> UploadImg(string folder, string file)
        {
            // Returns the uploaded file's URL on success; every failure path returns null. Code
            // 10025 maps to Language.Forum_BS0029, and otherwise any server message is shown.
            var response = await iiGameServerClient?.UploadImg(folder, file);
            if (response != null)
            {
                if (response.Code == 0 && response.Success)
                {
                    if (!string.IsNullOrEmpty(response.Data))
                    {
                        //返回Url
                        return response.Data;
                    }
                }
                else
                {
                    if (response.Code == 10025)
                    {
                        //文件上传大小限制
                        windowManager.ShowMessageBoxEx(Language.Forum_BS0029, "");
                        return null;
                    }

                    if (!string.IsNullOrEmpty(response.Message))
                    {
                        windowManager?.ShowMessageBoxEx(response.Message, "");
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获取绘图主题配置
        /// </summary>
        private async Task<string> GetDrawThemeConfig(int drawThemeType)
        {
            // The result is null on every path; callers await this method only so that
            // DrawThemeConfigModels gets filled.
            var response = await iiGameServerClient?.GetDrawThemeConfig(drawThemeType);
            if (response != null)
            {
                if (response.Code == 0 && response.Success)
                {
                    Execute.OnUIThreadSync(() =>
                    {
                        DrawThemeConfigModels.Clear();
                        foreach (var item in response.Data)
                        {
                            if (!string.IsNullOrWhiteSpace(item.Keyword))
                            {
                                // The server keyword string is split on backslashes into the array
                                // that AIHeadPortrait requires to be non-empty. Themes with a
                                // blank keyword are skipped, so every listed theme has at least
                                // one keyword.
                                var keywords = item.Keyword.Split('\\');
                                DrawThemeConfigModels.Add(new DrawThemeConfigModel
                                {
                                    Description = item.Description,
                                    Icon = item.Icon,
                                    Id = item.Id,
                                    IsEnabled = item.IsEnabled,
                                    Keyword = keywords,
                                    Remarks = item.Remarks,
                                    Sort = item.Sort,
                                    Title = item.Title,
                                    ModelId = item.ModelId,
                                    StyleIndex = item.StyleIndex,
                                    Type = item.Type,
                                    XcxIcon=item.XcxIcon,
                                });
                            }
                        }
                        if (DrawThemeConfigModels.Count > 0)
                        {
                            // Preselects the first theme so a draw can start without a manual
                            // choice. An empty list leaves the previous selection unchanged, since
                            // Clear does not reset it.
                            SelectedDrawThemeConfig = DrawThemeConfigModels.FirstOrDefault();
                        }
                    });
                }
                else
                {
                    if (!string.IsNullOrEmpty(response.Message))
                    {
                        windowManager?.ShowMessageBoxEx(response.Message, "");
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获取绘图次数
        /// </summary>
        public async void GetDrawNumber(string userId)
        {
            // Fire-and-forget: callers cannot await it, and the counts arrive later through
            // Execute.OnUIThread.
            var response = await iiGameServerClient?.GetDrawNumber(userId);
            if (response != null)
            {
                if (response.Code == 0 && response.Success)
                {
                    if (response.Data != null)
                    {
                        Execute.OnUIThread(() =>
                        {
                            DrawNumber = response.Data.DrawNumber;
                            // For example, a server DrawNumber of 5 and UserDrawNumber of 2 gives
                            // DrawNumber 5 and UserDrawNumber 3.
                            UserDrawNumber = response.Data.DrawNumber - response.Data.UserDrawNumber;
                        });
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(response.Message))
                    {
                        windowManager?.ShowMessageBoxEx(response.Message, "");
                    }
                }
            }
        }

        private AIFileViewModel.AICusImage selectedCusImage;
        public AIFileViewModel.AICusImage SelectedCusImage
        {
            get => selectedCusImage;
            set
            {
                if (Equals(selectedCusImage, value)) return;

                selectedCusImage = value;
                OnPropertyChanged(nameof(SelectedCusImage));
            }
        }

        /// <summary>
        /// 打开图片
        /// </summary>
        public void OpenImage(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // An entry opens only on a double click on a selected entry that has a path; the
                // placeholder has no path and is ignored.
                if (SelectedCusImage != null && !string.IsNullOrWhiteSpace(SelectedCusImage.ThumbnailPath) &&
                   e.ClickCount == 2)
                {
                    //打开图片
                    Process.Start(new ProcessStartInfo(@SelectedCusImage.ThumbnailPath));
                }
            }
            catch (Exception ex)
            {
                // ignored
            }
        }

        /// <summary>
        /// 打开图片所在文件夹
        /// </summary>
        public void OpenDirectory()
        {
            try
            {
                if (SelectedCusImage != null && !string.IsNullOrWhiteSpace(SelectedCusImage.ThumbnailPath) && File.Exists(SelectedCusImage.ThumbnailPath))
                {
                    // Opens Explorer at the image's folder. Unlike OpenImage, this requires the
                    // file to exist, not just a non-blank path.
                    string dirPath = Path.GetDirectoryName(SelectedCusImage.ThumbnailPath);
                    Process.Start("explorer.exe", dirPath);//打开指定路径
                }
            }
            catch (Exception ex)
            {
                // ignored
            }
        }


        /// <summary>
        /// GIF显示隐藏
        /// </summary>
        private bool loadingEdit = false;

        /// <summary>
        /// Shows the GIF while an avatar upload runs; Save sets it and the end of EditUserInfoAsync
        /// clears it.
        /// </summary>
        public bool LoadingEdit
        {
            get => loadingEdit;
            set
            {
                if (loadingEdit == value) return;
                loadingEdit = value;
                OnPropertyChanged(nameof(LoadingEdit));
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public async void Save()
        {
            //显示登录界面
            if (ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator))
            {
                return;
            }
            // EditUserInfoAsync is not awaited, so Save returns at once and that method clears
            // LoadingEdit.
            LoadingEdit = true;
            EditUserInfoAsync();
        }

        public async void EditUserInfoAsync()
        {
            // Without a selected path or a logged-in user, nothing is uploaded and the flag is
            // reset right away.
            if (SelectedCusImage != null && !string.IsNullOrWhiteSpace(SelectedCusImage.ThumbnailPath) && ConstConfig.UserDto != null)
            {
                var response = await iiGameServerClient.UploadAvatar(SelectedCusImage.ThumbnailPath, ConstConfig.UserDto.UserId);
                if (response != null)
                {
                    if (response.Code == 0)
                    {
                        // Only a non-empty URL updates the shared user record, notifies other
                        // views through HeadPortraitsEventMessage and shows AI_BS0025. A code-0
                        // response with empty Data shows nothing.
                        if (!string.IsNullOrEmpty(response.Data))
                        {
                            //头像地址
                            ConstConfig.UserDto.HeadImgUrl = response.Data;
                            //刷新UI
                            Execute.OnUIThreadSync(() =>
                            {
                                //通知刷新头像
                                eventAggregator.Publish(new HeadPortraitsEventMessage()
                                {
                                    HeadImgUrl = ConstConfig.UserDto.HeadImgUrl
                                });
                                windowManager.ShowMessageBoxEx(Language.AI_BS0025, "");
                            });
                        }
                    }
                    else
                    {
                        // A server message takes precedence; code 10025 gets Language.Forum_BS0029
                        // only when the message is empty.
                        if (!string.IsNullOrEmpty(response.Message))
                        {
                            windowManager.ShowMessageBoxEx(response.Message, "");
                        }
                        else
                        {
                            if (response.Code == 10025)
                            {
                                //文件上传大小限制
                                windowManager.ShowMessageBoxEx(Language.Forum_BS0029, "");
                            }
                        }
                    }
                }
            }
            // Reached on every path that does not throw, including the skipped-upload case, so
            // LoadingEdit is cleared after each normal completion.
            Execute.OnUIThreadSync(() =>
            {
                LoadingEdit = false;
            });
        }

        public void CusImageSelectionChanged()
        {
            // Mirrors the selection into Loading: the placeholder, which has no path, shows the
            // GIF, and any saved result hides it. A null selection leaves Loading as it was.
            if (SelectedCusImage != null)
            {
                if (!string.IsNullOrWhiteSpace(SelectedCusImage.ThumbnailPath))
                {
                    Loading = false;
                    return;
                }
                //加载中
                Loading = true;
            }
        }

        public void CopyTitle()
        {
            try
            {
                // Copies the selected entry's prompt and confirms with AI_BS0028. Clipboard
                // failures are swallowed without a message.
                if (SelectedCusImage != null && !string.IsNullOrEmpty(SelectedCusImage.Keyword))
                {
                    Clipboard.SetText(SelectedCusImage.Keyword);
                    windowManager?.ShowMessageBoxEx(Language.AI_BS0028, "");
                }
            }
            catch (Exception ex)
            {
                // ignored
            }
        }
    }
}
