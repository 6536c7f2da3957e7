/*
 * Runs a wallpaper gallery page. It builds wallpaper cards from the built-in wallpaper models and
 * from user images recorded in the wallpaper config, tracks which screens each wallpaper is
 * assigned to, and starts or closes the per-screen wallpaper processes. The constructor reads the
 * monitor count, runs Init to load the config and restore every assigned screen, and starts the
 * data service. After that, the UI commands (ScreenIndex, OpenWallpaper, Change, DefaultEffect,
 * RGBEffect, CancelWallpaper, DeleteWallpaper) mostly follow one pattern: reload the config,
 * change the assignments through the screen state service, save, push data, relaunch the affected
 * processes, recompute card state and sync the LED mode. The shared state is the in-memory config,
 * monitorCount, the selected card and a lazily created controller that both the UI thread and
 * background tasks use.
 */
using torveNex.App.BindingModels;
using torveNex.App.Common.Wallpaper;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using static torveNex.App.Utils.DownloadCenter;
using torveNex.App.ViewModelInterface;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LED;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;
using iGCExtendsModels;
using iGCExtendsModels.Wallpaper;
using WallpaperAPI;
using Castle.Core.Logging;
using Newtonsoft.Json;
using Stylet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace torveNex.App.ViewModels.Background
{
    
        public class WallpaperViewModel : Screen, IWallpaperViewModel
        {
            /// <summary>
            /// Shared placeholder card that shows the add button. Init appends it after all other
            /// cards, and AddWallpaper inserts new cards at Count - 1 so that they land just before
            /// it. It is static, so every instance of this view model shares the same object.
            /// </summary>
            private static ViewWallpaperInfo addModel = new ViewWallpaperInfo {GUID = "AddWallpaper", Name = "", ItemType = Contracts.Wallpaper.WallpaperItemType.Add, IsAdd = true};
            private static string currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            /// <summary>
            /// Absolute root of the wallpaper resources. Thumbnail paths are built as baseUri +
            /// "\\" + FolderGUID + "\\" + ThumbnailFileName, both when the list is created and when
            /// a download finishes.
            /// </summary>
            private static string baseUri = currentDirectory + "Plugin\\iGCExWallpaper\\Resource";
            /// <summary>
            /// Relative folder that holds the user's static images. The folder id at its end
            /// repeats UserStaticWallpaperFolderGUID, so the two values must change together. Init
            /// deletes unreferenced files from this folder.
            /// </summary>
            public static string WallpaperDirStatic = "Plugin\\iGCExWallpaper\\Resource\\F40A0135-1A99-4909-B8A7-6434768120FF";
            /// <summary>
            /// Folder id stored as ResourceFolderGUID on user static cards. BuildWallpaperModel
            /// uses it as the FolderGUID sent to the wallpaper process.
            /// </summary>
            public static string UserStaticWallpaperFolderGUID = "F40A0135-1A99-4909-B8A7-6434768120FF";

            /// <summary>
            /// Menu state kept per card and for the popup. The setters keep two pairs mutually
            /// exclusive. Setting ShowCancel or ShowCheck to true clears the other one, and the
            /// same goes for IsRGBChecked and IsNormalChecked. Setting one to false never sets its
            /// partner, so both can end up false; EnsureDefaultRgbEffectIfUnselected covers that
            /// case for dynamic cards.
            /// </summary>
            public class WallpaperMenu : PropertyChangedBase
            {
                private bool _showCancel;
                private bool _showCheck;
                private bool _isRGBChecked;
                private bool _isNormalChecked;

                /// <summary>
                /// Starts visible. OpenWallpaperMenu hides it for every card whose item type is not
                /// Dynamic, because only dynamic wallpapers offer the effect choice.
                /// </summary>
                private bool _showMenuRGB = true;
                public bool ShowMenuRGB
                {
                    get { return _showMenuRGB; }
                    set
                    {
                        if (_showMenuRGB == value) return;
                        _showMenuRGB = value;
                        NotifyOfPropertyChange("ShowMenuRGB");
                    }
                }

                /// <summary>
                /// Starts visible. OpenWallpaperMenu sets it true only for a user-added static
                /// card, and such cards are the only ones DeleteWallpaper's file removal is meant
                /// for.
                /// </summary>
                private bool _showDelete = true;
                public bool ShowDelete
                {
                    get { return _showDelete; }
                    set
                    {
                        if (_showDelete == value) return;
                        _showDelete = value;
                        NotifyOfPropertyChange("ShowDelete");
                    }
                }
                /// <summary>
                /// Default label. ApplyPopupEffectText replaces it with the localized resource
                /// text, or with this same text when the resource is missing.
                /// </summary>
                private string _normalEffectText = "默认效果";
                public string NormalEffectText
                {
                    get { return _normalEffectText; }
                    set
                    {
                        if (string.Equals(_normalEffectText, value, StringComparison.Ordinal)) return;
                        SetAndNotify(ref _normalEffectText, value);
                        NotifyOfPropertyChange("NormalEffectText");
                    }
                }
                /// <summary>
                /// Default label for the RGB option. ApplyPopupEffectText swaps in a different
                /// resource key for the Vulcan dynamic wallpapers.
                /// </summary>
                private string _rgbEffectText = "灯光同步";
                public string RgbEffectText
                {
                    get { return _rgbEffectText; }
                    set
                    {
                        if (string.Equals(_rgbEffectText, value, StringComparison.Ordinal)) return;
                        SetAndNotify(ref _rgbEffectText, value);
                        NotifyOfPropertyChange("RgbEffectText");
                    }
                }

                /// <summary>
                /// 取消按钮可见性（已应用时显示取消）
                /// </summary>
                public bool ShowCancel
                {
                    get { return _showCancel; }
                    set
                    {
                        // The equality check returns before notifying. This also stops the two
                        // setters from calling each other without end: clearing the partner sets
                        // it to false, and that new value does not cascade back.
                        if (_showCancel == value) return;
                        _showCancel = value;
                        NotifyOfPropertyChange("ShowCancel");
                        if (value) ShowCheck = false;
                    }
                }

                /// <summary>
                /// 应用按钮可见性（未应用时显示应用）
                /// </summary>
                public bool ShowCheck
                {
                    get { return _showCheck; }
                    set
                    {
                        if (_showCheck == value) return;
                        _showCheck = value;
                        NotifyOfPropertyChange("ShowCheck");
                        if (value) ShowCancel = false; // 保证两者互斥
                    }
                }

                /// <summary>
                /// RGB 开关：与默认效果互斥
                /// </summary>
                public bool IsRGBChecked
                {
                    get { return _isRGBChecked; }
                    set
                    {
                        // Same early return as the other pair. Turning RGB on sets IsNormalChecked
                        // to false, and that setter does nothing further because its value is
                        // false.
                        if (_isRGBChecked == value) return;
                        _isRGBChecked = value;
                        NotifyOfPropertyChange("IsRGBChecked");
                        if (value) IsNormalChecked = false; // 互斥：开启 RGB 时关闭默认效果
                    }
                }

                /// <summary>
                /// 默认效果单选：与 RGB 互斥
                /// </summary>
                public bool IsNormalChecked
                {
                    get { return _isNormalChecked; }
                    set
                    {
                        if (_isNormalChecked == value) return;
                        _isNormalChecked = value;
                        NotifyOfPropertyChange("IsNormalChecked");
                        if (value) IsRGBChecked = false; // 互斥：开启默认效果时关闭 RGB
                    }
                }
            }

            /// <summary>
            /// Bindable card for one wallpaper. GUID is the key every command uses to find a card.
            /// For built-in wallpapers it is the resource folder id, or the thumbnail name for the
            /// built-in static set. For user images it is the image file name without its
            /// extension.
            /// </summary>
            public class ViewWallpaperInfo : PropertyChangedBase
            {
                private string _name;
                private string _fileName;
                private string _guid;
                private string _resourceFolderGUID;
                private BitmapImage _bitmap;
                private WallpaperType _wallpaperType;
                private Contracts.Wallpaper.WallpaperItemType _itemType;
                private WallpaperTagType _tagType;
                private bool _isAdd;
                private bool _isSystemWallpaper;
                private string _fileURI;
                /// <summary>
                /// Each card gets its own menu instance, so effect choices stay per card. Init
                /// replaces it with a menu built from the saved options for user static cards.
                /// </summary>
                private WallpaperMenu _currentMenu = new WallpaperMenu();
                private bool _isVIPWallpaper;
                private bool _isLock;
                private bool _isShowDeviceInfo;
                private bool _isApplied;
                private bool _isCardActive;
                private string _appliedScreenText;
                private string _appliedScreenNumbers;

                public string Name
                {
                    get { return _name; }
                    set
                    {
                        if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                        _name = value;
                        NotifyOfPropertyChange("Name");
                    }
                }

                public string FileName
                {
                    get { return _fileName; }
                    set
                    {
                        if (string.Equals(_fileName, value, StringComparison.Ordinal)) return;
                        _fileName = value;
                        NotifyOfPropertyChange("FileName");
                    }
                }

                /// <summary>
                /// 壁纸卡片标识
                /// </summary>
                public string GUID
                {
                    get { return _guid; }
                    set
                    {
                        if (string.Equals(_guid, value, StringComparison.Ordinal)) return;
                        _guid = value;
                        NotifyOfPropertyChange("GUID");
                    }
                }

                public string ResourceFolderGUID
                {
                    get { return _resourceFolderGUID; }
                    set
                    {
                        if (string.Equals(_resourceFolderGUID, value, StringComparison.Ordinal)) return;
                        _resourceFolderGUID = value;
                        NotifyOfPropertyChange("ResourceFolderGUID");
                    }
                }

                public BitmapImage Bitmap
                {
                    get { return _bitmap; }
                    set
                    {
                        if (Equals(_bitmap, value)) return;
                        _bitmap = value;
                        NotifyOfPropertyChange("Bitmap");
                    }
                }

                public WallpaperType WallpaperType
                {
                    get { return _wallpaperType; }
                    set
                    {
                        if (_wallpaperType == value) return;
                        _wallpaperType = value;
                        NotifyOfPropertyChange("WallpaperType");
                    }
                }

                /// <summary>
                /// 壁纸类型
                /// </summary>
                public Contracts.Wallpaper.WallpaperItemType ItemType
                {
                    get { return _itemType; }
                    set
                    {
                        if (_itemType == value) return;
                        _itemType = value;
                        NotifyOfPropertyChange("ItemType");
                    }
                }

                public WallpaperTagType TagType
                {
                    get { return _tagType; }
                    set
                    {
                        if (_tagType == value) return;
                        _tagType = value;
                        NotifyOfPropertyChange("TagType");
                    }
                }

                /// <summary>
                /// 是添加工具
                /// </summary>
                public bool IsAdd
                {
                    get { return _isAdd; }
                    set
                    {
                        if (_isAdd == value) return;
                        _isAdd = value;
                        NotifyOfPropertyChange("IsAdd");
                    }
                }

                /// <summary>
                /// 系统壁纸
                /// </summary>
                public bool IsSystemWallpaper
                {
                    get { return _isSystemWallpaper; }
                    set
                    {
                        if (_isSystemWallpaper == value) return;
                        _isSystemWallpaper = value;
                        NotifyOfPropertyChange("IsSystemWallpaper");
                    }
                }

                public string FileURI
                {
                    get { return _fileURI; }
                    set
                    {
                        if (string.Equals(_fileURI, value, StringComparison.Ordinal)) return;
                        _fileURI = value;
                        NotifyOfPropertyChange("FileURI");
                    }
                }

                /// <summary>
                /// 当前壁纸菜单的状态
                /// </summary>
                public WallpaperMenu CurrentMenu
                {
                    get { return _currentMenu; }
                    set
                    {
                        if (Equals(_currentMenu, value)) return;
                        _currentMenu = value;
                        NotifyOfPropertyChange("CurrentMenu");
                    }
                }
               
                public bool IsVIPWallpaper
                {
                    get { return _isVIPWallpaper; }
                    set
                    {
                        if (_isVIPWallpaper == value) return;
                        _isVIPWallpaper = value;
                        NotifyOfPropertyChange("IsVIPWallpaper");
                    }
                }
               
                public bool IsLock
                {
                    get { return _isLock; }
                    set
                    {
                        if (_isLock == value) return;
                        _isLock = value;
                        NotifyOfPropertyChange("IsLock");
                    }
                }

                public bool IsShowDeviceInfo
                {
                    get { return _isShowDeviceInfo; }
                    set
                    {
                        if (_isShowDeviceInfo == value) return;
                        _isShowDeviceInfo = value;
                        NotifyOfPropertyChange("IsShowDeviceInfo");
                    }
                }

                /// <summary>
                /// 当前壁纸是否已应用到任意屏幕
                /// </summary>
                public bool IsApplied
                {
                    get { return _isApplied; }
                    set
                    {
                        if (_isApplied == value) return;
                        _isApplied = value;
                        NotifyOfPropertyChange("IsApplied");
                    }
                }

                /// <summary>
                /// 壁纸卡片是否处于激活状态
                /// </summary>
                public bool IsCardActive
                {
                    get { return _isCardActive; }
                    set
                    {
                        if (_isCardActive == value) return;
                        _isCardActive = value;
                        NotifyOfPropertyChange("IsCardActive");
                    }
                }

                /// <summary>
                /// 当前壁纸已应用的屏幕显示文本，例如：屏幕 1、屏幕 1/2/3、全屏幕
                /// </summary>
                public string AppliedScreenText
                {
                    get { return _appliedScreenText; }
                    set
                    {
                        if (string.Equals(_appliedScreenText, value, StringComparison.Ordinal)) return;
                        _appliedScreenText = value;
                        NotifyOfPropertyChange("AppliedScreenText");
                    }
                }

                /// <summary>
                /// 当前壁纸已应用的屏幕号文本，例如：1、1/2/3
                /// </summary>
                public string AppliedScreenNumbers
                {
                    get { return _appliedScreenNumbers; }
                    set
                    {
                        if (string.Equals(_appliedScreenNumbers, value, StringComparison.Ordinal)) return;
                        _appliedScreenNumbers = value;
                        NotifyOfPropertyChange("AppliedScreenNumbers");
                    }
                }

                /// <summary>
                /// 刷新壁纸卡片激活状态
                /// </summary>
                /// <param name="isActive">是否点亮卡片</param>
                public void RefreshCardActive(bool isActive)
                {
                    // Sets the active flag and then notifies again, so bindings refresh even when
                    // the value did not change. RefreshWallpaperAppliedStates calls this with
                    // "applied and not locked".
                    IsCardActive = isActive;
                    NotifyOfPropertyChange("IsCardActive");
                }
            }

            /// <summary>
            /// ShowMonitor_* decide whether each screen toggle is visible and are set once in
            /// MonitorInit. IsMonitor_* hold the checked state of each toggle.
            /// SetScreenSelectionByGuid recomputes them from the config for a given wallpaper, and
            /// GetMonitorChecked reads them. Only six screens plus "all" are modelled.
            /// </summary>
            private bool _showMonitor_1;
            private bool _showMonitor_2;
            private bool _showMonitor_3;
            private bool _showMonitor_4;
            private bool _showMonitor_5;
            private bool _showMonitor_6;
            private bool _showMonitor_All;
            private bool _isMonitor_1;
            private bool _isMonitor_2;
            private bool _isMonitor_3;
            private bool _isMonitor_4;
            private bool _isMonitor_5;
            private bool _isMonitor_6;
            private bool _isMonitor_All;

            /// <summary>
            /// Config manager for the wallpaper settings. Most commands call LoadConfig before they
            /// change anything and SaveConfig afterwards, so each command works from the stored
            /// state rather than from an earlier in-memory copy.
            /// </summary>
            private IConfigManager<WallpaperConfig> _config;
            private ILogger _logger;
            private IWindowManager _windowManager;
            private IiGameServerClient _nordeTiaServerClient;
            private IViewModelFactory _viewModelFactory;
            private IEventAggregator eventAggregator;
            private IServiceApi<ILEDAPIService> ledServiceApi;
            /// <summary>
            /// True while Init restores the saved state. Change returns immediately while it is
            /// set, so restoring a selection does not reapply the wallpaper a second time.
            /// </summary>
            private bool load;
            /// <summary>
            /// Pushes wallpaper data to the running processes. OnClose and CloseWallpapersOnAppExit
            /// set it to null after disposing it, and all later calls go through ?. and so do
            /// nothing.
            /// </summary>
            private WallpaperDataService wallpaperDataService;
            /// <summary>
            /// Created lazily by EnsureWallpaperController under controllerLock. It is reached from
            /// the UI thread, from the extraction-finished event and from the Task.Run body in
            /// SendShowOrStart, so creation and Init must not interleave.
            /// </summary>
            private WallpaperControlCenter controller;
            /// <summary>
            /// Add dialog view model, created on the first AddWallpaper call and reused for each
            /// later dialog.
            /// </summary>
            private WallpaperAddViewModel addViewModel;
            private readonly object controllerLock = new object();

            public bool ShowMonitor_1
            {
                get { return _showMonitor_1; }
                set
                {
                    if (_showMonitor_1 == value) return;
                    _showMonitor_1 = value;
                    NotifyOfPropertyChange("ShowMonitor_1");
                }
            }

            public bool ShowMonitor_2
            {
                get { return _showMonitor_2; }
                set
                {
                    if (_showMonitor_2 == value) return;
                    _showMonitor_2 = value;
                    NotifyOfPropertyChange("ShowMonitor_2");
                }
            }

            public bool ShowMonitor_3
            {
                get { return _showMonitor_3; }
                set
                {
                    if (_showMonitor_3 == value) return;
                    _showMonitor_3 = value;
                    NotifyOfPropertyChange("ShowMonitor_3");
                }
            }

            public bool ShowMonitor_4
            {
                get { return _showMonitor_4; }
                set
                {
                    if (_showMonitor_4 == value) return;
                    _showMonitor_4 = value;
                    NotifyOfPropertyChange("ShowMonitor_4");
                }
            }

            public bool ShowMonitor_5
            {
                get { return _showMonitor_5; }
                set
                {
                    if (_showMonitor_5 == value) return;
                    _showMonitor_5 = value;
                    NotifyOfPropertyChange("ShowMonitor_5");
                }
            }

            public bool ShowMonitor_6
            {
                get { return _showMonitor_6; }
                set
                {
                    if (_showMonitor_6 == value) return;
                    _showMonitor_6 = value;
                    NotifyOfPropertyChange("ShowMonitor_6");
                }
            }

            public bool ShowMonitor_All
            {
                get { return _showMonitor_All; }
                set
                {
                    if (_showMonitor_All == value) return;
                    _showMonitor_All = value;
                    NotifyOfPropertyChange("ShowMonitor_All");
                }
            }

            public bool IsMonitor_1
            {
                get { return _isMonitor_1; }
                set
                {
                    if (_isMonitor_1 == value) return;
                    _isMonitor_1 = value;
                    NotifyOfPropertyChange("IsMonitor_1");
                }
            }

            public bool IsMonitor_2
            {
                get { return _isMonitor_2; }
                set
                {
                    if (_isMonitor_2 == value) return;
                    _isMonitor_2 = value;
                    NotifyOfPropertyChange("IsMonitor_2");
                }
            }

            public bool IsMonitor_3
            {
                get { return _isMonitor_3; }
                set
                {
                    if (_isMonitor_3 == value) return;
                    _isMonitor_3 = value;
                    NotifyOfPropertyChange("IsMonitor_3");
                }
            }

            public bool IsMonitor_4
            {
                get { return _isMonitor_4; }
                set
                {
                    if (_isMonitor_4 == value) return;
                    _isMonitor_4 = value;
                    NotifyOfPropertyChange("IsMonitor_4");
                }
            }

            public bool IsMonitor_5
            {
                get { return _isMonitor_5; }
                set
                {
                    if (_isMonitor_5 == value) return;
                    _isMonitor_5 = value;
                    NotifyOfPropertyChange("IsMonitor_5");
                }
            }

            public bool IsMonitor_6
            {
                get { return _isMonitor_6; }
                set
                {
                    if (_isMonitor_6 == value) return;
                    _isMonitor_6 = value;
                    NotifyOfPropertyChange("IsMonitor_6");
                }
            }

            public bool IsMonitor_All
            {
                get { return _isMonitor_All; }
                set
                {
                    if (_isMonitor_All == value) return;
                    _isMonitor_All = value;
                    NotifyOfPropertyChange("IsMonitor_All");
                }
            }

            /// <summary>
            /// Builds the built-in cards ordered by their Sort value. It runs as the initializer of
            /// _wallpaperList, so these cards come before the user cards and the add card that Init
            /// appends.
            /// </summary>
            private static ObservableCollection<ViewWallpaperInfo> CreateDefaultWallpaperList()
            {
                ObservableCollection<ViewWallpaperInfo> list = new ObservableCollection<ViewWallpaperInfo>();

                foreach (var wallpaper in from p in WallpaperInfoModel.InfoList orderby p.Sort select p)
                {
                    list.Add(CreateViewWallpaperInfo(wallpaper));
                }

                return list;
            }

            /// <summary>
            /// Maps a built-in wallpaper model to a card. FileURI is set, to the thumbnail path,
            /// only for static wallpapers. IsSystemWallpaper is set to true, which keeps these
            /// cards from being saved as options and hides their delete button.
            /// </summary>
            private static ViewWallpaperInfo CreateViewWallpaperInfo(WallpaperModel wallpaper)
            {
                var thumbnailPath = baseUri + "\\" + wallpaper.FolderGUID + "\\" + wallpaper.ThumbnailFileName;
                string cardGuid = GetWallpaperCardGuid(wallpaper);
                return new ViewWallpaperInfo
                {
                    TagType = wallpaper.TagType,
                    // 静态壁纸使用图片名作为卡片标识
                    GUID = cardGuid,
                    ResourceFolderGUID = wallpaper.FolderGUID,
                    Name = GetWallpaperName(wallpaper),
                    WallpaperType = wallpaper.WallpaperType,
                    FileName = wallpaper.FileName,
                    Bitmap = Utils.Utils.Path2Bitmap(thumbnailPath),
                    FileURI = wallpaper.WallpaperType == WallpaperType.StaticWallpaper ? thumbnailPath : null,
                    ItemType = ToWallpaperItemType(wallpaper.WallpaperType),
                    IsVIPWallpaper = IsVipWallpaper(wallpaper.TagType),
                    IsShowDeviceInfo = IsShowDeviceInfoWallpaper(wallpaper.TagType),
                    IsSystemWallpaper = true
                };
            }

            /// <summary>
            /// Returns null for a null model. Built-in static wallpapers share one folder, so their
            /// card key is the thumbnail name without its extension: a thumbnail "abc.png" gives
            /// "abc". Every other wallpaper is keyed by its FolderGUID. The download handler uses
            /// this same rule to match cards back to models.
            /// </summary>
            private static string GetWallpaperCardGuid(WallpaperModel wallpaper)
            {
                if (wallpaper == null) return null;

                // 静态壁纸共用同一目录，卡片标识使用图片名，避免多个静态壁纸互相覆盖。
                if (wallpaper.TagType == WallpaperTagType.UserStaticWallpaper && !string.IsNullOrEmpty(wallpaper.ThumbnailFileName))
                    return Path.GetFileNameWithoutExtension(wallpaper.ThumbnailFileName);

                return wallpaper.FolderGUID;
            }

            /// <summary>
            /// Unknown wallpaper types fall back to Dynamic, which also makes them show the RGB
            /// option in the popup.
            /// </summary>
            private static Contracts.Wallpaper.WallpaperItemType ToWallpaperItemType(WallpaperType wallpaperType)
            {
                switch (wallpaperType)
                {
                    case WallpaperType.DynamicWallpaper:
                        return Contracts.Wallpaper.WallpaperItemType.Dynamic;
                    case WallpaperType.UserWallpaper:
                        return Contracts.Wallpaper.WallpaperItemType.User;
                    case WallpaperType.StaticWallpaper:
                        return Contracts.Wallpaper.WallpaperItemType.Static;
                    default:
                        return Contracts.Wallpaper.WallpaperItemType.Dynamic;
                }
            }

            /// <summary>
            /// Built-in static wallpapers are named through the fixed map keyed by their card key.
            /// All others are named by tag type. A null model gives an empty name.
            /// </summary>
            private static string GetWallpaperName(WallpaperModel wallpaper)
            {
                if (wallpaper == null) return string.Empty;
                if (wallpaper.TagType == WallpaperTagType.UserStaticWallpaper)
                    return GetSystemStaticWallpaperName(GetWallpaperCardGuid(wallpaper));
                return GetWallpaperName(wallpaper.TagType);
            }

            /// <summary>
            /// Fixed map from the card keys of the built-in static wallpapers to display names. Any
            /// key not listed, including null, gives an empty string.
            /// </summary>
            private static string GetSystemStaticWallpaperName(string guid)
            {
                switch (guid)
                {
                    case "A3F1C7D9-5E2B-4A68-9F2D-1C6E8B0A5D34":
                        return "iGame异世界-Neptune空间1";
                    case "C8D2A4F0-6B1E-4C7A-8D93-5F0E2A1B7C46":
                        return "iGame异世界-Neptune空间2";
                    case "E1B7F3A5-9C40-4D2E-A6F8-3B5D7E9A1C02":
                        return "iGame异世界-Vulcan空间";
                    case "7F2C9E1A-4B6D-48F0-9A35-D1E7C2B8F604":
                        return "iGame异世界-Vulcan塔";
                    case "5D8A1F6C-2E7B-4F90-B3A6-C9E1D4F7A205":
                        return "iGame异世界-白色Ultra空间";
                    case "B6E4C1A9-3F8D-4A25-9C70-E2B5D7F1A638":
                        return "iGame异世界-黑白Vuclan空间";
                    case "2A9F6D3B-8C41-4E7A-B5D0-F1C6E9A2B734":
                        return "iGame异世界-黑色Ultra空间";
                    case "D4C8E7A1-5B2F-46D9-8A03-6F1E9C2B5A70":
                        return "iGame异世界-黑色Ultra空间2";
                    case "9E5B2D7C-1A4F-4C80-B6E3-A7D2F9C1E508":
                        return "iGame异世界-女主";
                    case "F0A7C2E5-6D1B-4F38-9E4A-B2C8D5F1A973":
                        return "iGame异世界-宇宙空间";
                    default:
                        return string.Empty;
                }
            }

            /// <summary>
            /// Display names for the known dynamic tag types. Any other tag falls back to the enum
            /// member's name.
            /// </summary>
            private static string GetWallpaperName(WallpaperTagType tagType)
            {
                switch (tagType)
                {
                    case WallpaperTagType.BSSM:
                        return "nordeTia-烟雾";
                    case WallpaperTagType.Cpunk:
                        return "nordeTia-赛博朋克女孩主题";
                    case WallpaperTagType.WXJHD:
                        return "柒小希蛇年贺图";
                    case WallpaperTagType.CatMeow:
                        return "MEOW-橘猫";
                    case WallpaperTagType.NightCity:
                        return "夜之城";
                    case WallpaperTagType.VulcanForLive:
                        return "Vulcan For Live";
                    case WallpaperTagType.Vulcan2ForLive:
                        return "Vulcan II For Live";
                    default:
                        return tagType.ToString();
                }
            }

            /// <summary>
            /// Only the NightCity tag counts as a members-only wallpaper. IsVipToWallpaper locks
            /// such cards for users who are not members.
            /// </summary>
            private static bool IsVipWallpaper(WallpaperTagType tagType)
            {
                return tagType == WallpaperTagType.NightCity;
            }

            /// <summary>
            /// Tags whose model is built with IsShowDeviceInfo set, which BuildWallpaperModel
            /// passes on to the wallpaper process.
            /// </summary>
            private static bool IsShowDeviceInfoWallpaper(WallpaperTagType tagType)
            {
                return tagType == WallpaperTagType.NightCity
                       || tagType == WallpaperTagType.VulcanForLive
                       || tagType == WallpaperTagType.Vulcan2ForLive;
            }

            /// <summary>
            /// The two Vulcan tags. For them GetWallpaperRunFileName chooses the page by the RGB
            /// flag, and ApplyPopupEffectText uses the alternate RGB label.
            /// </summary>
            private static bool IsDynamicVulcanWallpaper(WallpaperTagType tagType)
            {
                return tagType == WallpaperTagType.VulcanForLive || tagType == WallpaperTagType.Vulcan2ForLive;
            }

            private static string GetResourceText(string key, string fallback)
            {
                // Without a running WPF application, or when the resource is missing, empty or not
                // a string, the fallback text is returned.
                string value = Application.Current == null ? null : Application.Current.TryFindResource(key) as string;
                return string.IsNullOrEmpty(value) ? fallback : value;
            }

            /// <summary>
            /// Starts as an empty card that is not in the list. Init sets it to null when no screen
            /// has a wallpaper.
            /// </summary>
            private ViewWallpaperInfo _selectedItem = new ViewWallpaperInfo();

            public ViewWallpaperInfo SelectedItem
            {
                get { return _selectedItem; }
                set
                {
                    if (Equals(_selectedItem, value)) return;
                    _selectedItem = value;
                    NotifyOfPropertyChange("SelectedItem");
                }
            }

            private WallpaperMenu _popupWallpaperMenu = new WallpaperMenu();

            public WallpaperMenu PopupWallpaperMenu
            {
                get { return _popupWallpaperMenu; }
                set
                {
                    if (Equals(_popupWallpaperMenu, value)) return;
                    _popupWallpaperMenu = value;
                    NotifyOfPropertyChange("PopupWallpaperMenu");
                }
            }

            /// <summary>
            /// -1 means no selection. DeleteWallpaper resets it to -1, and so does IsVipToWallpaper
            /// when it drops a locked selection.
            /// </summary>
            private int _selectedIndex = -1;

            public int SelectedIndex
            {
                get { return _selectedIndex; }
                set
                {
                    if (_selectedIndex == value) return;
                    _selectedIndex = value;
                    NotifyOfPropertyChange("SelectedIndex");
                }
            }

            private ObservableCollection<ViewWallpaperInfo> _wallpaperList = CreateDefaultWallpaperList();

            public ObservableCollection<ViewWallpaperInfo> WallpaperList
            {
                get { return _wallpaperList; }
                set
                {
                    if (Equals(_wallpaperList, value)) return;
                    _wallpaperList = value;
                    NotifyOfPropertyChange("WallpaperList");

                }
            }
            /// <summary>
            /// Set by ApplyWallpaperToScreen for the duration of one apply. DefaultEffect,
            /// RGBEffect and ScreenIndex return at once while it is true.
            /// </summary>
            private bool _loading;

            public bool Loading
            {
                get { return _loading; }
                set
                {
                    if (_loading == value) return;
                    _loading = value;
                    NotifyOfPropertyChange("Loading");
                }
            }
            private int _progressBar;


            public int ProgressBar
            {
                get { return _progressBar; }
                set
                {
                    if (_progressBar == value) return;
                    _progressBar = value;
                    NotifyOfPropertyChange("ProgressBar");
                }
            }

            private bool _isInit;

            public bool IsInit
            {
                get { return _isInit; }
                set
                {
                    if (_isInit == value) return;
                    _isInit = value;
                    NotifyOfPropertyChange("IsInit");
                }
            }
            /// <summary>
            /// Index of the last selection that was accepted. SelectedWallpaperChanged reverts to
            /// it when a locked card is picked. While it is -1, no revert happens.
            /// </summary>
            int oldIndex = -1;
            /// <summary>
            /// Screen that Change applies to. ScreenIndex sets it, and SetScreenSelectionByGuid
            /// resets it to the lowest checked screen, or to 1 when none is checked.
            /// </summary>
            int currentMenuScreenNumber = 1;
            /// <summary>
            /// Holds the per-screen assignment logic that works on the in-memory config: ensuring
            /// one entry per screen, saving and clearing assignments, and querying which screens
            /// use a GUID.
            /// </summary>
            readonly WallpaperScreenStateService screenStateService = new WallpaperScreenStateService();
            /// <summary>
            /// Starts wallpaper processes from a JSON payload. SelectedWallpaperChanged recreates
            /// it if it is ever null.
            /// </summary>
            private WallpaperCore core = new WallpaperCore();
            public WallpaperViewModel(IConfigManagerFactory configManagerFactory,
                IViewModelFactory viewModelFactory, ILoggerFactory logFactory, IWindowManager windowManager, IiGameServerClient iiGameServerClient,
                IEventAggregator eventAggregator, IServiceApi<ILEDAPIService> ledServiceApi, IHardwareMonitor hardwareMonitor)
            {
                // The wallpaper config is loaded from its standard config path. Init then calls
                // LoadConfig on it.
                _config =
                    configManagerFactory.CreateConfigManager<WallpaperConfig>(
                        SpecialPath.GetConfigPath<WallpaperConfig>(""));
                _viewModelFactory = viewModelFactory;
                _nordeTiaServerClient = iiGameServerClient;
                _logger = logFactory.Create(GetType());
                _windowManager = windowManager;
                this.ledServiceApi = ledServiceApi;
                this.eventAggregator = eventAggregator;
                // Errors reported by the data service are written to the log at Info level.
                wallpaperDataService = new WallpaperDataService(hardwareMonitor, eventAggregator, ex =>
                {
                    _logger.Info(ex.ToString());
                });
                // MonitorInit must run first because Init and the data service both use
                // monitorCount. Init can already restore screens, which calls Update on the data
                // service, before Start runs on the next line.
                MonitorInit();
                Init();
                EnsureWallpaperDataService();
                // The download centre makes the extension's entry when it is shown; the page may come first.
                LoadiGCExWallpaper(iiGameServerClient);
                // 订阅下载状态
                iGCExWallpaper.DownloadEventChanged += IGCExWallpaper_DownloadEventChanged;
                //提取完成事件
                iGCExWallpaper.ExtendOK += IGCExWallpaper_ExtendOK;
            }
            /// <summary>
            /// Defaults to 1 and is overwritten once by MonitorInit. It is not updated if monitors
            /// are added or removed later.
            /// </summary>
            int monitorCount = 1;

            /// <summary>
            /// Shows screen toggles according to the monitor count. With 3 monitors, toggles 1, 2,
            /// 3 and All are shown and 4 to 6 are hidden. With one monitor every toggle is hidden,
            /// including screen 1 and All.
            /// </summary>
            private void MonitorInit()
            {
                monitorCount = System.Windows.Forms.Screen.AllScreens.Length;
                ShowMonitor_1 = monitorCount > 1;
                ShowMonitor_All = monitorCount > 1;
                ShowMonitor_2 = monitorCount >= 2;
                ShowMonitor_3 = monitorCount >= 3;
                ShowMonitor_4 = monitorCount >= 4;
                ShowMonitor_5 = monitorCount >= 5;
                ShowMonitor_6 = monitorCount >= 6;
            }

            private void IGCExWallpaper_ExtendOK()
            {
                // Runs when the wallpaper extension reports that extraction has finished, so the
                // controller exists and is running once the resources are in place.
                EnsureWallpaperController();
            }

            private void EnsureWallpaperController()
            {
                // Creates the controller once and calls Init again whenever its thread is not
                // running. The lock keeps two threads from both creating it or both calling Init.
                lock (controllerLock)
                {
                    if (controller == null)
                    {
                        controller = new WallpaperControlCenter();
                    }

                    if (!controller.IsRunThread)
                    {
                        controller.Init();
                    }
                }
            }

            private void EnsureWallpaperDataService()
            {
                // The controller has to exist before Start, since Start receives it along with the
                // current config and monitor count.
                EnsureWallpaperController();
                wallpaperDataService?.Start(controller, _config.Config, monitorCount);
            }

            private void RefreshWallpaperDataService(bool pushOnce = true)
            {
                // Sends the current config and monitor count to the data service. When pushOnce is
                // true it also pushes the data right away. After disposal both calls do nothing.
                wallpaperDataService?.Update(_config.Config, monitorCount);
                if (pushOnce)
                {
                    wallpaperDataService?.PushOnce();
                }
            }

            
            protected override void OnViewLoaded()
            {
                base.OnViewLoaded();
            }

            /// <summary>
            /// 会员壁纸是否需要锁定
            /// </summary>
            public void IsVipToWallpaper()
            {
                // A missing user counts as not being a member.
                bool isVip = ConstConfig.UserDto != null && ConstConfig.UserDto.Vip;

                foreach (var item in WallpaperList)
                {
                    // Locks every members-only card for users who are not members and unlocks them
                    // for members.
                    if (item != null && item.IsVIPWallpaper)
                        item.IsLock = !isVip;
                }

                // A locked card cannot stay selected, so the selection is cleared for users who
                // are not members.
                if (SelectedItem != null && SelectedItem.IsVIPWallpaper)
                {
                    if (!isVip)
                    {
                        SelectedItem = null;
                        SelectedIndex = -1;
                    }
                }

                // Card activity depends on IsLock, so the applied states are recomputed after the
                // lock changes.
                RefreshWallpaperAppliedStates();
            }

            private void IGCExWallpaper_DownloadEventChanged(object sender, DownloadEventArgs e)
            {
                // Only finished downloads matter. Other download states are ignored, and so is a
                // null event.
                if (e == null || e.DownloadType != DownloadType.Downloaded) return;

                // 壁纸资源下载完成后，在 UI 线程刷新缩略图
                Execute.OnUIThreadSync(() =>
                {
                    foreach (var item in WallpaperList)
                    {
                        // User static cards are skipped because their thumbnail is their own image file
                        // and does not come from a downloaded resource folder.
                        if (item == null || item.IsAdd || (item.ItemType == Contracts.Wallpaper.WallpaperItemType.Static && !item.IsSystemWallpaper))
                        {
                            continue;
                        }

                        // Matches each card to its model through the same card-key rule used when
                        // the list was built. Cards with no matching model keep their current
                        // bitmap.
                        WallpaperModel model = WallpaperInfoModel.InfoList.FirstOrDefault(p => GetWallpaperCardGuid(p) == item.GUID);
                        if (model != null)
                        {
                            string thumbnailPath = baseUri + "\\" + model.FolderGUID + "\\" + model.ThumbnailFileName;
                            item.Bitmap = Utils.Utils.Path2Bitmap(thumbnailPath);
                        }
                    }
                });
            }

            private void Init()
            {
                // Restores the page from the config: adds user static cards, restores effect
                // choices on built-in cards, normalizes the screen entries, appends the add card,
                // deletes unreferenced user images and then either turns the LED mode off or
                // restores every assigned screen.
                try
                {
                    load = true;
                    _config.LoadConfig();
                    // Collects the file name of every static entry in the config, whether or not
                    // the file still exists. The cleanup below keeps any file named here.
                    List<string> staticsFileName = new List<string>();

                    foreach (var item in _config.Config.WallpaperList)
                    {
                        if (item.ItemType == Contracts.Wallpaper.WallpaperItemType.Static)
                        {
                            staticsFileName.Add(Path.GetFileName(item.FileURI));
                            // A static entry whose file is missing gets no card, but its entry
                            // stays in the config.
                            if (File.Exists(item.FileURI))
                            {
                                WallpaperList.Add(new ViewWallpaperInfo
                                {
                                    GUID = item.GUID,
                                    ResourceFolderGUID = UserStaticWallpaperFolderGUID,
                                    ItemType = item.ItemType,
                                    WallpaperType = WallpaperType.StaticWallpaper,
                                    Bitmap = Utils.Utils.Path2Bitmap(item.FileURI),
                                    FileURI = item.FileURI,
                                    CurrentMenu =
                                        new WallpaperMenu
                                        {
                                            IsNormalChecked = item.IsNormalChecked,
                                            IsRGBChecked = item.IsRGBChecked
                                        }
                                });
                            }
                        }
                        else
                        {
                            // Built-in cards are only matched by GUID to restore their effect
                            // choice. Config entries with no matching card are skipped.
                            var wallpaperItem = WallpaperList.Where(p => p.GUID == item.GUID).FirstOrDefault();
                            if (wallpaperItem != null)
                            {
                                wallpaperItem.CurrentMenu.IsRGBChecked = item.IsRGBChecked;
                                wallpaperItem.CurrentMenu.IsNormalChecked = item.IsNormalChecked;
                            }
                        }
                    }

                    // Makes sure the screen list covers the current monitors and saves that
                    // normalized form before the screens are used.
                    screenStateService.EnsureScreenWallpaperConfig(_config.Config, monitorCount);
                    _config.SaveConfig();

                    // Added after the user cards so that the add card ends up last, which
                    // AddWallpaper's Count - 1 insert relies on.
                    WallpaperList.Add(addModel);
                    RefreshWallpaperAppliedStates();

                    // 清理没有被使用记录的静态壁纸
                    string deleteUri = AppDomain.CurrentDomain.BaseDirectory + WallpaperDirStatic;
                    if (Directory.Exists(deleteUri))
                    {
                        foreach (var file in Directory.GetFiles(deleteUri))
                        {
                            if (Path.GetExtension(file) == ".html") continue;
                            if (Path.GetFileName(file) == "d.png") continue;
                            if (staticsFileName.Contains(Path.GetFileName(file))) continue;
                            File.Delete(file);
                        }
                    }

                    // No screen carries a GUID, so there is nothing to restore and the LED mode is
                    // switched off through the service wrapper.
                    bool hasAnyOpenedScreen = _config.Config.ScreenWallpapers != null && _config.Config.ScreenWallpapers.Any(p => !string.IsNullOrEmpty(p.GUID));
                    if (!hasAnyOpenedScreen)
                    {
                        SelectedItem = null;
                        ExceptionTool.ServiceFuncExcute(
                            _windowManager,
                            _logger, () =>
                            {
                                ledServiceApi.Service.Set_Mode(false);
                            }
                        );
                    }
                    else
                    {
                        // 选中屏幕号最小的已应用壁纸，并恢复所有屏幕的壁纸
                        WallpaperScreenConfigModel first = _config.Config.ScreenWallpapers
                            .OrderBy(p => p.ScreenNumber)
                            .FirstOrDefault(p => !string.IsNullOrEmpty(p.GUID));
                        ViewWallpaperInfo selected = first == null ? null : WallpaperList.Where(p => p.GUID == first.GUID).FirstOrDefault();
                        if (selected != null)
                        {
                            SelectedItem = selected;
                            SelectedIndex = WallpaperList.IndexOf(selected);
                            // oldIndex follows the restored selection so that a later locked pick
                            // reverts to it.
                            oldIndex = SelectedIndex;
                            FirstChange();
                        }
                    }

                    // Recomputed again because FirstChange writes the stored per-screen effects
                    // onto the cards' menus.
                    RefreshWallpaperAppliedStates();
                    load = false;
                }
                catch (Exception e)
                {
                    // load is cleared before the error is shown so that Change works again after a
                    // failed restore.
                    load = false;
                    _logger.Error(e.ToString());
                    WindowManagerEx.ShowMessageBoxEx(_windowManager, e.ToString(), "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430d);
                }
            }

            public void SelectedWallpaperChanged()
            {

                // Recreates the process launcher if it has been set to null.
                if (core == null)
                {
                    core = new WallpaperCore();
                }

                // A locked card picked while an earlier selection exists reverts to that selection
                // and returns. SelectedIndex is left as it was, and with oldIndex at -1 the locked
                // card stays selected.
                if (SelectedItem != null && SelectedItem.IsLock && oldIndex >= 0)
                {
                    // 锁定的壁纸不能直接选择，回退到上一项
                    SelectedItem = WallpaperList[oldIndex];
                    return;
                }

                oldIndex = SelectedIndex;
                if (SelectedItem != null)
                {
                    // Loads the card's stored effects, then refreshes card states and the popup
                    // buttons for the new selection.
                    GetConfigToWallpaper(SelectedItem);
                    RefreshWallpaperAppliedStates();
                    UpdatePopupMenuState(SelectedItem.GUID);
                }

            }


            private void GetConfigToWallpaper(ViewWallpaperInfo model)
            {
                // Copies the stored effect choice for this GUID onto the card's menu. With no
                // stored option, the fallback is built from the card's own menu, so the menu keeps
                // its values. Then the screen toggles are set to the screens that use this GUID.
                if (model == null) return;

                screenStateService.EnsureScreenWallpaperConfig(_config.Config, monitorCount);

                WallpaperConfigModel option = screenStateService.GetWallpaperOptionConfig(_config.Config, model.GUID);
                if (option == null)
                {
                    option = new WallpaperConfigModel
                    {
                        GUID = model.GUID,
                        ItemType = model.ItemType,
                        FileURI = model.FileURI,
                        IsNormalChecked = model.CurrentMenu.IsNormalChecked,
                        IsRGBChecked = model.CurrentMenu.IsRGBChecked
                    };
                }
                model.CurrentMenu.IsNormalChecked = option.IsNormalChecked;
                model.CurrentMenu.IsRGBChecked = option.IsRGBChecked;

                SetScreenSelectionByGuid(model.GUID);
            }

            private WallpaperConfigModel CreateWallpaperOption(ViewWallpaperInfo wallpaper)
            {
                // Snapshot of the card's current option. It is not stored in the config.
                if (wallpaper == null) return null;
                return new WallpaperConfigModel
                {
                    GUID = wallpaper.GUID,
                    ItemType = wallpaper.ItemType,
                    FileURI = wallpaper.FileURI,
                    IsNormalChecked = wallpaper.CurrentMenu.IsNormalChecked,
                    IsRGBChecked = wallpaper.CurrentMenu.IsRGBChecked
                };
            }

            private WallpaperConfigModel SaveWallpaperOptionIfNeeded(ViewWallpaperInfo wallpaper)
            {
                // Returns null for a null card. Before anything is returned, a dynamic card with
                // no effect chosen gets the default effect.
                if (wallpaper == null) return null;

                EnsureDefaultRgbEffectIfUnselected(wallpaper);

                // Built-in cards are only returned as a snapshot. Only user cards have their
                // option saved into the config through the screen state service.
                if (wallpaper.IsSystemWallpaper)
                {
                    // 系统壁纸不需要保存壁纸选项，直接返回当前状态
                    return CreateWallpaperOption(wallpaper);
                }

                return screenStateService.SaveWallpaperOption(
                    _config.Config,
                    wallpaper.GUID,
                    wallpaper.ItemType,
                    wallpaper.FileURI,
                    wallpaper.CurrentMenu.IsNormalChecked,
                    wallpaper.CurrentMenu.IsRGBChecked);
            }

            /// <summary>
            /// 动态壁纸未选择任何效果时，默认选择默认效果
            /// </summary>
            private void EnsureDefaultRgbEffectIfUnselected(ViewWallpaperInfo wallpaper)
            {
                // Only dynamic cards with neither effect checked are changed: they get the default
                // effect. When that card is the selection, the popup menu is updated to match.
                if (wallpaper == null || wallpaper.ItemType != Contracts.Wallpaper.WallpaperItemType.Dynamic) return;
                if (wallpaper.CurrentMenu.IsNormalChecked || wallpaper.CurrentMenu.IsRGBChecked) return;

                wallpaper.CurrentMenu.IsNormalChecked = true;
                if (SelectedItem == wallpaper)
                {
                    PopupWallpaperMenu.IsNormalChecked = true;
                    PopupWallpaperMenu.IsRGBChecked = false;
                }
            }

            /// <summary>
            /// 根据屏幕配置刷新每张壁纸卡片的已应用状态
            /// </summary>
            private void RefreshWallpaperAppliedStates()
            {
                // Recomputes the applied state for every card except the add card.
                screenStateService.EnsureScreenWallpaperConfig(_config.Config, monitorCount);

                foreach (var wallpaper in WallpaperList.Where(p => p != null && !p.IsAdd))
                {
                    // For example, a wallpaper on screens 1 and 3 gets IsApplied true, the numbers
                    // "1/3" and the text "屏幕 1/3". A locked card is never active, even when it is
                    // applied.
                    List<int> screens = screenStateService.GetAssignedScreens(_config.Config, wallpaper.GUID, monitorCount);
                    wallpaper.IsApplied = screens.Count > 0;
                    wallpaper.RefreshCardActive(wallpaper.IsApplied && !wallpaper.IsLock);
                    wallpaper.AppliedScreenNumbers = string.Join("/", screens);
                    wallpaper.AppliedScreenText = GetAppliedScreenText(screens);
                }
            }

            private string GetAppliedScreenText(List<int> screens)
            {
                // A null or empty list gives an empty string.
                if (screens == null || screens.Count == 0) return string.Empty;

                // The all-screens label needs more than one monitor and a list with exactly
                // monitorCount entries that contains every screen from 1 to monitorCount. With 3
                // monitors, [1,2,3] gives the all-screens label while [1,2] gives "屏幕 1/2". With a
                // single monitor, [1] gives "屏幕 1".
                if (monitorCount > 1 && screens.Count == monitorCount && Enumerable.Range(1, monitorCount).All(p => screens.Contains(p)))
                {
                    return "全屏幕";
                }

                return "屏幕 " + string.Join("/", screens);
            }

            /// <summary>
            /// 点击壁纸屏幕时，弹出当前屏幕的独立参数窗口，不做实际应用
            /// </summary>
            public void OpenWallpaperMenu(string guid)
            {
                // Selects the card, loads its stored effects and screen toggles, and prepares the
                // popup. No wallpaper is launched here, and an unknown GUID does nothing.
                var model = WallpaperList.Where(p => p.GUID == guid).FirstOrDefault();
                if (model != null)
                {
                    SelectedItem = model;
                    SelectedIndex = WallpaperList.IndexOf(model);
                    GetConfigToWallpaper(model);

                    // Only dynamic cards show the effect options. Their labels and checked states
                    // are copied from the card's menu into the shared popup menu.
                    if (model.ItemType == Contracts.Wallpaper.WallpaperItemType.Dynamic)
                    {
                        PopupWallpaperMenu.ShowMenuRGB = true;
                        ApplyPopupEffectText(model);
                        PopupWallpaperMenu.IsRGBChecked = model.CurrentMenu.IsRGBChecked;
                        PopupWallpaperMenu.IsNormalChecked = model.CurrentMenu.IsNormalChecked;
                    }
                    else
                    {
                        PopupWallpaperMenu.ShowMenuRGB = false;
                    }

                    // Delete is offered only for user-added static cards.
                    PopupWallpaperMenu.ShowDelete = model.ItemType == Contracts.Wallpaper.WallpaperItemType.Static && !model.IsSystemWallpaper;

                    UpdatePopupMenuState(model.GUID);
                }

            }

            private void ApplyPopupEffectText(ViewWallpaperInfo model)
            {
                // The localized labels come from resources. The built-in text is used when a
                // resource cannot be found.
                PopupWallpaperMenu.NormalEffectText = GetResourceText("Wallpaper_BS0006", "默认效果");
                PopupWallpaperMenu.RgbEffectText = IsDynamicVulcanWallpaper(model.TagType)
                    ? GetResourceText("Wallpaper_BS0021", "动态模式")
                    : GetResourceText("Wallpaper_BS0007", "灯光同步");
            }

            /// <summary>
            /// 按屏幕配置恢复每个屏幕的壁纸
            /// </summary>
            public void FirstChange()
            {
                // Relaunches every assigned screen in ascending screen order. Screens whose GUID
                // is empty or has no matching card yield no model and are skipped. Afterwards the
                // data service is updated without pushing, and the LED mode follows the restored
                // RGB assignments.
                screenStateService.EnsureScreenWallpaperConfig(_config.Config, monitorCount);
                foreach (var config in _config.Config.ScreenWallpapers.OrderBy(p => p.ScreenNumber).ToList())
                {
                    WallpaperModel model = BuildWallpaperModel(config);
                    if (model != null)
                    {
                        Show(model);
                    }
                }
                RefreshWallpaperDataService(false);
                SyncLedMode();
            }


            /// <summary>
            /// 将当前选中的壁纸应用到当前屏幕
            /// </summary>
            public void Change()
            {
                // Does nothing while Init is restoring. Otherwise it applies the selection to the
                // current menu screen; a null selection is ignored inside ApplyWallpaperToScreen.
                if (load) return;
                ApplyWallpaperToScreen(SelectedItem, currentMenuScreenNumber);
                RefreshWallpaperDataService(true);
            }
            
            /// <summary>
            /// 设置指定壁纸为默认无 RGB 效果
            /// </summary>
            public void DefaultEffect(object tag)
            {
                // tag must not be null, since it is converted with ToString.
                if (Loading) return;
                var guid = tag.ToString();
                SelectedItem = WallpaperList.Where(p => p.GUID == guid).FirstOrDefault();
                if (SelectedItem == null) return;

                // The setters also clear RGB on both the card and the popup. The config reload
                // that follows does not touch these menus, so the choice survives it.
                SelectedItem.CurrentMenu.IsNormalChecked = true;
                PopupWallpaperMenu.IsNormalChecked = true;

                _config.LoadConfig();
                screenStateService.EnsureScreenWallpaperConfig(_config.Config, monitorCount);
                SaveWallpaperOptionIfNeeded(SelectedItem);

                // Writes the non-RGB effect onto every screen entry that uses this GUID, saves,
                // and then relaunches each of those screens so the new effect takes hold.
                screenStateService.UpdateAssignedScreensEffect(_config.Config, guid, false);
                _config.SaveConfig();
                RefreshWallpaperDataService(true);
                ApplyAssignedScreens(guid);
                RefreshWallpaperAppliedStates();
                UpdatePopupMenuState(guid);
                RefreshWallpaperDataService(true);
                SyncLedMode();
            }

            /// <summary>
            /// 设置指定壁纸为 RGB 效果
            /// </summary>
            public void RGBEffect(object tag)
            {
                // Mirror of DefaultEffect with the RGB effect: it checks RGB, saves the option,
                // marks every assigned screen as RGB, relaunches them and syncs the LED mode.
                if (Loading) return;
                var guid = tag.ToString();
                SelectedItem = WallpaperList.Where(p => p.GUID == guid).FirstOrDefault();
                if (SelectedItem == null) return;

                SelectedItem.CurrentMenu.IsRGBChecked = true;
                PopupWallpaperMenu.IsRGBChecked = true;

                _config.LoadConfig();
                screenStateService.EnsureScreenWallpaperConfig(_config.Config, monitorCount);
                SaveWallpaperOptionIfNeeded(SelectedItem);

                screenStateService.UpdateAssignedScreensEffect(_config.Config, guid, true);
                _config.SaveConfig();
                RefreshWallpaperDataService(true);
                ApplyAssignedScreens(guid);
                RefreshWallpaperAppliedStates();
                UpdatePopupMenuState(guid);
                RefreshWallpaperDataService(true);
                SyncLedMode();
            }

            /// <summary>
            /// 指定显示壁纸的屏幕，全屏幕则显示多壁纸
            /// </summary>
            /// <param name="param" >参数</param>
            public void ScreenIndex(WallpaperCmdParam param)
            {
                // Does nothing while an apply is running or when param is null. An unknown GUID
                // clears SelectedItem and returns.
                if (Loading || param == null) return;
                string guid = param.Tag == null ? null : param.Tag.ToString();
                SelectedItem = WallpaperList.Where(p => p.GUID == guid).FirstOrDefault();
                if (SelectedItem == null) return;

                _config.LoadConfig();
                screenStateService.EnsureScreenWallpaperConfig(_config.Config, monitorCount);

                // 999 is the screen index used for the all-screens toggle.
                if (param.ScreenIndex == 999)
                {
                    // 全屏幕
                    if (IsMonitor_All)
                    {
                        // With All checked, the wallpaper is applied to every screen from 1 to
                        // monitorCount, one apply per screen.
                        for (int screen = 1; screen <= monitorCount; screen++)
                        {
                            ApplyWallpaperToScreen(SelectedItem, screen);
                        }
                    }
                    else
                    {
                        // With All unchecked, every screen currently showing this wallpaper is
                        // cleared and closed, and CheckedGUID is recomputed from the remaining
                        // assignments.
                        foreach (int screen in screenStateService.GetAssignedScreens(_config.Config, guid, monitorCount))
                        {
                            screenStateService.ClearScreenWallpaper(_config.Config, screen);
                            CloseScreenWhenReady(screen);
                        }
                        screenStateService.SaveCheckedGuidFromAssignments(_config.Config);
                        _config.SaveConfig();
                        RefreshWallpaperDataService(true);
                    }
                }
                else
                {
                    // The menu screen moves to this screen even when the toggle was unchecked.
                    currentMenuScreenNumber = param.ScreenIndex;
                    // A checked screen gets the wallpaper. An unchecked screen is cleared only
                    // when it shows this wallpaper, so a screen showing another wallpaper is left
                    // alone.
                    if (GetMonitorChecked(param.ScreenIndex))
                    {
                        ApplyWallpaperToScreen(SelectedItem, param.ScreenIndex);
                    }
                    else if (screenStateService.IsScreenUsingWallpaper(_config.Config, param.ScreenIndex, guid, monitorCount))
                    {
                        screenStateService.ClearScreenWallpaper(_config.Config, param.ScreenIndex);
                        CloseScreenWhenReady(param.ScreenIndex);
                        screenStateService.SaveCheckedGuidFromAssignments(_config.Config);
                        _config.SaveConfig();
                        RefreshWallpaperDataService(true);
                    }
                }

                // These refreshes run on every path after the guard, including when no screen
                // changed.
                RefreshWallpaperAppliedStates();
                UpdatePopupMenuState(guid);
                SyncLedMode();
            }

            private void CloseScreen(int screenNumber)
            {
                // Both close helpers make sure the controller exists before they call it.
                EnsureWallpaperController();
                controller.CloseScreen(screenNumber);
            }

            private void CloseScreenWhenReady(int screenNumber)
            {
                EnsureWallpaperController();
                controller.CloseScreenWhenReady(screenNumber);
            }

            /// <summary>
            /// 将壁纸应用到指定屏幕并保存配置
            /// </summary>
            /// <param name="wallpaper">壁纸数据模型</param>
            /// <param name="screenNumber">屏幕号</param>
            private void ApplyWallpaperToScreen(ViewWallpaperInfo wallpaper, int screenNumber)
            {
                // Does nothing for a null card or a screen number below 1. Screen numbers above
                // monitorCount are not checked here.
                if (wallpaper == null || screenNumber <= 0) return;

                // The finally block resets Loading on every path, including the early return when
                // no model can be built.
                Loading = true;
                try
                {
                    _config.LoadConfig();
                    screenStateService.EnsureScreenWallpaperConfig(_config.Config, monitorCount);
                    // Reads the current assignment of this screen after the reload, to decide
                    // whether a different wallpaper has to be closed first.
                    WallpaperScreenConfigModel old = _config.Config.ScreenWallpapers.FirstOrDefault(p => p.ScreenNumber == screenNumber);

                    // 该屏幕原来显示的是其他壁纸时，先关闭
                    if (old != null && old.GUID != wallpaper.GUID)
                    {
                        CloseScreen(screenNumber);
                    }
                    // The option is saved before the screen assignment so that the assignment
                    // stores the effect actually in use, including the default one filled in for
                    // dynamic cards.
                    WallpaperConfigModel option = SaveWallpaperOptionIfNeeded(wallpaper);
                    screenStateService.SaveScreenWallpaper(_config.Config, screenNumber, wallpaper.GUID, option);
                    _config.Config.CheckedGUID = wallpaper.GUID;
                    _config.Config.ScreenNumber = screenNumber;
                    _config.SaveConfig();
                    // The data service is updated without pushing here. The push happens after the
                    // process has started, in SendShowOrStart.
                    RefreshWallpaperDataService(false);
                    RefreshWallpaperAppliedStates();

                    WallpaperModel fdsModel = BuildWallpaperModel(wallpaper, screenNumber);
                    if (fdsModel == null) return;
                    Show(fdsModel);
                }
                finally
                {
                    Loading = false;
                }

            }

            private void SyncLedMode()
            {
                ExceptionTool.ServiceFuncExcute(
                    _windowManager,
                    _logger, () =>
                    {
                        // The LED mode is on exactly when some screen in the config uses the RGB
                        // effect. Errors from the service go through the shared exception helper.
                        ledServiceApi.Service.Set_Mode(screenStateService.HasAnyRgbScreen(_config.Config, monitorCount));
                    }
                );
            }

            public void WallpaperSelected()
            {
                WindowManagerEx.ShowMessageBoxEx(_windowManager, Language.Background_BS0023, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430d);
            }
            /// <summary>
            /// 添加壁纸
            /// </summary>
            public void AddWallpaper()
            {
                // The dialog view model is reused, so its IsComplete and ResultPath come from the
                // latest dialog.
                if (addViewModel == null)
                {
                    addViewModel = _viewModelFactory.CreateWallpaperAddViewModel();
                }
                _windowManager.ShowDialog(addViewModel);

                if (!addViewModel.IsComplete) return;

                try
                {
                    string filePath = addViewModel.ResultPath;
                    // The card key is the image file name without its extension, for example
                    // "abc.png" gives "abc". This is the same key Init reads back from the config.
                    string guid = Path.GetFileNameWithoutExtension(filePath);
                    ViewWallpaperInfo info = new ViewWallpaperInfo
                    {
                        GUID = guid,
                        ResourceFolderGUID = UserStaticWallpaperFolderGUID,
                        Name = "",
                        Bitmap = Utils.Utils.Path2Bitmap(filePath),
                        WallpaperType = WallpaperType.StaticWallpaper,
                        ItemType = Contracts.Wallpaper.WallpaperItemType.Static,
                        FileURI = filePath
                    };

                    //轮播图壁纸集合-Add按钮位置-1
                    WallpaperList.Insert(WallpaperList.Count - 1, info);

                    //使加载的轮播图选中

                    SelectedItem = info;
                    // The config is reloaded before the new static entry is appended and saved, so
                    // entries written elsewhere are kept.
                    _config.LoadConfig();

                    _config.Config.WallpaperList.Add(new WallpaperConfigModel
                    {
                        GUID = guid,
                        ItemType = Contracts.Wallpaper.WallpaperItemType.Static,
                        FileURI = filePath
                    });
                    _config.SaveConfig();
                    // Applies the new card to the current menu screen. SelectedIndex is not
                    // updated for the new card.
                    Change();
                    
                    RefreshWallpaperAppliedStates();

                }
                catch (Exception e)
                {
                    WindowManagerEx.ShowMessageBoxEx(_windowManager, e.ToString(), "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430d);
                }
            }

            /// <summary>
            /// 清理指定 guid 在所有屏幕上的配置，退出相关壁纸进程并删除壁纸文件
            /// </summary>
            public void DeleteWallpaper(string guid)
            {
                // An unknown GUID does nothing.
                ViewWallpaperInfo model = WallpaperList.Where(p => p.GUID == guid).FirstOrDefault();
                if (model == null) return;

                _config.LoadConfig();
                WallpaperConfigModel config = _config.Config.WallpaperList
                    .Where(p => p.GUID == model.GUID).FirstOrDefault();

                screenStateService.EnsureScreenWallpaperConfig(_config.Config, monitorCount);

                // Every screen that shows this wallpaper is closed and cleared before the card and
                // its file are removed.
                foreach (int screen in screenStateService.GetAssignedScreens(_config.Config, model.GUID, monitorCount))
                {
                    CloseScreenWhenReady(screen);
                    screenStateService.ClearScreenWallpaper(_config.Config, screen);
                }

                WallpaperList.Remove(model);
                // The file at FileURI is deleted. The config entry is removed and saved only when
                // one exists. The screen clears above are saved only together with that entry.
                File.Delete(model.FileURI);
                if (config != null)
                {
                    _config.Config.WallpaperList.Remove(config);
                    _config.SaveConfig();
                }

                RefreshWallpaperDataService(true);
                // The selection is cleared, then card states, popup buttons and the LED mode are
                // recomputed.
                SelectedIndex = -1;
                SelectedItem = null;
                RefreshWallpaperAppliedStates();
                UpdatePopupMenuState(guid);
                SyncLedMode();
            }

            /// <summary>
            /// 下载
            /// </summary>
            public void Download()
            {
                // When ShowLogin returns true, the download message is not published.
                if (ShowLogintEventMessage.ShowLogin(_windowManager, eventAggregator))
                {
                    return;
                }
                eventAggregator.Publish(new DownloadEventMessage
                {
                    IsShowDownload = true
                });
            }


            /// <summary>
            /// 展示壁纸
            /// </summary>
            /// <param name="model">壁纸数据模型</param>
            private void Show(WallpaperModel model)
            {
                // Records one wallpaper-use statistic, with an empty user id, before each launch.
                StatisticsDto statistics = new StatisticsDto
                {
                    UserId = "",
                    Action = StatisticsActionEnum.UseWallpaper
                };
                _nordeTiaServerClient.AddStatistics(statistics);
                SendShowOrStart(model);
            }

            /// <summary>
            /// 关闭对应屏幕原有壁纸后启动壁纸进程
            /// </summary>
            private void SendShowOrStart(WallpaperModel model)
            {
                // A null model or a screen number below 1 is ignored. Each launch covers a single
                // screen, so IsAllScreen is forced to false.
                if (model == null || model.ScreenNumber <= 0) return;
                model.IsAllScreen = false;
                // On a worker thread the screen is closed first, then after 80 ms the process is
                // started with the serialized payload, and after another 500 ms the data service
                // is pushed on the UI thread. Several calls can overlap, which is why the
                // controller is created under a lock.
                Task.Run(() =>
                {
                    EnsureWallpaperController();
                    CloseScreen(model.ScreenNumber);
                    Thread.Sleep(80);
                    core.RunProcess(JsonConvert.SerializeObject(GetSendModel(model)));
                    Thread.Sleep(500);
                    Execute.OnUIThread(() => RefreshWallpaperDataService(true));
                });
            }

            /// <summary>
            /// Wraps the model in a Start action message inside a reply envelope with a fixed
            /// version string and extend type "1".
            /// </summary>
            private ReplyNew GetSendModel(WallpaperModel model)
            {
                InOutMsgWallpaper sendModel = new InOutMsgWallpaper
                {
                    Action = InOutAcitonWallpaper.Get(InOutActionEnumWallpaper.Start),
                    Connect = model
                };
                ReplyNew reply = new ReplyNew
                {
                    Version = "1.0.0.1".ToString(),
                    ExtendType = "1",
                    Parameter = sendModel
                };
                return reply;
            }

            /// <summary>
            /// 取消使用后退出壁纸进程
            /// </summary>
            public void CancelWallpaper(string guid)
            {
                // A null or empty GUID does nothing.
                if (! string.IsNullOrEmpty(guid))
                {
                    _config.LoadConfig();
                    screenStateService.EnsureScreenWallpaperConfig(_config.Config, monitorCount);

                    // With All checked, every screen assigned to this GUID is cancelled. Otherwise
                    // only the checked screens that show it are cancelled. When that yields none,
                    // every assigned screen is cancelled instead.
                    List<int> screens = IsMonitor_All
                        ? screenStateService.GetAssignedScreens(_config.Config, guid, monitorCount)
                        : GetCheckedMenuScreens().Where(p => screenStateService.IsScreenUsingWallpaper(_config.Config, p, guid, monitorCount)).ToList();
                    if (screens.Count == 0)
                    {
                        screens = screenStateService.GetAssignedScreens(_config.Config, guid, monitorCount);
                    }

                    foreach (int screen in screens)
                    {
                        screenStateService.ClearScreenWallpaper(_config.Config, screen);
                        CloseScreenWhenReady(screen);
                    }

                    // CheckedGUID is recomputed from the remaining assignments before saving. Then
                    // data, card states, popup buttons and the LED mode are refreshed.
                    screenStateService.SaveCheckedGuidFromAssignments(_config.Config);
                    _config.SaveConfig();
                    RefreshWallpaperDataService(true);
                    RefreshWallpaperAppliedStates();
                    UpdatePopupMenuState(guid);
                    SyncLedMode();
                }
            }

            /// <summary>
            /// 将壁纸应用到第一个勾选的屏幕，未勾选时应用到当前屏幕
            /// </summary>
            public void OpenWallpaper(string guid)
            {
                ViewWallpaperInfo model = WallpaperList.Where(p => p.GUID == guid).FirstOrDefault();
                if (model == null) return;

                SelectedItem = model;
                SelectedIndex = WallpaperList.IndexOf(model);
                // GetConfigToWallpaper resets the screen toggles to the screens already using this
                // GUID. The first checked screen is therefore the lowest screen already showing
                // it. When none shows it, currentMenuScreenNumber has just been reset to 1.
                GetConfigToWallpaper(model);

                List<int> checkedScreens = GetCheckedMenuScreens();
                int screenNumber = checkedScreens.Count > 0 ? checkedScreens.First() : currentMenuScreenNumber;
                // Out-of-range screens fall back to 1. For example, screen 3 with 2 monitors
                // becomes 1.
                if (screenNumber <= 0 || screenNumber > monitorCount) screenNumber = 1;

                ApplyWallpaperToScreen(model, screenNumber);
                RefreshWallpaperAppliedStates();
                UpdatePopupMenuState(guid);
                SyncLedMode();
            }

            /// <summary>
            /// 程序退出时关闭所有屏幕的壁纸
            /// </summary>
            public void CloseWallpapersOnAppExit()
            {
                try
                {
                    // The data service is disposed first, so no pushes run during shutdown.
                    // Without a controller no wallpaper process was started, and nothing else is
                    // done.
                    wallpaperDataService?.Dispose();
                    wallpaperDataService = null;
                    if (controller == null) return;

                    _config.LoadConfig();
                    screenStateService.EnsureScreenWallpaperConfig(_config.Config, monitorCount);
                    // One close task is started for each distinct positive screen number in the
                    // config, each with a 4 second limit. All of them are waited on for at most
                    // 4.5 seconds in total.
                    Task[] closeTasks = _config.Config.ScreenWallpapers
                        .Select(p => p.ScreenNumber)
                        .Where(p => p > 0)
                        .Distinct()
                        .Select(p => controller.CloseScreenWhenReadyAsync(p, "Wallpaper app exit", TimeSpan.FromSeconds(4), CancellationToken.None))
                        .ToArray();
                    if (closeTasks.Length != 0)
                    {
                        Task.WaitAll(closeTasks, 4500);
                    }
                    // The controller is then closed and stopped, waiting at most 1.5 seconds for
                    // each. Exit can therefore block for about 7.5 seconds. Errors are only
                    // logged.
                    controller.CloseAsync(CancellationToken.None).Wait(1500);
                    controller.StopAsync().Wait(1500);
                }
                catch (Exception e)
                {
                    _logger?.Error(e.ToString());
                }
            }

            protected override void OnClose()
            {
                // Disposing the service here makes later refresh calls do nothing, because the
                // field is null.
                wallpaperDataService?.Dispose();
                wallpaperDataService = null;
                base.OnClose();
            }

            private void UpdatePopupMenuState(string guid)
            {
                // Uses the in-memory config without reloading. Cancel shows when the wallpaper is
                // on some screen and Check shows otherwise. The screen toggles are reset from the
                // same config.
                bool assigned = screenStateService.IsWallpaperAssigned(_config.Config, guid, monitorCount);
                PopupWallpaperMenu.ShowCancel = assigned;
                PopupWallpaperMenu.ShowCheck = !assigned;
                SetScreenSelectionByGuid(guid);
            }

            #region 屏幕配置

            private bool GetMonitorChecked(int screenNumber)
            {
                // Screens outside 1 to 6 are never reported as checked.
                switch (screenNumber)
                {
                    case 1:
                        return IsMonitor_1;
                    case 2:
                        return IsMonitor_2;
                    case 3:
                        return IsMonitor_3;
                    case 4:
                        return IsMonitor_4;
                    case 5:
                        return IsMonitor_5;
                    case 6:
                        return IsMonitor_6;
                    default:
                        return false;
                }
            }
            
            private List<int> GetCheckedMenuScreens()
            {
                var result = new List<int>();
                // Checked screens in ascending order, limited to the lower of monitorCount and 6.
                for (int i = 1; i <= Math.Min(monitorCount, 6); i++)
                {
                    if (GetMonitorChecked(i))
                        result.Add(i);
                }
                return result;
            }

            private void SetScreenSelectionByGuid(string guid)
            {
                // For example, a GUID on screens 2 and 3 of 3 checks toggles 2 and 3, leaves All
                // unchecked and sets the menu screen to 2. All is checked only with more than one
                // monitor and every screen showing the GUID.
                screenStateService.EnsureScreenWallpaperConfig(_config.Config, monitorCount);

                IsMonitor_1 = screenStateService.IsScreenUsingWallpaper(_config.Config, 1, guid, monitorCount);
                IsMonitor_2 = screenStateService.IsScreenUsingWallpaper(_config.Config, 2, guid, monitorCount);
                IsMonitor_3 = screenStateService.IsScreenUsingWallpaper(_config.Config, 3, guid, monitorCount);
                IsMonitor_4 = screenStateService.IsScreenUsingWallpaper(_config.Config, 4, guid, monitorCount);
                IsMonitor_5 = screenStateService.IsScreenUsingWallpaper(_config.Config, 5, guid, monitorCount);
                IsMonitor_6 = screenStateService.IsScreenUsingWallpaper(_config.Config, 6, guid, monitorCount);
                IsMonitor_All = monitorCount > 1 && Enumerable.Range(1, monitorCount)
                    .All(screen => screenStateService.IsScreenUsingWallpaper(_config.Config, screen, guid, monitorCount));

                // 未选择任一屏幕时默认为 1
                currentMenuScreenNumber = IsMonitor_1 ? 1 :
                                          IsMonitor_2 ? 2 :
                                          IsMonitor_3 ? 3 :
                                          IsMonitor_4 ? 4 :
                                          IsMonitor_5 ? 5 :
                                          IsMonitor_6 ? 6 : 1;
            }

            private ViewWallpaperInfo FindWallpaper(string guid)
            {
                // A null or empty GUID gives null without searching, so empty screen entries never
                // match a card.
                if (string.IsNullOrEmpty(guid)) return null;
                return WallpaperList.Where(p => p.GUID == guid).FirstOrDefault();
            }

            private WallpaperModel BuildWallpaperModel(ViewWallpaperInfo wallpaper, int screenNumber)
            {
                if (wallpaper == null) return null;

                // Static cards use their resource folder, which is the shared user folder for user
                // images. All other cards use their card key as the folder. For example, a user
                // image "...\\abc.png" is sent with the user folder id and the thumbnail
                // "abc.png".
                string folderGuid = wallpaper.WallpaperType == WallpaperType.StaticWallpaper && !string.IsNullOrEmpty(wallpaper.ResourceFolderGUID)
                    ? wallpaper.ResourceFolderGUID
                    : wallpaper.GUID;

                string thumbnailFileName = wallpaper.WallpaperType == WallpaperType.StaticWallpaper && !string.IsNullOrEmpty(wallpaper.FileURI)
                    ? Path.GetFileName(wallpaper.FileURI)
                    : null;

                string runFileName = GetWallpaperRunFileName(wallpaper);

                // The effect flags come from the card's menu at the moment the model is built, so
                // callers set the menu first.
                return new WallpaperModel
                {
                    // 传给本地渲染器的 IsRGB 表达当前菜单状态
                    ScreenNumber = screenNumber,
                    FolderGUID = folderGuid,
                    FileName = runFileName,
                    WallpaperType = wallpaper.WallpaperType,
                    IsRGB = wallpaper.CurrentMenu.IsRGBChecked,
                    IsNormal = wallpaper.CurrentMenu.IsNormalChecked,
                    IsShowDeviceInfo = wallpaper.IsShowDeviceInfo,
                    ThumbnailFileName = thumbnailFileName,
                    IsAllScreen = false
                };
            }

            private string GetWallpaperRunFileName(ViewWallpaperInfo wallpaper)
            {
                if (wallpaper == null) return null;

                // Vulcan wallpapers have two run pages, chosen by the RGB flag. Other cards send
                // their FileName, which user static cards never set.
                if (IsDynamicVulcanWallpaper(wallpaper.TagType))
                {
                    return wallpaper.CurrentMenu.IsRGBChecked ? "main1.html" : "main.html";
                }

                return wallpaper.FileName;
            }

            private WallpaperModel BuildWallpaperModel(WallpaperScreenConfigModel config)
            {
                // Writes the stored per-screen effect onto the shared card menu before building
                // the model. When one wallpaper sits on several screens, the menu ends up holding
                // the values of the last screen processed.
                if (config == null) return null;
                ViewWallpaperInfo wallpaper = FindWallpaper(config.GUID);
                if (wallpaper == null) return null;

                wallpaper.CurrentMenu.IsNormalChecked = config.IsNormalChecked;
                wallpaper.CurrentMenu.IsRGBChecked = config.IsRGBChecked;
                return BuildWallpaperModel(wallpaper, config.ScreenNumber);
            }

            private void ApplyAssignedScreens(string guid)
            {
                // Uses the in-memory config without reloading and relaunches each screen that uses
                // this GUID in ascending order. This goes straight through SendShowOrStart, so no
                // statistic is recorded.
                if (_config.Config.ScreenWallpapers == null) return;
                // 重新启动所有使用该壁纸的屏幕
                foreach (var config in _config.Config.ScreenWallpapers.Where(p => p.GUID == guid).OrderBy(p => p.ScreenNumber).ToList())
                {
                    WallpaperModel model = BuildWallpaperModel(config);
                    if (model != null)
                    {
                        SendShowOrStart(model);
                    }
                }
            }


            #endregion

        }
                
}
