/*
 * A Stylet dialog screen lets the user pick one of ten fixed LCD display modes from a list of
 * checkable entries, and exposes the choice as LCDModelType. Loading the view unchecks every
 * entry, and SelectedLCDModel copies the mode of a checked entry into LCDModelType. Determine
 * closes the dialog and keeps that value. Close and Cancel first reset it to LCD5ModeType.Null.
 */
using System.Collections.ObjectModel;
using System.Windows;
using evreNia.Contracts.LCD;
using Stylet;
using StyletIoC;

namespace torveNex.App.ViewModels.HardwareControl1.Device.LCD
{
   public class LCD5ScreenViewModel : Screen
    {

        /// <summary>
        /// Raises a change notification only when the new value differs from the stored one.
        /// </summary>
        public LCD5ModeType LCDModelType
        {
            get => _lcdModelType;
            set
            {
                if (_lcdModelType == value) return;
                _lcdModelType = value;
                NotifyOfPropertyChange("LCDModelType");
            }
        }


        /// <summary>
        /// Clears the check marks on each load, so a reopened dialog starts with nothing checked;
        /// LCDModelType itself is not reset here.
        /// </summary>
        protected override void OnViewLoaded()
        {
            foreach (var item in LCDBindingModels) item.IsChecked = false;
        }


        public ObservableCollection<CheckedBindingModel> LCDBindingModels
        {

            get => _CheckedBindingModels;
            set
            {
                if (Equals(_CheckedBindingModels, value)) return;
                _CheckedBindingModels = value;
                NotifyOfPropertyChange("LCDBindingModels");
            }
        }


        /// <summary>
        /// If several entries are checked, the last checked one in list order wins; if none is
        /// checked, LCDModelType keeps its previous value.
        /// </summary>
        public void SelectedLCDModel()
        {
            foreach (var item in LCDBindingModels)
                if (item.IsChecked)
                    LCDModelType = item.LCDModelType;
        }


        public void Close()
        {
            // Close and Cancel behave identically, leaving Null as the result so no mode counts as
            // chosen.
            LCDModelType = LCD5ModeType.Null;
            RequestClose(null);
        }


        public void Determine()
        {
            // There is no reset here, so the value last set by SelectedLCDModel remains after
            // closing.
            RequestClose(null);
        }


        public void Cancel()
        {
            LCDModelType = LCD5ModeType.Null;
            RequestClose(null);
        }



        /// <summary>
        /// The list order is four single-metric modes followed by six multi-function modules, and
        /// this order decides which entry wins in SelectedLCDModel.
        /// </summary>
        private ObservableCollection<CheckedBindingModel> _CheckedBindingModels = new ObservableCollection<CheckedBindingModel>()
        {
            new CheckedBindingModel(false, LCD5ModeType.CpuTemperatureSingle),
            new CheckedBindingModel(false, LCD5ModeType.GpuTemperatureSingle),
            new CheckedBindingModel(false, LCD5ModeType.CpuLoadSingle),
            new CheckedBindingModel(false, LCD5ModeType.GpuLoadSingle),

            new CheckedBindingModel(false, LCD5ModeType.MultiFunctionModule1),
            new CheckedBindingModel(false, LCD5ModeType.MultiFunctionModule2),
            new CheckedBindingModel(false, LCD5ModeType.MultiFunctionModule3),
            new CheckedBindingModel(false, LCD5ModeType.MultiFunctionModule4),
            new CheckedBindingModel(false, LCD5ModeType.MultiFunctionModule5),
            new CheckedBindingModel(false, LCD5ModeType.MultiFunctionModule6)

        };

        private LCD5ModeType _lcdModelType;
        /// <summary>
        /// One row of the selection list, pairing a check state with the mode it stands for; both
        /// properties notify the view when they change.
        /// </summary>
        public class CheckedBindingModel : PropertyChangedBase
        {
            public CheckedBindingModel(bool isChecked, LCD5ModeType lCDModelType)
            {
                this.IsChecked = isChecked;
                this.LCDModelType = lCDModelType;
            }

            private bool _isChecked;
            public bool IsChecked
            {
                get => _isChecked;
                set
                {
                    if (_isChecked == value) return;
                    _isChecked = value;
                    this.NotifyOfPropertyChange("IsChecked");
                }
            }


            private LCD5ModeType _lCDModelType;
            public LCD5ModeType LCDModelType
            {
                get => _lCDModelType;
                set
                {
                    if (_lCDModelType == value) return;
                    _lCDModelType = value;
                    this.NotifyOfPropertyChange("LCDModelType");
                }
            }


        }
    }
}
