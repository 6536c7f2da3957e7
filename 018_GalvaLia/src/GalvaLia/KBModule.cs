/*
 * Fronts one keyboard backlight controller chosen by a type code, so callers use one set of
 * properties and methods whatever the hardware. The constructor reads the code once into typeRule,
 * and every switch routes to the white, RGB, per-key or zone controller. Codes with no matching
 * case do nothing, and getters then return 0. FirstRun writes defaults, Init reads saved state
 * back through EcAccess, and Closing clears the flag that Init sets. Event-log message text is
 * parsed on a worker thread and turned into the public notification events.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Media;

namespace GalvaLia
{
    /// <summary>
    /// Facade over BaseKB. The per-key controller field stays null unless the type code is 3, so
    /// every Perkey-only member below assumes that type.
    /// </summary>
    public sealed class KBModule : BaseKB
    {
        /// <summary>
        /// Signature of Arg001_GetEvent. HandleEntryMessage fills Event from the low byte and
        /// E_Data from the remaining high bits of one number parsed from a log message.
        /// </summary>
        public delegate void Arg001_Event(object sender, int Event, int E_Data);

        #region ==Static Color Keyboard==
        /// <summary>
        /// One controller per family of type codes: White serves 1; RGB serves 2, 6, 22 and 38;
        /// Perkey serves 3; Zone serves 7 and 23. All but Perkey are created for every type.
        /// </summary>
        private WhiteLedController White;
        private RgbController RGB;
        private PerKeyController Perkey;
        private ZoneController Zone;
        #endregion

        /// <summary>
        /// Created for every keyboard type, but it only reaches hardware after its own Init opens
        /// the HID device. KBModule.Init calls that only when both light-bar feature checks pass.
        /// </summary>
        public LightBar_X58 X58LB;

        /// <summary>
        /// Raised by HandleEntryMessage with null sender and args when a log entry contains
        /// "brightness". Like the other handlers fired there, it runs on a worker thread, not the
        /// thread that raised the log event.
        /// </summary>
        public EventHandler UpdateBrightness;

        public EventHandler UpdateUILanguage;

        public EventHandler CloseUI;

        public EventHandler UpdateToggleRGB;

        public EventHandler UpdateWhiteLEDStatus;

        public EventLog monitorlog;

        /// <summary>
        /// Type code from GetKBType, read once in the constructor. Every switch below keys on it,
        /// so changing it after construction can route calls to a null Perkey.
        /// </summary>
        public int typeRule = 0;

        //Constructor
        public KBModule()
        {
            White = new WhiteLedController();
            RGB = new RgbController();
            Zone = new ZoneController();
            X58LB = new LightBar_X58();
            // Read before the Perkey decision, so only type 3 constructs a per-key controller.
            typeRule = GetKBType();
            if (typeRule == 3)
            {
                Perkey = new PerKeyController();
            }
        }
        
        #region ==Common Function==
        // 1
        public int Status
        {
            // Status reads a different quantity per family: RGB.Brightness for RGB codes, the
            // effect mode for per-key, and the on/off status for white and zone. Codes without a
            // case return 0.
            get
            {
                int bufferByte = 0;
                switch (typeRule)
                {

                    case 2:
                    case 6:
                    case 22:
                    case 38:
                        {
                            bufferByte = RGB.Brightness;
                        }
                        break;

                    case 3:
                        {
                            bufferByte = Perkey.GetEffectMode();
                        }
                        break;

                    case 1:
                        {
                            bufferByte = White.GetStatus();
                        }
                        break;

                    case 7:
                    case 23:
                        {
                            bufferByte = Zone.GetStatus();
                        }
                        break;
                }
                return bufferByte;
            }
            // Writes the same per-family field the getter reads. SetBrightnessLevel uses it to
            // write 0 or 1, so for RGB codes a Status of 1 lands in RGB.Brightness.
            set
            {
                switch (typeRule)
                {
                    case 2:
                    case 6:
                    case 22:
                    case 38:
                        {
                            RGB.Brightness = value;
                        }
                        break;

                    case 3:
                        {
                            Perkey.SetEffectMode(value);
                        }
                        break;

                    case 1:
                        {
                            White.SetStatus(value);
                        }
                        break;

                    case 7:
                    case 23:
                        {
                            Zone.SetStatus(value);
                        }
                        break;
                }
            }
        }

        // 2
        public int Mode
        {
            // Mode maps to RGB.Profile, the per-key speed or the zone mode id. White keyboards
            // (code 1) have no case, so they read 0 and writes are dropped.
            get
            {
                int bufferByte = 0;
                switch (typeRule)
                {
                    case 2:
                    case 6:
                    case 22:
                    case 38:
                        {
                            bufferByte = RGB.Profile;
                        }
                        break;

                    case 3:
                        {
                            bufferByte = Perkey.GetSpeed();
                        }
                        break;

                    case 7:
                    case 23:
                        {
                            bufferByte = Zone.GetModeID();
                        }
                        break;
                }                
                return bufferByte;
            }
            // Only changes controller state. For RGB codes, SetMode is what calls ApplyMode and
            // then SendLightingPacket after this value is set.
            set
            {
                switch (typeRule)
                {
                    case 2:
                    case 6:
                    case 22:
                    case 38:
                        {
                            RGB.Profile = value;
                        }
                        break;

                    case 3:
                        {
                            Perkey.SetSpeed(value);
                        }
                        break;
                       
                    case 7:
                    case 23:
                        {
                            Zone.SetEffect(value);
                        }
                        break;
                }
            }
        }

        // 3
        public int Speed
        {
            // Speed exists only for per-key (which uses its direction value) and zone codes. Every
            // other code reads 0 and ignores writes.
            get
            {
                int bufferByte = 0;
                switch (typeRule)
                {
                   
                    case 3:
                        {
                            bufferByte = Perkey.GetDirection();
                        }
                        break;
                   
                    case 7:
                    case 23:
                        {
                            bufferByte = Zone.GetSpeed();
                        }
                        break;
                }
               
                return bufferByte;
            }
            set
            {
                switch (typeRule)
                {
                   
                    case 3:
                        {
                            Perkey.SetDirection(value);
                        }
                        break;
                    
                    case 7:
                    case 23:
                        {
                            Zone.SetSpeed(value);
                        }
                        break;
                }
            }
        }

        // 4 (Only Perkey)
        public int StaticStatus
        {
            // Only the per-key type has a profile index. Every other code reads 0, and its writes
            // are dropped.
            get
            {
                int bufferByte = 0;
                switch (typeRule)
                {

                    case 3:
                        {
                            bufferByte = Perkey.GetProfileIndex();
                        }
                        break;
                }
                return bufferByte;
            }
            set
            {
                switch (typeRule)
                {

                    case 3:
                        {
                            Perkey.SetProfileIndex(value);
                        }
                        break;
                }
            }
        }

        // 5(Event)
        public event Arg001_Event Arg001_GetEvent;

        /// <summary>
        /// Returns whatever EcAccess.ReadFirmwareVersion reports; no value held by this class is
        /// involved.
        /// </summary>
        public string GetCurrentAppVersion()
        {
            return EcAccess.ReadFirmwareVersion();
        }

        // 1
        public void FirstRun()
        {
            // First-run path. Each family first writes its own defaults. Then, for every code, the
            // sleep timer is set to 30 with its trigger at 1, the boot-effect override is cleared
            // where supported, and the type code and driver version are pushed out.
            switch (typeRule)
            {
                case 1:
                    {
                        White.SetDefaultSetting();
                    }
                    break;
                case 2:
                case 6:
                case 22:
                case 38:
                    {
                        RGB.ApplyDefaults();
                    }
                    break;
                case 3:
                    {
                        Perkey.InitializeDevice();
                    }
                    break;
                case 7:
                case 23:
                    {
                        Zone.SetDefaultSetting();
                    }
                    break;
            }
            // SleepTimer and SleepTimerTrigger are BaseKB state. Init compares the trigger with 1
            // to pick its ON branch, so 1 here matches that case.
            SleepTimer = 30;
            SleepTimerTrigger = 1;
            SetSleepTimerTrigger(30);
            
            // Writes 0 under the same SupportOverrideBootEffect check that Init uses before
            // reading Command7 back into OverrideBootEffect.
            if (SupportOverrideBootEffect())
                EcAccess.WriteCommand7(0);

            WriteKBTypeToReg();
            EcAccess.SendDriverVersion();
        }

        // 2
        public void Init()
        {
            // Loads each family's saved settings, then restores the sleep timer through EcAccess.
            // A trigger of 1 re-arms it with the stored duration; any other value turns it off.
            // Both outcomes are written to the event log.
            switch (typeRule)
            {
                case 1:
                    {
                        White.Init();
                    }
                    break;
                case 2:
                case 6:
                case 22:
                case 38:
                    {
                        RGB.Initialize();
                    }
                    break;
                case 3:
                    {
                        Perkey.LoadSettings();
                    }
                    break;
                case 7:
                case 23:
                    {
                        Zone.Init();
                    }
                    break;
            }

            SleepTimer = EcAccess.ReadDuration();
            SleepTimerTrigger = EcAccess.ReadCommand36();
            if (SleepTimerTrigger.Equals(1))
            {
                SetSleepTimerTrigger(SleepTimer);
                EventLogWriter.WriteEventLog("SleepTimer set ON:" + SleepTimer.ToString());
            }
            else
            {
                SetSleepTimerTriggerOff();
                EventLogWriter.WriteEventLog("SleepTimer set OFF");
            }

            if (SupportOverrideBootEffect())
                OverrideBootEffect = EcAccess.ReadCommand7();

            // WriteCommand8(1) pairs with the WriteCommand8(0) in Closing, so Init and Closing
            // bracket the module's working life.
            EcAccess.WriteCommand8(1);

            // Both checks must pass. Otherwise X58LB stays closed, and its setters return without
            // touching the device or the stored light-bar settings.
            if (Features.IsSupportLightBar() && Features.GetX58LightBarStatus())
                X58LB.Init();
        }

        public void Closing()
        {
            EcAccess.WriteCommand8(0);
        }

        #endregion

        #region ==Unlock And LB_Set==
        public void SetOverrideBootEffect(int value)
        {
            // Does nothing when the override is unsupported. Otherwise the value is stored, then
            // forwarded per family, switching on GetKBType() rather than typeRule. Zone codes 7
            // and 23 have no case, so for them only the stored value changes.
            if (SupportOverrideBootEffect())
            {
                OverrideBootEffect = value;
                switch (GetKBType())
                {
                    case 1:
                        White.SetOverrideBootSetting(value);
                        break;
                    case 2:
                    case 6:
                    case 22:
                    case 38:
                        RGB.SendSpeedCommand(value);
                        break;
                    case 3:
                        Perkey.WriteProfileCommand(value);
                        break;
                }
            }
        }
        #endregion

        #region ==Status Layer==
        public void SetStatus()
        {
            // Pushes the current status for RGB, per-key and zone codes; each case returns
            // directly. White (code 1) has no case here.
            switch (typeRule)
            {
                case 2:
                case 6:
                case 22:
                case 38:
                    {
                        RGB.SyncBrightness();
                        return;
                    }
                case 3:
                    {
                        Perkey.RefreshBrightness();
                        return;
                    }

                case 7:
                case 23:
                    {
                        Zone.SetStatus();
                        return;
                    }
            }
        }
        #endregion

        #region ==White Keyboard Three Level==
        public void SetBrightnessLevel(int value)
        {
            // Zero means off: Status becomes 0 and no level is passed on. Any other value sets
            // Status to 1 and hands the level to the controller. RGB and per-key codes then call
            // their send step in both branches, while white and zone codes call SetOff in the zero
            // branch instead. Example: value 2 on code 6 gives RGB.Brightness = 1, then
            // SetEffectLevel(2), then SendLightingPacket.
            switch (typeRule)
            {
                case 1:
                    if (value == 0)
                    {
                        Status = 0;
                        White.SetOff();
                    }
                    else
                    {
                        Status = 1;
                        White.SetBrightnessLevel(value);
                    }
                    break;
                // Codes 2, 6, 22 and 38 run identical steps; they differ only in being written as
                // separate cases.
                case 2:
                    if (value == 0)
                    {
                        Status = 0;
                    }
                    else
                    {
                        Status = 1;
                        RGB.SetEffectLevel(value);
                    }
                    RGB.SendLightingPacket();
                    break;
                case 6:
                    if (value == 0)
                    {
                        Status = 0;
                    }
                    else
                    {
                        Status = 1;
                        RGB.SetEffectLevel(value);
                    }
                    RGB.SendLightingPacket();
                    break;
                case 22:
                    if (value == 0)
                    {
                        Status = 0;
                    }
                    else
                    {
                        Status = 1;
                        RGB.SetEffectLevel(value);
                    }
                    RGB.SendLightingPacket();
                    break;
                case 38:
                    if (value == 0)
                    {
                        Status = 0;
                    }
                    else
                    {
                        Status = 1;
                        RGB.SetEffectLevel(value);
                    }
                    RGB.SendLightingPacket();
                    break;
                case 3:
                    // For an int, value.Equals(0) behaves exactly like value == 0.
                    if (value.Equals(0))
                    {
                        Status = 0;
                    }
                    else
                    {
                        Status = 1;
                        Perkey.SetBrightness(value);
                    }
                    Perkey.ApplyBrightnessLevel();
                    break;
                case 7:
                case 23:
                    if (value == 0)
                    {
                        Status = 0;
                        Zone.SetOff();
                    }
                    else
                    {
                        Status = 1;
                        Zone.SetBrightness(value);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns cached state without refreshing it first, unlike UpdateCurrentBrightness. For
        /// RGB codes the level lives in RGB.Effect, because RGB.Brightness holds the Status value.
        /// </summary>
        public int GetBrightness()
        {
            int bufferByte = 0;
            switch (typeRule)
            {
                case 1:
                    {
                        bufferByte = White.GetBrightness();
                    }
                    break;

                case 2:
                    {
                        bufferByte = RGB.Effect;
                    }
                    break;

                case 6:
                    {
                        bufferByte = RGB.Effect;
                    }
                    break;
                case 22:
                    {
                        bufferByte = RGB.Effect;
                    }
                    break;
                case 38:
                    {
                        bufferByte = RGB.Effect;
                    }
                    break;

                case 3:
                    {
                        bufferByte = Perkey.GetBrightness();
                    }
                    break;

                case 7:
                case 23:
                    {
                        bufferByte = Zone.GetBrightness();
                    }
                    break;
            }
            return bufferByte;
        }

        /// <summary>
        /// Steps one level up on the family's own scale. For RGB codes this is Effect, the value
        /// GetBrightness reports.
        /// </summary>
        public void SetBrightnessUp()
        {
            switch (typeRule)
            {
                case 2:
                    {
                        RGB.IncreaseEffect();
                    }
                    break;

                case 6:
                    {
                        RGB.IncreaseEffect();
                    }
                    break;
                case 22:
                    {
                        RGB.IncreaseEffect();
                    }
                    break;
                case 38:
                    {
                        RGB.IncreaseEffect();
                    }
                    break;

                case 3:
                    {
                        Perkey.IncreaseBrightness();
                    }
                    break;

                case 1:
                    {
                        White.BrightnessUp();
                    }
                    break;

                case 7:
                case 23:
                    {
                        Zone.BrightnessUp();
                    }
                    break;
            }
        }

        /// <summary>
        /// Mirror of SetBrightnessUp: RGB codes step Effect down, and the other families call their
        /// own down step.
        /// </summary>
        public void SetBrightnessDown()
        {
            switch (typeRule)
            {
                case 2:
                    {
                        RGB.DecreaseEffect();
                    }
                    break;
                
                case 6:
                    {
                        RGB.DecreaseEffect();
                    }
                    break;
                case 22:
                    {
                        RGB.DecreaseEffect();
                    }
                    break;
                case 38:
                    {
                        RGB.DecreaseEffect();
                    }
                    break;

                case 3:
                    {
                        Perkey.DecreaseBrightness();
                    }
                    break;

                case 1:
                    {
                        White.BrightnessDown();
                    }
                    break;

                case 7:
                case 23:
                    {
                        Zone.BrightnessDown();
                    }
                    break;
            }
        }

        /// <summary>
        /// Calls the family's update or load step, then returns the same field GetBrightness would.
        /// Codes without a case return 0.
        /// </summary>
        public int UpdateCurrentBrightness()
        {
            int bufferByte = 0;
            switch (typeRule)
            {
                case 1:
                    {
                        White.UpdateBrightness();
                        bufferByte = White.GetBrightness();
                    }
                    break;

                case 2:
                    {
                        RGB.LoadEffect();
                        bufferByte = RGB.Effect;
                    }
                    break;

                case 6:
                    {
                        RGB.LoadEffect();
                        bufferByte = RGB.Effect;
                    }
                    break;
                case 22:
                    {
                        RGB.LoadEffect();
                        bufferByte = RGB.Effect;
                    }
                    break;
                case 38:
                    {
                        RGB.LoadEffect();
                        bufferByte = RGB.Effect;
                    }
                    break;

                case 3:
                    {
                        Perkey.SyncBrightness();
                        bufferByte = Perkey.GetBrightness();
                    }
                    break;

                case 7:
                case 23:
                    {
                        Zone.UpdateBrightness();
                        bufferByte = Zone.GetBrightness();
                    }
                    break;
            }
            return bufferByte;
        }

        /// <summary>
        /// Same load-then-read pattern as UpdateCurrentBrightness, but for the Status value.
        /// SetRGB3ParStatusOn and SetZoneStatusOn call it before forcing their own flags.
        /// </summary>
        public int UpdateCurrentStatus()
        {
            int bufferByte = 0;
            switch (typeRule)
            {
                case 2:
                    {
                        RGB.LoadFromController();
                        bufferByte = RGB.Brightness;
                    }
                    break;

                case 6:
                    {
                        RGB.LoadFromController();
                        bufferByte = RGB.Brightness;
                    }
                    break;
                case 22:
                    {
                        RGB.LoadFromController();
                        bufferByte = RGB.Brightness;
                    }
                    break;
                case 38:
                    {
                        RGB.LoadFromController();
                        bufferByte = RGB.Brightness;
                    }
                    break;

                case 3:
                    {
                        Perkey.SyncEffectMode();
                        bufferByte = Perkey.GetEffectMode();
                    }
                    break;

                case 1:
                    {
                        White.UpdateStatus();
                        bufferByte = White.GetStatus();
                    }
                    break;

                case 7:
                case 23:
                    {
                        Zone.UpdateStatus();
                        bufferByte = Zone.GetStatus();
                    }
                    break;
            }
            return bufferByte;
        }

        /// <summary>
        /// RGB codes apply the mode and then send a packet, in that order. Per-key reruns its
        /// current effect, and zone applies its mode id. White (code 1) has no case.
        /// </summary>
        public void SetMode()
        {
            switch (typeRule)
            {
                case 2:
                    {
                        RGB.ApplyMode();
                        RGB.SendLightingPacket();
                    }
                    break;

                case 6:
                    {
                        RGB.ApplyMode();
                        RGB.SendLightingPacket();
                    }
                    break;
                case 22:
                    {
                        RGB.ApplyMode();
                        RGB.SendLightingPacket();
                    }
                    break;
                case 38:
                    {
                        RGB.ApplyMode();
                        RGB.SendLightingPacket();
                    }
                    break;

                case 3:
                    {
                        Perkey.RunCurrentEffect();
                    }
                    break;

                case 7:
                case 23:
                    {
                        Zone.SetModeID();
                    }
                    break;
            }
        }

        /// <summary>
        /// Only zone codes 7 and 23 act here; every other code does nothing.
        /// </summary>
        public void SetSpeed()
        {
            switch (typeRule)
            {
                case 7:
                case 23:
                    {
                        Zone.SetSpeedMenu();
                    }
                    break;
            }
        }

        public void GetWhiteBrightnessNow()
        {
            // Checks GetKBType() directly rather than the cached typeRule; only code 1 proceeds.
            if (GetKBType() == 1)
            {
                White.CheckWhiteFromRGBSetting();
            }
        }
        #endregion

        #region ==RGB_3PAR Keyboard==

        /// <summary>
        /// RGB colour accessors map to numbered zones: All to one, Left to two, Mid to three, Right
        /// to four, Logo to six and LightBar to seven. Zone five is not exposed. None of these
        /// accessors sends a packet; SetMode and SetBrightnessLevel do that.
        /// </summary>
        public Color GetRGBAllColor()
        {
            return RGB.ZoneOneColor;
        }

        public Color GetRGBLeftColor()
        {
            return RGB.ZoneTwoColor;
        }

        public Color GetRGBMidColor()
        {
            return RGB.ZoneThreeColor;
        }

        public Color GetRGBRightColor()
        {
            return RGB.ZoneFourColor;
        }

        public Color GetRGBLogoColor()
        {
            return RGB.ZoneSixColor;
        }

        public Color GetRGBLightBarColor()
        {
            return RGB.ZoneSevenColor;
        }


        public void SetRGBAllColor(Color color)
        {
            RGB.ZoneOneColor = color;
        }

        public void SetRGBLeftColor(Color color)
        {
            RGB.ZoneTwoColor = color;
        }

        public void SetRGBMidColor(Color color)
        {
            RGB.ZoneThreeColor = color;
        }

        public void SetRGBRightColor(Color color)
        {
            RGB.ZoneFourColor = color;
        }

        public void SetRGBLogoColor(Color color)
        {
            // The logo setter is the only one here that also sets Blink to 1, before storing the
            // colour.
            RGB.Blink = 1;
            RGB.ZoneSixColor = color;
        }

        public void SetRGBLightBarColor(Color color)
        {
            RGB.ZoneSevenColor = color;
        }

        public void SetRGB3ParStatusOn()
        {
            // Reloads Status first, then forces Speed, Mode and Direction to 1 on the RGB
            // controller. Nothing is sent from here.
            UpdateCurrentStatus();
            RGB.Speed = 1;
            RGB.Mode = 1;
            RGB.Direction = 1;
        }
        #endregion

        #region ==RGB_Zone Keyboard==

        /// <summary>
        /// Zone colour accessors delegate directly to the zone controller for left, mid, right, 4
        /// and 5.
        /// </summary>
        public Color GetZoneLeftColor()
        {
            return Zone.GetLeftColor();
        }

        public Color GetZoneMidColor()
        {
            return Zone.GetMidColor();
        }

        public Color GetZoneRightColor()
        {
            return Zone.GetRightColor();
        }

        public Color GetZone4Color()
        {
            return Zone.GetZ4Color();
        }

        public Color GetZone5Color()
        {
            return Zone.GetZ5Color();
        }
                                          
        public void SetZoneLeftColor(Color color)
        {
            Zone.SetLeftColor(color);
        }

        public void SetZoneMidColor(Color color)
        {
            Zone.SetMidColor(color);
        }

        public void SetZoneRightColor(Color color)
        {
            Zone.SetRightColor(color);
        }

        public void SetZone4Color(Color color)
        {
            Zone.SetZ4Color(color);
        }

        public void SetZone5Color(Color color)
        {
            Zone.SetZ5Color(color);
        }

        public void SetZoneStatusOn()
        {
            // After reloading Status, sets each of the five zone status flags to 1.
            UpdateCurrentStatus();
            Zone.SetLeftStatus(1);
            Zone.SetMidStatus(1);
            Zone.SetRightStatus(1);
            Zone.SetZ4Status(1);
            Zone.SetZ5Status(1);
        }
        #endregion

        #region ==Perkey Static Keyboard Layer==

        /// <summary>
        /// All Perkey members below dereference the per-key controller, which exists only when
        /// typeRule is 3.
        /// </summary>
        public void PerkeyClearColor()
        {
            Perkey.RefreshDevice();
        }

        public void PerkeyStaticDefault()
        {
            // Unlike PerkeyClearColor, this also calls EcAccess.ClearBlock128 after the refresh.
            Perkey.RefreshDevice();
            EcAccess.ClearBlock128();
        }
                
        public void SetPerkeyBrightnessSpeed()
        {
            Perkey.ApplyBrightnessLevel();
        }

        public void SetPerkeyStatus()
        {
            Perkey.RefreshBrightness();
        }
        #endregion

        #region ==Perkey Others Keyboard Layer==

        public int GetPerkeyWaveStatus()
        {
            // Go by the code, not the names: Wave reads GetPattern, Breath GetAngle, Scan
            // GetIntensity, Blink GetOffset, Random GetPhase, Ripple GetRatio, Snake
            // GetSensitivity and Fade GetLayer.
            return Perkey.GetPattern();
        }

        public int GetPerkeyBreathStatus()
        {
            return Perkey.GetAngle();
        }

        public int GetPerkeyScanStatus()
        {
            return Perkey.GetIntensity();
        }

        public int GetPerkeyBlinkStatus()
        {
            return Perkey.GetOffset();
        }

        public int GetPerkeyRandomStatus()
        {
            return Perkey.GetPhase();
        }

        public int GetPerkeyRippleStatus()
        {
            return Perkey.GetRatio();
        }

        public int GetPerkeySnakeStatus()
        {
            return Perkey.GetSensitivity();
        }

        public int GetPerkeyFadeStatus()
        {
            return Perkey.GetLayer();
        }

        public Color GetPerkeyWaveColor()
        {
            return Perkey.GetEffectColor();
        }

        public Color GetPerkeyBreathColor()
        {
            return Perkey.GetPrimaryColor();
        }

        public Color GetPerkeyScanColor1()
        {
            return Perkey.GetSecondaryColor();
        }

        public Color GetPerkeyScanColor2()
        {
            return Perkey.GetTertiaryColor();
        }

        public Color GetPerkeyBlinkColor()
        {
            // GetReactColor is called twice, once for the console line and once for the returned
            // value.
            Console.WriteLine("Color=" + Perkey.GetReactColor().ToString());
            return Perkey.GetReactColor();
        }

        public Color GetPerkeyRandomColor()
        {
            return Perkey.GetAccentColor();
        }

        public Color GetPerkeyRippleColor()
        {
            return Perkey.GetHighlightColor();
        }

        public Color GetPerkeySnakeColor()
        {
            return Perkey.GetBackColor();
        }

        public Color GetPerkeyFnColor()
        {
            return Perkey.GetWaveColor();
        }

        public Color GetPerkeyFadeColor()
        {
            return Perkey.GetShiftColor();
        }

        public void UpdatePerkeyRippleStatus()
        {
            // Loads the ratio that GetPerkeyRippleStatus reads through GetRatio.
            Perkey.LoadRatio();
        }

        public void UpdatePerkeyRippleColor()
        {
            Perkey.LoadAngle();
        }

        public void UpdatePerkeyFnColor()
        {
            Perkey.LoadPhase();
        }

        public void SetPerkeyBreathRandomMode()
        {
            Perkey.ApplySingleColorOff();
        }

        public void SetPerkeyBreathColorMode()
        {
            // Each parameterless colour-mode overload resends the colour cached in Perkey,
            // matching its getter above. The Color overloads send the caller's colour instead.
            Perkey.ApplyStaticColor(Perkey.GetPrimaryColor());
        }

        public void SetPerkeyBreathColorMode(Color color)
        {
            Perkey.ApplyStaticColor(color);
        }

        public void SetPerkeyWaveMode()
        {
            Perkey.ApplyOffEffect();
        }

        public void SetPerkeyWaveDefaultMode(int wave_mode)
        {
            Perkey.ApplyPatternIndex(wave_mode);
        }

        public void SetPerkeyWaveColorMode(int wave_mode)
        {
            // wave_mode is passed through unchanged as the first argument to ApplyKeyColor,
            // together with the cached effect colour.
            Perkey.ApplyKeyColor(wave_mode, Perkey.GetEffectColor());
        }

        public void SetPerkeyWaveColorMode(int wave_mode, Color color)
        {
            Perkey.ApplyKeyColor(wave_mode, color);
        }

        public void SetPerkeySnakeRandomMode(int snakeMode)
        {
            Perkey.ApplyEffectIndex(snakeMode);
        }

        public void SetPerkeySnakeColorMode(int snakeMode)
        {
            Perkey.ApplyIndexedColor(snakeMode, Perkey.GetBackColor());
        }

        public void SetPerkeySnakeColorMode(int snakeMode, Color color)
        {
            Perkey.ApplyIndexedColor(snakeMode, color);
        }

        public void SetPerkeyBlinkRandomMode()
        {
            Perkey.ApplyBreathingOff();
        }

        public void SetPerkeyBlinkColorMode()
        {
            Perkey.ApplyReactColor(Perkey.GetReactColor());
        }

        public void SetPerkeyBlinkColorMode(Color color)
        {
            Perkey.ApplyReactColor(color);
        }

        public void SetPerkeyRandomMode()
        {
            Perkey.ApplyRainbowOff();
        }

        public void SetPerkeyRandomRandomMode()
        {
            Perkey.ApplyWaveOff();
        }

        public void SetPerkeyRandomColorMode()
        {
            Perkey.ApplyZoneColor(Perkey.GetAccentColor());
        }

        public void SetPerkeyRandomColorMode(Color color)
        {
            Perkey.ApplyZoneColor(color);
        }

        public void SetPerkeyScanMode()
        {
            Perkey.ApplyEffectStop();
        }

        public void SetPerkeyScanRandomMode()
        {
            Perkey.ApplyGradientOff();
        }

        public void SetPerkeyScanColorMode()
        {
            // Sends the secondary colour first, then the tertiary, the same order
            // GetPerkeyScanColor1 and GetPerkeyScanColor2 return them.
            Perkey.SendDualColor(Perkey.GetSecondaryColor(), Perkey.GetTertiaryColor());
        }

        public void SetPerkeyScanColorMode(Color color1, Color color2)
        {
            Perkey.SendDualColor(color1, color2);
        }

        public void SetPerkeySnakeMode()
        {
            Perkey.ApplyTimedOff();
        }

        public void SetPerkeyRippleRandomMode()
        {
            Perkey.ApplyRandomMode();
        }

        public void SetPerkeyRippleColorMode(Color color)
        {
            Perkey.ApplyColorCycle(color);
        }

        public void SetPerkeyFIAORandomMode()
        {
            Perkey.ApplyColorCycleOff();
        }

        public void SetPerkeyFIAOColorMode(Color color)
        {
            Perkey.ApplyPulseColor(color);
        }

        public void SetPerkeyFnColorMode(Color color)
        {
            Perkey.ApplySweepColor(color);
        }

        public void SetPerkeyFIAORandomMode_style1()
        {
            Perkey.ApplyPulseOff();
        }

        public void SetPerkeyFIAOColorMode_style1(Color color)
        {
            Perkey.ApplyLayerColor(color);
        }

        public Color GetPerkeyStaticColor(int row, int col)
        {
            // Reads one key's colour by row and column, the same coordinates
            // SetPerkeyStaticColorOnlyReg derives from a key code.
            return EcAccess.ReadColorAt(row, col);
        }

        public void SetPerkeyStaticColor(byte key, Color color)
        {
            Perkey.SendColorCommand(key, color);
        }

        public void SetPerkeyStaticColorWithReg(byte key, Color color)
        {
            // Sends the colour to the keyboard first, then records it with WriteColorAt under the
            // row and column that GetPerkeyStaticColor reads.
            Perkey.SendColorCommand(key, color);
            SetPerkeyStaticColorOnlyReg(key, color);
        }

        public bool SupportPerkeyCustomStatic()
        {
            return Perkey.hasWmi13Support;
        }

        public Color PerkeyCustomDefaultStaticColor()
        {
            return Perkey.Wmi13Color;
        }

        public void SetPerkeyStaticColorOnlyReg(byte key, Color color)
        {
            // The key code packs the row in bits 5–7 and the column in bits 0–4. Because >> binds
            // tighter than &, the result is (key >> 5) & 7. Example: key 0x45 (69) gives row 2 and
            // column 5; rows range 0–7 and columns 0–31.
            int rowData = key >> 5 & 7;
            int colData = key &  0x1F;

            EcAccess.WriteColorAt(rowData, colData, color);
        }

        public bool SupportPerkeyNewEffect()
        {
            return Perkey.hasExtendedMode;
        }

        public void ReadPerkeyAllStaticColor(ref byte buffer)
        {
            EcAccess.ReadBlock128(ref buffer);
        }

        public void WritePerkeyAllStaticColor(ref byte buffer)
        {
            EcAccess.WriteBlock128(ref buffer);
        }
        #endregion

        private void OnEntryWritten(object sender, EntryWrittenEventArgs e)
        {
            // Starts a new thread for each log entry and passes only its message text. Handlers
            // therefore fire off the thread that raised EntryWritten, and several entries can be
            // handled at once or out of order.
            Thread thread = new Thread(HandleEntryMessage);
            thread.Start(e.Entry.Message);
        }

        private void HandleEntryMessage(object message)
        {
            string text = (string)message;
            // The keyword checks are independent, case-sensitive substring tests, so one message
            // can raise several events. Example: "close brightness" raises UpdateBrightness, then
            // CloseUI.
            if (text.Contains("brightness"))
            {
                UpdateBrightness?.Invoke(null, null);
            }

            if (text.Contains("close"))
            {
                CloseUI?.Invoke(null, null);
            }

            if (text.Contains("UpdateLang"))
            {
                UpdateUILanguage?.Invoke(null, null);
            }

            if (text.Contains("ToggleRGB"))
            {
                UpdateToggleRGB?.Invoke(null, null);
            }

            if (text.Contains("WhiteLED"))
            {
                UpdateWhiteLEDStatus?.Invoke(null, null);
            }

            // The command form is "WriteMultipleLine^number". A message without '^' splits into
            // one part and is skipped, and parts after the second are ignored.
            string[] parts = text.Split('^');
            if (parts.Length != 1)
            {
                if (parts[0] == "WriteMultipleLine")
                {
                    // Parsing happens only when something subscribes to Arg001_GetEvent.
                    if (Arg001_GetEvent != null)
                    {
                        // The low byte becomes the event code and the rest the data: "513" gives
                        // Event 1 and E_Data 2. A second part that is not a decimal int makes
                        // Convert.ToInt32 throw on this worker thread.
                        int arg = Convert.ToInt32(parts[1]) & 0xFF;
                        int e_Data = Convert.ToInt32(parts[1]) >> 8;
                        Arg001_GetEvent(this, arg, e_Data);
                    }
                }
            }
        }

        public void WriteLog(string str, string attribute)
        {
            // Builds a line break, the attribute, ": ", a freshly read KB type and the text.
            // Example: attribute "Info", str "x", type 3 gives "\r\nInfo: KBType:3,x".
            StringBuilder stringBuilder = new StringBuilder("\r\n");
            stringBuilder.Append(attribute);
            stringBuilder.Append(": ");
            stringBuilder.Append("KBType:" + GetKBType().ToString() + ",");
            stringBuilder.Append(str);
            AppLogger.Log(stringBuilder.ToString());
        }
    }
}
