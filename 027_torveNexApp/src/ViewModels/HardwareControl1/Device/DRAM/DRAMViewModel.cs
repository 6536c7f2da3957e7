/*
 * DRAMViewModel shows the memory device page. Its constructor first builds an
 * LEDContainerViewModel with one LEDViewModel per lighting device info, up to four. It then
 * matches the part number string from SystemInfoEx.GetDRAMPartNumber to set the display name, and
 * only after that builds an RGBCorrectionViewModel from the resulting identifier and name.
 * Matching tries a nickname list first, then a fixed table of exact part numbers, then
 * position-based rules for 15, 16 and 20 to 23 character values, and publishes a resource request
 * with the chosen key when any stage matched. The device image starts as a packaged default and is
 * replaced whenever a ClientMemOutEventMessage carries a path to an existing file; the container
 * passes each path on to all of its LED view models. LEDViewModel adds a sync flag and a lighting
 * synchronization routine that does its work off the calling thread while Loading is set.
 */
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.App.ViewModels.HardwareControl1.Device.GCard;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LED;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;
using Stylet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace torveNex.App.ViewModels.HardwareControl1.Device.DRAM
{
    /// <summary>
    /// Device view model for memory modules; it subscribes itself to the event aggregator in the
    /// constructor, so it receives ClientMemOutEventMessage instances published from then on.
    /// </summary>
    public class DRAMViewModel : BaseDevice, IHandle<ClientMemOutEventMessage>
    {
        /// <summary>
        /// Holds the per-module LED view models; it stays null when its construction throws in the
        /// constructor, and InitDeviceImage and Handle check for that before using it.
        /// </summary>
        private LEDContainerViewModel ledContainerViewModel;
        public LEDContainerViewModel LEDContainerViewModel
        {
            get => ledContainerViewModel;
            set
            {
                // The equality check skips the change notification when the same instance is
                // assigned again.
                if (Equals(ledContainerViewModel, value))
                {
                    return;
                }

                ledContainerViewModel = value;
                NotifyOfPropertyChange(() => LEDContainerViewModel);
            }
        }

        /// <summary>
        /// Built last in the constructor, after InitDeviceImage, so it receives the
        /// ProductIdentifyId and DisplayName that the part-number lookup may have replaced.
        /// </summary>
        private RGBCorrectionViewModel rGBCorrectionViewModel;
        public RGBCorrectionViewModel RGBCorrectionViewModel
        {
            get => rGBCorrectionViewModel;
            set
            {
                if (Equals(rGBCorrectionViewModel, value))
                {
                    return;
                }

                rGBCorrectionViewModel = value;
                NotifyOfPropertyChange(() => RGBCorrectionViewModel);
            }
        }
        private Castle.Core.Logging.ILogger logger;

        /// <summary>
        /// Used by InitDeviceImage to publish the image resource request once a resource key is
        /// found.
        /// </summary>
        Stylet.IEventAggregator _eventAggregator;
        public DRAMViewModel(IWindowManager windowManager,
            Castle.Core.Logging.ILoggerFactory logFactory,
            torveNex.ConfigManager.IConfigManagerFactory configManagerFactory,
            IServiceApi<torveNex.Contracts.LED.ILEDAPIService> ledServiceApi,
            Stylet.IEventAggregator eventAggregator,
            torveNex.Web.nordeTiaServer.IiGameServerClient iiGameServerClient,
            List<torveNex.Contracts.LED.evreNia_LEDCalc_LightingDeviceInfo> deviceInfos)
        {
            DeviceType = torveNex.App.BindingModels.DeviceType.DRAM;
            _eventAggregator = eventAggregator;
            // Subscribing before InitDeviceImage runs means this instance is already registered
            // with the aggregator when that method publishes its request.
            eventAggregator.Subscribe(this);

            logger = logFactory.Create(this.GetType());

            // A failure while building the LED container is only logged; construction continues
            // with LEDContainerViewModel left null and DisplayName already set to the generic
            // label, and the image logic then skips the part-number lookup.
            try
            {
                DisplayName = "DRAM";
                LEDContainerViewModel = new LEDContainerViewModel(windowManager, logFactory, configManagerFactory, ledServiceApi, deviceInfos);
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }

            // Must run before the RGBCorrectionViewModel is created, because it may overwrite
            // DisplayName and ProductIdentifyId, which are passed to that view model below.
            InitDeviceImage();

            RGBCorrectionViewModel = new RGBCorrectionViewModel(windowManager, logFactory, configManagerFactory, ledServiceApi, deviceInfos, iiGameServerClient, evreNia.Contracts.evreNia_DeviceType.DRAM, this.ProductIdentifyId, this.DisplayName);
        }

        /// <summary>
        /// 设备图片
        /// </summary>
        void InitDeviceImage()
        {
            // The part number is trimmed once here, so the empty check below also rejects a value
            // that holds only whitespace; the table and all the length rules work on this trimmed
            // string.
            string PartNumber = torveNex.Contracts.Hardware.SystemInfoEx.GetDRAMPartNumber().Trim();

            // Packaged default image; it is assigned at the end whether or not a model was
            // recognised, and only a later ClientMemOutEventMessage with an existing file replaces
            // it.
            string default_file_path = "/torveNex.Resource;component/Images/Devices/DRAM/Dram.png";
            // name is the resource key sent in the request; it stays empty until one of the three
            // lookup stages matches, and each later stage runs only while it is still empty.
            string name = "";

            // Without an LED container or a non-empty part number, the lookup and the request are
            // skipped entirely and only the default image is set.
            if (this.LEDContainerViewModel != null && !string.IsNullOrEmpty(PartNumber))
            {
                // First stage: when the nickname list is loaded it wins over the fixed table; a
                // match sets name and DisplayName to the entry's product name and adopts its
                // identifier as ProductIdentifyId.
                if (ConstConfig.ProductNickNameDtos != null && !string.IsNullOrWhiteSpace(PartNumber))
                {
                    // The comparison is exact and case-sensitive, and FirstOrDefault takes the
                    // first entry when several share the same identifier.
                    ProductNickNameDto productNickNameDto = ConstConfig.ProductNickNameDtos.Where(p => p.ProductIdentifyId == PartNumber.Trim()).FirstOrDefault();
                    if (productNickNameDto != null)
                    {
                        name = productNickNameDto.ProductName;
                        DisplayName = productNickNameDto.ProductName;
                        ProductIdentifyId = productNickNameDto.ProductIdentifyId;
                    }
                }

                // Second stage: an exact, case-sensitive match on the whole part number; several
                // part numbers share one resource key and differ only in DisplayName, and an
                // unlisted value falls through with name still empty.
                if (string.IsNullOrEmpty(name))
                {
                    switch (PartNumber)
                    {
                        case "IG24G6800D5XP34L":
                        case "IG16G6800D5XP32L":
                        case "IG16G8000D5XP38L":
                        case "IG16G7200D5XP32L":
                        case "IG16G6800D5XP34L":
                            name = "LoongEditionDDR";
                            DisplayName = "nordeTia DDR5 Loong Edition";
                            break;
                        case "IGPC08G3600D4R8":
                            name = "iGD4";
                            DisplayName = "nordeTia DDR4 3600MHz 8G RGB";
                            break;
                        case "IGPC08G4000D4R8":
                            name = "iGD4";
                            DisplayName = "nordeTia DDR4 4000MHz 8G RGB";
                            break;

                        case "IG08G4000D4RP18":
                            name = "iGD4";
                            DisplayName = "nordeTia DDR4 4000MHz 8G RGB";
                            break;
                        case "IG16G4000D4RP18":
                            name = "iGD4";
                            DisplayName = "nordeTia DDR4 4000MHz 16G RGB";
                            break;

                        case "IG08G4266D4RP18":
                            name = "iGD4";
                            DisplayName = "nordeTia DDR4 4266MHz 8G RGB";
                            break;

                        case "IGPC08G4266D4R8":
                            name = "iGD4";
                            DisplayName = "nordeTia DDR4 4266MHz 8G RGB";
                            break;

                        case "IG16G6800D5XP34U":
                            name = "nordeTiaDDR5Ultra";
                            DisplayName = "nordeTia DDR5 6800 16G RGB";
                            break;

                        case "ME08G3200D4MP16S":
                            name = "MEOWDDR";
                            DisplayName = "COLORFIRE MEOW DDR4 3200MHz 8G";
                            break;

                        case "ME16G3200D4MP18S":
                            name = "MEOWDDR";
                            DisplayName = "COLORFIRE MEOW DDR4 3200MHz 16G";
                            break;

                        case "ME16G3600D4MP18S":
                            name = "MEOWDDR";
                            DisplayName = "COLORFIRE MEOW DDR4 3600MHz 16G";
                            break;

                        case "ME16G6000D5MP30S":
                            name = "MEOWDDR";
                            DisplayName = "COLORFIRE MEOW DDR5 6000MHz 16G";
                            break;

                        case "ME16G6000D5MP36S":
                            name = "MEOWDDR";
                            DisplayName = "COLORFIRE MEOW DDR5 6000MHz 16G";
                            break;

                        case "ME16G6000D5MP38S":
                            name = "MEOWDDR";
                            DisplayName = "COLORFIRE MEOW DDR5 6000MHz 16G";
                            break;

                        case "ME16G6000D5MP40S":
                            name = "MEOWDDR";
                            DisplayName = "COLORFIRE MEOW DDR5 6000MHz 16G";
                            break;

                        case "ME16G6400D5MP32S":
                            name = "MEOWDDR";
                            DisplayName = "COLORFIRE MEOW DDR5 6400MHz 16G";
                            break;

                        case "CVPC08G2666D4R8":
                            name = "CVND4";
                            DisplayName = "CVN DDR4 2666MHz 8G";
                            break;

                        case "CV08G2666D4RP19":
                            name = "CVND4";
                            DisplayName = "CVN DDR4 2666MHz 8G";
                            break;

                        case "CVPC08G3200D4R8":
                            name = "CVND4";
                            DisplayName = "CVN DDR4 3200MHz 8G";
                            break;

                        case "CV08G3200D4RP16":
                            name = "CVND4";
                            DisplayName = "CVN DDR4 3200MHz 8G";
                            break;

                        case "CVPC16G3200D4R8":
                            name = "CVND4";
                            DisplayName = "CVN DDR4 3200MHz 16G";
                            break;

                        case "CVPC08G3600D4R8":
                            name = "CVND4";
                            DisplayName = "CVN DDR4 3600MHz 8G";
                            break;

                        // This label contains a space and a suffix, so it matches only a part
                        // number that still carries that text after trimming.
                        case "CV08G3600D4RP18W Limited":
                            name = "CVND4";
                            DisplayName = "CVN DDR4 3600MHz 8G Limited";
                            break;

                        case "CV08G3600D4RP18":
                            name = "CVND4";
                            DisplayName = "CVN DDR4 3600MHz 8G";
                            break;

                        case "CV08G3600D4RP18W":
                            name = "CVND4";
                            // The display text holds a non-breaking space (U+00A0) rather than an
                            // ordinary space.
                            DisplayName = "CVN DDR4 3600MHz 8G\u00A0 White";
                            break;

                        case "CV16G3600D4RP18":
                            name = "CVND4";
                            DisplayName = "CVN DDR4 3600MHz 16G";
                            break;

                        case "CVPC16G3600D4R8":
                            name = "CVND4";
                            DisplayName = "CVN DDR4 3600MHz 16G";
                            break;

                        case "CVPC16G4800D5R8":
                            name = "CVND5";
                            DisplayName = "CVN DDR5 4800MHz 16G";
                            break;

                        case "CV16G4800D5RP40":
                            name = "CVND5";
                            DisplayName = "CVN DDR5 4800MHz 16G";
                            break;

                        case "CV16G5600D5RP36":
                            name = "CVND5";
                            DisplayName = "CVN DDR5 5600MHz 16G";
                            break;

                        case "CV16G6000D5RP36":
                            name = "CVND5";
                            DisplayName = "CVN DDR5 6000MHz 16G";
                            break;

                        case "CVPC16G6200D5R8":
                            name = "CVND5";
                            DisplayName = "CVN DDR5 6200MHz 16G";
                            break;

                        case "CV16G6000D5VP30S":
                            name = "CVND5SilverWing";
                            DisplayName = "CVN DDR5 6000MHz 16G";
                            break;

                        case "CV16G6000D5VP38S":
                            name = "CVND5SilverWing";
                            DisplayName = "CVN DDR5 6000MHz 16G";
                            break;

                        case "CV32G6000D5VP30S":
                            name = "CVND5SilverWing";
                            DisplayName = "CVN DDR5 6000MHz 32G";
                            break;

                        case "CV16G6600D5VP34S":
                            name = "CVND5SilverWing";
                            DisplayName = "CVN DDR5 6600MHz 16G";
                            break;

                        case "CV24G6600D5VP34S":
                            name = "CVND5SilverWing";
                            DisplayName = "CVN DDR5 6600MHz 24G";
                            break;

                        case "CV16G6800D5VP34S":
                            name = "CVND5SilverWing";
                            DisplayName = "CVN DDR5 6800MHz 16G";
                            break;

                        case "IG16G6000D5SP28W":
                            name = "nordeTia Shadow DDR5";
                            DisplayName = "nordeTia Shadow DDR5 6000 16G RGB";
                            break;

                        case "IG16G6800D5SP32W":
                            name = "nordeTia Shadow DDR5";
                            DisplayName = "nordeTia Shadow DDR5 6800 16G RGB";
                            break;

                        case "IG24G6800D5SP34W":
                            name = "nordeTia Shadow DDR5";
                            DisplayName = "nordeTia Shadow DDR5 6800 24G RGB";
                            break;

                        case "IG24G8000C5SO40W":
                            name = "nordeTia Shadow DDR5";
                            DisplayName = "nordeTia Shadow DDR5 8000 24G RGB";
                            break;

                        case "IG16G6000D5YP28W":
                            name = "Shadow II White";
                            DisplayName = "Shadow II 16G 6000C28 White";
                            break;

                        case "IG16G6400D5YP28W":
                            name = "Shadow II White";
                            DisplayName = "Shadow II 16G 6400C28 White";
                            break;

                        case "IG24G6000D5YP28W":
                            name = "Shadow II White";
                            DisplayName = "Shadow II 24G 6000C28 White";
                            break;

                        case "IG32G6000D5YP30W":
                            name = "Shadow II White";
                            DisplayName = "Shadow II 32G 6000C30 White";
                            break;

                        case "IG48G6000D5YP30W":
                            name = "Shadow II White";
                            DisplayName = "Shadow II 48G 6000C30 White";
                            break;

                        case "IG16G6000D5YP26B":
                            name = "Shadow II Black";
                            DisplayName = "Shadow II Black 16G 6000C26";
                            break;

                        case "IG16G6000D5YP28B":
                            name = "Shadow II Black";
                            DisplayName = "Shadow II Black 16G 6000C28";
                            break;

                        case "IG16G6400D5YP28B":
                            name = "Shadow II Black";
                            DisplayName = "Shadow II Black 16G 6400C28";
                            break;

                        case "IG24G6000D5YP28B":
                            name = "Shadow II Black";
                            DisplayName = "Shadow II Black 24G 6000C28";
                            break;

                        case "IG32G6000D5YP30B":
                            name = "Shadow II Black";
                            DisplayName = "Shadow II Black 32G 6000C30";
                            break;

                        case "IG48G6000D5YP30B":
                            name = "Shadow II Black";
                            DisplayName = "Shadow II Black 48G 6000C30";
                            break;

                        case "IG16G6000D5YP28S":
                            name = "SENNA";
                            DisplayName = "SENNA 16G 6000C28";
                            break;

                        case "IG16G6800D5YP38U":
                            name = "Ultra II";
                            DisplayName = "Ultra II 16G 6800C38";
                            break;

                        case "IG16G6000D5YP36U":
                            name = "Ultra II";
                            DisplayName = "Ultra II 16G 6000C36";
                            break;
                    }
                }

                // Third stage: rules based on string length and fixed character positions, used
                // only when neither the list nor the table matched; lengths other than 15, 16 and
                // 20 to 23 leave name empty, so no request is sent.
                if (string.IsNullOrEmpty(name))
                {
                    // For 15 characters, indexes 11–12 are tested before indexes 9–10, and
                    // whichever pair holds a 'D' decides whether the four-character segment M
                    // comes from indexes 7–10 or 5–8. Example: a value starting with CV and with
                    // D4 at indexes 11–12 takes M from indexes 7–10 and gets the D4 key, with M
                    // inserted into its display text.
                    if (PartNumber.Length == 15)
                    {
                        string D4Check = PartNumber.Substring(11, 2);
                        string D5Check = PartNumber.Substring(9, 2);
                        // Contains is case-sensitive here, while the later D4/D5 and brand
                        // comparisons use ToUpper, so a lowercase 'd' at these positions does not
                        // enter either branch.
                        if (D4Check.Contains("D"))
                        {
                            string Brand = PartNumber.Substring(0, 2);
                            string M = PartNumber.Substring(7, 4);
                            // CV maps both D4 and D5, IG maps only D4, and any other brand, or IG
                            // with D5, leaves name empty.
                            if (Brand.ToUpper() == "CV")
                            {
                                if (D4Check.ToUpper() == "D4" || D5Check.ToUpper() == "D4")
                                {
                                    name = "CVND4";
                                    DisplayName = "CVN D4 " + M + " Guardian";
                                }
                                else if (D4Check.ToUpper() == "D5" || D5Check.ToUpper() == "D5")
                                { name = "CVND5"; DisplayName = "CVN D5 " + M; }
                            }
                            else if (Brand.ToUpper() == "IG")
                            {
                                if (D4Check.ToUpper() == "D4" || D5Check.ToUpper() == "D4")
                                {
                                    name = "iGD4";
                                    DisplayName = "nordeTia D4 " + M + " Vulcan";
                                }
                            }
                        }
                        else if (D5Check.Contains("D"))
                        {
                            // These are the same brand rules as above, but M comes from indexes
                            // 5–8 because the 'D' was found only at index 9 or 10.
                            string Brand = PartNumber.Substring(0, 2);
                            string M = PartNumber.Substring(5, 4);
                            if (Brand.ToUpper() == "CV")
                            {
                                if (D4Check.ToUpper() == "D4" || D5Check.ToUpper() == "D4")
                                {
                                    name = "CVND4";
                                    DisplayName = "CVN D4 " + M + " Guardian";
                                }
                                else if (D4Check.ToUpper() == "D5" || D5Check.ToUpper() == "D5")
                                { name = "CVND5"; DisplayName = "CVN D5 " + M; }
                            }
                            else if (Brand.ToUpper() == "IG")
                            {
                                if (D4Check.ToUpper() == "D4" || D5Check.ToUpper() == "D4")
                                {
                                    name = "iGD4";
                                    DisplayName = "nordeTia D4 " + M + " Vulcan";
                                }
                            }
                        }
                    }
                    else if (PartNumber.Length == 16)
                    {
                        // For 16 characters, the brand comparisons are exact and case-sensitive,
                        // unlike the 15-character branch; each brand's result carries a generic
                        // display text without size or speed.
                        string Brand = PartNumber.Substring(0, 2);
                        if (Brand == "CV")
                        {
                            string Type = PartNumber.Substring(9, 2);
                            // CV needs a 'D' within indexes 9–10 and a 'V' at index 11.
                            if (Type.Contains("D") && PartNumber.Substring(11, 1) == "V")
                            {
                                name = "CVND5SilverWing";
                                DisplayName = "CVN 银翼 DDR5";
                            }
                        }
                        else if (Brand == "IG")
                        {
                            string Type = PartNumber.Substring(9, 2);
                            // Contains on a two-character string means Type must equal D5 exactly;
                            // it must also be followed by XP at indexes 11–12.
                            if (Type.Contains("D5") && PartNumber.Substring(11, 2) == "XP")
                            {
                                name = "nordeTiaDDR5Ultra";
                                DisplayName = "nordeTia DDR5 Ultra";
                            }
                        }
                        else if (Brand == "ME")
                        {
                            // ME values need an 'M' at index 11 and then exactly D4 or D5 at
                            // indexes 9–10; both give the same resource key but different display
                            // text.
                            if (PartNumber.Substring(11, 1) == "M")
                            {
                                string Type = PartNumber.Substring(9, 2);
                                if (Type == "D4")
                                {
                                    name = "MEOWDDR";
                                    DisplayName = "MEOW 橘影橙 DDR4";
                                }
                                else if (Type == "D5")
                                {
                                    name = "MEOWDDR";
                                    DisplayName = "MEOW 橘影橙 DDR5";
                                }
                            }
                        }
                    }
                    else if (PartNumber.Length == 20 || PartNumber.Length == 21 || PartNumber.Length == 22 || PartNumber.Length == 23)
                    {
                        // For 20 to 23 characters, Check is indexes 3–4; a D5 there is paired with
                        // the two-character code at indexes 1–2, and only the codes F3 and F4
                        // produce a result.
                        string Check = PartNumber.Substring(3, 2);
                        if (Check.Contains("D5"))
                        {
                            string Color = PartNumber.Substring(1, 2);
                            if (Color.ToUpper() == "F3")
                            {
                                name = "DELTA_B_D5";
                                DisplayName = "DELTA RGB D5(Black)";
                            }
                            else if (Color.ToUpper() == "F4")
                            {
                                name = "DELTA_W_D5";
                                DisplayName = "DELTA RGB D5(White)";
                            }
                        }

                        // This is not an else-if, but Check has only two characters, so it cannot
                        // hold both D5 and D4; when Check is D5, the fallback below reads index 4
                        // as '5' and cannot find D4 either, so a D5 result is never overwritten.
                        if (Check.Contains("D4"))
                        {
                            string Color = PartNumber.Substring(1, 2);
                            if (Color.ToUpper() == "F1")
                            {
                                name = "Night_Hawk_B_D4";
                                DisplayName = "NIGHT HAWK D4(Black)";
                            }
                            else if (Color.ToUpper() == "F2")
                            {
                                name = "Night_Hawk_W_D4";
                                DisplayName = "NIGHT HAWK D4(White)";
                            }
                            else if (Color.ToUpper() == "F3")
                            {
                                name = "DELTA_B_D4";
                                DisplayName = "DELTA RGB D4(Black)";
                            }
                            else if (Color.ToUpper() == "F4")
                            {
                                name = "DELTA_W_D4";
                                DisplayName = "DELTA RGB D4(White)";
                            }
                        }
                        else if (PartNumber.Substring(4, 2).Contains("D4"))
                        {
                            string Color = PartNumber.Substring(1, 3);
                            if (Color.ToUpper() == "F10")
                            {
                                name = "XTREEM_B_D4";
                                DisplayName = "XTREEM ARGB D4(Black)";
                            }
                            else if (Color.ToUpper() == "F13")
                            {
                                name = "XTREEM_W_D4";
                                DisplayName = "XTREEM ARGB D4(White)";
                            }
                        }
                    }
                }

                // The request goes out only when a key was found and names a MEMImage resource
                // with that key; this method does not wait for any reply.
                if (!string.IsNullOrEmpty(name))
                {
                    _eventAggregator.Publish(new ClientResInEventMessage() { Name = name, clientResourceEnum = ClientResourceEnum.MEMImage });
                }
            }

            // The default image is set on every call, even after a request was published, so it
            // stays shown until Handle receives an existing file path.
            string file_path = default_file_path;
            Thumbnail = default_file_path;
            // The container's DeviceImage setter copies the path to each of its LED view models.
            if (this.LEDContainerViewModel != null)
            {
                this.LEDContainerViewModel.DeviceImage = file_path;
            }
        }


        /// <summary>
        /// Accepts a new image only when FileUri is non-empty and the file exists on disk at the
        /// time of the call; otherwise Thumbnail and the device images keep their current values.
        /// </summary>
        public void Handle(ClientMemOutEventMessage message)
        {
            if (!string.IsNullOrEmpty(message.FileUri) && File.Exists(message.FileUri))
            {
                Thumbnail = message.FileUri;
                if (this.LEDContainerViewModel != null)
                {
                    this.LEDContainerViewModel.DeviceImage = message.FileUri;
                }

            }
        }
    }

    /// <summary>
    /// Groups one LEDViewModel per lighting device info, up to MaxDRAMCount of them, and keeps a
    /// presence flag for each slot.
    /// </summary>
    public class LEDContainerViewModel
    {
        /// <summary>
        /// Caps the number of slots; entries at this index or later in deviceInfos are ignored.
        /// </summary>
        private const int MaxDRAMCount = 4;
        /// <summary>
        /// Slot i is true only when deviceInfos has an entry at index i below the cap; with null or
        /// empty input all four stay false.
        /// </summary>
        public bool[] DRAMsExists { get; private set; } = new bool[MaxDRAMCount];

        /// <summary>
        /// Filled in the same order as deviceInfos, so LEDViewModels[i] belongs to DRAMsExists[i]
        /// for every true slot.
        /// </summary>
        public List<LEDViewModel> LEDViewModels { get; private set; } = new List<LEDViewModel>();

        public LEDContainerViewModel(IWindowManager windowManager,
            Castle.Core.Logging.ILoggerFactory logFactory,
            torveNex.ConfigManager.IConfigManagerFactory configManagerFactory,
            IServiceApi<torveNex.Contracts.LED.ILEDAPIService> ledApiService,
            List<torveNex.Contracts.LED.evreNia_LEDCalc_LightingDeviceInfo> deviceInfos)
        {

            if (deviceInfos != null)
            {
                // Example: six infos give four LED view models and four true flags; two infos give
                // two models with the flags true, true, false, false.
                for (int i = 0; i < deviceInfos.Count; i++)
                {
                    if (i < MaxDRAMCount)
                    {
                        DRAMsExists[i] = true;
                        LEDViewModels.Add(new LEDViewModel(windowManager, logFactory, configManagerFactory, ledApiService, deviceInfos[i]));
                    }
                }
            }
        }

        /// <summary>
        /// No change notification is raised here; instead the setter pushes the path to every LED
        /// view model, even when the same value is assigned again.
        /// </summary>
        string _DeviceImage;
        public string DeviceImage
        {
            get { return _DeviceImage; }
            set
            {
                _DeviceImage = value;

                // Only view models already in the list receive the path; all of them are created
                // in the constructor, so any later assignment reaches every one.
                foreach (LEDViewModel item in LEDViewModels)
                {
                    item.DeviceImage = this.DeviceImage;
                }
            }
        }
    }


    /// <summary>
    /// Lighting view model for one memory module, built on DeviceLightingBase from a single device
    /// info.
    /// </summary>
    public class LEDViewModel : DeviceLightingBase
    {
        private Castle.Core.Logging.ILogger logger;

        public LEDViewModel(IWindowManager windowManager,
            Castle.Core.Logging.ILoggerFactory logFactory,
            torveNex.ConfigManager.IConfigManagerFactory configManagerFactory,
            IServiceApi<torveNex.Contracts.LED.ILEDAPIService> ledApiService,
            torveNex.Contracts.LED.evreNia_LEDCalc_LightingDeviceInfo deviceInfo) :
            base(windowManager, logFactory, configManagerFactory, ledApiService, deviceInfo)
        {
            logger = logFactory.Create(this.GetType());

        }

        /// <summary>
        /// Backing field for the sync flag; outside this class it can be changed only through
        /// SetDRAMSync.
        /// </summary>
        private bool dRAMSync;

        /// <summary>
        /// Though private, it raises a change notification whenever the value actually changes.
        /// </summary>
        private bool DRAMSync
        {
            get => dRAMSync;
            set
            {
                if (dRAMSync == value)
                {
                    return;
                }

                dRAMSync = value;
                NotifyOfPropertyChange(() => DRAMSync);
            }
        }



        /// <summary>
        /// Loading is set for the whole run and cleared in the finally block, so it is reset even
        /// when the background work or PageChanged throws; PageChanged runs only after the
        /// background task has finished.
        /// </summary>
        public async void LightSynchronization()
        {
            try
            {
                this.Loading = true;
                // The work runs on a thread-pool thread after a 500 ms pause, which keeps the
                // calling thread free while Loading is shown.
                await Task.Run(() =>
                     {
                         System.Threading.Thread.Sleep(500);
                         evreNia.Contracts.LED.nordeTiaEasyCalc_LEDParameter nordeTiaEasyCalc_LEDParameter;
                         nordeTiaEasyCalc_LEDParameter = new evreNia.Contracts.LED.nordeTiaEasyCalc_LEDParameter();
                         // Red is the fallback colour; it is replaced by the stored colour of the
                         // selected effect when EffectColors has an entry for that effect type.
                         evreNia.Contracts.LED.RGB RGB = new evreNia.Contracts.LED.RGB { R = 255, };
                         evreNia.Contracts.LED.nordeTiaEasyCalc_LEDType LEDType = EffectIndexToLightingEffect(SelectEffectIndex);
                         if (EffectColors.ContainsKey(LEDType))
                         {
                             RGB = EffectColors[LEDType].Color.ToColorRGB1();
                         }
                         nordeTiaEasyCalc_LEDParameter.Color = RGB;
                         nordeTiaEasyCalc_LEDParameter.LEDType = LEDType;
                         nordeTiaEasyCalc_LEDParameter.Speed = this.Speed;
                         nordeTiaEasyCalc_LEDParameter.Brightness = this.Bri;
                         // LEDCount is fixed at 100, whatever the device info says.
                         nordeTiaEasyCalc_LEDParameter.LEDCount = 100;

                         // A TimeoutException and any other exception differ only in the message
                         // shown; both are logged and caught inside the task, so PageChanged still
                         // runs afterwards.
                         try
                         {
                             if (ledServiceApi != null)
                                 lock (ledServiceApi.Service)
                                 {
                                 }
                         }
                         catch (TimeoutException ex)
                         {
                             logger.Error(ex.ToString());
                             WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Normal_MS0004, "", MessageBoxButton.OK,
                                                            MessageBoxImage.None, MessageBoxResult.None,
                                                            MessageBoxResult.None, null, null, 430);
                         }
                         catch (Exception ex)
                         {
                             logger.Error(ex.ToString());
                             WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Normal_MS0005, "", MessageBoxButton.OK,
                                                            MessageBoxImage.None, MessageBoxResult.None,
                                                            MessageBoxResult.None, null, null, 430);
                         }

                     });

                PageChanged();
            }
            finally
            {
                this.Loading = false;
            }
        }

        /// <summary>
        /// Public way to set the private DRAMSync flag, which raises its notification only on an
        /// actual change.
        /// </summary>
        public void SetDRAMSync(bool DRAMSync)
        {
            this.DRAMSync = DRAMSync;
        }
    }
}
