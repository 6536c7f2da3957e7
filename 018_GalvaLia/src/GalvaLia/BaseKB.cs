using System;
using Microsoft.Win32;

namespace GalvaLia
{
    /// <summary>
    /// Common part of the keyboard controllers: the keyboard type read from the EC, the firmware's
    /// default block (WMI 13), the logo/light-bar flags read at start and the sleep timer kept in
    /// EC registers 0x224 (on/off) and 0x225 (duration).
    /// </summary>
    public abstract class BaseKB
    {
        public int SleepTimer;
        public int SleepTimerTrigger;
        public int OverrideBootEffect;

        public int GetKBType()
        {
            return EcAccess.ReadCommand2();
        }

        public void CopyWmi13(ref byte[] data)
        {
            data = (byte[])Global.DataWmi13.Clone();
        }

        public void ResetWmi13ToDefault()
        {
            Global.DataWmi13 = InsydeDriver.GetWMIPackage(13);
        }

        public bool SupportLogo()
        {
            return Global.Logo_ACover_zone;
        }

        public bool SupportLightbar()
        {
            return Global.LightBar_new2025;
        }

        // The same EC flag the per-key controller takes as firmware WMI 13 (default effect) support.
        public bool SupportOverrideBootEffect()
        {
            return EcAccess.ReadWirelessFlag();
        }

        public void SetSleepTimerTrigger(int seconds)
        {
            EcAccess.WriteDuration(seconds);
            EcAccess.WriteCommand36(1);
        }

        public void SetSleepTimerTriggerOff()
        {
            EcAccess.WriteCommand36(0);
        }

        public void WriteKBTypeToReg()
        {
            Registry.SetValue(Resource.RegPath, "KBType", GetKBType());
        }
    }
}
