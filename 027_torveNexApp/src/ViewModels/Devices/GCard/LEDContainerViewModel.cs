/*
 * Wraps the card's lighting pages. The standard lighting view model is always created; the
 * alternate one exists only for one card type with the EXTENDED2_CUSTOMIZE lighting version. The
 * starting page comes from the alternate model's stored Active flag, and the product picture is
 * mirrored to both pages. On a page switch, the container tells the service which effect set to
 * run and records whether the alternate page is active.
 */
namespace torveNex.App.ViewModels.Devices.GCard {
    using System;


    using Castle.Core.Logging;

    using evreNia.NVAPI.CSharp;

    using torveNex.ConfigManager;
    using torveNex.Contracts;

    using Stylet;
    using torveNex.Contracts.LED;

    public class LEDContainerViewModel : Screen {
        private int selectedPageIndex;

        public LEDViewModel LEDViewModel {
            get;
        }

        public LED3ADViewModel LED3ADViewModel {
            get;
        }

        /// <summary>
        /// True exactly when LED3ADViewModel was created; when false, that property stays null.
        /// </summary>
        public bool IsAD {
            get;
        }

        public int SelectedPageIndex
        {
            get
            {
                return this.selectedPageIndex;
            }
            set
            {
                if (this.selectedPageIndex == value)
                    return;

                this.selectedPageIndex = value;
                OnPropertyChanged(nameof(this.SelectedPageIndex));
            }
        }


        public LEDContainerViewModel(IWindowManager windowManager, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, IServiceApi<ILEDAPIService> ledApiService, NvCard nvCard, evreNia_LEDCalc_LightingDeviceInfo deviceInfo) {
            this.LEDViewModel = new LEDViewModel(windowManager, logFactory, configManagerFactory, ledApiService, deviceInfo);

            if (nvCard.CardInfo.cardMainType == evreNia_CardMainType.cardMainType_Twilight && deviceInfo.LightingVersion == ZAWALUDUO_ITEM.EXTENDED2_CUSTOMIZE) {
                IsAD = true;
                this.LED3ADViewModel = new LED3ADViewModel(windowManager, logFactory, configManagerFactory, ledApiService, deviceInfo);
                // Only the index is set here: the constructor itself does not call
                // SelectedPageChanged, so nothing is sent to the service during construction.
                if (this.LED3ADViewModel.Active) {
                    SelectedPageIndex = 1;
                }
            }
        }

        /// <summary>
        /// The value is stored on LEDViewModel and the getter reads it from there; the alternate
        /// page gets a copy only when it exists.
        /// </summary>
        public string DeviceImage
        {
            get
            {
                return this.LEDViewModel.DeviceImage;
            }
            set
            {
                if (string.Equals(this.DeviceImage, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.LEDViewModel.DeviceImage = value;
                if (this.IsAD)
                {
                    this.LED3ADViewModel.DeviceImage = this.DeviceImage;
                }
                OnPropertyChanged(nameof(this.DeviceImage));
            }
        }

        /// <summary>
        /// Page 1 marks the alternate model active, pushes its effect and saves it. Any other page
        /// pushes the standard effect and saves the alternate model as inactive, so the next start
        /// opens on page 0. That second branch runs only when an alternate model exists and the
        /// standard model has loaded. Without an alternate model, nothing happens on any page.
        /// </summary>
        public void SelectedPageChanged() {
            if (this.SelectedPageIndex == 1) {
                if (this.LED3ADViewModel != null && this.LED3ADViewModel.IsInited) {
                    this.LED3ADViewModel.Active = true;
                    this.LED3ADViewModel.SetEffectToSevice();
                    this.LED3ADViewModel.SaveConfig();
                }
            } else {
                if (this.LED3ADViewModel != null) {
                    if (this.LEDViewModel != null && this.LEDViewModel.IsInited) {
                        this.LEDViewModel.SetEffectToSevice();
                        this.LED3ADViewModel.Active = false;
                        this.LED3ADViewModel.SaveConfig();
                    }
                }
            }
        }
    }
}
