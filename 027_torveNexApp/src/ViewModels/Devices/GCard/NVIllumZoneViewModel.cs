/*
 * Reads the card's lighting zones once at construction into a list of per-zone models, selects the
 * first, and later writes every zone back to the card in one call. Slider and color handlers only
 * restart a one-shot 500 ms timer, so a burst of edits ends in a single write from the timer's
 * thread-pool callback. The IsInited flag keeps those handlers inert until the view first loads
 * and while a reset rebuilds the list from the card's restored settings.
 */
using System.Collections.Generic;
using System.Linq;
using evreNia.NVAPI.CSharp;
using Stylet;
using System.Threading;
using System.Windows.Media;
using torveNex.Utils;

namespace torveNex.App.ViewModels.Devices.GCard
{
    public class NVIllumZoneViewModel : Screen
    {
        /// <summary>
        /// Source of the zone readout and target of every write; assigned once in the constructor.
        /// </summary>
        private NvCard nvCard;
        private string _DeviceImage;
        public string DeviceImage
        {
            get { return _DeviceImage; }
            set
            {
                if (!string.Equals(_DeviceImage, value, System.StringComparison.Ordinal))
                {
                    _DeviceImage = value;
                    this.OnPropertyChanged(nameof(DeviceImage));
                }
            }
        }

        private List<NVIllumZoneLEDModel> _IllumZoneLEDModels = new List<NVIllumZoneLEDModel>();
        public List<NVIllumZoneLEDModel> IllumZoneLEDModels
        {
            get { return _IllumZoneLEDModels; }
            private set
            {
                // Equals compares list references here, so assigning a freshly built list always
                // raises the change notification.
                if (!Equals(IllumZoneLEDModels, value))
                {
                    _IllumZoneLEDModels = value;
                    this.OnPropertyChanged(nameof(IllumZoneLEDModels));
                }
            }
        }

        private NVIllumZoneLEDModel _SelectedIllumZoneLED;
        public NVIllumZoneLEDModel SelectedIllumZoneLED
        {
            get { return _SelectedIllumZoneLED; }
            set
            {
                if (!Equals(_SelectedIllumZoneLED, value))
                {
                    _SelectedIllumZoneLED = value;
                    this.OnPropertyChanged(nameof(SelectedIllumZoneLED));
                }
            }
        }

        public NVIllumZoneViewModel(NvCard nvCard)
        {
            this.nvCard = nvCard;
            InitIllumZone();
            // Created after the zones are read and with no due time, so the timer stays idle until
            // a change handler arms it.
            Timer = new Timer(PageChangedTimerCallback);
        }

        private void InitIllumZone()
        {
            List<NVIllumZoneLEDModel> illumZoneLEDModels = new List<NVIllumZoneLEDModel>();
            IllumZonesInfo illumZonesInfo = new IllumZonesInfo();

            // If the card call fails, the list stays empty and nothing is selected, which also
            // makes later writes skip the card.
            if (nvCard.GetNVIllumZoneInfo(ref illumZonesInfo))
            {
                for (int i = 0; i < illumZonesInfo.Count; i++)
                {
                    NVIllumZoneLEDModel illumZoneLEDModel = new NVIllumZoneLEDModel
                    {
                        Location = illumZonesInfo.ZoneInfos[i].Location,
                        Type = illumZonesInfo.ZoneInfos[i].Type,
                        Brightness = illumZonesInfo.ZoneInfos[i].Color.Brightness,
                        Color = new Color { A = 255, R = illumZonesInfo.ZoneInfos[i].Color.R, G = illumZonesInfo.ZoneInfos[i].Color.G, B = illumZonesInfo.ZoneInfos[i].Color.B },
                        White = illumZonesInfo.ZoneInfos[i].Color.White,
                    };
                    illumZoneLEDModels.Add(illumZoneLEDModel);
                }
            }
            IllumZoneLEDModels = illumZoneLEDModels;
            if (IllumZoneLEDModels.Count > 0)
            {
                SelectedIllumZoneLED = IllumZoneLEDModels.First();
            }
        }

        private bool IsInited;
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // The flag is set on the first load only; later loads leave it as it is.
            if (!IsInited)
            {
                IsInited = true;
            }
        }

        private bool _Loading = false;
        public bool Loading
        {
            get { return _Loading; }
            set
            {
                if (_Loading != value)
                {
                    _Loading = value;
                    this.OnPropertyChanged(nameof(Loading));
                }
            }
        }

        public void SetEffectToDevice()
        {
            // Entries follow list order, so entry i sent to the card describes the i-th zone model
            // read at init.
            IllumZoneColor[] illumZoneColors = new IllumZoneColor[IllumZoneLEDModels.Count];
            for (int i = 0; i < illumZoneColors.Count(); i++)
            {
                // The casts narrow the model's values to the byte fields the card call takes.
                illumZoneColors[i].Brightness = (byte)IllumZoneLEDModels[i].Brightness;
                illumZoneColors[i].White = (byte)IllumZoneLEDModels[i].White;
                illumZoneColors[i].R = IllumZoneLEDModels[i].Color.R;
                illumZoneColors[i].G = IllumZoneLEDModels[i].Color.G;
                illumZoneColors[i].B = IllumZoneLEDModels[i].Color.B;
            }

            // With no zones, the card is never called.
            if (illumZoneColors.Count() > 0)
            {
                nvCard.SetNVIllumZoneColor(illumZoneColors, (uint)IllumZoneLEDModels.Count);
            }
        }

        private System.Threading.Timer Timer;
        /// <summary>
        /// Runs on a thread-pool thread and reads whatever the models hold when the timer fires.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            SetEffectToDevice();
        }

        public void SliderChanged()
        {
            if (IsInited)
            {
                // Each call restarts the countdown, so edits at 0, 300 and 600 ms produce one
                // write at about 1100 ms.
                Timer.Change(500, Timeout.Infinite);
            }
        }

        public void ColorChanged()
        {
            if (IsInited)
            {
                Timer.Change(500, Timeout.Infinite);
            }
        }

        public void DefaultZone()
        {
            nvCard.ResetNVIllumZoneInfo();
            try
            {
                // Clearing the flag keeps notifications raised while the list is rebuilt from
                // scheduling a write; finally re-enables it even if reading throws, and even if
                // the view never loaded.
                IsInited = false;
                InitIllumZone();
            }
            finally
            {
                IsInited = true;
            }
        }
    }
}
