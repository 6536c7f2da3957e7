/*
 * Drives an LCD panel through native LCDInterface calls keyed by a GPU handle. A one-second timer
 * counts ticks; when ticks times the interval reaches SwitchTime it rotates the display mode, and
 * on other ticks it re-sends the current mode. Start must be called for the timer to fire, and
 * Close only stops it.
 */
using System;
using evreNia.Contracts.LCD;
using System.Timers;

namespace evreNia.LCD.CSharp
{
    class LCD1 : ILCD1
    {
        private LCD1DisplayMode displayMode;

        private int TickCount;
        private System.Timers.Timer BackTimer;
        /// <summary>
        /// Milliseconds, compared against TickCount multiplied by the timer interval.
        /// </summary>
        public int SwitchTime { get; set; } = 10 * 1000;
        public bool AutoSwitching { get; set; } = true;




        public LCD1(IntPtr gHandle, LCD_IC_VERSION version)
        {
            GPUHandle = gHandle;
            Version = version;

            BackTimer = new System.Timers.Timer(1000);
            BackTimer.Elapsed += new ElapsedEventHandler(AutoSwitchingElapsedEventHandler);
            BackTimer.Interval = 1000;


        }


        public void Start()
        {
            BackTimer.Start();
        }

        public void Stop()
        {
            BackTimer.Stop();
        }

        public void Close()
        {
            Stop();
        }


        public LCD_IC_VERSION Version { get; private set; }
        public IntPtr GPUHandle { get; private set; }

        private bool enabled = true;

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                // The native call runs before the cached flag changes; the getter returns only the
                // cached value and never queries the device.
                LCDInterface.LCD1_Enabled(GPUHandle, value);
                enabled = value;
            }
        }


        public LCD1DisplayMode CurrentDisplayMode
        {
            get
            {
                return displayMode;
            }

            set
            {
                LCDInterface.LCD1_ChangeDisplayMode(GPUHandle, value);
                displayMode = value;
            }
        }


        public void ChangedDisplayMode()
        {
            var mode = CurrentDisplayMode;
            // Rotates Temperature, FanRange, CPULoad, RamLaod, then back to Temperature; RamLaod
            // and any other mode fall to Temperature.
            if (mode == LCD1DisplayMode.Temperature)
            {
                mode = LCD1DisplayMode.FanRange;
            }
            else if (mode == LCD1DisplayMode.FanRange)
            {
                mode = LCD1DisplayMode.CPULoad;
            }
            else if (mode == LCD1DisplayMode.CPULoad)
            {
                mode = LCD1DisplayMode.RamLaod;
            }
            else
            {
                mode = LCD1DisplayMode.Temperature;
            }

            CurrentDisplayMode = mode;
        }

        private void AutoSwitchingElapsedEventHandler(object sender, ElapsedEventArgs e)
        {
            // With the defaults, the 11th tick sees 10 * 1000 >= 10000 and switches; the reset to
            // 0 plus the increment below leave 1, so later switches come every 10 ticks.
            if (TickCount * BackTimer.Interval >= SwitchTime)
            {
                if (AutoSwitching && Enabled)
                {
                    this.ChangedDisplayMode();
                }
                // The counter resets even when switching is skipped because AutoSwitching or
                // Enabled is off.
                TickCount = 0;
            }
            else
            {
                if (Enabled)
                {
                    // Calls the native method directly, bypassing the setter, to refresh the panel
                    // with the cached mode every tick.
                    LCDInterface.LCD1_ChangeDisplayMode(this.GPUHandle, CurrentDisplayMode);
                }
            }
            TickCount++;
        }
    }


}
