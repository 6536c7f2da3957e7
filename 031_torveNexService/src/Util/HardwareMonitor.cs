/*
 * Copies live CPU and GPU readings into the shared UDPHelper.deviceLoadInfo, which the UDP sender
 * serializes; Start subscribes once to each observable that exists.
 */
using torveNex.Contracts.Hardware;
using System;
using System.Linq;

namespace torveNex.Service.Util
{
    public class HardwareMonitor
    {
        public static void Start(IHardwareMonitor hardwareMonitor)
        {
            // A null observable is skipped, and those fields keep their earlier values.
            if (hardwareMonitor.CPULoadInfoObservable != null)
            {
                hardwareMonitor.CPULoadInfoObservable.Subscribe(p =>
                {
                    if (UDPHelper.deviceLoadInfo != null && p != null)
                    {
                        UDPHelper.deviceLoadInfo.CPUName = p.Name;
                        // Load and temperature are truncated toward zero, so 57.9 becomes 57.
                        UDPHelper.deviceLoadInfo.CPULoad = Math.Truncate(p.Load);
                        UDPHelper.deviceLoadInfo.CPUCoreTemp = Math.Truncate(p.CoreTemp);
                    }
                });
            }
            if (hardwareMonitor.GPULoadInfosObservable != null)
            {
                hardwareMonitor.GPULoadInfosObservable.Subscribe(p =>
                {
                    // Only the first GPU is reported; an empty list leaves the previous GPU values
                    // in place.
                    var tmpGpu = p.FirstOrDefault();
                    if (UDPHelper.deviceLoadInfo != null && tmpGpu != null)
                    {
                        UDPHelper.deviceLoadInfo.GPUName = tmpGpu.Name;
                        UDPHelper.deviceLoadInfo.GPULoad = Math.Truncate(tmpGpu.Load);
                        UDPHelper.deviceLoadInfo.GPUCoreTemp = Math.Truncate(tmpGpu.CoreTemp);
                    }
                });

            }
        }
    }
}
