/*
 * The service-wide LCD-uploading flag: each assignment raises EffectEvent with IsStart the inverse
 * of the flag, so LED effects pause while an LCD upload runs and resume when it ends. It sits here,
 * the lowest part that the LED service (029) and the LCD services (031) both see.
 */
using System;

namespace torveNex.Service
{
    public static class ConstConfig
    {
        public static event EventHandler<EffectEventArgs> EffectEvent;

        private static bool lCDUploading = false;

        public static bool LCDUploading
        {
            get { return lCDUploading; }
            set
            {
                lCDUploading = value;
                EffectEvent?.Invoke(LCDUploading, new EffectEventArgs(!lCDUploading));
            }
        }
    }
}
