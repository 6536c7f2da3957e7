/*
 * A Stylet screen lets the user pick an LCD model from a fixed list of nine checkable entries and
 * hands the choice back through LCDModelType. Loading the view unchecks every entry.
 * SelectedLCDModel copies a checked entry's type into LCDModelType. Determine closes the screen
 * and keeps that value, while Close and Cancel first reset it to 未开启.
 */
using System.Collections.ObjectModel;
using evreNia.Contracts.LCD;
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl1.Device.LCD
{
    public class LCD4ScreenViewModel : Stylet.Screen
    {
        /// <summary>
        /// Binds one LCD model type to a checked flag for a single list item; each setter raises a
        /// change notice only when the new value differs from the stored one.
        /// </summary>
        public class CheckedBindingModel : PropertyChangedBase
        {
            public CheckedBindingModel(bool isChecked, LCDModelType lCDModelType)
            {
                IsChecked = isChecked;
                LCDModelType = lCDModelType;
            }

            private bool isChecked;
            public bool IsChecked
            {
                get => isChecked;
                set
                {
                    if (isChecked == value)
                    {
                        return;
                    }
                    isChecked = value;
                    NotifyOfPropertyChange(nameof(IsChecked));
                }
            }

            private LCDModelType lCDModelType;
            public LCDModelType LCDModelType
            {
                get => lCDModelType;
                set
                {
                    if (lCDModelType == value)
                    {
                        return;
                    }
                    lCDModelType = value;
                    NotifyOfPropertyChange(nameof(LCDModelType));

                }
            }

        }

        private bool showWuShanWuXing;
        public bool ShowWuShanWuXing
        {
            get => showWuShanWuXing;
            set
            {
                if (showWuShanWuXing == value)
                {
                    return;
                }
                showWuShanWuXing = value;
                OnPropertyChanged(nameof(ShowWuShanWuXing));
            }
        }

        /// <summary>
        /// Unchecks all entries each time the view loads, so a reopened screen starts with nothing
        /// ticked. LCDModelType is not reset here, so an earlier result remains until
        /// SelectedLCDModel, Close or Cancel replaces it.
        /// </summary>
        protected override void OnViewLoaded()
        {
            foreach (var a in LCDBindingModels)
            {
                a.IsChecked = false;
            }

        }

        /// <summary>
        /// All nine entries start unchecked; their order here sets which checked entry
        /// SelectedLCDModel keeps last.
        /// </summary>
        private ObservableCollection<CheckedBindingModel> lCDBindingModels = new ObservableCollection<CheckedBindingModel>() {
        new CheckedBindingModel(false,LCDModelType.西格玛LCD),
        new CheckedBindingModel(false,LCDModelType.停翼),
        new CheckedBindingModel(false,LCDModelType.炎龙电竞LCD),
        new CheckedBindingModel(false,LCDModelType.宝月电竞LCD),
        new CheckedBindingModel(false,LCDModelType.太微电竞LCD),
        new CheckedBindingModel(false,LCDModelType.天工电竞LCD),
        new CheckedBindingModel(false,LCDModelType.朱雀电竞LCD),
        new CheckedBindingModel(false,LCDModelType.白帝电竞LCD),
        new CheckedBindingModel(false,LCDModelType.青龙电竞LCD),
        };
        public ObservableCollection<CheckedBindingModel> LCDBindingModels
        {
            get => lCDBindingModels;
            set
            {
                if (lCDBindingModels == value)
                {
                    return;
                }
                lCDBindingModels = value;
                OnPropertyChanged(nameof(LCDBindingModels));
            }
        }

        /// <summary>
        /// The screen's result, read after it closes; it holds 未开启 whenever the screen was left by
        /// Close or Cancel.
        /// </summary>
        private LCDModelType lCDModelType;
        public LCDModelType LCDModelType
        {
            get => lCDModelType;
            set
            {
                if (lCDModelType == value)
                {
                    return;
                }
                lCDModelType = value;
                OnPropertyChanged(nameof(LCDModelType));
            }
        }

        /// <summary>
        /// Visits every entry and assigns each checked one in turn, so the last checked entry in
        /// list order wins. For example, if the second and fifth entries are checked, the fifth
        /// one's type remains. If none are checked, the previous value stays.
        /// </summary>
        public void SelectedLCDModel()
        {
            foreach (var a in LCDBindingModels)
            {
                if (a.IsChecked)
                {
                    LCDModelType = a.LCDModelType;
                }
            }

        }
        /// <summary>
        /// Resets the result before closing, so no earlier pick is reported.
        /// </summary>
        public void Close()
        {
            LCDModelType = LCDModelType.未开启;
            RequestClose();
        }
        /// <summary>
        /// Closes without touching LCDModelType, keeping whatever SelectedLCDModel last stored.
        /// </summary>
        public void Determine()
        {
            RequestClose();
        }
        public void Cancel()
        {
            LCDModelType = LCDModelType.未开启;
            RequestClose();
        }
    }
}
