/*
 * Keeps an airplane LED bit and an RF behaviour setting in step with the wireless hardware and a
 * registry value. The constructor applies the state once, then starts a RegistryMonitor on the
 * same key so that each change reapplies it. A monitor error stops the monitor and detaches both
 * handlers, after which no further updates happen.
 */
using System;

namespace GalvaLia
{
    public class AirplaneMode
    {
        private const int WMI_REC_CMD_SET_RF_BEHAVIOR_FUN_SET = 0x13;
        private const int WMI_REC_CMD_SET_VG_BIT_OPERATOR = 0x79;
        private const int WMI_REC_LED_ECRAM_INDEX_AIRPLANE = 0x1A;

        private RegistryMonitor monitor = null;
        private bool wirelessDeviceDisabled = false;
        /// <summary>
        /// InitAirPlaneLed runs before the monitor starts, so the LED matches the current state
        /// even if the key never changes.
        /// </summary>
        public AirplaneMode()
        {
            InitAirPlaneLed();



            monitor = new RegistryMonitor(Globle.AirplaneModeKeyPath);
            monitor.RegChanged += new EventHandler(OnRegChanged);
            monitor.Error += new System.IO.ErrorEventHandler(OnRegChanged);
            monitor.Start();
        }

        /// <summary>
        /// With no wireless device, the RF setting and the LED bit are both set to 0 whatever the
        /// registry says. Otherwise RF is set to 1, and the LED bit follows the key's unnamed
        /// default value: on for 1, off for anything else, with 0 used when the value is missing.
        /// </summary>
        public void InitAirPlaneLed()
        {
            //check wireless device enabled
            if (CheckWirelessDevice() == false)
            {
                InsydeDriver.SetWMI(WMI_REC_CMD_SET_RF_BEHAVIOR_FUN_SET, 0);
                EventLogWriter.WriteEventLog("AirplaneMode is disable");
                InsydeDriver.SetWMI(WMI_REC_CMD_SET_VG_BIT_OPERATOR, WMI_REC_LED_ECRAM_INDEX_AIRPLANE, 0);



            }
            else
            {
                InsydeDriver.SetWMI(WMI_REC_CMD_SET_RF_BEHAVIOR_FUN_SET, 1);
                EventLogWriter.WriteEventLog("AirplaneMode is enable");
                int enabled = (int)Microsoft.Win32.Registry.GetValue(Globle.AirplaneModeKeyPath, string.Empty, 0);
                if (enabled == 1)
                {
                    InsydeDriver.SetWMI(WMI_REC_CMD_SET_VG_BIT_OPERATOR, WMI_REC_LED_ECRAM_INDEX_AIRPLANE, 1);
                }
                else
                {
                    InsydeDriver.SetWMI(WMI_REC_CMD_SET_VG_BIT_OPERATOR, WMI_REC_LED_ECRAM_INDEX_AIRPLANE, 0);
                }
            }
        }

        /// <summary>
        /// Removing a newly created delegate works because delegate equality compares target and
        /// method. Setting monitor to null makes any later call a no-op.
        /// </summary>
        private void OnRegChanged()
        {
            if (monitor != null)
            {
                monitor.Stop();
                monitor.RegChanged -= new EventHandler(OnRegChanged);
                monitor.Error -= new System.IO.ErrorEventHandler(OnRegChanged);
                monitor = null;
            }
        }

        private void OnRegChanged(object sender, EventArgs e)
        {
            InitAirPlaneLed();
        }

        private void OnRegChanged(object sender, System.IO.ErrorEventArgs e)
        {
            OnRegChanged();
        }

        /// <summary>
        /// Returns false when WirelessProbe reports 0 or throws, and true otherwise;
        /// wirelessDeviceDisabled records the opposite.
        /// </summary>
        public bool CheckWirelessDevice()
        {
            try
            {
                WirelessProbe devicewmi = new WirelessProbe();

                if (devicewmi.GetWirelessDevice() == 0)
                {
                    wirelessDeviceDisabled = true;
                    return false;
                }
                wirelessDeviceDisabled = false;
                return true;
            }
            catch
            {
                wirelessDeviceDisabled = true;
                return false;
            }
        }
    }

}
