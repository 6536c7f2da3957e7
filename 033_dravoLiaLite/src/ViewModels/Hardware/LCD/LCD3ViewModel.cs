/*
 * LCD 3 page for the screen on the card with the given id and its LCD service. The page content is
 * not in the tree.
 */
using Castle.Core.Logging;
using dravoLia.Lite.Service.LCD;
using Stylet;
using torveNex.ConfigManager;

namespace dravoLia.Lite.ViewModels.Hardware.LCD
{
    public class LCD3ViewModel : Screen
    {
        public LCD3ViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, ILoggerFactory loggerFactory, IConfigManagerFactory configManagerFactory, string id, LCD3APIService lcd3APIService)
        {
            Id = id;
            LCD3APIService = lcd3APIService;
        }

        public string Id { get; }
        public LCD3APIService LCD3APIService { get; }
    }
}
