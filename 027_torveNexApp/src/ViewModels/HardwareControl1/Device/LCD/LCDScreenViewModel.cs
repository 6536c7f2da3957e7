/*
 * Builds the screen-control page for one attached LCD by choosing a child screen from the chip
 * version reported in the device info. The constructor does all the work. It sets device defaults,
 * records the version, creates the matching screen and exposes it through LCDViewModel for the
 * view to show. For versions 5, 6 and 7 it also changes DeviceType. Any failure while reading the
 * info is logged and swallowed, so the object is always created, possibly with no page.
 */
using System;
using Castle.Core.Logging;
using evreNia.Contracts.LCD;
using torveNex.App.BindingModels;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.ConfigManager;
using torveNex.Contracts.LCD;
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl1.Device.LCD
{
    public class LCDScreenViewModel : BaseDevice
    {
        private Screen _lCDViewModel;

        /// <summary>
        /// Raises a change notification only when a different screen is assigned, so the view
        /// re-renders only on a real swap.
        /// </summary>
        public Screen LCDViewModel {
            get { return _lCDViewModel; }
            set {
                if (Equals(_lCDViewModel, value))
                {
                    return;
                }

                _lCDViewModel = value;
                OnPropertyChanged(nameof(LCDViewModel));
            }
        }
        /// <summary>
        /// Kept in step with the incoming LCDInfo so bindings can show the version; the setter
        /// ignores repeated equal values.
        /// </summary>
        private LCD_IC_VERSION _LCD_IC_VERSION;

        public LCD_IC_VERSION LCD_IC_VERSION {
            get { return _LCD_IC_VERSION; }
            set
            {
                if (_LCD_IC_VERSION== value)
                {
                    return;
                }
                _LCD_IC_VERSION= value;
                OnPropertyChanged(nameof(LCD_IC_VERSION));
            }
        }
        private ILogger logger;
        public LCDScreenViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory,
            IServiceApi<ILCDAPIService> lcdServiceApi, LCDInfo lcd, string id)
        {
            // Defaults are set before the try block so they hold even if reading the LCD info
            // throws.
            IsSupportLED = false;
            IsGlobalLighting = false;
            logger = logFactory.Create(GetType());
            // Base type for every LCD; the version 5/6 and version 7 branches below overwrite it
            // with a more specific type.
            DeviceType = DeviceType.LCD;
            try
            {
                // A null LCDInfo leaves LCDViewModel null and DeviceType at LCD; the device still
                // exists but shows no page.
                if (lcd != null) {

                    LCD_IC_VERSION = lcd.LCD_IC_VERSION;
                    logger.Info($"LCD版本为 {LCD_IC_VERSION}");
                    if (lcd.LCD_IC_VERSION == LCD_IC_VERSION.Version1)
                    {
                        // Version 1 is the only page built without the event aggregator.
                        LCDViewModel = new LCD1ViewModel(windowManager, logFactory, configManagerFactory, id);
                    }
                    if (lcd.LCD_IC_VERSION == LCD_IC_VERSION.Version2)
                    {
                        LCDViewModel = new LCD2ViewModel(windowManager, eventAggregator, logFactory, configManagerFactory, id);
                    }
                    if (lcd.LCD_IC_VERSION == LCD_IC_VERSION.Version3)
                    {
                        LCDViewModel = new LCD3ViewModel(windowManager, eventAggregator, logFactory, configManagerFactory, id);
                    }
                    if (lcd.LCD_IC_VERSION == LCD_IC_VERSION.Version4)
                    {
                        LCDViewModel = new LCD4ViewModel(windowManager, eventAggregator, logFactory, configManagerFactory, id);
                    }
                    // Versions 5 and 6 share one page; an unlisted version matches no branch and
                    // leaves LCDViewModel null.
                    if (lcd.LCD_IC_VERSION == LCD_IC_VERSION.Version5 || lcd.LCD_IC_VERSION == LCD_IC_VERSION.Version6)
                    {
                        LCDViewModel = new LCD5ViewModel(windowManager, eventAggregator, logFactory, configManagerFactory, id);
                        DeviceType = DeviceType.LCD5;
                    }
                    if (lcd.LCD_IC_VERSION == LCD_IC_VERSION.Version7)
                    {
                        LCDViewModel = new LCDMboard1ViewModel(windowManager, eventAggregator, logFactory, configManagerFactory, id);
                        DeviceType = DeviceType.LCDMboard1;
                    }
                }
                else
                {
                    logger.Info($"App获取LCD设备为空");
                }
            }
            catch (Exception ex)
            {
                logger.Error($"{id}获取LCD信息异常");
                logger.Error(ex.ToString());
            }
        }

    }
}
