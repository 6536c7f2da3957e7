/*
 * Event data holding one read-only flag, IsStart, set once in the constructor.
 */
using System;

namespace torveNex.Service
{
    public class EffectEventArgs : EventArgs
    {
        public bool IsStart { get; private set; }

        public EffectEventArgs(bool IsStart)
        {
            this.IsStart = IsStart;
        }
    }
}
