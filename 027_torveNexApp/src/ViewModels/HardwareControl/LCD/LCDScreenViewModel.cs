/*
 * Chooses which LCD settings view model to host for one device id by asking the LCD service for
 * device info and reading that device's IC version. DeviceType is always set to LCD4, whatever the
 * lookup returns.
 */
using Castle.Core.Logging;
using evreNia.Contracts.LCD;
using torveNex.App.ViewModels.HardwareControl.GCard;
using torveNex.ConfigManager;
using torveNex.Contracts.LCD;
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl.LCD
{
    public class LCDScreenViewModel : BaseDevice
    {
        /// <summary>
        /// Stays null unless the version check below creates an LCD4ViewModel.
        /// </summary>
        private Screen lcdViewModel;
        private LCD_IC_VERSION lcdIcVersion;
        private ILogger logger;

        public Screen LCDViewModel
        {
            get
            {
                return lcdViewModel;
            }
            set
            {
                if (Equals(lcdViewModel, value))
                    return;
                lcdViewModel = value;
                OnPropertyChanged("LCDViewModel");
            }
        }

        public LCD_IC_VERSION LCD_IC_VERSION
        {
            get
            {
                return lcdIcVersion;
            }
            set
            {
                if (lcdIcVersion == value)
                    return;
                lcdIcVersion = value;
                OnPropertyChanged("LCD_IC_VERSION");
            }
        }

        public LCDScreenViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, IServiceApi<ILCDAPIService> lcdServiceApi, string id)
        {
            logger = logFactory.Create(GetType());
            DeviceType = BindingModels.DeviceType.LCD4;
            try
            {
                // If the id is missing from the returned map, both properties keep their defaults.
                var lcdInfos = lcdServiceApi.Service.GetLCDInfos();
                if (lcdInfos != null && lcdInfos.ContainsKey(id))
                {
                    LCD_IC_VERSION = lcdInfos[id].LCD_IC_VERSION;
                    // Only IC_IGMNG40N05 gets a hosted view model; any other version is stored in
                    // the property but leaves LCDViewModel null.
                    if (lcdInfos[id].LCD_IC_VERSION == LCD_IC_VERSION.IC_IGMNG40N05)
                    {
                        LCDViewModel = new LCD4ViewModel(windowManager, eventAggregator, logFactory, configManagerFactory, id);
                    }
                }
            }
            catch (System.Exception e)
            {
                // Errors from the lookup are logged together with the id and not rethrown, so
                // construction still succeeds.
                logger.Error(id + "获取LCD信息异常");
                logger.Error(e.ToString());
            }
        }
    }
}
