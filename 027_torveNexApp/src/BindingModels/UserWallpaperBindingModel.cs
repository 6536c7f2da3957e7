/*
 * Holds one wallpaper entry for data binding: text and image fields, sort order, two status flags,
 * an owned-chip count and the chip list. Each is a Stylet property that raises a change notice
 * only when the stored value actually changes. The constructor sets every property through its
 * setter, then derives WallpaperChipNumberStr once from the count and the list size. Later changes
 * to the count or the list leave that string as it was unless a caller sets it directly.
 */
using Stylet;

namespace torveNex.App.BindingModels
{
    public class UserWallpaperBindingModel : PropertyChangedBase
    {
        /// <summary>
        /// Needs a non-null chip list, because its Count is read right after assignment; a null
        /// list throws NullReferenceException there. Example: count 3 with 5 chips gives "3/5", 5
        /// with 5 gives the completed label, and 0 with an empty list also counts as completed.
        /// </summary>
        public UserWallpaperBindingModel(string wallpaperId, string wallpaperTitle, string wallpaperDescription, string wallpaper, string animate, string avatarFrame, int sort,
            bool completeStatus, bool wallpaperExchangeStatus, int wallpaperChipNumber, BindableCollection<WallpaperChipBindingModel> userWallpaperChipList)
        {
            WallpaperId = wallpaperId;
            WallpaperTitle = wallpaperTitle;
            WallpaperDescription = wallpaperDescription;
            Wallpaper = wallpaper;
            Animate = animate;
            AvatarFrame = avatarFrame;
            Sort = sort;
            CompleteStatus = completeStatus;
            WallpaperExchangeStatus = wallpaperExchangeStatus;
            WallpaperChipNumber = wallpaperChipNumber;
            UserWallpaperChipList = userWallpaperChipList;
            // Only exact equality picks the completed label, so a count above the list size, such
            // as 6 with 5 chips, still shows "6/5".
            if (WallpaperChipNumber == UserWallpaperChipList.Count)
            {
                WallpaperChipNumberStr = "已完成";
            }
            else
            {
                WallpaperChipNumberStr = WallpaperChipNumber + "/" + UserWallpaperChipList.Count;
            }
        }
        /// <summary>
        /// Each backing field pairs with one property; setters compare against the field first, so
        /// bindings get no PropertyChanged for a repeated value.
        /// </summary>
        string _WallpaperId;
        public string WallpaperId
        {
            get => _WallpaperId;
            set
            {
                // Static string.Equals compares ordinally and treats two nulls as equal, so
                // assigning null over null raises no notice.
                if (string.Equals(_WallpaperId, value))
                    return;

                _WallpaperId = value;
                NotifyOfPropertyChange(nameof(WallpaperId));
            }
        }
        string _WallpaperTitle;
        public string WallpaperTitle
        {
            get => _WallpaperTitle;
            set
            {
                if (string.Equals(_WallpaperTitle, value))
                    return;

                _WallpaperTitle = value;
                NotifyOfPropertyChange(nameof(WallpaperTitle));
            }
        }
        string _WallpaperDescription;
        public string WallpaperDescription
        {
            get => _WallpaperDescription;
            set
            {
                if (string.Equals(_WallpaperDescription, value))
                    return;

                _WallpaperDescription = value;
                NotifyOfPropertyChange(nameof(WallpaperDescription));
            }
        }
        string _Wallpaper;
        public string Wallpaper
        {
            get => _Wallpaper;
            set
            {
                if (string.Equals(_Wallpaper, value))
                    return;

                _Wallpaper = value;
                NotifyOfPropertyChange(nameof(Wallpaper));
            }
        }
        string _Animate;
        public string Animate
        {
            get => _Animate;
            set
            {
                if (string.Equals(_Animate, value))
                    return;

                _Animate = value;
                NotifyOfPropertyChange(nameof(Animate));
            }
        }
        string _AvatarFrame;
        public string AvatarFrame
        {
            get => _AvatarFrame;
            set
            {
                if (string.Equals(_AvatarFrame, value))
                    return;

                _AvatarFrame = value;
                NotifyOfPropertyChange(nameof(AvatarFrame));
            }
        }
        /// <summary>
        /// Sort is stored as given with no range check, so negative or repeated sort values are
        /// kept.
        /// </summary>
        int _Sort;
        public int Sort
        {
            get => _Sort;
            set
            {
                if (_Sort == value)
                    return;

                _Sort = value;
                NotifyOfPropertyChange(nameof(Sort));
            }
        }
        /// <summary>
        /// CompleteStatus is set independently; the constructor does not check it against the chip
        /// count or the progress text.
        /// </summary>
        bool _CompleteStatus;
        public bool CompleteStatus
        {
            get => _CompleteStatus;
            set
            {
                if (_CompleteStatus == value)
                    return;

                _CompleteStatus = value;
                NotifyOfPropertyChange(nameof(CompleteStatus));
            }
        }
        bool _WallpaperExchangeStatus;
        public bool WallpaperExchangeStatus
        {
            get => _WallpaperExchangeStatus;
            set
            {
                if (_WallpaperExchangeStatus == value)
                    return;

                _WallpaperExchangeStatus = value;
                NotifyOfPropertyChange(nameof(WallpaperExchangeStatus));
            }
        }
        int _WallpaperChipNumber;
        public int WallpaperChipNumber
        {
            get => _WallpaperChipNumber;
            set
            {
                if (_WallpaperChipNumber == value)
                    return;

                _WallpaperChipNumber = value;
                NotifyOfPropertyChange(nameof(WallpaperChipNumber));
            }
        }
        /// <summary>
        /// A direct set is the only way to refresh this text after construction.
        /// </summary>
        string _WallpaperChipNumberStr;
        public string WallpaperChipNumberStr
        {
            get => _WallpaperChipNumberStr;
            set
            {
                if (string.Equals(_WallpaperChipNumberStr, value))
                    return;

                _WallpaperChipNumberStr = value;
                NotifyOfPropertyChange(nameof(WallpaperChipNumberStr));
            }
        }
        BindableCollection<WallpaperChipBindingModel> _UserWallpaperChipList;
        public BindableCollection<WallpaperChipBindingModel> UserWallpaperChipList
        {
            get => _UserWallpaperChipList;
            set
            {
                // Equals here is null-safe; changes to items inside the same list never pass
                // through this setter and raise no notice for this property.
                if (Equals(_UserWallpaperChipList, value))
                    return;

                _UserWallpaperChipList = value;
                NotifyOfPropertyChange(nameof(UserWallpaperChipList));
            }
        }
    }
}
