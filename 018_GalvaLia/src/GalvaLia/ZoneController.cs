using System.Windows.Media;

namespace GalvaLia
{
    /// <summary>
    /// Multi-zone keyboard (types 7 and 23): five zone colours, effect, speed and brightness 0-4,
    /// kept in the EC settings registers the RGB keyboard uses (on/off 80, brightness 35, effect 32,
    /// speed 84, colours 81/85/89/93/97). Value setters only cache; SetModeID, SetSpeedMenu,
    /// SetStatus(), SetBrightness and SetOff write to the EC. A zone switched off is written black.
    /// </summary>
    internal sealed class ZoneController
    {
        private int status = 1;
        private int brightness = 4;
        private int modeID = 1;
        private int speed = 1;
        private readonly Color[] colors = { Colors.Blue, Colors.Blue, Colors.Blue, Colors.Blue, Colors.Blue };
        private readonly int[] zoneStatus = { 1, 1, 1, 1, 1 };

        public void Init()
        {
            UpdateStatus();
            UpdateBrightness();
            modeID = EcAccess.ReadCommand32();
            speed = EcAccess.ReadCommand84();
            colors[0] = EcAccess.ReadColor81();
            colors[1] = EcAccess.ReadColor85();
            colors[2] = EcAccess.ReadColor89();
            colors[3] = EcAccess.ReadColor93();
            colors[4] = EcAccess.ReadColor97();
        }

        public Color GetLeftColor() { return colors[0]; }
        public Color GetMidColor() { return colors[1]; }
        public Color GetRightColor() { return colors[2]; }
        public Color GetZ4Color() { return colors[3]; }
        public Color GetZ5Color() { return colors[4]; }
        public void SetLeftColor(Color color) { colors[0] = color; }
        public void SetMidColor(Color color) { colors[1] = color; }
        public void SetRightColor(Color color) { colors[2] = color; }
        public void SetZ4Color(Color color) { colors[3] = color; }
        public void SetZ5Color(Color color) { colors[4] = color; }
        public void SetLeftStatus(int value) { zoneStatus[0] = value; }
        public void SetMidStatus(int value) { zoneStatus[1] = value; }
        public void SetRightStatus(int value) { zoneStatus[2] = value; }
        public void SetZ4Status(int value) { zoneStatus[3] = value; }
        public void SetZ5Status(int value) { zoneStatus[4] = value; }

        public int GetModeID() { return modeID; }
        public void SetEffect(int value) { modeID = value; }

        public void SetModeID()
        {
            EcAccess.WriteColor81(zoneStatus[0] == 1 ? colors[0] : Colors.Black);
            EcAccess.WriteColor85(zoneStatus[1] == 1 ? colors[1] : Colors.Black);
            EcAccess.WriteColor89(zoneStatus[2] == 1 ? colors[2] : Colors.Black);
            EcAccess.WriteColor93(zoneStatus[3] == 1 ? colors[3] : Colors.Black);
            EcAccess.WriteColor97(zoneStatus[4] == 1 ? colors[4] : Colors.Black);
            EcAccess.WriteCommand32(modeID);
        }

        public int GetSpeed() { return speed; }
        public void SetSpeed(int value) { speed = value; }
        public void SetSpeedMenu() { EcAccess.WriteCommand84(speed); }

        public int GetStatus() { return status; }
        public void SetStatus(int value) { status = value; }
        public void SetStatus() { EcAccess.WriteCommand80(status); }
        public void UpdateStatus() { status = EcAccess.ReadCommand80(); }

        public int GetBrightness() { return brightness; }
        public void UpdateBrightness() { brightness = EcAccess.ReadCommand35(); }

        public void SetBrightness(int value)
        {
            brightness = value;
            EcAccess.WriteCommand80(status);
            EcAccess.WriteCommand35(brightness);
        }

        public void BrightnessUp() { SetBrightness(System.Math.Min(brightness + 1, 4)); }
        public void BrightnessDown() { SetBrightness(System.Math.Max(brightness - 1, 1)); }

        public void SetOff()
        {
            status = 0;
            EcAccess.WriteCommand80(0);
        }

        public void SetDefaultSetting()
        {
            for (int i = 0; i < 5; i++)
            {
                colors[i] = Colors.Blue;
                zoneStatus[i] = 1;
            }
            modeID = 1;
            speed = 1;
            status = 1;
            SetModeID();
            SetSpeedMenu();
            SetBrightness(4);
        }
    }
}
