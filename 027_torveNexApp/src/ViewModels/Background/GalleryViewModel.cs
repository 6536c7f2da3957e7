/*
 * Manages the background gallery: a list of built-in themes followed by user-added images, the
 * current selection and one global opacity. Loaded fills the list once from SourceCusImages and
 * the saved custom images, then restores the saved selection. OnViewLoaded, login and logout
 * messages lock or unlock the member-only entries. Each accepted change of selection, opacity or
 * list sets the skin, publishes a BackgroundEventMessage carrying the image path and both
 * opacities, and writes BackgroundConfig through SaveConfig. Incoming resource messages replace
 * built-in image paths, and theme-change messages switch to a named built-in only once.
 */
using torveNex.App.Common;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Utils;
using Stylet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Windows;
using Debug = System.Diagnostics.Debug;
using System.Threading;
using NLog;

namespace torveNex.App.ViewModels.Background
{
    /// <summary>
    /// GalleryViewModel
    /// </summary>
    public class GalleryViewModel : Screen, IHandle<LanguageHandover>, IDisposable,
        IHandle<ClientBackgroundOutEventMessage>, IHandle<BackgroundChangeEventMessage>,
        IHandle<UserInfoEventMessage>, IHandle<LoginOutEventMessage>
    {
        /// <summary>
        /// Publishes background, resource and daily-task messages; the constructor also subscribes
        /// this instance so its Handle methods receive messages.
        /// </summary>
        private IEventAggregator eventAggregator;

        /// <summary>
        /// Shows the add-image dialog and the notice that appears when a locked image is chosen.
        /// </summary>
        private IWindowManager windowManager;

        /// <summary>
        /// 添加壁纸图片视图模型
        /// </summary>
        private BackgroundViewModel backgroundViewModel;

        /// <summary>
        /// 添加壁纸视图模型
        /// </summary>
        public BackgroundViewModel BackgroundViewModel
        {
            get { return backgroundViewModel; }
            set
            {
                // The equality guard stops a repeat assignment from raising PropertyChanged; the
                // other bindable properties here use the same pattern.
                if (Equals(backgroundViewModel, value)) return;
                backgroundViewModel = value;
                OnPropertyChanged(nameof(BackgroundViewModel));
            }
        }

        /// <summary>
        /// 选择壁纸视图模型
        /// </summary>
        private WallpaperViewModel wallpaperViewModel;

        /// <summary>
        /// 添加壁纸视图模型
        /// </summary>
        public WallpaperViewModel WallpaperViewModel
        {
            get { return wallpaperViewModel; }
            set
            {
                if (Equals(wallpaperViewModel, value)) return;
                wallpaperViewModel = value;
                OnPropertyChanged(nameof(WallpaperViewModel));
            }
        }


        /// <summary>
        /// 配置文件管理
        /// </summary>
        private IConfigManager<BackgroundConfig> configManager;

        /// <summary>
        /// 视模型工厂接口
        /// </summary>
        private IViewModelFactory viewModelFactory;


        /// <summary>
        /// 多语言注入
        /// </summary>
        private ILanguageManager languageManager;

        /// <summary>
        /// 图片集合
        /// </summary>
        private BindableCollection<CusImage> cusImages = new BindableCollection<CusImage>();

        /// <summary>
        /// 是否已经初始化过（【转场动画】之后，是否重新读一次图库的工作）
        /// </summary>
        private bool Inited = false;

        /// <summary>
        /// 图片集合
        /// </summary>
        public BindableCollection<CusImage> CusImages
        {
            get { return cusImages; }
            set
            {
                if (Equals(cusImages, value)) return;
                cusImages = value;
                // Replacing the whole collection notifies the view; Dispose uses this setter to
                // set it to null.
                OnPropertyChanged(nameof(CusImages));
            }
        }

        /// <summary>
        /// 原始图片集合
        /// </summary>
        public List<CusImage> SourceCusImages = new List<CusImage>()
        {
            new CusImage()
            {
                // Index is a fixed key, not a list position. The language handler switches on it
                // to refresh localized names, which is why 9 and 11 are skipped. All built-ins
                // start with the same placeholder paths until a matching
                // ClientBackgroundOutEventMessage replaces them with a downloaded file.
                // SelectIndexName is the name saved in config and matched against resource file
                // names.
                Index = 0,
                IsDelete = false,
                SelectIndexName = "Default",
                ThumbnailPath = "/Resource/Images/Background/Default.png",
                ThumbnailPathImgSource = "pack://application:,,,/Resource/Images/Background/Default-b.png",
                Name = Language.Background_BS0011
            },
            new CusImage()
            {
                Index = 1,
                IsDelete = false,
                SelectIndexName = "nordeTia",
                ThumbnailPath = "/Resource/Images/Background/Default.png",
                ThumbnailPathImgSource = "pack://application:,,,/Resource/Images/Background/Default-b.png",
                Name = "nordeTia",
                BackgroundOpacity = 0.20
            },
            new CusImage()
            {
                Index = 2,
                IsDelete = false,
                SelectIndexName = "IbyFree",
                ThumbnailPath = "/Resource/Images/Background/Default.png",
                ThumbnailPathImgSource = "pack://application:,,,/Resource/Images/Background/Default-b.png",
                Name = Language.Background_BS0012,
                BackgroundOpacity = 0.50
            },
            new CusImage()
            {
                Index = 3,
                IsDelete = false,
                SelectIndexName = "Kudan",
                ThumbnailPath = "/Resource/Images/Background/Default.png",
                ThumbnailPathImgSource = "pack://application:,,,/Resource/Images/Background/Default-b.png",
                Name = "Kudan",
                BackgroundOpacity = 0.30,
                SkinType = SkinType.Kudan
            },
            new CusImage()
            {
                Index = 4,
                IsDelete = false,
                SelectIndexName = "Vulcan",
                ThumbnailPath = "/Resource/Images/Background/Default.png",
                ThumbnailPathImgSource = "pack://application:,,,/Resource/Images/Background/Default-b.png",
                Name = "Vulcan",
                BackgroundOpacity = 0.30,
                SkinType = SkinType.Vulcan
            },
            new CusImage()
            {
                Index = 5,
                IsDelete = false,
                SelectIndexName = "Neptune",
                ThumbnailPath = "/Resource/Images/Background/Default.png",
                ThumbnailPathImgSource = "pack://application:,,,/Resource/Images/Background/Default-b.png",
                Name = "Neptune",
                BackgroundOpacity = 0.30,
                SkinType = SkinType.Neptune
            },
            new CusImage()
            {
                Index = 6,
                IsDelete = false,
                SelectIndexName = "Luna",
                ThumbnailPath = "/Resource/Images/Background/Default.png",
                ThumbnailPathImgSource = "pack://application:,,,/Resource/Images/Background/Default-b.png",
                Name = Language.Background_BS0013,
                BackgroundOpacity = 0.30,
            },
            new CusImage()
            {
                Index = 7,
                IsDelete = false,
                SelectIndexName = "jiangxing",
                ThumbnailPath = "/Resource/Images/Background/Default.png",
                ThumbnailPathImgSource = "pack://application:,,,/Resource/Images/Background/Default-b.png",
                Name = Language.Background_BS0014,
                BackgroundOpacity = 0.25
            },
            new CusImage()
            {
                Index = 8,
                IsDelete = false,
                SelectIndexName = "YinXing",
                ThumbnailPath = "/Resource/Images/Background/Default.png",
                ThumbnailPathImgSource = "pack://application:,,,/Resource/Images/Background/Default-b.png",
                Name = Language.Background_BS0024,
                BackgroundOpacity = 0.25,
                SkinType = SkinType.YinXing
            },
            new CusImage()
            {
                Index = 10,
                IsDelete = false,
                SelectIndexName = "WuShangWuXing",
                ThumbnailPath = "/Resource/Images/Background/Default.png",
                ThumbnailPathImgSource = "pack://application:,,,/Resource/Images/Background/Default-b.png",
                Name = Language.Background_BS0017,
                BackgroundOpacity = 0.25
            },
            new CusImage()
            {
                Index = 12,
                IsDelete = false,
                SelectIndexName = "AD",
                ThumbnailPath = "/Resource/Images/Background/Default.png",
                ThumbnailPathImgSource = "pack://application:,,,/Resource/Images/Background/Default-b.png",
                Name = "AD",
                BackgroundOpacity = 0.25
            },

            new CusImage()
            {
                Index = 13,
                IsDelete = false,
                SelectIndexName = "ULTRA",
                ThumbnailPath = "/Resource/Images/Background/Default.png",
                ThumbnailPathImgSource = "pack://application:,,,/Resource/Images/Background/Default-b.png",
                Name = Language.Background_BS0019,
                BackgroundOpacity = 0.10,
                SkinType= SkinType.ULTRA
            },

            new CusImage()
            {
                Index = 14,
                IsDelete = false,
                SelectIndexName = "Orange",
                ThumbnailPath = "/Resource/Images/Background/Default.png",
                ThumbnailPathImgSource = "pack://application:,,,/Resource/Images/Background/Default-b.png",
                Name = Language.Background_BS0020,
                BackgroundOpacity = 0.20,
                SkinType= SkinType.OrangeMeowddr
            },
            new CusImage()
            {
                Index = 15,
                IsDelete = false,
                SelectIndexName = "Purple",
                ThumbnailPath = "/Resource/Images/Background/Default.png",
                ThumbnailPathImgSource = "pack://application:,,,/Resource/Images/Background/Default-b.png",
                Name = Language.Background_BS0021,
                BackgroundOpacity = 0,
                SkinType= SkinType.PurpleMeowddr
            },

            new CusImage()
            {
                Index = 16,
                IsVIPWallpaper = true,
                IsDelete = false,
                SelectIndexName = "nordeTia Evolution",
                ThumbnailPath = "/Resource/Images/Background/Default.png",
                ThumbnailPathImgSource = "pack://application:,,,/Resource/Images/Background/Default-b.png",
                Name = "nordeTia Evolution",
                BackgroundOpacity = 0
            },
        };

        /// <summary>
        /// 缓存添加的背景类型
        /// </summary>
        private List<string> BackgroundTypes = new List<string>();

        /// <summary>
        /// 背景类型映射
        /// </summary>
        public static Dictionary<string, string> BackgroundTypeMap = new Dictionary<string, string>
        {
            {"KUDAN", "Kudan"},
            {"VULCAN", "Vulcan"},
            {"NEPTUNE", "Neptune"},
            {"AD", "AD"},
            {"ULTRA", "ULTRA"},
            {"MEOW", "Purple"},
            { "YinXing", "YinXing"}
        };

        /// <summary>
        /// 定时器，用于重复发送背景改变通知
        /// </summary>
        protected System.Threading.Timer Timer;


        /// <summary>
        /// GalleryViewModel构造
        /// </summary>
        public GalleryViewModel(IEventAggregator eventAggregator,
            IWindowManager windowManager,
            IViewModelFactory viewModelFactory,
            IConfigManagerFactory configManagerFactory,
            ILanguageManager languageManager
        )
        {
            // Subscribes this instance so the five IHandle implementations receive language,
            // resource, theme-change, user-info and logout messages.
            eventAggregator.Subscribe(this);
            // Created eagerly so WallpaperLoad can ask it to reapply member state through
            // IsVipToWallpaper.
            WallpaperViewModel = viewModelFactory.CreateWallpaperViewModel();
            this.eventAggregator = eventAggregator;
            this.windowManager = windowManager;
            this.viewModelFactory = viewModelFactory;
            this.languageManager = languageManager;
            // configManager.Config holds the persisted custom images, the selected
            // SelectIndexName, the theme names already applied and the global opacity; SaveConfig
            // rewrites these and then writes the file.
            this.configManager = configManagerFactory.CreateConfigManager<BackgroundConfig>(SpecialPath.GetConfigPath<BackgroundConfig>(""));
            // Built with no due time or period, so PageChangedTimerCallback runs only after
            // Timer.Change is called.
            Timer = new Timer(PageChangedTimerCallback);

            // There is one entry per built-in background except Default, each named by its
            // SelectIndexName. A resource that later arrives is matched to an entry by its file
            // name without extension, so these names must stay in step with SourceCusImages.
            List<ClientResInEventMessage> clientResInEventMessages = new List<ClientResInEventMessage>()
            {
                new ClientResInEventMessage() { Name = "nordeTia", clientResourceEnum = ClientResourceEnum.ClientBackgournd },
                new ClientResInEventMessage() { Name = "IbyFree", clientResourceEnum = ClientResourceEnum.ClientBackgournd },
                new ClientResInEventMessage() { Name = "Kudan", clientResourceEnum = ClientResourceEnum.ClientBackgournd },
                new ClientResInEventMessage() { Name = "Vulcan", clientResourceEnum = ClientResourceEnum.ClientBackgournd },
                new ClientResInEventMessage() { Name = "Neptune", clientResourceEnum = ClientResourceEnum.ClientBackgournd },
                new ClientResInEventMessage() { Name = "Luna", clientResourceEnum = ClientResourceEnum.ClientBackgournd },
                new ClientResInEventMessage() { Name = "jiangxing", clientResourceEnum = ClientResourceEnum.ClientBackgournd },
                new ClientResInEventMessage() { Name = "YinXing", clientResourceEnum = ClientResourceEnum.ClientBackgournd },
                new ClientResInEventMessage() { Name = "WuShangWuXing", clientResourceEnum = ClientResourceEnum.ClientBackgournd },
                new ClientResInEventMessage() { Name = "AD", clientResourceEnum = ClientResourceEnum.ClientBackgournd },
                new ClientResInEventMessage() { Name = "ULTRA", clientResourceEnum = ClientResourceEnum.ClientBackgournd },
                new ClientResInEventMessage() { Name = "Orange", clientResourceEnum = ClientResourceEnum.ClientBackgournd },
                new ClientResInEventMessage() { Name = "Purple", clientResourceEnum = ClientResourceEnum.ClientBackgournd },
                new ClientResInEventMessage() { Name = "nordeTia Evolution", clientResourceEnum = ClientResourceEnum.ClientBackgournd }
            };
            // The whole list is published as one message object.
            this.eventAggregator.Publish(clientResInEventMessages);
        }

        /// <summary>
        /// 视图加载完成，继承基类方法
        /// </summary>
        protected override void OnViewLoaded()
        {
            // Loaded fills the list only while Inited is false, so it must run before this method
            // sets the flag, or the gallery stays empty.
            if (!Inited)
            {
                Inited = true;
            }
            // Runs on every view load, so member locks are rechecked each time the page is shown.
            WallpaperLoad();
        }

        /// <summary>
        /// 选择组件加载
        /// </summary>
        private void WallpaperLoad()
        {
            #region 壁纸处理

            // Only entries flagged IsVIPWallpaper are changed; other built-ins and custom images
            // keep IsLock false. Example: a logged-in user whose Vip is false sees nordeTia
            // Evolution locked, and a member sees it unlocked.
            foreach (CusImage item in this.CusImages)
            {
                if (item != null)
                {
                    if (item.IsVIPWallpaper)
                    {
                        if (ConstConfig.UserDto != null && ConstConfig.UserDto.Vip)
                        {
                            item.IsLock = false;
                        }
                        else
                        {
                            item.IsLock = true;
                        }
                    }
                }
            }

            // If the current selection is member-only and the user is logged out or not a member,
            // the selection falls back to the first built-in (Default) at index 0. Once Inited is
            // true, SelectedCusImageChanged then finds it differs from OldSelectedCusImage, so it
            // applies the Default skin, publishes the background and saves.
            if (SelectedCusImage != null)
            {
                if (SelectedCusImage.IsVIPWallpaper)
                {
                    if (ConstConfig.UserDto == null)
                    {
                        SelectedCusImage = SourceCusImages.FirstOrDefault();
                        SelectedIndex = 0;
                        SelectedCusImageChanged();
                    }
                    else if (!ConstConfig.UserDto.Vip)
                    {
                        SelectedCusImage = SourceCusImages.FirstOrDefault();
                        SelectedIndex = 0;
                        SelectedCusImageChanged();
                    }
                }
            }

            // Runs after the gallery's own locks are updated, and the null-conditional skips it
            // when no wallpaper view model exists.
            this.WallpaperViewModel?.IsVipToWallpaper();
            #endregion
        }

        /// <summary>
        /// 当页面可见状态发送改变时
        /// </summary>
        public void IsVisibleChanged()
        {
            // Reuses OnViewLoaded, so showing the page again sets Inited and reruns the membership
            // lock pass.
            OnViewLoaded();
        }

        /// <summary>
        /// 初始化设置
        /// </summary>
        private void InitConfig()
        {
            try
            {
                bool isEn = languageManager.CurrentLanguage == "en";
                int count = 0;

                #region 读取自己添加的图片
                // Saved entries are appended after the built-ins that Loaded already placed in the
                // list. Nulls written by SaveConfig are skipped.
                foreach (var item in configManager.Config.CusImages)
                {
                    if (item != null)
                    {
                        // Counts built-ins with the same ThumbnailPath; a saved entry is restored
                        // only when that count is zero, so a saved copy of a built-in is never
                        // duplicated.
                        int m = SourceCusImages.Where(i => i.ThumbnailPath == item.ThumbnailPath).Count();
                        if (m <= 0)  //和原始的图片不同
                        {
                            // A custom image whose file is gone from disk is dropped; because
                            // SaveConfig rebuilds the saved list from CusImages, the next save
                            // removes it from the config as well.
                            if (!File.Exists(item.ThumbnailPathImgSource))
                            {
                                count++;
                                continue;
                            }

                            // Index takes the current list length added to the largest built-in
                            // Index, so it never equals the fixed key of a built-in.
                            CusImage CusImage = new CusImage
                            {
                                Index = SourceCusImages.Max(i => i.Index) + CusImages.Count,
                                Name = item.Name,
                                ThumbnailPath = item.ThumbnailPath,
                                ThumbnailPathImgSource = item.ThumbnailPathImgSource,
                                IsDelete = item.IsDelete,
                                BackgroundOpacity = item.BackgroundOpacity,
                                SelectIndexName = item.SelectIndexName,
                            };
                            CusImages.Add(CusImage);
                            count++;
                        }
                    }
                }
                #endregion

                // SelectedIndex starts at 0, so a saved name that is missing or not found falls
                // back to Default.
                string SelectIndexName = configManager.Config.SelectIndexName;
                SelectedIndex = 0;

                #region 选择图片
                //查询索引值
                List<CusImage> list = CusImages.Where(i => i.SelectIndexName == SelectIndexName).ToList();
                // Example: a saved name of Kudan finds the entry at position 3, because the
                // built-ins were added in SourceCusImages order.
                if (list.Count > 0 && list.FirstOrDefault() != null)
                {
                    SelectedIndex = CusImages.IndexOf(list.FirstOrDefault());
                }

                // Writes the backing field directly and copies it to OldSelectedCusImage. The
                // restored choice therefore raises no SelectedCusImage notification, and a later
                // SelectedCusImageChanged does not republish or resave it. The skin is still
                // applied here.
                if (SelectedIndex < CusImages.Count && SelectedIndex >= 0)
                {
                    selectedCusImage = CusImages[SelectedIndex];
                    OldSelectedCusImage = SelectedCusImage;
                    Common.SkinManager.Instance.CurrentSkin = SelectedCusImage.SkinType;
                }
                #endregion

                // BackgroundTypes lists the theme names already applied by
                // BackgroundChangeEventMessage; restoring it keeps those themes from being applied
                // again after a restart.
                if (configManager.Config.BackgroundTypes != null && configManager.Config.BackgroundTypes.Count > 0)
                {
                    this.BackgroundTypes.AddRange(configManager.Config.BackgroundTypes);
                }
                // The global opacity is read last, so an exception in any step above skips it and
                // the field keeps its initial value of 1.
                AllBackgroundOpacity = configManager.Config.AllBackgroundOpacity;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        private void SaveConfig()
        {
            if (configManager == null)
            {
                return;
            }
            // The persisted list is rebuilt on every save, so removing an item from CusImages also
            // removes it from the file.
            configManager.Config.CusImages.Clear();
            foreach (var item in CusImages)
            {
                // Null placeholders are written as null entries; InitConfig skips them when
                // reading.
                if (item == null)
                {
                    configManager.Config.CusImages.Add(null);
                }
                else
                {
                    int m = SourceCusImages.Where(i => i.ThumbnailPath == item.ThumbnailPath).Count();
                    // Only deletable images that share no built-in ThumbnailPath are saved.
                    // Built-ins are never written, because they are recreated from SourceCusImages
                    // on every start.
                    if (m <= 0 && item.IsDelete)  //和原始的图片不同
                    {
                        // Gives an image without a key a new GUID, which also updates the item in
                        // memory, so the saved selection name can find it again.
                        if (string.IsNullOrEmpty(item.SelectIndexName))
                        {
                            item.SelectIndexName = Guid.NewGuid().ToString();
                        }

                        // SkinType is stored as its integer value. InitConfig does not read it
                        // back, so restored custom images keep the enum's default SkinType.
                        ConfigManager.Configs.CusImage cusImage = new ConfigManager.Configs.CusImage
                        {
                            Index = item.Index,
                            Name = item.Name,
                            ThumbnailPath = item.ThumbnailPath,
                            ThumbnailPathImgSource = item.ThumbnailPathImgSource,
                            IsDelete = item.IsDelete,
                            SkinType = (int)item.SkinType,
                            BackgroundOpacity = item.BackgroundOpacity,
                            SelectIndexName = item.SelectIndexName
                        };
                        configManager.Config.CusImages.Add(cusImage);
                    }
                }
            }

            // The selection is saved by name rather than by position, because positions shift when
            // custom images are added or deleted.
            if (SelectedIndex < CusImages.Count)
            {
                configManager.Config.SelectIndexName = CusImages[SelectedIndex].SelectIndexName;
            }

            // A new list is assigned before copying, so the config never shares its list instance
            // with BackgroundTypes.
            configManager.Config.BackgroundTypes = new List<string>();
            configManager.Config.BackgroundTypes.AddRange(this.BackgroundTypes);
            configManager.Config.AllBackgroundOpacity = this.AllBackgroundOpacity;
            configManager.SaveConfig();
        }

        /// <summary>
        /// 当前选中项的下标
        /// </summary>
        private int selectedIndex;

        /// <summary>
        /// 当前选中项的下标
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // Compared by value, so reassigning the same index raises nothing.
                if (selectedIndex == value) return;
                selectedIndex = value;
                OnPropertyChanged(nameof(SelectedIndex));
            }
        }

        /// <summary>
        /// 当前选中的背景
        /// </summary>
        private CusImage selectedCusImage;

        /// <summary>
        /// 当前选中的背景集合项
        /// </summary>
        public CusImage SelectedCusImage
        {
            get { return selectedCusImage; }
            set
            {
                if (Equals(selectedCusImage, value)) return;
                selectedCusImage = value;
                OnPropertyChanged(nameof(SelectedCusImage));
            }
        }

        /// <summary>
        /// 上次选中的背景
        /// </summary>
        private CusImage oldSelectedCusImage;

        /// <summary>
        /// 上次选中的背景
        /// </summary>
        public CusImage OldSelectedCusImage
        {
            get { return oldSelectedCusImage; }
            set
            {
                if (Equals(oldSelectedCusImage, value)) return;
                oldSelectedCusImage = value;
                OnPropertyChanged(nameof(OldSelectedCusImage));
            }
        }

        /// <summary>
        /// 当加载完成时
        /// </summary>
        public void Loaded()
        {
            if (!Inited) //页面转场动画会调用2次。
            {
                // The built-ins go in first and in their declared order.
                // Handle(ClientBackgroundOutEventMessage) relies on this when it compares
                // SourceCusImages[SelectedIndex] with the selection.
                if (CusImages == null || CusImages.Count == 0)
                {
                    CusImages.AddRange(SourceCusImages);
                }
                InitConfig();           //读取配置会添加图片
                // Appends a single trailing null entry. Every loop here skips nulls, and
                // DeleteImage and AddImageDialog keep the null at the end.
                if (CusImages.Count > 0 && CusImages.Last() != null)
                {
                    CusImages.Add(null);
                }

                try
                {
                    // Recursively deletes the Background and Wallpapers temp folders under the TMP
                    // environment variable on first load; any IO error is swallowed so loading
                    // continues.
                    string BackgroundFolder = Environment.GetEnvironmentVariable("TMP") + "\\torveNex\\Background";
                    if (Directory.Exists(BackgroundFolder))
                    {
                        Directory.Delete(BackgroundFolder, true);
                    }

                    string WallpaperFolder = Environment.GetEnvironmentVariable("TMP") + "\\torveNex\\Wallpapers";
                    if (Directory.Exists(WallpaperFolder))
                    {
                        Directory.Delete(WallpaperFolder, true);
                    }
                }
                catch (Exception ex)
                {
                }
                // Set only after the list and config are ready, so the methods that check Inited
                // cannot act on a half-filled list.
                Inited = true;
            }
        }

        /// <summary>
        /// 图片更新
        /// </summary>
        /// <param name="state"></param>
        public void PageChangedTimerCallback(object state)
        {
            // Republishes the current selection with both opacities; unlike
            // SelectedCusImageChanged, it neither checks locks nor saves.
            if (SelectedCusImage != null)
            {
                BackgroundEventMessage bm = new BackgroundEventMessage
                {
                    FilePath = SelectedCusImage.ThumbnailPathImgSource,
                    BackgroundOpacity = SelectedCusImage.BackgroundOpacity,
                    AllBackgroundOpacity = AllBackgroundOpacity
                };
                eventAggregator.Publish(bm);
            }
        }

        /// <summary>
        /// 当前选择的背景改变时
        /// </summary>
        public void SelectedCusImageChanged()
        {
            // Ignored until the first load, so selection events raised while the list is being
            // bound do not save a half-built config.
            if (!Inited)
            {
                return;
            }

            // Choosing a locked member-only image restores the previous selection and shows the
            // notice, leaving the skin, background and config unchanged.
            if (SelectedCusImage != null && SelectedCusImage.IsLock)
            {
                SelectedCusImage = this.OldSelectedCusImage;
                windowManager.ShowMessageBoxEx(Language.Background_BS0022, "", MessageBoxButton.OK);
                return;
            }

            // Uses a reference comparison, so reselecting the current image does nothing. Example:
            // moving from Default to Kudan sets the Kudan skin, publishes its path with opacity
            // 0.30 and the global opacity, saves, then publishes the daily-task message.
            if (SelectedCusImage != null && SelectedCusImage != OldSelectedCusImage)
            {
                OldSelectedCusImage = SelectedCusImage;
                Common.SkinManager.Instance.CurrentSkin = SelectedCusImage.SkinType;

                BackgroundEventMessage bm = new BackgroundEventMessage
                {
                    FilePath = SelectedCusImage.ThumbnailPathImgSource,
                    BackgroundOpacity = SelectedCusImage.BackgroundOpacity,
                    AllBackgroundOpacity = AllBackgroundOpacity
                };
                eventAggregator.Publish(bm);

                SaveConfig();
                eventAggregator.Publish(new DailyTaskEventMessage { Type = 6 });
            }
        }
        #region 自定义新增图片

        /// <summary>
        /// 删除图片
        /// </summary>
        /// <param name="o"></param>
        public void DeleteImage(object o)
        {
            if (!Inited)
            {
                return;
            }

            // The view passes the item as an object; anything that is not a CusImage, including
            // the null placeholder, is ignored.
            if (!(o is CusImage))
            {
                return;
            }

            CusImage o1 = (CusImage)o;

            // If the deleted item is selected, the selection first moves to the first entry
            // (Default). SelectedCusImageChanged below then sees a new image and republishes and
            // saves.
            if (SelectedCusImage == o1 && CusImages.Count > 1)
            {
                SelectedCusImage = CusImages.First();
            }
            CusImages.Remove(o1);
            // Keeps exactly one trailing null: one is appended only when the last entry is a real
            // image.
            if (CusImages.Count > 0 && CusImages.Last() != null)
            {
                CusImages.Add(null);
            }
            SelectedCusImageChanged();
            // Saves again even after SelectedCusImageChanged, because that method saves only when
            // the selection changed, while the removal must always be written.
            SaveConfig();
        }

        /// <summary>
        /// 弹出添加图片对话框
        /// </summary>
        public void AddImageDialog()
        {
            if (!Inited)
            {
                return;
            }

            // The dialog view model is created once and reused by later calls.
            if (BackgroundViewModel == null)
            {
                BackgroundViewModel = viewModelFactory.CreateBackgroundViewModel();
            }

            // Passes the current global opacity into the dialog before it opens.
            BackgroundViewModel.AllBackgroundOpacity = AllBackgroundOpacity;
            windowManager.ShowDialog(BackgroundViewModel);
            // IsComplete means the user confirmed a new image. ResultPath is used for both paths,
            // and IsDelete true marks the image as removable, which also makes SaveConfig persist
            // it.
            if (BackgroundViewModel.IsComplete)
            {
                // Removes the trailing null so that the new image is appended in its place.
                this.CusImages.Remove(null);
                CusImage cusImage = new CusImage
                {
                    BackgroundOpacity = BackgroundViewModel.BackgroundOpacity,
                    Index = SourceCusImages.Max(i => i.Index) + this.CusImages.Count,
                    SelectIndexName = Guid.NewGuid().ToString(),
                    IsDelete = true,
                    ThumbnailPath = BackgroundViewModel.ResultPath,
                    Name = Language.Background_BS0010,
                    ThumbnailPathImgSource = BackgroundViewModel.ResultPath
                };
                this.CusImages.Add(cusImage);
                SelectedCusImage = cusImage;

                // Setting OldSelectedCusImage as well makes SelectedCusImageChanged treat the new
                // image as unchanged. This method changes no skin and publishes nothing on this
                // path, but it saves.
                OldSelectedCusImage = cusImage;
                // The null entry is put back only while the list holds fewer than 15 entries.
                if (this.CusImages.Count < 15)
                {
                    this.CusImages.Add(null);
                }
                SaveConfig();
            }
            else
            {
                // When the dialog is cancelled, the unchanged selection is published again with
                // the current global opacity.
                if (SelectedCusImage != null)
                {
                    BackgroundEventMessage bm = new BackgroundEventMessage
                    {
                        FilePath = SelectedCusImage.ThumbnailPathImgSource,
                        BackgroundOpacity = SelectedCusImage.BackgroundOpacity,
                        AllBackgroundOpacity = AllBackgroundOpacity
                    };
                    eventAggregator.Publish(bm);
                }
            }
        }

        #endregion

        /// <summary>
        /// 背景全局透明度
        /// </summary>
        private double allBackgroundOpacity = 1;

        /// <summary>
        /// 背景全局透明度
        /// </summary>
        public double AllBackgroundOpacity
        {
            get { return allBackgroundOpacity; }
            set
            {
                // Uses exact double comparison, so any slider step counts as a change.
                if (allBackgroundOpacity == value) return;
                allBackgroundOpacity = value;
                OnPropertyChanged(nameof(AllBackgroundOpacity));
            }
        }

        /// <summary>
        /// 背景全局透明度改变值
        /// </summary>
        public void OpacityValueChanged()
        {
            if (!Inited)
            {
                return;
            }

            // Publishes the new global opacity with the current image and saves it. With no
            // selection, the value changes only in memory until the next save.
            if (SelectedCusImage != null)
            {
                eventAggregator.Publish(new BackgroundEventMessage
                {
                    FilePath = SelectedCusImage.ThumbnailPathImgSource,
                    BackgroundOpacity = SelectedCusImage.BackgroundOpacity,
                    AllBackgroundOpacity = AllBackgroundOpacity
                });
                SaveConfig();
            }
        }

        /// <summary>
        /// Refreshes localized names of built-ins by their fixed Index. Built-ins at 1, 3, 4, 5, 12
        /// and 16 use literal theme names, have no case and keep their names.
        /// </summary>
        public void Handle(LanguageHandover message)
        {
            foreach (CusImage item in CusImages)
            {
                if (item != null)
                {
                    switch (item.Index)
                    {
                        case 0:
                            item.Name = Language.Background_BS0011;
                            break;
                        case 2:
                            item.Name = Language.Background_BS0012;
                            break;
                        case 6:
                            item.Name = Language.Background_BS0013;
                            break;
                        case 7:
                            item.Name = Language.Background_BS0014;
                            break;
                        case 8:
                            item.Name = Language.Background_BS0024;
                            break;
                        case 9:
                            item.Name = Language.Background_BS0016; //未定义
                            break;
                        case 10:
                            item.Name = Language.Background_BS0017;
                            break;
                        case 13:
                            item.Name = Language.Background_BS0019;  
                            break;
                        case 14:
                            item.Name = Language.Background_BS0020;  
                            break;
                        case 15:
                            item.Name = Language.Background_BS0021;  
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        public void Handle(ClientBackgroundOutEventMessage message)
        {
            // The file name without extension must equal a built-in SelectIndexName; for example,
            // a file named Kudan.png updates the Kudan entry. Empty URIs, missing files and
            // unknown names are ignored.
            if (!string.IsNullOrEmpty(message.FileUri) && File.Exists(message.FileUri))
            {
                string FileName = Path.GetFileNameWithoutExtension(message.FileUri);

                CusImage CusImage = SourceCusImages.Where(c => c.SelectIndexName == FileName).FirstOrDefault();
                if (CusImage != null)
                {
                    // Both paths now point to the file. The entry still matches itself in
                    // SaveConfig, because the same object sits in both lists.
                    CusImage.ThumbnailPathImgSource = message.FileUri;
                    CusImage.ThumbnailPath = message.FileUri;

                    // The new image is published only when the updated entry is the selected
                    // built-in. Because built-ins sit at the front of CusImages in SourceCusImages
                    // order, any position below SourceCusImages.Count names the same entry in both
                    // lists.
                    if (SelectedIndex >= 0 && SelectedIndex < SourceCusImages.Count && CusImage == SourceCusImages[SelectedIndex])
                    {
                        if (SelectedCusImage == null)
                        {
                            // The bound property is set synchronously on the UI thread, because
                            // this handler is not assumed to run there and the publish below reads
                            // the new value.
                            Execute.OnUIThreadSync(() =>
                            {
                                SelectedCusImage = CusImage;
                            });
                        }

                        BackgroundEventMessage bm = new BackgroundEventMessage
                        {
                            FilePath = SelectedCusImage.ThumbnailPathImgSource,
                            BackgroundOpacity = SelectedCusImage.BackgroundOpacity,
                            AllBackgroundOpacity = AllBackgroundOpacity
                        };
                        eventAggregator.Publish(bm);
                    }

                }
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Dropping both lists and clearing Inited makes later calls to the Inited-checked
            // methods return early; unsubscribing stops further Handle calls.
            CusImages = null;
            SourceCusImages = null;
            Inited = false;
            eventAggregator?.Unsubscribe(this);
        }

        /// <summary>
        /// 背景改变
        /// </summary>
        /// <param name="message"></param>
        public void Handle(BackgroundChangeEventMessage message)
        {
            if (message != null)
            {
                // Only values of BackgroundTypeMap are accepted, such as Kudan or Purple; the
                // upper-case keys such as KUDAN do not match. Each name is applied once: it is
                // recorded in BackgroundTypes, which SaveConfig persists, and any repeat message
                // returns here.
                if (BackgroundTypeMap.Values.Contains(message.Name))
                {
                    if (this.BackgroundTypes.Contains(message.Name))
                    {
                        return;
                    }
                    else
                    {
                        this.BackgroundTypes.Add(message.Name);
                    }
                }
                else
                {
                    return;
                }

                // Every map value exists as a built-in SelectIndexName, so an accepted name finds
                // its entry here.
                CusImage CusImage = SourceCusImages.Where(c => c.SelectIndexName == message.Name).FirstOrDefault();
                if (CusImage != null)
                {
                    // The selection and the save run synchronously on the UI thread, because the
                    // bound property drives the view.
                    Execute.OnUIThreadSync(() =>
                    {
                        SelectedCusImage = CusImage;
                        SaveConfig();
                    });

                    if (SelectedCusImage != null)
                    {
                        // Sets the skin and publishes directly instead of going through
                        // SelectedCusImageChanged, so no lock check or daily-task message occurs.
                        Common.SkinManager.Instance.CurrentSkin = SelectedCusImage.SkinType;
                        BackgroundEventMessage bm = new BackgroundEventMessage
                        {
                            FilePath = SelectedCusImage.ThumbnailPathImgSource,
                            BackgroundOpacity = SelectedCusImage.BackgroundOpacity,
                            AllBackgroundOpacity = AllBackgroundOpacity
                        };
                        eventAggregator.Publish(bm);
                    }
                }
            }
        }

        /// <summary>
        /// A user-info update can grant or remove membership, so the locks and any member-only
        /// selection are rechecked.
        /// </summary>
        public void Handle(UserInfoEventMessage message)
        {
            this.WallpaperLoad();
        }

        public void Handle(LoginOutEventMessage message)
        {
            // Rechecks the locks after logout, so member-only images become locked and a
            // member-only selection falls back to Default.
            this.WallpaperLoad();
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~GalleryViewModel()
        {
            // The finalizer calls Dispose, which also unsubscribes from the event aggregator.
            this.Dispose();
        }

        /// <summary>
        /// CusImage
        /// </summary>
        public class CusImage : INotifyPropertyChanged
        {
            private int index;
            /// <summary>
            /// Index
            /// </summary>
            public int Index
            {
                get { return index; }
                set
                {
                    if (index == value) return;
                    index = value;
                    // OnPropertyChanged takes the property name from CallerMemberName, so each
                    // setter notifies under its own name.
                    OnPropertyChanged();
                }
            }

            private string name;
            /// <summary>
            /// Name
            /// </summary>
            public string Name
            {
                get { return name; }
                set
                {
                    if (String.Equals(name, value, StringComparison.Ordinal)) return;
                    UpdateProper(ref name, value);
                    OnPropertyChanged();
                }
            }

            private bool vipWallpaper;
            /// <summary>
            /// IsVIPWallpaper
            /// </summary>
            public bool IsVIPWallpaper
            {
                get { return vipWallpaper; }
                set
                {
                    if (vipWallpaper == value) return;
                    vipWallpaper = value;
                    OnPropertyChanged();
                }
            }

            private bool isLock;
            /// <summary>
            /// 判断用户是否可以使用此选项
            /// </summary>
            public bool IsLock
            {
                get { return isLock; }
                set
                {
                    // Set only by WallpaperLoad for member-only entries; SelectedCusImageChanged
                    // rejects any selection where it is true.
                    if (isLock == value) return;
                    isLock = value;
                    OnPropertyChanged();
                }
            }

            private string selectIndexName;
            /// <summary>
            /// SelectIndexName
            /// </summary>
            public string SelectIndexName
            {
                get { return selectIndexName; }
                set
                {
                    // This key saves and restores the selection and is matched against resource
                    // file names and theme-change names; custom images receive a GUID.
                    if (String.Equals(selectIndexName, value, StringComparison.Ordinal)) return;
                    selectIndexName = value;
                    OnPropertyChanged();
                }
            }

            private string thumbnailPath;
            /// <summary>
            /// ThumbnailPath
            /// </summary>
            public string ThumbnailPath
            {
                get { return thumbnailPath; }
                set
                {
                    // The value that InitConfig and SaveConfig compare with the built-ins to tell
                    // them apart from custom images.
                    if (String.Equals(thumbnailPath, value, StringComparison.Ordinal)) return;
                    thumbnailPath = value;
                    OnPropertyChanged();
                }
            }

            private string thumbnailPathImgSource;
            /// <summary>
            /// ThumbnailPathImgSource
            /// </summary>
            public string ThumbnailPathImgSource
            {
                get { return thumbnailPathImgSource; }
                set
                {
                    // Sent as FilePath in every BackgroundEventMessage; for custom images,
                    // InitConfig checks that this file exists on disk.
                    if (String.Equals(thumbnailPathImgSource, value, StringComparison.Ordinal)) return;
                    thumbnailPathImgSource = value;
                    OnPropertyChanged();
                }
            }


            private SkinType skinType;
            /// <summary>
            /// SkinType;
            /// </summary>
            public SkinType SkinType
            {
                get { return skinType; }
                set
                {
                    // Assigned to SkinManager.Instance.CurrentSkin when this image is selected;
                    // entries without a value use the enum's default.
                    if (skinType == value) return;
                    skinType = value;
                    OnPropertyChanged();
                }
            }

            private bool isDelete;
            /// <summary>
            /// 是否可以删除
            /// </summary>
            public bool IsDelete
            {
                get { return isDelete; }
                set
                {
                    // True only for user-added images; SaveConfig persists an entry only when this
                    // flag is set.
                    if (isDelete == value) return;
                    isDelete = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// 透明度
            /// </summary>
            private double backgroundOpacity;
            /// <summary>
            /// Per-image opacity, sent together with the global AllBackgroundOpacity in each
            /// BackgroundEventMessage.
            /// </summary>
            public double BackgroundOpacity
            {
                get { return backgroundOpacity; }
                set
                {
                    if (backgroundOpacity == value) return;
                    backgroundOpacity = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// PropertyChanged
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Generic setter helper: it assigns and notifies only when Equals reports a
            /// difference, naming the calling property through CallerMemberName.
            /// </summary>
            protected void UpdateProper<T>(ref T properValue, T newValue, [CallerMemberName] string properName = "")
            {
                if (Equals(properValue, newValue))
                {
                    return;
                }

                properValue = newValue;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(properName));
            }

            protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
