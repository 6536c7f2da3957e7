/*
 * Hosts the standard LED page and, for one card model and lighting version, a second 3AD page, and
 * switches which of them drives the device when the selected page changes. LEDViewModel always
 * exists. LED3ADViewModel and IsAD are set only when the card's main type is SWORDMAN and the
 * lighting version is GCard_2020_AD; otherwise LED3ADViewModel stays null.
 */
using System;
using Castle.Core.Logging;
using evreNia.NVAPI.CSharp;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl1.Device.GCard
{
    public class LEDContainerViewModel : Screen
    {
        public LEDContainerViewModel(IWindowManager windowManager, ILoggerFactory logFactory,IConfigManagerFactory configManagerFactory,
            IServiceApi<ILEDAPIService> ledApiService,
            NvCard nvCard, evreNia_LEDCalc_LightingDeviceInfo deviceInfo, IConfigManager<GlobalLightingConfig> globalLightingConfigManager)
        {
            LEDViewModel = new LEDViewModel(windowManager, logFactory, configManagerFactory,ledApiService, deviceInfo);
            if (nvCard.CardInfo.cardMainType == evreNia_CardMainType.SWORDMAN &&
                deviceInfo.LightingVersion == evreNia_LightingVersion.GCard_2020_AD)
            {
                IsAD = true;
                LED3ADViewModel = new LED3ADViewModel(windowManager, logFactory, configManagerFactory,
                    ledApiService, deviceInfo, globalLightingConfigManager);
                // If the 3AD effect was stored as active, the container starts on page 1 so the
                // view matches that stored flag.
                if (LED3ADViewModel.Active)
                    SelectedPageIndex = 1;
            }
        }

        public LEDViewModel LEDViewModel { get; }
        public LED3ADViewModel LED3ADViewModel { get;}
        public bool IsAD { get;  }
        private int selectedPageIndex;

        public int SelectedPageIndex
        {
            get => selectedPageIndex;
            set
            {
                if (selectedPageIndex == value)
                    return;
                selectedPageIndex = value;
                OnPropertyChanged();
            }
        }
        public string DeviceImage
        {
            get { return LEDViewModel.DeviceImage; }
            set
            {
                // The comparison is against LEDViewModel's image; after the assignment the getter
                // returns the new value, so the 3AD page receives the same path.
                if (string.Equals(DeviceImage, value, StringComparison.Ordinal))
                    return;
                LEDViewModel.DeviceImage = value;
                if (IsAD)
                    LED3ADViewModel.DeviceImage = DeviceImage;
                OnPropertyChanged();
            }
        }

        public void SelectedPageChanged()
        {
            // Page 1 is the 3AD page: selecting it activates, pushes and saves the 3AD effect, but
            // only after that page has loaded its config.
            if (SelectedPageIndex  == 1)
            {
                if (LED3ADViewModel != null && LED3ADViewModel.IsInited)
                {
                    LED3ADViewModel.Active = true;
                    LED3ADViewModel.SetEffectToSevice();
                    LED3ADViewModel.SaveConfig();
                }
            }
            else
            {
                // Without a 3AD page there is nothing to switch away from. Otherwise the standard
                // effect is pushed and the 3AD flag is saved as inactive, so the next construction
                // opens on page 0.
                if (LED3ADViewModel == null)
                    return;
                if (LEDViewModel != null && LEDViewModel.IsInited)
                {
                    LEDViewModel.SetEffectToSevice();
                    LED3ADViewModel.Active = false;
                    LED3ADViewModel.SaveConfig();
                }
            }
        }
       
    }
}
