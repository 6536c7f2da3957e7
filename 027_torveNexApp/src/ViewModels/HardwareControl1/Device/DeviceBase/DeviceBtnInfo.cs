/*
 * Holds the selected state of a device page's buttons as bool properties. Each property raises
 * Stylet's NotifyOfPropertyChange only when its value actually changes. The flags are independent:
 * setting one does not clear the others, so any one-at-a-time behaviour must come from the code
 * that sets them.
 */
namespace torveNex.App.ViewModels.HardwareControl1.Device.DeviceBase
{
    public class DeviceBtnInfo : Stylet.PropertyChangedBase
    {
        /// <summary>
        /// Lighting starts true and every other flag starts false. A new instance therefore reports
        /// lighting as the only selected flag.
        /// </summary>
        private bool myIsSelectedLighting = true;

        public bool IsSelectedLighting
        {
            get { return myIsSelectedLighting; }
            set
            {
                if (myIsSelectedLighting == value) return;
                myIsSelectedLighting = value;
                NotifyOfPropertyChange(nameof(IsSelectedLighting));
            }
        }
        private bool myIsSelectedOverclocking;

        public bool IsSelectedOverclocking
        {
            get { return myIsSelectedOverclocking; }
            set
            {
                if (myIsSelectedOverclocking == value) return;
                myIsSelectedOverclocking = value;
                NotifyOfPropertyChange(nameof(IsSelectedOverclocking));
            }
        }
        private bool myIsSelectedLEDOrder;

        public bool IsSelectedLEDOrder
        {
            get { return myIsSelectedLEDOrder; }
            set
            {
                if (myIsSelectedLEDOrder == value) return;
                myIsSelectedLEDOrder = value;
                NotifyOfPropertyChange(nameof(IsSelectedLEDOrder));
            }
        }
        private bool myIsSelectedEqualizer;

        public bool IsSelectedEqualizer
        {
            get { return myIsSelectedEqualizer; }
            set
            {
                if (myIsSelectedEqualizer == value) return;
                myIsSelectedEqualizer = value;
                NotifyOfPropertyChange(nameof(IsSelectedEqualizer));
            }
        }
        private bool myIsSelectedSetting;

        public bool IsSelectedSetting
        {
            get { return myIsSelectedSetting; }
            set
            {
                if (myIsSelectedSetting == value) return;
                myIsSelectedSetting = value;
                NotifyOfPropertyChange(nameof(IsSelectedSetting));
            }
        }
    }
}
