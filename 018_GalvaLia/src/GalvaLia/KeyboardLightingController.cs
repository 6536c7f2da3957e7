/*
 * Drives a keyboard's lighting through EcAccess reads and writes and four-byte command buffers
 * sent with EcAccess.InvokeBuffer, keeping a cached copy of each setting in fields. Property
 * setters push each changed value to the controller, and the getStatus flag decides whether an
 * assignment only updates the cache or is also written out. Initialize loads stored values with
 * getStatus raised, then lowers it and replays them through ApplyMode and SendLightingPacket. Most
 * commands put a selector in the top byte of a 32-bit value and the data below it, then convert it
 * to bytes with BitConverter.
 */
using System;
using System.Text;
using System.Windows.Media;
namespace GalvaLia
{
    /// <summary>
    /// Every setter except Brightness's first compares the new value with the cached field and does
    /// nothing when they are equal, so assigning the current value never touches the controller.
    /// Otherwise, while getStatus is true only the field is updated. While it is false, the
    /// matching EcAccess write runs, then WriteToReg receives the unchanged field as the old value
    /// along with the new one, and only after that is the field replaced. Moving the field
    /// assignment earlier would make the old and new values identical.
    /// </summary>
    internal sealed class RgbController : BaseKB
    {
        #region ootter

        /// <summary>
        /// Only the value 1 counts as on in ApplyMode and SendLightingPacket; every other value
        /// takes their off paths.
        /// </summary>
        private int brightness = 0;
        /// <summary>
        /// The color fields start at the same values ApplyDefaults assigns, so those color
        /// assignments hit the equality check and write nothing unless the cache was changed first.
        /// </summary>
        private Color zoneOneColor = Color.FromRgb(0, 0, 255);
        private Color zoneTwoColor = Color.FromRgb(255, 0, 0);
        /// <summary>
        /// The int settings start at 0 while ApplyDefaults sets them to 1 (Effect to 4), so on a
        /// fresh instance those assignments do reach the controller.
        /// </summary>
        private int speed = 0;
        private Color zoneThreeColor = Color.FromRgb(0, 255, 0);
        private int mode = 0;
        private Color zoneFourColor = Color.FromRgb(0, 0, 255);
        private int direction = 0;
        private Color zoneFiveColor = Color.FromRgb(0, 0, 255);
        private int pulse = 0;
        private Color zoneSixColor = Color.FromRgb(0, 255, 0);
        private int blink = 0;
        private Color zoneSevenColor = Color.FromRgb(0, 0, 255);
        private int wave = 0;
        private int effect = 0;
        private int profile = 0;
        /// <summary>
        /// Raised only inside Initialize around LoadSettings; while it is true, setters cache
        /// values without writing them back to the controller.
        /// </summary>
        private bool getStatus = false;
        /// <summary>
        /// Starts at 2 and is replaced by GetKBType in Initialize. SendZoneColor picks its blue
        /// encoding from it, so zone colors sent before Initialize take the path that scales blue.
        /// </summary>
        private int kbType = 2;
        /// <summary>
        /// A 256-byte snapshot filled by CopyWmi13 the first time one of the GetNow color readers
        /// runs. It is never cleared, so later readers reuse that first copy.
        /// </summary>
        private byte[] kbcStatus = null;
        #endregion
        #region "Properties"

        /// <summary>
        /// The keyboard brightness
        /// </summary>
        public int Brightness
        {
            get
            {
                return brightness;
            }
            set
            {
                //true mean set value is from driver
                if (this.getStatus)
                {
                    brightness = value;
                }
                else
                {
                    // This runs on every assignment outside Initialize's load, because this setter
                    // has no equality check. Even an unchanged brightness goes through
                    // WriteCommand80 and WriteToReg with its 10 ms pause.
                    EcAccess.WriteCommand80(value);
                    this.WriteToReg(this.brightness, value, Resource.KBPower);
                    brightness = value;
                }
            }
        }

        /// <summary>
        /// The color of zone one
        /// </summary>
        public Color ZoneOneColor { get { return this.zoneOneColor; } set { if (this.zoneOneColor.Equals(value)) { } else { if (this.getStatus) { this.zoneOneColor = value; } else { EcAccess.WriteColor81(value); this.WriteToReg(this.zoneOneColor, value, Resource.ST1Color); this.zoneOneColor = value; } } } }

        /// <summary>
        /// The color of zone two
        /// </summary>
        public Color ZoneTwoColor { get { return this.zoneTwoColor; } set { if (this.zoneTwoColor.Equals(value)) { } else { if (this.getStatus) { this.zoneTwoColor = value; } else { EcAccess.WriteColor85(value); this.WriteToReg(this.zoneTwoColor, value, Resource.ST2Color); this.zoneTwoColor = value; } } } }

        /// <summary>
        /// The effect speed
        /// </summary>
        public int Speed { get { return this.speed; } set { if (this.speed.Equals(value)) { } else { if (this.getStatus) { this.speed = value; } else { EcAccess.WriteCommand84(value); this.WriteToReg(this.speed, value, Resource.Red1); this.speed = value; } } } }

        /// <summary>
        /// The color of zone three
        /// </summary>
        public Color ZoneThreeColor { get { return this.zoneThreeColor; } set { if (this.zoneThreeColor.Equals(value)) { } else { if (this.getStatus) { this.zoneThreeColor = value; } else { EcAccess.WriteColor89(value); this.WriteToReg(this.zoneThreeColor, value, Resource.Red1Color); this.zoneThreeColor = value; } } } }

        /// <summary>
        /// The effect mode
        /// </summary>
        public int Mode { get { return this.mode; } set { if (this.mode.Equals(value)) { } else { if (this.getStatus) { this.mode = value; } else { EcAccess.WriteCommand88(value); this.WriteToReg(this.mode, value, Resource.Red2); this.mode = value; } } } }

        /// <summary>
        /// The color of zone four
        /// </summary>
        public Color ZoneFourColor { get { return this.zoneFourColor; } set { if (this.zoneFourColor.Equals(value)) { } else { if (this.getStatus) { this.zoneFourColor = value; } else { EcAccess.WriteColor93(value); this.WriteToReg(this.zoneFourColor, value, Resource.Red2Color); this.zoneFourColor = value; } } } }

        /// <summary>
        /// The effect direction
        /// </summary>
        public int Direction { get { return this.direction; } set { if (this.direction.Equals(value)) { } else { if (this.getStatus) { this.direction = value; } else { EcAccess.WriteCommand92(value); this.WriteToReg(this.direction, value, Resource.Red3); this.direction = value; } } } }

        /// <summary>
        /// The color of zone five
        /// </summary>
        public Color ZoneFiveColor { get { return this.zoneFiveColor; } set { if (this.zoneFiveColor.Equals(value)) { } else { if (this.getStatus) { this.zoneFiveColor = value; } else { EcAccess.WriteColor97(value); this.WriteToReg(this.zoneFiveColor, value, Resource.Red3Color); this.zoneFiveColor = value; } } } }

        /// <summary>
        /// The pulse setting
        /// </summary>
        public int Pulse { get { return this.pulse; } set { if (this.pulse.Equals(value)) { } else { if (this.getStatus) { this.pulse = value; } else { EcAccess.WriteCommand96(value); this.WriteToReg(this.pulse, value, Resource.RedWave); this.pulse = value; } } } }

        /// <summary>
        /// The color of zone six
        /// </summary>
        public Color ZoneSixColor { get { return this.zoneSixColor; } set { if (this.zoneSixColor.Equals(value)) { } else { if (this.getStatus) { this.zoneSixColor = value; } else { EcAccess.WriteColor101(value); this.WriteToReg(this.zoneSixColor, value, Resource.RedWaveColor); this.zoneSixColor = value; } } } }

        /// <summary>
        /// The blink setting
        /// </summary>
        public int Blink { get { return this.blink; } set { if (this.blink.Equals(value)) { } else { if (this.getStatus) { this.blink = value; } else { EcAccess.WriteCommand100(value); this.WriteToReg(this.blink, value, Resource.RedState); this.blink = value; } } } }

        /// <summary>
        /// The color of zone seven
        /// </summary>
        public Color ZoneSevenColor { get { return this.zoneSevenColor; } set { if (this.zoneSevenColor.Equals(value)) { } else { if (this.getStatus) { this.zoneSevenColor = value; } else { EcAccess.WriteColor105(value); this.WriteToReg(this.zoneSevenColor, value, Resource.RedStateColor); this.zoneSevenColor = value; } } } }

        /// <summary>
        /// The wave setting
        /// </summary>
        public int Wave { get { return this.wave; } set { if (this.wave.Equals(value)) { } else { if (this.getStatus) { this.wave = value; } else { EcAccess.WriteCommand104(value); this.WriteToReg(this.wave, value, Resource.TapFX); this.wave = value; } } } }

        /// <summary>
        /// The effect level
        /// </summary>
        public int Effect { get { return this.effect; } set { if (this.effect.Equals(value)) { } else { if (this.getStatus) { this.effect = value; } else { EcAccess.WriteCommand35(value); this.WriteToReg(this.effect, value, Resource.BreatheFX); this.effect = value; } } } }

        /// <summary>
        /// The lighting profile
        /// </summary>
        public int Profile { get { return this.profile; } set { if (this.profile.Equals(value)) { } else { if (this.getStatus) { this.profile = value; } else { EcAccess.WriteCommand32(value); this.WriteToReg(this.profile, value, Resource.RandomColorFX); this.profile = value; } } } }

        /// <summary>
        /// Restores the default colors and settings, takes the current colors from the controller and saves them.
        /// </summary>
        public void ApplyDefaults()
        {
            // This runs before the assignments below, which then write each value that differs
            // from the cache. The controller's current colors are read only after all of them.
            ResetWmi13ToDefault();
            this.ZoneTwoColor = Color.FromRgb(255, 0, 0);
            this.ZoneThreeColor = Color.FromRgb(0, 255, 0);
            this.ZoneFourColor = Color.FromRgb(0, 0, 255);
            this.ZoneOneColor = Color.FromRgb(0, 0, 255);
            this.ZoneFiveColor = Color.FromRgb(0, 0, 255);
            this.ZoneSixColor = Color.FromRgb(0, 255, 0);
            this.ZoneSevenColor = Color.FromRgb(0, 0, 255);
            this.Speed = 1;
            this.Mode = 1;
            this.Direction = 1;
            this.Pulse = 1;
            this.Blink = 1;
            this.Wave = 1;
            this.Brightness = 1;
            this.Effect = 4;
            this.Profile = 1;
            ///get current value
            this.ZoneTwoColor = this.GetNowST2Color();
            this.ZoneThreeColor = this.GetNowRedStateColor();
            this.ZoneFourColor = this.GetNowST1Color();
            // Zone one takes the shared color only when all three read colors are equal. For
            // example, three reads of (255,255,255) give zone one (255,255,255), while any
            // difference leaves it at the (0,0,255) set above.
            if (this.ZoneTwoColor.Equals(this.ZoneThreeColor) && this.ZoneTwoColor.Equals(this.ZoneFourColor))
            {
                this.ZoneOneColor = this.ZoneTwoColor;
            }
            // Writes every cached value straight to the controller, including defaults whose
            // setters skipped the write because the cache already matched.
            this.SaveSettings();
        }

        /// <summary>
        /// Builds a color from snapshot bytes 2, 3 and 4 as red, green and blue. It allocates a
        /// 256-byte array and fills it with CopyWmi13 only when no snapshot exists yet.
        /// </summary>
        private Color GetNowST2Color()
        {
            Color color;
            if (this.kbcStatus == null)
            {
                // Allocated before the call so the ref parameter receives a 256-byte array.
                this.kbcStatus = new byte[256];
                CopyWmi13(ref this.kbcStatus);
            }
            color = Color.FromRgb(this.kbcStatus[2], this.kbcStatus[3], this.kbcStatus[4]);
            return color;
        }


        /// <summary>
        /// Uses the same lazy snapshot as GetNowST2Color, reading bytes 5, 6 and 7.
        /// </summary>
        private Color GetNowRedStateColor()
        {
            Color color;
            if (this.kbcStatus == null)
            {
                this.kbcStatus = new byte[256];
                CopyWmi13(ref this.kbcStatus);
            }
            color = Color.FromRgb(this.kbcStatus[5], this.kbcStatus[6], this.kbcStatus[7]);
            return color;
        }

        /// <summary>
        /// Uses the same lazy snapshot as GetNowST2Color, reading bytes 8, 9 and 10.
        /// </summary>
        private Color GetNowST1Color()
        {
            Color color;
            if (this.kbcStatus == null)
            {
                this.kbcStatus = new byte[256];
                CopyWmi13(ref this.kbcStatus);
            }
            color = Color.FromRgb(this.kbcStatus[8], this.kbcStatus[9], this.kbcStatus[10]);
            return color;
        }

        /// <summary>
        /// Loads the saved settings and applies them to the keyboard
        /// </summary>
        public void Initialize()
        {
            // With getStatus raised, every assignment in LoadSettings only fills the cache, so
            // values read from the controller are not written straight back.
            getStatus = true;
            // This is read before anything is sent because SendZoneColor chooses its color
            // encoding from kbType.
            kbType = GetKBType();
            LoadSettings();
            // Lowered again before the replay so later assignments write through. ApplyMode then
            // sends the effect level and colors, and SendLightingPacket sends the packet built
            // from the int settings.
            getStatus = false;
            ApplyMode();
            SendLightingPacket();
        }

        /// <summary>
        /// Sends the lighting packet and returns the brightness.
        /// </summary>
        /// <returns></returns>
        public int SyncBrightness()
        {
            // Sends a packet built from the cached settings. Nothing is read back, so the returned
            // value is the cached Brightness.
            SendLightingPacket();
            return this.Brightness;
        }

        /// <summary>
        /// Reads the basic settings from the controller
        /// </summary>
        public void LoadFromController()
        {
            // Outside Initialize getStatus is false, so each read value that differs from the
            // cache is written back through EcAccess and WriteToReg before being stored.
            // Brightness is always written back, since its setter does not compare.
            this.Brightness = EcAccess.ReadCommand80();
            this.Speed = EcAccess.ReadCommand84();
            this.Mode = EcAccess.ReadCommand88();
            this.Direction = EcAccess.ReadCommand92();
        }

        /// <summary>
        /// Sends the level of the current effect.
        /// </summary>
        public void SendEffectLevel()
        {
            int level = 0;
            // Maps Effect 1 to 4 onto 47, 95, 143 and 191, which are 48 apart. Any other value,
            // including 0, sends level 0.
            switch (this.Effect)
            {
                case 1:
                    {
                        level = 47;
                        break;
                    }
                case 2:
                    {
                        level = 95;
                        break;
                    }
                case 3:
                    {
                        level = 143;
                        break;
                    }
                case 4:
                    {
                        level = 191;
                        break;
                    }
                default:
                    {
                        level = 0;
                        break;
                    }
            }
            this.SetBrightnessOnLeft(level);
        }

        /// <summary>
        /// Sets the effect level.
        /// </summary>
        /// <param name="level">The level.</param>
        public void SetEffectLevel(int level)
        {
            // Zero leaves the cached Effect alone but still sends 47 through the default case
            // below. For example, SetEffectLevel(3) stores 3 and sends 143, and SetEffectLevel(7)
            // stores 7 and sends 47.
            if (level != 0)
            {
                this.Effect = level;
            }
            int brightnessLevel = 0;
            switch (level)
            {
                case 1:
                    {
                        brightnessLevel = 47;
                        break;
                    }
                case 2:
                    {
                        brightnessLevel = 95;
                        break;
                    }
                case 3:
                    {
                        brightnessLevel = 143;
                        break;
                    }
                case 4:
                    {
                        brightnessLevel = 191;
                        break;
                    }
                default:
                    {
                        brightnessLevel = 47;
                        break;
                    }
            }
            this.SetBrightnessOnLeft(brightnessLevel);
        }
        /// <summary>
        /// Sends the brightness level.
        /// </summary>
        /// <param name="brightness">The level.</param>
        private void SetBrightnessOnLeft(int brightness)
        {
            // -201326592 has its lower three bytes zero, so adding a level of at most 191 from the
            // callers fills only the lowest byte. BitConverter emits that byte first on
            // little-endian hardware.
            byte[] command = BitConverter.GetBytes(-201326592 + brightness);
            EcAccess.InvokeBuffer(103, command, 4);
        }
        /// <summary>
        /// Reads the effect from the controller.
        /// </summary>
        public void LoadEffect()
        {
            this.Effect = EcAccess.ReadCommand35();
        }
        /// <summary>
        /// Decreases the effect.
        /// </summary>
        public void DecreaseEffect()
        {
            // The controller's stored effect replaces the cache first, through the setter, so the
            // step starts from the hardware value.
            this.Effect = EcAccess.ReadCommand35();
            // Brightness 1 is written each time, so SendLightingPacket below builds its lit
            // packet.
            this.Brightness = 1;
            // Stops at 1. A read value of 3 becomes 2 and sends level 95, while a read value of 1
            // stays 1 and sends 47.
            if (!(this.Effect == 1))
            {
                this.Effect = this.Effect - 1;
            }
            // The packet goes first; SendEffectLevel then sends the level for the updated Effect.
            this.SendLightingPacket();
            this.SendEffectLevel();
        }
        /// <summary>
        /// Increases the effect.
        /// </summary>
        public void IncreaseEffect()
        {
            // Mirrors DecreaseEffect with the ceiling at 4. A read value of 2 becomes 3 and sends
            // 143, while 4 stays 4 and sends 191.
            this.Effect = EcAccess.ReadCommand35();
            this.Brightness = 1;
            if (!(this.Effect == 4))
            {
                this.Effect = this.Effect + 1;
            }
            this.SendLightingPacket();
            this.SendEffectLevel();
        }
        /// <summary>
        /// Sends the speed command.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SendSpeedCommand(int value)
        {
            // 503316480 has its lower three bytes zero, so value fills them directly while it
            // stays between 0 and 16777215. This is the only command here that goes to buffer 121
            // instead of 103.
            byte[] command = BitConverter.GetBytes(503316480 + value);
            EcAccess.InvokeBuffer(121, command, 4);
        }
        /// <summary>
        /// Applies the mode of the current profile.
        /// </summary>
        public void ApplyMode()
        {
            // With the lighting on, the effect level is resent first. SetEffectLevel reassigns the
            // same Effect, which the equality check turns into no write, and an Effect of 0 still
            // sends 47.
            if (this.Brightness.Equals(1))
            {
                this.SetEffectLevel(this.Effect);
            }
            // Profiles 0 to 8 each select one sender. Any other value sends nothing beyond the
            // level above.
            switch (this.Profile)
            {
                case 1:
                    {
                        this.SendBasicColors();
                        break;
                    }
                case 2:
                    {
                        this.SendExtendedColors();
                        break;
                    }
                case 0:
                    {
                        this.SendStaticMode();
                        break;
                    }
                case 7:
                    {
                        this.SendBreathMode();
                        break;
                    }
                case 6:
                    {
                        this.SendWaveMode();
                        break;
                    }
                case 5:
                    {
                        this.SendPulseMode();
                        break;
                    }
                case 4:
                    {
                        this.SendBlinkMode();
                        break;
                    }
                case 3:
                    {
                        this.SendOffMode();
                        break;
                    }
                case 8:
                    {
                        this.SendUniformColors();
                        break;
                    }
            }
        }
        /// <summary>
        /// Sends the zone colors.
        /// </summary>
        public void SendBasicColors()
        {
            // Zones 1 to 3 take the ZoneTwo, ZoneThree and ZoneFour colors. Areas 7 and 8 are sent
            // only when SupportLogo or SupportLightbar returns true.
            this.SendZoneColor(1, this.ZoneTwoColor);
            this.SendZoneColor(2, this.ZoneThreeColor);
            this.SendZoneColor(3, this.ZoneFourColor);
            if (this.SupportLogo())
            {
                this.SendZoneColor(7, this.ZoneSixColor);
            }
            if (this.SupportLightbar())
            {
                this.SendZoneColor(8, this.ZoneSevenColor);
            }
        }
        /// <summary>
        /// Sends the zone colors and the extended command.
        /// </summary>
        public void SendExtendedColors()
        {
            this.SendZoneColor(1, this.ZoneTwoColor);
            this.SendZoneColor(2, this.ZoneThreeColor);
            this.SendZoneColor(3, this.ZoneFourColor);
            if (this.SupportLogo())
            {
                this.SendZoneColor(7, this.ZoneSixColor);
            }
            if (this.SupportLightbar())
            {
                this.SendZoneColor(8, this.ZoneSevenColor);
            }
            // 0x10000000, 2 << 16 (0x20000) and 0xA000 share no bits, so the ORs combine to
            // 0x1002A000, which is 268607488.
            uint light = 2u << 16;
            uint mode = 268435456u;
            uint command = 40960u | light | mode;
            byte[] bytes = BitConverter.GetBytes(command);
            EcAccess.InvokeBuffer(103, bytes, 4);
        }
        /// <summary>
        /// Sends the static mode.
        /// </summary>
        public void SendStaticMode()
        {
            // Each mode sender here sends one fixed constant to buffer 103. Static, breath, wave,
            // pulse and blink differ only in the top byte, while SendOffMode also sets a bit in
            // its second byte.
            byte[] command = BitConverter.GetBytes(0x70000000u);
            EcAccess.InvokeBuffer(103, command, 4);
        }
        /// <summary>
        /// Sends the breath mode.
        /// </summary>
        public void SendBreathMode()
        {
            byte[] command = BitConverter.GetBytes(0xa0000000u);
            EcAccess.InvokeBuffer(103, command, 4);
        }
        /// <summary>
        /// Sends the wave mode.
        /// </summary>
        public void SendWaveMode()
        {
            byte[] command = BitConverter.GetBytes(0x90000000u);
            EcAccess.InvokeBuffer(103, command, 4);
        }
        /// <summary>
        /// Sends the pulse mode.
        /// </summary>
        public void SendPulseMode()
        {
            byte[] command = BitConverter.GetBytes(0x80000000u);
            EcAccess.InvokeBuffer(103, command, 4);
        }
        /// <summary>
        /// Sends the blink mode.
        /// </summary>
        public void SendBlinkMode()
        {
            byte[] command = BitConverter.GetBytes(0xb0000000u);
            EcAccess.InvokeBuffer(103, command, 4);
        }
        /// <summary>
        /// Sends the off mode.
        /// </summary>
        public void SendOffMode()
        {
            byte[] command = BitConverter.GetBytes(0x33010000u);
            EcAccess.InvokeBuffer(103, command, 4);
        }
        /// <summary>
        /// Sends zone one's color to the first three zones.
        /// </summary>
        public void SendUniformColors()
        {
            // Zone one's color fills areas 1 to 3 in place of the per-zone colors that
            // SendBasicColors uses. The logo and lightbar areas keep their own colors.
            this.SendZoneColor(1, this.ZoneOneColor);
            this.SendZoneColor(2, this.ZoneOneColor);
            this.SendZoneColor(3, this.ZoneOneColor);
            if (this.SupportLogo())
            {
                this.SendZoneColor(7, this.ZoneSixColor);
            }
            if (this.SupportLightbar())
            {
                this.SendZoneColor(8, this.ZoneSevenColor);
            }
        }

        /// <summary>
        /// Sends the color of a zone.
        /// </summary>
        /// <param name="area">The area.</param>
        /// <param name="color">The color.</param>
        public void SendZoneColor(int area, Color color)
        {
            uint command = 0u;
            int zone = 0;
            // Area numbers map to selector bytes 240, 241, 242, 243 (area 8) and 246 (area 7). Any
            // other area leaves zone at 0.
            switch (area)
            {
                case 1:
                    {
                        zone = 240;
                        break;
                    }
                case 2:
                    {
                        zone = 241;
                        break;
                    }
                case 3:
                    {
                        zone = 242;
                        break;
                    }
                case 8:
                    {
                        zone = 243;
                        break;
                    }
                case 7:
                    {
                        zone = 246;
                        break;
                    }
            }
            // Types 6 and 22 send blue unchanged. From high byte to low the order is zone, blue,
            // red, green: R 10, G 20, B 30 in zone 240 gives F0 1E 0A 14.
            if (this.kbType == 6 || this.kbType == 22)
            {
                command = (uint) color.B << 16 | (uint) color.R << 8 | color.G;
                // The single color (0, 255, 127) is sent with its blue byte replaced by 0x46,
                // since 4587520 is 0x460000. Red and green still come from the color.
                if (color.R == 0 && color.G == 255 && color.B == 127)
                {
                    command = 4587520u | (uint) color.R << 8 | color.G;
                }
            }
            else
            {
                // Other types scale blue by 200/255 and round: 255 becomes 200, 128 becomes 100
                // (from 100.39), and 0 stays 0.
                byte b = Convert.ToByte(System.Math.Round((0.7843137254901961 * color.B), 0));
                command = (uint) b << 16 | (uint) color.R << 8 | color.G;
            }
            // An int plus a uint is evaluated as a long, so GetBytes returns eight bytes. With
            // zone 240 the int shift is negative and fills the upper four bytes with sign bits,
            // while the low four still hold zone, blue, red and green.
            byte[] bytes = BitConverter.GetBytes((zone << 24) + command);
            EcAccess.InvokeBuffer(103, bytes, 4);
        }
        /// <summary>
        /// Builds and sends the lighting packet.
        /// </summary>
        public void SendLightingPacket()
        {
            int header = 224;
            uint packet = 0u;
            uint colorMode = 7u;
            uint enabled = 0u;
            uint reserved = 0u;
            byte[] command;
            // Only Brightness 1 builds the lit packet. Any other value first sends -201326592, the
            // same command SetBrightnessOnLeft sends for level 0, and then a packet of just 7 with
            // the enabled bit clear.
            if (this.Brightness.Equals(1))
            {
                enabled = 1u;
                // colorMode stays 7 when zone five is black or Pulse is 0, and becomes 1
                // otherwise.
                if (this.ZoneFiveColor == Color.FromRgb(0, 0, 0) || this.Pulse.Equals(0))
                {
                    colorMode = 7u;
                }
                else
                {
                    colorMode = 1u;
                }
                if (this.SupportLightbar())
                {
                    // Fields are added rather than ORed, using the raw ints. Speed 2 would add
                    // 131072, the same amount Mode 1 adds, so values above 1 share bits with the
                    // next field. Bit 15 carries Wave here and Pulse below. With colorMode 1 and
                    // all six ints at 1: 1 + 4096 + 8192 + 32768 + 65536 + 131072 + 262144 =
                    // 503809.
                    packet = (packet | colorMode) + (enabled << 12) + (uint) (this.Blink << 13) + (uint) (this.Wave << 15) + (uint) (this.Speed << 16) + (uint) (this.Mode << 17) + (uint) (this.Direction << 18);
                }
                else
                {
                    packet = (packet | colorMode) + (enabled << 12) + (uint) (this.Blink << 13) + (uint) (this.Pulse << 15) + (uint) (this.Speed << 16) + (uint) (this.Mode << 17) + (uint) (this.Direction << 18);
                }
            }
            else
            {
                packet = colorMode + (enabled << 12) + (reserved << 13);
                byte[] command_0 = BitConverter.GetBytes(-201326592);
                EcAccess.InvokeBuffer(103, command_0, 4);
            }
            // Header 224 fills the top byte. As in SendZoneColor, the int-plus-uint sum is a long,
            // so eight bytes come back with the command in the low four.
            command = BitConverter.GetBytes((header << 24) + packet);
            EcAccess.InvokeBuffer(103, command, 4);
        }
        private Color ConvertStringToColor(string color)
        {
            // Parses text of the form R_G_B, such as "0_0_255", into an opaque color. Fewer than
            // three parts throws from the indexing, and a part that is not a number from 0 to 255
            // throws from Convert.ToByte.
            string[] sourceArray = color.Split('_');
            Color converted;
            converted = default(Color);
            converted = Color.FromArgb(255, Convert.ToByte(sourceArray[0]), Convert.ToByte(sourceArray[1]), Convert.ToByte(sourceArray[2]));
            return converted;
        }
        private string ConvertStringToColor(Color color)
        {
            // Produces the same R_G_B form, so (255, 0, 0) becomes "255_0_0"; alpha is dropped.
            string converted = (color.R.ToString() + "_") + color.G.ToString() + "_" + color.B.ToString();
            {
                return converted;
            }
        }
        /// <summary>
        /// Saves the settings to the controller.
        /// </summary>
        public void SaveSettings()
        {
            // Writes the cache straight through EcAccess, bypassing the setters, so it runs
            // regardless of getStatus and without WriteToReg. Each field uses the same numbered
            // pair as LoadSettings (zone two with 85, zone one with 81, Speed with 84 and so on),
            // so a change on one side has to be matched on the other.
            EcAccess.WriteColor85(this.ZoneTwoColor);
            EcAccess.WriteColor89(this.ZoneThreeColor);
            EcAccess.WriteColor93(this.ZoneFourColor);
            EcAccess.WriteColor81(this.ZoneOneColor);
            EcAccess.WriteColor97(this.ZoneFiveColor);
            EcAccess.WriteColor101(this.ZoneSixColor);
            EcAccess.WriteColor105(this.ZoneSevenColor);
            EcAccess.WriteCommand84(this.Speed);
            EcAccess.WriteCommand88(this.Mode);
            EcAccess.WriteCommand92(this.Direction);
            EcAccess.WriteCommand96(this.Pulse);
            EcAccess.WriteCommand100(this.Blink);
            EcAccess.WriteCommand104(this.Wave);
            EcAccess.WriteCommand80(this.Brightness);
            EcAccess.WriteCommand32(this.Profile);
        }
        /// <summary>
        /// Loads the settings from the controller.
        /// </summary>
        public void LoadSettings()
        {
            // Effect is read last, from ReadCommand35. When called from Initialize with getStatus
            // raised, these assignments only fill the cache; at any other time they write back
            // each value that differs.
            this.Brightness = EcAccess.ReadCommand80();
            this.Profile = EcAccess.ReadCommand32();
            this.Speed = EcAccess.ReadCommand84();
            this.Mode = EcAccess.ReadCommand88();
            this.Direction = EcAccess.ReadCommand92();
            this.Pulse = EcAccess.ReadCommand96();
            this.Blink = EcAccess.ReadCommand100();
            this.Wave = EcAccess.ReadCommand104();
            this.ZoneTwoColor = EcAccess.ReadColor85();
            this.ZoneThreeColor = EcAccess.ReadColor89();
            this.ZoneFourColor = EcAccess.ReadColor93();
            this.ZoneOneColor = EcAccess.ReadColor81();
            this.ZoneFiveColor = EcAccess.ReadColor97();
            this.ZoneSixColor = EcAccess.ReadColor101();
            this.ZoneSevenColor = EcAccess.ReadColor105();
            this.Effect = EcAccess.ReadCommand35();
        }
        /// <summary>
        /// Records a changed value.
        /// </summary>
        /// <param name="color">The old value.</param>
        /// <param name="value">The new value.</param>
        /// <param name="keyName">The key name.</param>
        private void WriteToReg(int color, int value, string keyName)
        {
            // Builds text from the Resource strings: the key name with the new value, the keyboard
            // type from GetKBType (queried on every call), and the key name again with the old and
            // new values.
            var tempSb = new StringBuilder(Resource.RegPath);
            tempSb.Append(keyName + ":" + value.ToString());
            tempSb.Append(Resource.RegPathConfig);
            tempSb.Append(Resource.RegPathDevice + this.GetKBType().ToString() + Resource.RegPathDeviceParameters);
            tempSb.Append(Resource.RegPathCycle + keyName + Resource.RegPathRGB + color.ToString() + Resource.RegPathDelay + value.ToString());

            // This 10 ms pause follows every written change, so ApplyDefaults adds it for each
            // value that differs.
            System.Threading.Thread.Sleep(10);
        }
        /// <summary>
        /// Records a changed color.
        /// </summary>
        /// <param name="color">The old color.</param>
        /// <param name="value">The new color.</param>
        /// <param name="keyName">The key name.</param>
        private void WriteToReg(Color color, Color value, string keyName)
        {
            // Same layout as the int overload, with colors turned into R_G_B text: an old
            // (0,0,255) and a new (255,0,0) give "0_0_255" and "255_0_0".
            var tempSb = new StringBuilder(Resource.RegPath);
            tempSb.Append(keyName + ":" + this.ConvertStringToColor(value));
            tempSb.Append(Resource.RegPathConfig);
            tempSb.Append(Resource.RegPathDevice + this.GetKBType().ToString() + Resource.RegPathDeviceParameters);
            tempSb.Append(Resource.RegPathCycle + keyName + Resource.RegPathRGB + this.ConvertStringToColor(color) + Resource.RegPathDelay + this.ConvertStringToColor(value));
            System.Threading.Thread.Sleep(10);
        }


        #endregion
    }
}
