using System;
using System.ServiceProcess;

namespace torveNex.Utils
{
    /// <summary>
    /// Starts, stops and queries a Windows service by name; a service that is not installed counts
    /// as not started, and starting or stopping it does nothing.
    /// </summary>
    public static class ServicesHelper
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        public static bool ISStart(string serviceName)
        {
            try
            {
                using (var service = new ServiceController(serviceName))
                    return service.Status == ServiceControllerStatus.Running;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void StartService(string serviceName)
        {
            try
            {
                using (var service = new ServiceController(serviceName))
                {
                    if (service.Status == ServiceControllerStatus.Running || service.Status == ServiceControllerStatus.StartPending)
                        return;
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, Timeout);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void StopService(string serviceName)
        {
            try
            {
                using (var service = new ServiceController(serviceName))
                {
                    if (service.Status == ServiceControllerStatus.Stopped || service.Status == ServiceControllerStatus.StopPending)
                        return;
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, Timeout);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
