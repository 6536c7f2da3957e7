/*
 * Binds one chip of a wallpaper: its position, chip and wallpaper ids, image text, sort order and
 * whether the user has completed it. The constructor fills each property through its setter, and
 * every setter raises a Stylet change notice only when the value differs.
 */
using Stylet;

namespace torveNex.App.BindingModels
{
    public class WallpaperChipBindingModel : PropertyChangedBase
    {
        /// <summary>
        /// The parameter Index shares the property's name, so this.Index is required; without it
        /// the parameter would assign to itself and the property would keep its default 0.
        /// </summary>
        public WallpaperChipBindingModel(int Index,string wallpaperChipId, string wallpaperId, string chip, string animate, int sort, bool userCompleteStatus)
        {
            this.Index = Index;
            WallpaperChipId = wallpaperChipId;
            // WallpaperId is stored as given; nothing here ties it to any other model.
            WallpaperId = wallpaperId;
            Chip = chip;
            Animate = animate;
            Sort = sort;
            UserCompleteStatus = userCompleteStatus;
        }
        /// <summary>
        /// Index and Sort are separate ints with no range check, so they may hold different orders.
        /// </summary>
        int _Index;
        public int Index
        {
            get => _Index;
            set
            {
                if (_Index == value)
                    return;

                _Index = value;
                NotifyOfPropertyChange(nameof(Index));
            }
        }
        string _WallpaperChipId;
        public string WallpaperChipId
        {
            get => _WallpaperChipId;
            set
            {
                if (string.Equals(_WallpaperChipId, value))
                    return;

                _WallpaperChipId = value;
                NotifyOfPropertyChange(nameof(WallpaperChipId));
            }
        }
        string _WallpaperId;
        public string WallpaperId
        {
            get => _WallpaperId;
            set
            {
                if (string.Equals(_WallpaperId, value))
                    return;

                _WallpaperId = value;
                NotifyOfPropertyChange(nameof(WallpaperId));
            }
        }
        string _Chip;
        public string Chip
        {
            get => _Chip;
            set
            {
                if (string.Equals(_Chip, value))
                    return;

                _Chip = value;
                NotifyOfPropertyChange(nameof(Chip));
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
        /// A per-chip flag only; UserWallpaperBindingModel builds its progress text from a count
        /// and a list size, not from these flags.
        /// </summary>
        bool _UserCompleteStatus;
        public bool UserCompleteStatus
        {
            get => _UserCompleteStatus;
            set
            {
                if (_UserCompleteStatus == value)
                    return;

                _UserCompleteStatus = value;
                NotifyOfPropertyChange(nameof(UserCompleteStatus));
            }
        }
    }
}
