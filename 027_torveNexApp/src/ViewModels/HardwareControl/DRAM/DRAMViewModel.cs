/*
 * Builds the DRAM page: DRAMViewModel creates an LEDContainerViewModel holding one lighting view
 * model per reported memory module, then tries to identify the installed memory from its part
 * number. A recognised part number yields a product key that is published on the event aggregator
 * as a resource request, while the page still starts with a built-in default picture. When a
 * ClientMemOutEventMessage later arrives with an existing file path, Handle swaps that file in as
 * the thumbnail and device image. LEDContainerViewModel passes any device image on to every
 * LEDViewModel, and LEDViewModel adds a lighting-sync action on top of DeviceLightingBase.
 */
using Castle.Core.Logging;
using evreNia.Contracts.LED;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.ConfigManager;
using torveNex.Contracts;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LED;
using torveNex.Hardware.Extensions;
using torveNex.Utils;
using Stylet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace torveNex.App.ViewModels.HardwareControl.DRAM
{
    /// <summary>
    /// Subscribes itself to the aggregator in the constructor so Handle receives
    /// ClientMemOutEventMessage instances.
    /// </summary>
    public class DRAMViewModel : BaseDevice,IHandle<ClientMemOutEventMessage>
    {
        private LEDContainerViewModel _lEDContainerViewModel;
        public LEDContainerViewModel LEDContainerViewModel
        {
            get { return _lEDContainerViewModel; }
            set
            {
                if (Equals(_lEDContainerViewModel, value)) return;
                _lEDContainerViewModel = value;
                NotifyOfPropertyChange(() => LEDContainerViewModel);
            }
        }

        private ILogger logger;
        private IEventAggregator _eventAggregator;
        public DRAMViewModel(IWindowManager windowManager, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, IServiceApi<ILEDAPIService> ledServiceApi, IEventAggregator eventAggregator, List<evreNia_LEDCalc_LightingDeviceInfo> deviceInfos) : base()
        {
            DeviceType = DeviceType.DRAM;
            this._eventAggregator = eventAggregator;
            eventAggregator.Subscribe(this);
            logger = logFactory.Create(GetType());
            // A failure while building the container is logged and swallowed, leaving
            // LEDContainerViewModel null; InitDeviceImage then skips part-number matching and the
            // container image, and only the thumbnail gets the default.
            try
            {
                this.DisplayName = "DRAM";
                this.LEDContainerViewModel = new LEDContainerViewModel(windowManager, logFactory, configManagerFactory, ledServiceApi, deviceInfos);
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
            // Must run after _eventAggregator is assigned, because a recognised part number is
            // published through it.
            InitDeviceImage();
        }

        /// <summary>
        /// Sets DisplayName and a product key from the trimmed part number, based only on its
        /// length and fixed character positions; lengths other than 15, 16 and 20 to 23 match
        /// nothing and keep the name "DRAM".
        /// </summary>
        private void InitDeviceImage()
        {
            string dramNumber = SystemInfoEx.GetDRAMPartNumber().Trim();
            string defaultImage = "/torveNex.Resource;component/Images/Devices/DRAM/Dram.png";
            string productName = "";
            if (LEDContainerViewModel != null && !String.IsNullOrEmpty(dramNumber))
            {
                // In the 15-character layout the type is at 0-1, and two-character slots at 9-10
                // and 11-12 are checked for a D marker. A D at 11-12 puts the frequency at 7-10;
                // otherwise a D at 9-10 shifts it to 5-8. Example: "CVxxxxx3200D4xx" has D4 at
                // 11-12 and frequency "3200", giving key CVND4 and a name with 3200 in it.
                if (dramNumber.Length == 15)//15位版本
                {
                    var memory = dramNumber.Substring(11, 2);
                    var industryversion = dramNumber.Substring(9, 2);
                    if (memory.Contains("D"))
                    {
                        var type = dramNumber.Substring(0, 2);
                        var frequency = dramNumber.Substring(7, 4);
                        if (type.ToUpper() == "CV")
                        {
                            // Either slot equal to D4 is enough, and D4 is checked before D5, so a
                            // number with both takes the D4 result; the IG type only has a D4
                            // case.
                            if (memory.ToUpper() == "D4" || industryversion.ToUpper() == "D4")
                            {
                                productName = "CVND4";
                                DisplayName = "CVN D4 " + frequency + " Guardian";
                            }
                            else if (memory.ToUpper() == "D5" || industryversion.ToUpper() == "D5")
                            {
                                productName = "CVND5";
                                DisplayName = "CVN D5 " + frequency;
                            }
                        }
                        else if (type.ToUpper() == "IG")
                        {
                            if (memory.ToUpper() == "D4" || industryversion.ToUpper() == "D4")
                            {
                                productName = "iGD4";
                                DisplayName = "nordeTia D4 " + frequency + " Vulcan";
                            }
                        }
                    }
                    else if (industryversion.Contains("D"))
                    {
                        var type = dramNumber.Substring(0, 2);
                        var frequency = dramNumber.Substring(5, 4);
                        if (type.ToUpper() == "CV")
                        {
                            if (memory.ToUpper() == "D4" || industryversion.ToUpper() == "D4")
                            {
                                productName = "CVND4";
                                DisplayName = "CVN D4 " + frequency + " Guardian";
                            }
                            else if (memory.ToUpper() == "D5" || industryversion.ToUpper() == "D5")
                            {
                                productName = "CVND5";
                                DisplayName = "CVN D5 " + frequency;
                            }
                        }
                        else if (type.ToUpper() == "IG")
                        {
                            if (memory.ToUpper() == "D4" || industryversion.ToUpper() == "D4")
                            {
                                productName = "iGD4";
                                DisplayName = "nordeTia D4 " + frequency + " Vulcan";
                            }
                        }
                    }

                }
                else if (dramNumber.Length == 16 )//16位版本
                {
                    // The 16-character layout matches only one pattern: CV prefix, a D in 9-10 and
                    // V at index 11.
                    if (dramNumber.Substring(0, 2) == "CV" && dramNumber.Substring(9, 2).Contains("D") && dramNumber.Substring(11, 1) == "V")
                    {
                        productName= "CVND5SilverWing";
                        DisplayName = "CVN 银翼 DDR5";
                    }
                }
                else if (dramNumber.Length == 20 || dramNumber.Length == 21 || dramNumber.Length == 22 || dramNumber.Length == 23)//20、21,22 或 23 位
                {
                    var result = dramNumber.Substring(3, 2);
                    if (result.Contains("D5"))//D5
                    {
                        var result1 = dramNumber.Substring(1, 2);
                        if (result1.ToUpper() == "F3")
                        {
                            productName = "DELTA_B_D5";
                            DisplayName = "DELTA RGB D5(Black)";
                        }
                        else if (result1.ToUpper() == "F4")
                        {
                            productName = "DELTA_W_D5";
                            DisplayName = "DELTA RGB D5(White)";
                        }
                    }
                    // This is a separate if, not an else of the D5 test; the else-if below belongs
                    // to it, so the shifted layout (code at 1-3, generation at 4-5) is tried
                    // whenever 3-4 lacks D4, e.g. "xF10D4..." matches code F10.
                    if (result.Contains("D4"))//D4
                    {
                        var result1 = dramNumber.Substring(1, 2);
                        if (result1.ToUpper() == "F1")
                        {
                            productName = "Night_Hawk_B_D4";
                            DisplayName = "NIGHT HAWK D4(Black)";
                        }
                        else if (result1.ToUpper() == "F2")
                        {
                            productName = "Night_Hawk_W_D4";
                            DisplayName = "NIGHT HAWK D4(White)";
                        }
                        else if (result1.ToUpper() == "F3")
                        {
                            productName = "DELTA_B_D4";
                            DisplayName = "DELTA RGB D4(Black)";
                        }
                        else if (result1.ToUpper() == "F4")
                        {
                            productName = "DELTA_W_D4";
                            DisplayName = "DELTA RGB D4(White)";
                        }
                    }
                    else if (dramNumber.Substring(4, 2).Contains("D4"))
                    {
                        var result1 = dramNumber.Substring(1, 3);
                        if (result1.ToUpper() == "F10")
                        {
                            productName = "XTREEM_B_D4";
                            DisplayName = "XTREEM ARGB D4(Black)";
                        }
                        else if (result1.ToUpper() == "F13")
                        {
                            productName = "XTREEM_W_D4";
                            DisplayName = "XTREEM ARGB D4(White)";
                        }
                    }                   
                }
                // Published only when a key was found; unmatched numbers leave the default picture
                // in place.
                if (!String.IsNullOrEmpty(productName)) _eventAggregator.Publish(new ClientResInEventMessage() { Name = productName, clientResourceEnum = ClientResourceEnum.MEMImage });
            }
            // The default image is applied whether or not a key matched; a product-specific
            // picture only arrives later through Handle.
            string image = defaultImage;
            this.Thumbnail = defaultImage;
            if (this.LEDContainerViewModel != null) this.LEDContainerViewModel.DeviceImage = image;
        }

        public void Handle(ClientMemOutEventMessage message)
        {
            // A null, empty or non-existent path leaves the current images unchanged.
            if (!String.IsNullOrEmpty(message.FileUri)&&System.IO.File.Exists(message.FileUri))
            {
                this.Thumbnail = message.FileUri;
                if (this.LEDContainerViewModel != null) this.LEDContainerViewModel.DeviceImage = message.FileUri;
            }
        }
    }

    public class LEDContainerViewModel
    {
        /// <summary>
        /// At most four modules are shown; entries in deviceInfos beyond the fourth are ignored.
        /// </summary>
        const int MaxDRAMCount = 4;
        /// <summary>
        /// Slot i is true exactly when deviceInfos had an entry at index i within the limit; the
        /// rest stay false.
        /// </summary>
        public bool[] DRAMsExists { get; private set; } = new bool[MaxDRAMCount];
        public List<LEDViewModel> LEDViewModels { get; private set; } = new List<LEDViewModel>();

        public LEDContainerViewModel(
            IWindowManager windowManager,
            ILoggerFactory logFactory,
            IConfigManagerFactory configManagerFactory,
            IServiceApi<ILEDAPIService> ledApiService,
            List<evreNia_LEDCalc_LightingDeviceInfo> deviceInfos)
        {
            if (deviceInfos != null)
                for (int cnt = 0; cnt < deviceInfos.Count; cnt++)
                {
                    if (cnt >= MaxDRAMCount) break;
                    DRAMsExists[cnt] = true;
                    LEDViewModels.Add(new LEDViewModel(windowManager, logFactory, configManagerFactory, ledApiService, deviceInfos[cnt]));
                }
        }

        private string _DeviceImage;
        public string DeviceImage
        {
            get { return _DeviceImage; }
            set
            {
                // No equality check or change notification here; each assignment is copied to
                // every child, and all children already exist because the constructor creates
                // them.
                _DeviceImage = value;
                foreach (var ledvm in LEDViewModels)
                {
                    ledvm.DeviceImage = DeviceImage;
                }
            }
        }
    }

    public class LEDViewModel : DeviceLightingBase
    {
        private ILogger logger;
        public LEDViewModel(
            IWindowManager windowManager,
            ILoggerFactory logFactory,
            IConfigManagerFactory configManagerFactory,
            IServiceApi<ILEDAPIService> ledApiService,
            evreNia_LEDCalc_LightingDeviceInfo deviceInfo) : base(windowManager, logFactory, configManagerFactory, ledApiService, deviceInfo)
        {
            logger = logFactory.Create(GetType());
        }

        private bool _DRAMSync;
        /// <summary>
        /// Private and changed only through SetDRAMSync, with notification raised just on a real
        /// change.
        /// </summary>
        private bool DRAMSync
        {
            get { return _DRAMSync; }
            set
            {
                if (_DRAMSync == value) return;
                _DRAMSync = value;
                NotifyOfPropertyChange(() => DRAMSync);
            }
        }

        /// <summary>
        /// Sets Loading while the background work runs, then calls PageChanged back on the caller's
        /// context; the finally block clears Loading even if the work or PageChanged throws.
        /// </summary>
        public async void LightSynchronization()
        {
            try
            {
                Loading = true;
                await Task.Run(() =>
                {
                    Thread.Sleep(500);
                    nordeTiaEasyCalc_LEDParameter para = default(nordeTiaEasyCalc_LEDParameter);
                    // Falls back to pure red when the selected effect has no stored colour;
                    // otherwise the stored colour is converted.
                    RGB rGB = new RGB()
                    {
                        r = 255
                    };
                    var selType = EffectIndexToLightingEffect(SelectEffectIndex);
                    if (EffectColors.ContainsKey(selType))
                    {
                        rGB = EffectColors[selType].Color.ToColorRGB1();
                    }
                    para.Color = rGB;
                    para.LEDType = selType;
                    para.Speed = Speed;
                    para.Brightness = Bri;
                    para.LEDCount = 100;

                    // Errors inside the task are logged and shown here as a message box, with
                    // timeouts getting their own text, so the task completes normally and
                    // PageChanged still runs.
                    try
                    {
                        if (ledServiceApi != null)
                        {
                            lock (ledServiceApi.Service)
                            {
                            }
                        }
                    }
                    catch (TimeoutException e)
                    {
                        logger.Error(e.ToString());
                        windowManager.ShowMessageBoxEx(Language.Normal_MS0004);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e.ToString());
                        windowManager.ShowMessageBoxEx(Language.Normal_MS0005);
                    }
                });
                PageChanged();
            }
            finally
            {
                Loading = false;
            }
        }

        public void SetDRAMSync(bool DRAMSync)
        {
            this.DRAMSync = DRAMSync;
        }
    }
}
