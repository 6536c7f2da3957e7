namespace GalvaLia
{
    /// <summary>
    /// White keyboard (type 1): on/off in EC register 80 and level in 35, as on the other keyboards;
    /// levels run to 5 on 6-level keyboards and to 2 otherwise. The boot setting goes to register 7.
    /// </summary>
    internal sealed class WhiteLedController
    {
        private int status = 1;
        private int brightness = 1;

        private int MaxLevel()
        {
            return Features.IsSupport6LevelWhiteKb() ? 5 : 2;
        }

        public void Init()
        {
            UpdateStatus();
            UpdateBrightness();
        }

        public int GetStatus() { return status; }
        public void SetStatus(int value) { status = value; }
        public int GetBrightness() { return brightness; }
        public void UpdateStatus() { status = EcAccess.ReadCommand80(); }
        public void UpdateBrightness() { brightness = EcAccess.ReadCommand35(); }

        // The level may have been changed by the keyboard's own hotkey, so both are read back.
        public void CheckWhiteFromRGBSetting()
        {
            UpdateStatus();
            UpdateBrightness();
        }

        public void SetBrightnessLevel(int value)
        {
            brightness = value;
            EcAccess.WriteCommand80(status);
            EcAccess.WriteCommand35(brightness);
        }

        public void BrightnessUp() { SetBrightnessLevel(System.Math.Min(brightness + 1, MaxLevel())); }
        public void BrightnessDown() { SetBrightnessLevel(System.Math.Max(brightness - 1, 1)); }

        public void SetOff()
        {
            status = 0;
            EcAccess.WriteCommand80(0);
        }

        public void SetDefaultSetting()
        {
            status = 1;
            SetBrightnessLevel(MaxLevel());
        }

        public void SetOverrideBootSetting(int value)
        {
            EcAccess.WriteCommand7(value);
        }
    }
}
