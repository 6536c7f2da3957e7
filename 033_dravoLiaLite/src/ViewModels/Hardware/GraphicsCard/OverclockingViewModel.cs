/*
 * Graphics card overclocking page for one card and its overclocking service. The page content is
 * not in the tree.
 */
using Castle.Core.Logging;
using dravoLia.Lite.Service;
using evreNia.NVAPI.CSharp;
using Stylet;
using torveNex.ConfigManager;

namespace dravoLia.Lite.ViewModels.Hardware.GraphicsCard
{
    public class OverclockingViewModel : Screen
    {
        public OverclockingViewModel(IWindowManager windowManager, ILoggerFactory loggerFactory, IConfigManagerFactory configManagerFactory, IOCAPIService ocApiService, NvCard nvCard)
        {
            OCAPIService = ocApiService;
            NvCard = nvCard;
        }

        public IOCAPIService OCAPIService { get; }
        public NvCard NvCard { get; }
    }
}
