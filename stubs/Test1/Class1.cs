// Stand-in for the global keyboard-hook library Test1: where no system-wide hook exists, each line on standard
// input, "<status> <scan code in hex>" (status 0 = key down, e.g. "0 1E" or "0 E036"), is raised as a key event
// on the thread that enabled the hook, through its message loop, as a low-level hook's callback is.
using System;
using System.Globalization;
using System.Threading;

namespace Test1
{
    public class KeyboardEventArgs : EventArgs
    {
        public int Status;
        public int KeyValue;
    }

    public class Class1
    {
        bool enabled;

        public event EventHandler KeyPress;

        public bool Enable
        {
            get => enabled;
            set
            {
                bool start = value && !enabled;
                // set before the reader starts: lines already waiting would be read while it is still off
                enabled = value;
                if (start)
                {
                    var loop = SynchronizationContext.Current ?? new SynchronizationContext();
                    new Thread(() =>
                    {
                        string line;
                        while ((line = Console.In.ReadLine()) != null)
                        {
                            var f = line.Split(' ');
                            if (enabled && f.Length == 2)
                                loop.Send(_ => KeyPress?.Invoke(this, new KeyboardEventArgs { Status = int.Parse(f[0]), KeyValue = int.Parse(f[1], NumberStyles.HexNumber) }), null);
                        }
                    }) { IsBackground = true }.Start();
                }
            }
        }
    }
}
