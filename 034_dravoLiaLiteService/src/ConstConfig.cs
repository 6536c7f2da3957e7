/*
 * Keeps a global LCD-uploading flag; each assignment raises EffectEvent with the new flag as
 * sender and an IsStart value that is its inverse, so IsStart is true when uploading ends.
 */
using System;

namespace dravoLia.Lite.Service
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
                if (EffectEvent != null) EffectEvent(LCDUploading, new EffectEventArgs(!lCDUploading));
            }
        }
    }

    public class EffectEventArgs : EventArgs
    {
        public bool IsStart { get; private set; }
        public EffectEventArgs(bool IsStart) { this.IsStart = IsStart; }
    }

}
