/*
 * A handle on one of the service's pipe APIs: Service is an EasyPipes proxy to the pipe, made on
 * first use; Clear drops it, so the next use connects afresh (after the service restarted).
 */
using EasyPipes;

namespace torveNex.App
{
    public class ServiceApi<T> : IServiceApi<T> where T : class
    {
        private readonly string pipeName;
        private readonly object sync = new object();
        private T service;

        public ServiceApi(string pipeName)
        {
            this.pipeName = pipeName;
        }

        public T Service
        {
            get
            {
                lock (sync)
                {
                    return service ?? (service = new Client(pipeName).GetServiceProxy<T>());
                }
            }
        }

        public void Clear()
        {
            lock (sync)
            {
                service = null;
            }
        }
    }
}
